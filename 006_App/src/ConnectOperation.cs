internal sealed partial class ConnectOperation : IAuthenticator
{
}

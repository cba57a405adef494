using System.Threading;
using System.Threading.Tasks;
using System.Windows;

/// <summary>
/// The interactive sign-in: the user's credentials from the sign-in page go with the code challenge to
/// the identity provider's authorization endpoint (TokenHttpClient.RequestAuthorizationCode), through the
/// proxy of the settings; the code of its reply is what TokenAcquirer exchanges for the tokens.
/// </summary>
internal sealed partial class ConnectOperation : IAuthenticator
{
    private readonly IValueResolver serverOptionsResolver;

    public ConnectOperation(IValueResolver configurableServer)
    {
        serverOptionsResolver = configurableServer;
    }

    public Task<TaggedText> AuthenticateAsync(AuthContext context, Window owner, string scope, CancellationToken cancellationToken)
    {
        return Task.Run(() =>
        {
            string code = new TokenHttpClient(context, context.CertificateDir, serverOptionsResolver).RequestAuthorizationCode(scope);
            return cancellationToken.IsCancellationRequested ? new TaggedText(null, true) : new TaggedText(code, false);
        });
    }
}

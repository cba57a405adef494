/// <summary>
/// Carries the page a remote-session request asks for (SessionKey: the device window's PageKind, HostNames.cs)
/// to the work the hub queues on a device window's dispatcher.
/// </summary>
internal sealed class SessionHolder
{
    public SessionKey Session;
}

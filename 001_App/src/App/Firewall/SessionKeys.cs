/// <summary>
/// The session a remote-desktop request opens: the hub keeps it under the request's session id until the
/// server answers, and a device window that is already open is handed it (DeviceWindow.AttachSession). No
/// part shows what it holds.
/// </summary>
internal sealed class SessionKey
{
}

/// <summary>Carries a session to the work the hub queues on a device window's dispatcher.</summary>
internal sealed class SessionHolder
{
    public SessionKey Session;
}

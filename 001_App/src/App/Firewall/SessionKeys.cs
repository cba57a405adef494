// The session a remote-desktop request opens is the page the device window opens on (DeviceWindow.PageKind):
// the device node asks for the desktop or the VPN page, the hub keeps it under the request's session id
// until the server answers, and a device window that is already open is handed it (DeviceWindow.AttachSession).
global using SessionKey = App.Views.DeviceWindow.PageKind;

/// <summary>Carries a session to the work the hub queues on a device window's dispatcher.</summary>
internal sealed class SessionHolder
{
    public SessionKey Session;
}

// CaptureSession's base and the registry of its native callbacks (DesktopDuplicationControl.xaml.cs holds
// the session).

/// <summary>
/// CaptureSession's base, with no members.
/// </summary>
internal abstract class CaptureBase
{
}

/// <summary>
/// Holds a capture handle's seven callbacks (CaptureSession's On* methods, in the order CaptureSession
/// numbers them) while the handle lives: cppclient.dll is given them through one entry point
/// (PhmiNative.PHMINative_RegisterCallbacks) and keeps only their function pointers,
/// so the delegates stay referenced here until Cleanup, which CaptureSession calls after it has closed the
/// handle.
/// </summary>
internal sealed class HandleRegistry
{
    private PhmiNative.Callback[] callbacks;

    public void RegisterCallbacks(SafeDeviceHandle handle, CaptureSession session)
    {
        callbacks = new PhmiNative.Callback[]
        {
            session.OnTitleChanged,
            session.OnStatusReceived,
            session.OnPageInfoChanged,
            session.OnInputCompleted,
            session.OnFrameReady,
            session.OnErrorRaised,
            session.OnIdleCheck,
        };
        PhmiNative.PHMINative_RegisterCallbacks(handle, callbacks[0], callbacks[1], callbacks[2], callbacks[3], callbacks[4], callbacks[5], callbacks[6]);
    }

    public void Cleanup()
    {
        callbacks = null;
    }
}

// CaptureSession's pieces that DesktopDuplicationControl.xaml.cs, which holds the session, names but no
// part holds: its base and the registry of its native callbacks.

/// <summary>
/// CaptureSession's base. No part shows a member of it, and CaptureSession and its callers use none.
/// </summary>
internal abstract class CaptureBase
{
}

/// <summary>
/// Holds a capture handle's seven callbacks (CaptureSession's On* methods, in the order CaptureSession
/// numbers them) while the handle lives: cppclient.dll keeps only their function pointers, so the
/// delegates stay referenced here until Cleanup, which CaptureSession calls after it has closed the
/// handle. How cppclient.dll is given them is in no part (no declaration names that entry point), so
/// they are only kept here.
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
    }

    public void Cleanup()
    {
        callbacks = null;
    }
}

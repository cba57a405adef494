using System.Windows.Media.Imaging;

/// <summary>
/// The frame sink of a device's remote display: the docked NavigationPanel's HandleDisplayUpdate, or
/// the full-screen window's while that is open.
/// </summary>
internal delegate void DeviceHandle(BitmapSource frame);

/// <summary>
/// A device session's remote display (DeviceModel.RemoteDisplay): where its frames go, and whether they
/// are shown. The device window switches real time on once both links are up and off when it closes, and
/// points DisplayHandler back at the docked view when full screen ends.
/// </summary>
internal sealed class RemoteDisplay
{
    private bool realTime;

    public DeviceHandle DisplayHandler { get; set; }

    /// <summary>Hands a frame of the device's screen to the display while it runs in real time.</summary>
    public void ShowFrame(BitmapSource frame)
    {
        if (realTime)
            DisplayHandler?.Invoke(frame);
    }

    public void SwitchRealTime()
    {
        realTime = true;
    }

    public void SwitchRealTimeOff()
    {
        realTime = false;
    }
}

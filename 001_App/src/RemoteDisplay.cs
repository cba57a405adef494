using System.ComponentModel;
using System.Windows.Media.Imaging;

/// <summary>
/// The frame sink of a device's remote display: the docked NavigationPanel's HandleDisplayUpdate, or
/// the full-screen window's while that is open.
/// </summary>
internal delegate void DeviceHandle(BitmapSource frame);

/// <summary>
/// A device session's remote display (DeviceModel.RemoteDisplay): whether it runs in real time, and
/// where its frames go. The device window switches real time on once both links are up and off when
/// it closes, and points DisplayHandler back at the docked view when full screen ends.
/// </summary>
internal sealed class RemoteDisplay : INotifyPropertyChanged
{
    private bool isRealTime;

    public DeviceHandle DisplayHandler { get; set; }

    public bool IsRealTime
    {
        get { return isRealTime; }
        private set
        {
            if (isRealTime == value)
                return;
            isRealTime = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsRealTime)));
        }
    }

    public void SwitchRealTime()
    {
        IsRealTime = true;
    }

    public void SwitchRealTimeOff()
    {
        IsRealTime = false;
    }

    public event PropertyChangedEventHandler PropertyChanged;
}

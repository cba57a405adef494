using System.IO.Ports;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using FirstFloor.ModernUI.Windows.Controls;
using System.ComponentModel;
using System.Timers;

using LocalizationResources;
using AppResources = LocalizationResources.AppResources;

internal sealed class ConnectionViewModel : IDeviceView, INotifyPropertyChanged
{
    public ConnectionViewModel(DeviceModel device)
    {
        Device = device;

        // The handler keeps this view model alive as long as serialCtrl holds its subscription.
        device.serialCtrl.PropertyChanged += SerialInterface_PropertyChanged;
    }

    private void SerialInterface_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "SerialStatus")
        {
            // ShowConnectionFlow is computed from SerialStatus, so its change is forwarded here.
            RaisePropertyChanged(nameof(ShowConnectionFlow));
        }
    }

    public DeviceModel Device { get; set; }

    public bool ShowConnectionFlow => (Device.serialCtrl.SerialStatus == SerialState.ConnectionStarted);

    public event PropertyChangedEventHandler PropertyChanged;

    protected void RaisePropertyChanged(string propertyName)
    {
        if (this.PropertyChanged != null)
        {
            this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

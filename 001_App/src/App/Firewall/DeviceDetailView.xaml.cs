/*
 * Shows a device's connection status: the local host name and IP, a latency text coloured by
 * round-trip time, any unreachable-IP note, and a set of VPN panels whose visibility follows the
 * VPN status and mode. Assigning a device through the Device property subscribes to change
 * notifications on the device and on its VPN initiator. Each notification is narrowed to the
 * properties that matter, then queued on the dispatcher, because the events may arrive off the UI
 * thread. The refresh helpers then read the current device state again instead of using event
 * data.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;

namespace App.Firewall
{
  /// <summary>
  /// Interaction logic for DeviceDetailView.xaml
  /// </summary>
  internal sealed partial class DeviceStatusView : UserControl
  {
    /// <summary>
    /// Registered under the name "CurrentDeviceDisplay" rather than the CLR property name; the
    /// Device setter writes to it.
    /// </summary>
    public static readonly DependencyProperty DeviceProperty = DependencyProperty.Register(
      "CurrentDeviceDisplay", typeof(ChatDevice), typeof(DeviceStatusView));

    public DeviceStatusView(ChatDevice device)
    {
      InitializeComponent();
      // Queued so the DNS host-name lookup runs after construction finishes instead of inside it.
      Dispatcher.BeginInvoke((Action)delegate
      {
        string hostName = Dns.GetHostName();
        this.HostNameText.Text = hostName;
      });
      // Going through the setter wires the event handlers and does the first UI refresh before the
      // view model is attached.
      Device = device;
      DataContext = new DeviceStatusViewModel(device);
    }

    private ChatDevice device;
    public ChatDevice Device 
    { 
        get => this.device;
        set
        {
            this.device = value;
            this.SetValue(DeviceProperty, value);
            // Handlers are added on each assignment, and none are removed here.
            value.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.OnDevicePropertyChanged);
            value.vpnInitiator.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.OnVpnInitiatorPropertyChanged);
            Dispatcher.BeginInvoke((Action)this.UpdateLocalIp);
            if (!this.device.SupportsVPN)
            {
              this.VpnSupportPanel.Visibility = Visibility.Collapsed;
            }
            this.UpdateVpnVisibility();
            // Raises a fake "Device" change so the latency colour and unreachable-IP text are
            // filled in at once, without waiting for the device to report a change.
            this.OnDevicePropertyChanged(null, new System.ComponentModel.PropertyChangedEventArgs(nameof(Device)));
        } 
    }

    
    
    private void OnVpnInitiatorPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      string propertyName;
      // Only a change in VPN status affects the panels; any other initiator property is ignored.
      if ((propertyName = e.PropertyName) == "vpnStatus")
      {
        this.LatencyText.Dispatcher.BeginInvoke((Action)delegate
      {
        this.UpdateVpnVisibility();
      });
        return;
      }
    }

    private void UpdateVpnVisibility()
    {
      // When connected, Client mode shows the VPN mode panel, its label and progress, and the
      // connected bars; any other mode shows the direct progress and the disconnected bars. When
      // not connected, every panel here is collapsed.
      if (this.Device.vpnInitiator.vpnStatus == VpnStatusTypes.ConnectionStatus.Connected)
      {
        this.ConnectedPanel.Visibility = Visibility.Visible;
        this.ConnectedIndicator.Visibility = Visibility.Visible;
        this.VpnModePanel.Visibility = ((this.Device.vpnMode == (VpnMode.Client)) ? Visibility.Visible : Visibility.Collapsed);
        this.VpnModeLabel.Visibility = ((this.Device.vpnMode == (VpnMode.Client)) ? Visibility.Visible : Visibility.Collapsed);
        this.VpnModeProgress.Visibility = ((this.Device.vpnMode == (VpnMode.Client)) ? Visibility.Visible : Visibility.Collapsed);
        this.DirectModeProgress.Visibility = ((this.Device.vpnMode == (VpnMode.Client)) ? Visibility.Collapsed : Visibility.Visible);
        this.DisconnectedBarLeft.Visibility = ((this.Device.vpnMode == (VpnMode.Client)) ? Visibility.Collapsed : Visibility.Visible);
        this.ConnectedBarLeft.Visibility = ((this.Device.vpnMode == (VpnMode.Client)) ? Visibility.Visible : Visibility.Collapsed);
        this.DisconnectedBarRight.Visibility = ((this.Device.vpnMode == (VpnMode.Client)) ? Visibility.Collapsed : Visibility.Visible);
        this.ConnectedBarRight.Visibility = ((this.Device.vpnMode == (VpnMode.Client)) ? Visibility.Visible : Visibility.Collapsed);
        return;
      }
      this.ConnectedPanel.Visibility = Visibility.Collapsed;
      this.ConnectedIndicator.Visibility = Visibility.Collapsed;
      this.VpnModePanel.Visibility = Visibility.Collapsed;
      this.VpnModeProgress.Visibility = Visibility.Collapsed;
      this.DirectModeProgress.Visibility = Visibility.Collapsed;
      this.VpnModeLabel.Visibility = Visibility.Collapsed;
      this.DisconnectedBarLeft.Visibility = Visibility.Collapsed;
      this.DisconnectedBarRight.Visibility = Visibility.Collapsed;
      this.ConnectedBarLeft.Visibility = Visibility.Collapsed;
      this.ConnectedBarRight.Visibility = Visibility.Collapsed;
    }

    
    private void OnDevicePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      string propertyName;
      // These four names change the latency or the unreachable-IP text, so both are refreshed
      // together.
      if (((propertyName = e.PropertyName) == "RoundTripTime") || 
        (propertyName == "NetworkInterfaces") || 
        (propertyName == nameof(Device)) || 
          (propertyName == "NonReachableIPDisplay"))
      {
        this.HostNameText.Dispatcher.BeginInvoke((Action)delegate
      {
        this.UpdateLatencyColor();
        if (!string.IsNullOrEmpty(this.Device.NonReachableIPDisplay))
        {
          // Turns the raw "ReachableThrough" token into readable text; an empty or null value
          // clears the field.
          this.UnreachableIpText.Text = this.Device.NonReachableIPDisplay.Replace("ReachableThrough", "Reachable through");
          return;
        }
        this.UnreachableIpText.Text = string.Empty;
      });
        return;
      }
      // A disconnect only affects the colour, so the text is left as it is.
      if (propertyName == "IsDeviceDisconnected")
      {
        this.LatencyText.Dispatcher.BeginInvoke((Action)this.RefreshLatencyColor, new object[0]);
        return;
      }
    }

    
    /// <summary>
    /// Thresholds are inclusive: for example, 160 is success, 200 gives warnings, and 321 is an
    /// error. A disconnected device is shown as an error whatever its round-trip time.
    /// </summary>
    private void UpdateLatencyColor()
    {
      if (this.Device.IsDeviceDisconnected)
      {
        this.LatencyText.Foreground = StatusBrushes.LatencyDeviceError;
        return;
      }
      if (this.Device.RoundTripTime <= 160)
      {
        this.LatencyText.Foreground = StatusBrushes.LatencyDeviceSuccess;
        return;
      }
      if (this.Device.RoundTripTime <= 320)
      {
        this.LatencyText.Foreground = StatusBrushes.LatencyDeviceWarnings;
        return;
      }
      this.LatencyText.Foreground = StatusBrushes.LatencyDeviceError;
    }

    private void UpdateLocalIp()
    {
      // Uses the same "ReachableThrough" rewrite as the unreachable-IP text.
      this.LocalIpText.Text = MainApplication.Manager.LocalIP.Replace("ReachableThrough", "Reachable through");
    }

    private void RefreshLatencyColor()
    {
      this.UpdateLatencyColor();
    }
  }
}

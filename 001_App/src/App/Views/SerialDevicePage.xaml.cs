/*
 * Shows a serial device's status and saves its serial settings. Setting Device subscribes to
 * change events on the device, its serialCtrl and its vpnInitiator; the setter itself and each
 * matching change call PingDevice, which runs CheckSerialPort as a task that may call
 * SetOpen(false) on serialCtrl. A serial status change is also passed to the UI thread to recolor
 * statusText. The save button writes settings to the SettingsStore singleton, and arriving at the
 * page requests status when the firmware is new enough.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using FirstFloor.ModernUI.Windows;
using FirstFloor.ModernUI.Windows.Navigation;

namespace App.Views
{   
    internal sealed partial class SerialDevicePage : UserControl, IContent
    {
        DeviceModel _device;

        public SerialDevicePage()
        {
            InitializeComponent();
        }

        #region API

        public DeviceModel Device
        {
            get { return _device; }
            // The value must be non-null, because its serialCtrl and vpnInitiator are dereferenced
            // at once to attach handlers.
            set {
                _device = value;
                value.serialCtrl.PropertyChanged += (s, e) => {
                    switch (e.PropertyName) {
                        case "SerialStatus":
                            // BeginInvoke queues PortStatus_Changed on statusText's dispatcher,
                            // since it sets a brush on that element; the handler returns without
                            // waiting for it.
                            statusText.Dispatcher.BeginInvoke(new Action(PortStatus_Changed));
                            break;
                        default: break;
                    }
                };
                value.PropertyChanged += Device_PropertyChanged;
                value.vpnInitiator.PropertyChanged += VpnInitiator_PropertyChanged;
                PingDevice();
            }
        }

        void PingDevice()
        {
            // StartNew returns at once and the task is not awaited, so CheckSerialPort runs apart
            // from the caller.
            Task.Factory.StartNew(CheckSerialPort);
        }

        void Device_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "SerStatus":
                    PingDevice();
                    break;
                default:
                    break;
            }
        }

        void VpnInitiator_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "vpnStatus":
                    PingDevice();
                    break;
                default:
                    break;
            }
        }

        void saveSerPara_Click(object sender, RoutedEventArgs e)
        {
            // DataContext must be a DevicePageModel; PhysicalPort is stored for any serialCtrl,
            // but the other values and Save run only when it is a SerialPortConfig.
            DevicePageModel vm = this.DataContext as DevicePageModel;
            if (vm.Device.serialCtrl != null)
            {
                SettingsStore.GetInstance().SetValue("PhysicalPort", vm.Device.serialCtrl.PhysicalPort);
                SerialPortConfig com = vm.Device.serialCtrl as SerialPortConfig;
                if (com != null)
                {
                    SettingsStore.GetInstance().SetValue("VirtualPort", com.VirtualPort);
                    bool b = com.Telnet;
                    // Telnet is written with bool.ToString, giving "True" or "False", while the
                    // two flags below are written as "TRUE" or "FALSE".
                    SettingsStore.GetInstance().SetValue("Telnet", b.ToString());
                    // Encapsulation is stored as its underlying integer, not its name.
                    SettingsStore.GetInstance().SetValue("Encapsulation", ((int) com.Encapsulation).ToString());
                    SettingsStore.GetInstance().SetValue("StrictedBaudRate", com.StrictedBaudRate ? "TRUE" : "FALSE");
                    SettingsStore.GetInstance().SetValue("NagleAlgorithm", com.NagleAlgorithm ? "TRUE" : "FALSE");
                    SettingsStore.GetInstance().SetValue("BaudRate", com.BaudRate.ToString());
                    SettingsStore.GetInstance().SetValue("DataBits", com.DataBits.ToString());
                    SettingsStore.GetInstance().SetValue("Parity", com.Parity.ToString());
                    SettingsStore.GetInstance().SetValue("StopBits", com.StopBits.ToString());
                    SettingsStore.GetInstance().SetValue("FlowControl", com.FlowControl.ToString());
                    SettingsStore.GetInstance().Save();
                }
            }
        }
        #endregion

        #region IContent Members

        public void OnFragmentNavigation(FragmentNavigationEventArgs e)
        {
        }

        public void OnNavigatedFrom(NavigationEventArgs e)
        {
        }

        public void OnNavigatedTo(NavigationEventArgs e)
        {
            DevicePageModel vm = this.DataContext as DevicePageModel;
            // RequestStatus is sent only when FirmwareVersion is at least
            // Limits.MinFirmwareVersion.
            if (vm.Device.FirmwareVersion >= Limits.MinFirmwareVersion) vm.Device.RequestStatus();
        }

        public void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
        }

        #endregion

        void PortStatus_Changed()
        {
            // Green (0, 153, 0) marks a Connected port; every other state shows gray (85, 85, 85).
            if (_device.serialCtrl.SerialStatus == SerialState.Connected)
            {
                statusText.Foreground = new SolidColorBrush(Color.FromRgb(0, 153, 0));
            }
            else
            {
                statusText.Foreground = new SolidColorBrush(Color.FromRgb(85, 85, 85));
            }
            PingDevice();
        }

        void CheckSerialPort()
        {
            // SetOpen(false) is reached only for a Pro device whose VPN is neither Connected nor
            // pending and whose port is not already Disconnected; any failed check returns without
            // action.
            if (!_device.IsPro)
                return;
            if (_device.vpnInitiator.vpnStatus == VpnInitiator.VpnStatus.Connected)
                return;
            if (_device.vpnInitiator.IsPending)
                return;
            if (_device.serialCtrl.SerialStatus != SerialState.Disconnected)
                _device.serialCtrl.SetOpen(false);
        }

    }
}

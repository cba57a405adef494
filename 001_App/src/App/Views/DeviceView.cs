using System;
using System.ComponentModel;
using System.Device.Location;
using System.IO.Ports;
using System.Net.Sockets;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Security.Cryptography.X509Certificates;
using System.ServiceProcess;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Xml.Serialization;
using FirstFloor.ModernUI.Windows;
using FirstFloor.ModernUI.Windows.Controls;
using FirstFloor.ModernUI.Windows.Navigation;
using Microsoft.Maps.MapControl.WPF;
using Microsoft.Win32;
using Newtonsoft.Json;
using QRCoder;

namespace App.Views {
    internal sealed partial class DeviceView : UserControl, IContent {
        private DeviceModel device;

        public DeviceView() {
            InitializeComponent();
        }

        public DeviceModel Device {
            get {
                return device;
            }
            // Handlers are added on every assignment and never removed from a previous device, so
            // a value assigned twice gets duplicate handlers.
            set {
                device = value;
                value.serialCtrl.PropertyChanged += OnSerialPropertyChanged;
                value.PropertyChanged += OnDevicePropertyChanged;
                value.vpnInitiator.PropertyChanged += OnVpnPropertyChanged;
                StartRefresh();
            }
        }

        private void OnSerialPropertyChanged(object sender, PropertyChangedEventArgs e) {
            // Property events can arrive off the UI thread, so the colour change is queued on the
            // status text's dispatcher.
            if (e.PropertyName == ResourceStrings.blv(739828042)) {
                StatusText.Dispatcher.BeginInvoke(new Action(UpdateStatusColor));
            }
        }

        /// <summary>
        /// Refresh runs on a thread-pool task to keep port work off the UI thread.
        /// </summary>
        private void StartRefresh() {
            Task.Factory.StartNew(RefreshSerialPort);
        }

        private void OnDevicePropertyChanged(object sender, PropertyChangedEventArgs e) {
            if (e.PropertyName == ResourceStrings.blv(739828089)) {
                StartRefresh();
            }
        }

        private void OnVpnPropertyChanged(object sender, PropertyChangedEventArgs e) {
            if (e.PropertyName == ResourceStrings.blv(739835719)) {
                StartRefresh();
            }
        }

        private void DetailsButton_Click(object sender, RoutedEventArgs e) {
            // DataContext must be a ConnectionViewModel with a Device here, or this throws.
            ConnectionViewModel viewModel = this.DataContext as ConnectionViewModel;
            if (viewModel.Device.serialCtrl != null) {
                AppSettings.bts().bud(ResourceStrings.blv(739828069), viewModel.Device.serialCtrl.PhysicalPort);
                // Only a SerialPortConfig carries the virtual port, telnet and line settings; any
                // other serial controller saves just the physical port.
                if (viewModel.Device.serialCtrl is SerialPortConfig config) {
                    AppSettings.bts().bud(ResourceStrings.blv(739827975), config.VirtualPort);
                    AppSettings.bts().bud(ResourceStrings.blv(739828000), config.Telnet.ToString());
                    // The enum is stored as its integer value rather than its name, so reading it
                    // back needs the same numeric mapping.
                    AppSettings.bts().bud(ResourceStrings.blv(739828013), ((int)config.Encapsulation).ToString());
                    AppSettings.bts().bud(ResourceStrings.blv(739827905), config.StrictedBaudRate ? ResourceStrings.blv(739809775) : ResourceStrings.blv(739809767));
                    AppSettings.bts().bud(ResourceStrings.blv(739827961), config.NagleAlgorithm ? ResourceStrings.blv(739809775) : ResourceStrings.blv(739809767));
                    AppSettings.bts().bud(ResourceStrings.blv(739827859), config.BaudRate.ToString());
                    AppSettings.bts().bud(ResourceStrings.blv(739827842), config.DataBits.ToString());
                    AppSettings.bts().bud(ResourceStrings.blv(739827853), config.Parity.ToString());
                    AppSettings.bts().bud(ResourceStrings.blv(739827902), config.StopBits.ToString());
                    AppSettings.bts().bud(ResourceStrings.blv(739827881), config.FlowControl.ToString());
                    // Every value above is only staged with bud; this call comes last so that the
                    // whole set is written together.
                    AppSettings.bts().buf();
                }
            }
        }

        public void OnFragmentNavigation(FragmentNavigationEventArgs e) {
        }

        public void OnNavigatedFrom(NavigationEventArgs e) {
        }

        public void OnNavigatedTo(NavigationEventArgs e) {
            ConnectionViewModel viewModel = this.DataContext as ConnectionViewModel;
            // When cex reaches Limits.jmo, cln is called each time the page is shown.
            if (viewModel.Device.cex >= Limits.jmo) {
                viewModel.Device.cln();
            }
        }

        public void OnNavigatingFrom(NavigatingCancelEventArgs e) {
        }

        private void UpdateStatusColor() {
            if (device.serialCtrl.SerialStatus == SerialState.Connected) {
                StatusText.Foreground = new SolidColorBrush(Color.FromRgb(0, 153, 0));
            } else {
                StatusText.Foreground = new SolidColorBrush(Color.FromRgb(85, 85, 85));
            }
            // Each status change also triggers a refresh, which may change the status again and
            // raise another event.
            StartRefresh();
        }

        private void RefreshSerialPort() {
            // A refresh only happens for Pro devices while the VPN is not connected and needs no
            // restart; otherwise the serial port is left alone.
            if (this.device.IsPro && !(this.device.vpnInitiator.vpnStatus == VpnClientBase.VpnState.Connected) && !(this.device.vpnInitiator.requiresRestart)) {
                // A controller still initializing is skipped so a refresh does not overlap its
                // setup.
                if (device.serialCtrl.SerialStatus != SerialState.Initializing) {
                    device.serialCtrl.Refresh(false);
                }
            }
        }
    }
}

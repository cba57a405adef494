using ControlCenterResources;
using FirstFloor.ModernUI.Presentation;
using FirstFloor.ModernUI.Windows;
using FirstFloor.ModernUI.Windows.Controls;
using FirstFloor.ModernUI.Windows.Navigation;
using System;
using System.ComponentModel;
using System.Device.Location;
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Serialization;

namespace App.Device
{
    /// <summary>
    /// Interaction logic for DeviceSettingsPage.xaml
    /// </summary>
    internal sealed partial class DeviceSettingsPage : UserControl, IContent
    {
        public static readonly DependencyProperty DeviceProperty = DependencyProperty.Register(Strings.dwt(658960037), typeof(DeviceModel), typeof(DeviceSettingsPage));

        public DeviceModel Device
        {
            get { return (DeviceModel)GetValue(DeviceProperty); }
            // DataContext is set only through this wrapper; setting DeviceProperty directly, as a
            // binding would, leaves the page's bindings on the old context.
            set { SetValue(DeviceProperty, value); DataContext = value; }
        }

        public DeviceSettingsPage()
        {
            InitializeComponent();
        }

        public void OnFragmentNavigation(FragmentNavigationEventArgs e)
        {

        }

        public void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Memory polling runs only while this page is shown; turning it off on leave stops
            // background reads for a page nobody sees.
            Device.EnableMemoryPolling = false;
        }

        public void OnNavigatedTo(NavigationEventArgs e)
        {
            Device.EnableMemoryPolling = true;
        }

        public void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {

        }

        private void OnTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            // Only Enter commits the text; other keys leave the binding source unchanged until its
            // normal update trigger.
            if (e.Key != Key.Return) return;
            ((TextBox)sender).GetBindingExpression(TextBox.TextProperty).UpdateSource();
            // Moving focus to the other box after the commit shows the value was taken and keeps
            // the edited box from committing again on lost focus.
            this.InputTextBox.Focus();
        }
    }


    /// <summary>
    /// Interaction logic for ConnectDisconnectPage.xaml
    /// </summary>
    internal sealed partial class ConnectDisconnectPage : UserControl, IContent
    {
        public ConnectDisconnectPage()
        {
            InitializeComponent();
        }

        public void OnNavigatedTo(NavigationEventArgs e)
        {
            ConnectionViewModel vm = (ConnectionViewModel)this.DataContext;
            // egv runs only the first time, while Pages is still null, so returning to the page
            // does not rebuild it.
            if (vm.Pages == null)
            {
                vm.egv();
            }
        }

        public void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
        }

        public void OnFragmentNavigation(FragmentNavigationEventArgs e)
        {

        }

        public void OnNavigatedFrom(NavigationEventArgs e)
        {

        }

        void OnConnectButtonClick(object sender, RoutedEventArgs e)
        {
            // A focused TextBox has not yet pushed its text to the model; committing it first
            // makes the command use what the user typed.
            UpdateTextBoxProperties();
            
            ConnectionViewModel vm = (ConnectionViewModel)this.DataContext;
            vm.ConnectDisconnectCommand.Execute(null);    
        }
        private void UpdateTextBoxProperties()
        {
            // Only a focused TextBox with a binding on Text is committed; any other focused
            // element, or none, is skipped.
            FrameworkElement element = System.Windows.Input.Keyboard.FocusedElement as FrameworkElement;
            if (element is TextBox)
            {
                BindingExpression expression = element.GetBindingExpression(TextBox.TextProperty);
                if (expression != null) expression.UpdateSource();
            }            
        }
    }

    /// <summary>
    /// Interaction logic for DeviceStatusPage.xaml
    /// </summary>
    internal sealed partial class DeviceStatusPage : UserControl, IContent
    {
        private DeviceModel device;

        public DeviceModel Device
        {
            get { return device; }
            set
            {
                device = value;
                // Handlers are added on every assignment and never removed, so setting Device
                // twice reacts twice to each change and keeps the old model's events pointing at
                // this page.
                device.serialCtrl.PropertyChanged += delegate(object sender, PropertyChangedEventArgs e)
                {
                    if (e.PropertyName == Strings.dwt(658944299))
                    {
                        Action mn = delegate()
                        {
                            if (device.serialCtrl.SerialStatus == SerialStatus.synchronized)
                            {
                                serialStatusText.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0, (byte)153, 0));
                            }
                            else
                            {
                                serialStatusText.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(85, 85, 85));
                            }
                            UpdateButton();
                        };
                        // PropertyChanged can be raised off the UI thread, so brush and visibility
                        // changes are queued through the Dispatcher rather than done inline.
                        serialStatusText.Dispatcher.BeginInvoke(mn);
                    }
                };

                device.PropertyChanged += delegate(object sender, PropertyChangedEventArgs e)
                {
                    if (e.PropertyName == Strings.dwt(658944280))
                    {
                        UpdateButton();
                    }
                    else if (e.PropertyName == Strings.dwt(658944222))
                    {
                        // The ping colour is queued on pingText's Dispatcher because this event
                        // may arrive from a worker thread.
                        pingText.Dispatcher.BeginInvoke((Action)ADC_Update);
                    }
                };
                device.vpnInitiator.PropertyChanged += delegate(object sender, PropertyChangedEventArgs e)
                {
                    if (e.PropertyName == Strings.dwt(658944790))
                    {
                        // The VPN change handler queues through pingText's Dispatcher, and
                        // UpdateButton queues once more on reportButton's, so the refresh runs two
                        // dispatcher passes later.
                        pingText.Dispatcher.BeginInvoke((Action)UpdateButton);
                    }
                };
                // Draws the initial state at once, since no change event may arrive for values
                // already set.
                UpdateButton();
            }

        }

        void UpdateButton()
        {
            // UpdateButton is called from several event handlers and threads; the whole body is
            // posted to the UI thread so every caller can use it without marshalling first.
            reportButton.Dispatcher.BeginInvoke((Action)delegate()
            {
                if (!device.IsPro)
                {
                    reportButton.Visibility = System.Windows.Visibility.Collapsed;
                    proStatusText.Visibility = System.Windows.Visibility.Visible;
                    udpProgressBar.Visibility = System.Windows.Visibility.Collapsed;
                    directProgressBar.Visibility = System.Windows.Visibility.Collapsed;
                    directCanvas.Visibility = System.Windows.Visibility.Collapsed;
                    udpCanvas.Visibility = System.Windows.Visibility.Collapsed;
                    statusRectangle.Visibility = System.Windows.Visibility.Collapsed;
                    vpnStatusText.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    proStatusText.Visibility = System.Windows.Visibility.Collapsed;
                    // The report button and link graphics need the VPN connected or bje set;
                    // otherwise the VPN status text takes their place.
                    if (device.vpnInitiator.vpnStatus == VpnStatus.Connected || device.vpnInitiator.bje)
                    {
                        reportButton.Visibility = System.Windows.Visibility.Visible;
                        vpnStatusText.Visibility = System.Windows.Visibility.Collapsed;
                        if (device.serialCtrl.SerialStatus == SerialStatus.synchronized)
                        {
                            // Only one of the two progress bars is made visible here and neither
                            // is hidden in this branch, so one shown earlier stays visible after
                            // the link type changes until a collapse branch runs.
                            if (device.vpnInitiator.IsUDPConnected)
                                udpProgressBar.Visibility = System.Windows.Visibility.Visible;
                            else
                                directProgressBar.Visibility = System.Windows.Visibility.Visible;
                            directCanvas.Visibility = System.Windows.Visibility.Visible;
                            udpCanvas.Visibility = System.Windows.Visibility.Visible;
                            statusRectangle.Visibility = System.Windows.Visibility.Visible;
                        }
                        else
                        {
                            udpProgressBar.Visibility = System.Windows.Visibility.Collapsed;
                            directProgressBar.Visibility = System.Windows.Visibility.Collapsed;
                            directCanvas.Visibility = System.Windows.Visibility.Collapsed;
                            udpCanvas.Visibility = System.Windows.Visibility.Collapsed;
                            statusRectangle.Visibility = System.Windows.Visibility.Collapsed;
                        }
                    }
                    else
                    {
                        reportButton.Visibility = System.Windows.Visibility.Collapsed;
                        vpnStatusText.Visibility = System.Windows.Visibility.Visible;
                        udpProgressBar.Visibility = System.Windows.Visibility.Collapsed;
                        directProgressBar.Visibility = System.Windows.Visibility.Collapsed;
                        directCanvas.Visibility = System.Windows.Visibility.Collapsed;
                        udpCanvas.Visibility = System.Windows.Visibility.Collapsed;
                        statusRectangle.Visibility = System.Windows.Visibility.Collapsed;

                        // Without a VPN link (neither connected nor bje set), any serial state
                        // other than unopen is passed to __n72c2bff7d30af8b99c96669b with false,
                        // so this page acts on the serial link whenever it refreshes, not only
                        // when it draws.
                        if (device.serialCtrl.SerialStatus != SerialStatus.unopen)
                        {
                            device.serialCtrl.__n72c2bff7d30af8b99c96669b(false);                            
                        }
                    }
                }
            });
        }

        public DeviceStatusPage()
        {
            InitializeComponent();
            // The host name is read once when the page is built and does not refresh later.
            string host = Dns.GetHostName();            
            hostNameText.Text = host;
        }

        void UpdatePing()
        {
            // A disconnected device shows red whatever RoundTripTime holds.
            if (!device.IsDeviceConnected)
            {
                pingText.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 0, 0));
            }
            else if (device.RoundTripTime <= 100 && device.vpnInitiator.vpnStatus == VpnStatus.Connected)
            {
                pingText.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0, (byte)153, 0));
            }
            else if (device.RoundTripTime <= 200)
            {
                pingText.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb((byte)255, (byte)168, 0));
            }
            else
            {
                pingText.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 0, 0));
            }
        }

        private void ADC_Update()
        {
            UpdatePing();       
        }

        private void OnConnectButtonClick(object sender, RoutedEventArgs e)
        {
            if (device.serialCtrl != null)
            {
                ReportLog.avc().avm(Strings.dwt(658944268), device.serialCtrl.PhysicalPort);
                // The extra settings are logged only when serialCtrl is a SerialSettings;
                // otherwise just the physical port is written before avo is skipped.
                SerialSettings socket = device.serialCtrl as SerialSettings;
                if (null != socket)
                {
                    ReportLog.avc().avm(Strings.dwt(658945774), socket.VirtualPort);
                    ReportLog.avc().avm(Strings.dwt(658945729), socket.Telnet.ToString());
                    ReportLog.avc().avm(Strings.dwt(658945716), ((int)socket.Encapsulation).ToString());
                    // Boolean settings are written as one of two fixed strings rather than
                    // ToString, so the report uses its own wording.
                    ReportLog.avc().avm(Strings.dwt(658945696), socket.StrictedBaudRate ? Strings.dwt(658960324) : Strings.dwt(658960348));
                    ReportLog.avc().avm(Strings.dwt(658945688), socket.NagleAlgorithm ? Strings.dwt(658960324) : Strings.dwt(658960348));
                    ReportLog.avc().avm(Strings.dwt(658945650), socket.BaudRate.ToString());
                    ReportLog.avc().avm(Strings.dwt(658945635), socket.DataBits.ToString());
                    ReportLog.avc().avm(Strings.dwt(658945620), socket.Parity.ToString());
                    ReportLog.avc().avm(Strings.dwt(658945607), socket.StopBits.ToString());
                    ReportLog.avc().avm(Strings.dwt(658945608), socket.FlowControl.ToString());
                    // avo runs after all the values are added; the report collects entries first
                    // and is finished here.
                    ReportLog.avc().avo();
                }
            }

        }

        public void OnFragmentNavigation(FragmentNavigationEventArgs e)
        {
        }

        public void OnNavigatedFrom(NavigationEventArgs e)
        {
        }

        public void OnNavigatedTo(NavigationEventArgs e)
        {
            // hhz runs on arrival only once hcx has reached Thresholds.bvp.
            if (Device.hcx >= Thresholds.bvp)
            {
                Device.hhz();
            }
        }

        public void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
        }
    }
}

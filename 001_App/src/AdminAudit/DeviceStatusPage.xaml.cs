#pragma warning disable 1591

namespace AdminAudit {
    
    
    /// <summary>
    /// DeviceStatusPage
    /// </summary>
    internal sealed class DeviceStatusPage : System.Windows.Controls.UserControl, FirstFloor.ModernUI.Windows.IContent, System.Windows.Markup.IComponentConnector {
        private VpnDevice device;
        internal System.Windows.Shapes.Rectangle IndicatorRect;
        internal System.Windows.Controls.Canvas ConnectingCanvas;
        internal System.Windows.Controls.Canvas ConnectedCanvas;
        internal System.Windows.Controls.TextBlock StatusText;
        internal System.Windows.Controls.TextBlock DetailText;
        internal System.Windows.Controls.TextBlock ConnectingText;
        internal System.Windows.Controls.Button LogSettingsButton;
        internal System.Windows.Controls.TextBlock HeaderText;
        internal System.Windows.Controls.TextBlock HostNameText;
        internal System.Windows.Controls.ProgressBar TcpProgressBar;
        internal System.Windows.Controls.ProgressBar UdpProgressBar;
        internal System.Windows.Controls.TextBlock LatencyText;
        internal System.Windows.Controls.Grid RootGrid;
        private bool _contentLoaded;
        
        public DeviceStatusPage() {
            this.InitializeComponent();
            
            var host = System.Net.Dns.GetHostName();
            this.HostNameText.Text = host;
        }

        public VpnDevice Device {
            get {
                return this.device;
            }
            set {
                this.device = value;
                this.device.serialCtrl.PropertyChanged += (x, y) => {
                    switch (y.PropertyName) {
                        case "SerialStatus":
                            this.StatusText.Dispatcher.BeginInvoke(new System.Action(this.UpdateSerialStatus), new object[0]);
                            break;
                    }
                };
                this.device.PropertyChanged += (x, y) => {
                    switch (y.PropertyName) {
                        case "gmv":
                            this.RefreshLink();
                            break;
                        case "FlashStep":
                            this.LatencyText.Dispatcher.BeginInvoke(new System.Action(this.UpdateConnectingProgress), new object[0]);
                            break;
                    }
                };
                this.device.vpnInitiator.PropertyChanged += (x, y) => {
                    switch (y.PropertyName) {
                        case "fpj":
                            this.LatencyText.Dispatcher.BeginInvoke(new System.Action(this.RefreshFlashingBox), new object[0]);
                            break;
                    }
                };
                RefreshLink();
            }
        }

        private void RefreshLink()
        {
            this.LogSettingsButton.Dispatcher.BeginInvoke(new System.Action(this.RefreshSerialCoverVisibility));
        }

        private void RefreshSerialIndicator()
        {
            if (device.IsDeviceConnected)
            {
                if (device.RoundTripTime <= 100 && device.vpnInitiator.vpnStatus == Vpn.VpnState.Connected)
                {
                    LatencyText.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 153, 0));
                    return;
                }
                if (device.RoundTripTime <= 200)
                    LatencyText.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 168, 0));
                else
                    LatencyText.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 0, 0));
            }
            else
            {
                LatencyText.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 0, 0));
            }
        }

        private void UpdateSerialStatus() {
            if (device.serialCtrl.SerialStatus == SerialStatus.OPENED)
            {
                this.StatusText.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 153, 0));
            }
            else
            {
                this.StatusText.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(85, 85, 85));
            }
            RefreshLink();
        }

        private void RefreshSerialCoverVisibility()
        {
            if (!device.IsPro)
            {
                LogSettingsButton.Visibility = System.Windows.Visibility.Collapsed;
                DetailText.Visibility = System.Windows.Visibility.Visible;
                UdpProgressBar.Visibility = System.Windows.Visibility.Collapsed;
                TcpProgressBar.Visibility = System.Windows.Visibility.Collapsed;
                ConnectingCanvas.Visibility = System.Windows.Visibility.Collapsed;
                ConnectedCanvas.Visibility = System.Windows.Visibility.Collapsed;
                IndicatorRect.Visibility = System.Windows.Visibility.Collapsed;
                ConnectingText.Visibility = System.Windows.Visibility.Collapsed;
                return;
            }

            DetailText.Visibility = System.Windows.Visibility.Collapsed;
            if (device.vpnInitiator.vpnStatus != Vpn.VpnState.Connected && !device.vpnInitiator.fpj)
            {
                LogSettingsButton.Visibility = System.Windows.Visibility.Collapsed;
                ConnectingText.Visibility = System.Windows.Visibility.Visible;
                UdpProgressBar.Visibility = System.Windows.Visibility.Collapsed;
                TcpProgressBar.Visibility = System.Windows.Visibility.Collapsed;
                ConnectingCanvas.Visibility = System.Windows.Visibility.Collapsed;
                ConnectedCanvas.Visibility = System.Windows.Visibility.Collapsed;
                IndicatorRect.Visibility = System.Windows.Visibility.Collapsed;
                if (device.serialCtrl.SerialStatus != SerialStatus.CLOSED)
                {
                    device.serialCtrl.__nf6277104547aeed7d9125086(false);
                }
            }
            else
            {
                LogSettingsButton.Visibility = System.Windows.Visibility.Visible;
                ConnectingText.Visibility = System.Windows.Visibility.Collapsed;
                if (device.serialCtrl.SerialStatus == SerialStatus.OPENED)
                {
                    if (device.vpnInitiator.IsUDPConnected)
                        UdpProgressBar.Visibility = System.Windows.Visibility.Visible;
                    else
                        TcpProgressBar.Visibility = System.Windows.Visibility.Visible;
                    ConnectingCanvas.Visibility = System.Windows.Visibility.Visible;
                    ConnectedCanvas.Visibility = System.Windows.Visibility.Visible;
                    IndicatorRect.Visibility = System.Windows.Visibility.Visible;
                    return;
                }
                UdpProgressBar.Visibility = System.Windows.Visibility.Collapsed;
                TcpProgressBar.Visibility = System.Windows.Visibility.Collapsed;
                ConnectingCanvas.Visibility = System.Windows.Visibility.Collapsed;
                ConnectedCanvas.Visibility = System.Windows.Visibility.Collapsed;
                IndicatorRect.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        private void UpdateConnectingProgress()
        {
            RefreshSerialIndicator();
        }

        private void RefreshFlashingBox()
        {
            RefreshLink();
        }

        private void btnSetParameter_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (device.serialCtrl == null)
            {
                return;
            }
            ConfigRecorder.cqs().crc(AdminAudit.Resources.arg(253024939), device.serialCtrl.PhysicalPort);
            var controller = device.serialCtrl as SerialController;
            if (controller == null)
            {
                return;
            }
            ConfigRecorder.cqs().crc(AdminAudit.Resources.arg(253024841), controller.VirtualPort);
            ConfigRecorder.cqs().crc(AdminAudit.Resources.arg(253024876), controller.Telnet.ToString());
            ConfigRecorder.cqs().crc(AdminAudit.Resources.arg(253024787), ((int)controller.Encapsulation).ToString());
            ConfigRecorder.cqs().crc(AdminAudit.Resources.arg(253024783), controller.StrictedBaudRate ? AdminAudit.Resources.arg(253003884) : AdminAudit.Resources.arg(253003876));
            ConfigRecorder.cqs().crc(AdminAudit.Resources.arg(253024807), controller.NagleAlgorithm ? AdminAudit.Resources.arg(253003884) : AdminAudit.Resources.arg(253003876));
            ConfigRecorder.cqs().crc(AdminAudit.Resources.arg(253025245), controller.BaudRate.ToString());
            ConfigRecorder.cqs().crc(AdminAudit.Resources.arg(253025218), controller.DataBits.ToString());
            ConfigRecorder.cqs().crc(AdminAudit.Resources.arg(253025267), controller.Parity.ToString());
            ConfigRecorder.cqs().crc(AdminAudit.Resources.arg(253025254), controller.StopBits.ToString());
            ConfigRecorder.cqs().crc(AdminAudit.Resources.arg(253025175), controller.FlowControl.ToString());
            ConfigRecorder.cqs().cre();
        }

        public void OnFragmentNavigation(FirstFloor.ModernUI.Windows.Navigation.FragmentNavigationEventArgs e)
        {
        }
        
        public void OnNavigatedFrom(FirstFloor.ModernUI.Windows.Navigation.NavigationEventArgs e)
        {
        }

        public void OnNavigatedTo(FirstFloor.ModernUI.Windows.Navigation.NavigationEventArgs e)
        {
            if (Device.gmv >= Limits.ecd)
            {
                Device.grw();
            }
        }
        
        public void OnNavigatingFrom(FirstFloor.ModernUI.Windows.Navigation.NavigatingCancelEventArgs e)
        {
        }

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/ControlCenter;component/homeview.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\HomeView.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
                this.IndicatorRect = ((System.Windows.Shapes.Rectangle)(target));
                return;
            case 2:
                this.ConnectingCanvas = ((System.Windows.Controls.Canvas)(target));
                return;
            case 3:
                this.ConnectedCanvas = ((System.Windows.Controls.Canvas)(target));
                return;
            case 4:
                this.StatusText = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 5:
                this.DetailText = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 6:
                this.ConnectingText = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 7:
                this.LogSettingsButton = ((System.Windows.Controls.Button)(target));
                
                #line 97 "..\..\..\HomeView.xaml"
                this.LogSettingsButton.Click += new System.Windows.RoutedEventHandler(this.btnSetParameter_Click);
                
                #line default
                #line hidden
                return;
            case 8:
                this.HeaderText = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 9:
                this.HostNameText = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 10:
                this.TcpProgressBar = ((System.Windows.Controls.ProgressBar)(target));
                return;
            case 11:
                this.UdpProgressBar = ((System.Windows.Controls.ProgressBar)(target));
                return;
            case 12:
                this.LatencyText = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 13:
                this.RootGrid = ((System.Windows.Controls.Grid)(target));
                return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591

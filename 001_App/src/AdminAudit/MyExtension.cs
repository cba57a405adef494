#pragma warning disable 1591

namespace AdminAudit {
    
    
    /// <summary>
    /// Lazily created shared service instances
    /// </summary>
    internal static class SharedServices {
        
        static ProfileStore _Profiles;
        
        static LogWriter _Logs;
        
        static ConnectionManager _Connections;
        
        static DeviceScanner _Scanner;
        
        static DiagnosticsService _Diagnostics;
        
        static UpdateChecker _Updates;
        
        static ProfileLoader _Loader;

        static TelemetryClient _Telemetry;

        static NotificationHub _Notifications;
        
        public static ProfileStore Profiles {
            get {
                if ((_Profiles == null)) {
                    _Profiles = new ProfileStore();
                }
                return _Profiles;
            }
        }
        
        public static LogWriter Logs {
            get {
                if ((_Logs == null)) {
                    _Logs = new LogWriter();
                }
                return _Logs;
            }
        }

        public static ConnectionManager Connections {
            get {
                if ((_Connections == null)) {
                    _Connections = new ConnectionManager();
                }
                return _Connections;
            }
        }
        
        public static DeviceScanner Scanner {
            get {
                if ((_Scanner == null)) {
                    _Scanner = new DeviceScanner();
                }
                return _Scanner;
            }
        }

        public static DiagnosticsService GetDiagnostics() {
            if ((_Diagnostics == null)) {
                _Diagnostics = new DiagnosticsService();
            }
            return _Diagnostics;
        }
        
        public static UpdateChecker Updates {
            get {
                if ((_Updates == null)) {
                    _Updates = new UpdateChecker();
                }
                return _Updates;
            }
        }

        public static ProfileLoader Loader
        {
            get
            {
                if ((_Loader == null))
                {
                    _Loader = new ProfileLoader();
                }
                return _Loader;
            }
        }

        public static TelemetryClient Telemetry
        {
            get
            {
                if ((_Telemetry == null))
                {
                    _Telemetry = new TelemetryClient();
                }
                return _Telemetry;
            }
        }

        public static NotificationHub Notifications
        {
            get
            {
                if ((_Notifications == null))
                {
                    _Notifications = new NotificationHub();
                }
                return _Notifications;
            }
        }
    }
    
    /// <summary>
    /// Dialog for selecting items from a list
    /// </summary>
    internal sealed class ItemSelectionDialog : FirstFloor.ModernUI.Windows.Controls.ModernDialog, System.Windows.Markup.IComponentConnector {
        
        internal System.Windows.Controls.Border ContentBorder;
        
        internal System.Windows.Controls.ListBox ItemList;
        
        internal System.Windows.Controls.ProgressBar BusyProgressBar;
        
        bool _contentLoaded;
        
        public ItemSelectionDialog() {
            this.InitializeComponent();
            var buttons = new System.Collections.Generic.List<System.Windows.Controls.Button>();
            buttons.Add(this.OkButton);
            buttons.Add(this.CancelButton);
            this.Buttons = buttons;
            this.OkButton.IsEnabled = false;
        }
        
        public void SetListReady(bool ready) {
            this.BusyProgressBar.Visibility = ready ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            this.ContentBorder.Visibility = ready ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }
        
        public System.Windows.Controls.ListBox GetItemList() {
            return this.ItemList;
        }
        
        private void ItemList_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            this.OkButton.IsEnabled = this.ItemList.SelectedItems.Count > 0;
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
            System.Uri resourceLocater = new System.Uri("/ControlCenter;component/mywindow.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\MyWindow.xaml"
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
                this.ContentBorder = ((System.Windows.Controls.Border)(target));
                return;
            case 2:
                this.ItemList = ((System.Windows.Controls.ListBox)(target));
                this.ItemList.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.ItemList_SelectionChanged);
                return;
            case 3:
                this.BusyProgressBar = ((System.Windows.Controls.ProgressBar)(target));
                return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591

namespace App {
    #pragma warning disable 1591
    
    internal sealed class ControlCenterApp : System.Windows.Application {
        
        private static ServerMessageHandler _manager;
        private static ShellWindow _shellWindow;
        public static MainWindow ActiveMainView;
        
        private bool _contentLoaded;
        
        public ControlCenterApp() {
            this.ApplyLanguage();

            global::System.AppDomain.CurrentDomain.UnhandledException += ControlCenterApp.HandleUnhandledException;

            global::System.Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            string sVersion = string.Format(StringResources.inz(-2001912958), version.Major, version.Minor, version.Build);

            ErrorReporter.hna(StringResources.inz(-2001912944) + sVersion + StringResources.inz(-2001912918));

            AppSettings.biu().bji();

            ServiceHost.gli().glk();

            BootLoader.dze();
        }
        
        /// <summary>
        /// The name of the current application.
        /// </summary>
        public static readonly string ControlCenterTitle = LocalizationResources.AppResources.ControlCenterName;
        
        public static ServerMessageHandler Manager {
            get {
                return ControlCenterApp._manager;
            }
            set {
                ControlCenterApp._manager = value;
            }
        }
        
        public static ShellWindow GetShellWindow() {
            return ControlCenterApp._shellWindow;
        }
        
        public static void SetShellWindow(ShellWindow value) {
            ControlCenterApp._shellWindow = value;
        }
        
        private void HandleSessionEnding(object sender, global::System.Windows.SessionEndingCancelEventArgs e) {
            ControlCenterApp.ActiveMainView?.ForceClose();

            e.Cancel = false;
        }
        
        private void TextBoxPreviewMouseDown(object sender, global::System.Windows.RoutedEventArgs e) {
            global::System.Windows.Controls.TextBox o = sender as global::System.Windows.Controls.TextBox;
            if (!o.IsFocused) {
                o.Focus();
                o.SelectAll();
                e.Handled = true;
            }
        }
        
        private void PasswordBoxGotFocus(object sender, global::System.Windows.RoutedEventArgs e) {
            (sender as global::System.Windows.Controls.PasswordBox).SelectAll();
        }
        
        private void PasswordBoxPreviewMouseDown(object sender, global::System.Windows.RoutedEventArgs e) {
            global::System.Windows.Controls.PasswordBox o = sender as global::System.Windows.Controls.PasswordBox;
            if (!o.IsFocused) {
                o.Focus();
                o.SelectAll();
                e.Handled = true;
            }
        }

        protected override void OnStartup(global::System.Windows.StartupEventArgs e) {
            base.OnStartup(e);

            if (AppSettings.biu().bjd(StringResources.inz(-2001912901), 0) == 0) {
                if (ApplicationHost.glc(AppEnvironment.cgh)) {
                    Shutdown(1);
                }
            }

            ApplicationHost.gla(delegate(object sender, global::System.Windows.StartupEventArgs args) {
                ControlCenterApp.ActiveMainView.BringToFront();
            });
           
            global::System.Windows.EventManager.RegisterClassHandler(typeof(global::System.Windows.Controls.TextBox), 
                                                                     global::System.Windows.UIElement.GotFocusEvent, 
                                                                     new global::System.Windows.RoutedEventHandler(delegate(object sender, global::System.Windows.RoutedEventArgs args) { (sender as global::System.Windows.Controls.TextBox).SelectAll(); }));
            global::System.Windows.EventManager.RegisterClassHandler(typeof(global::System.Windows.Controls.TextBox), 
                                                                     global::System.Windows.UIElement.PreviewMouseDownEvent, 
                                                                     new global::System.Windows.RoutedEventHandler(this.TextBoxPreviewMouseDown));
            global::System.Windows.EventManager.RegisterClassHandler(typeof(global::System.Windows.Controls.PasswordBox), 
                                                                     global::System.Windows.UIElement.GotFocusEvent, 
                                                                     new global::System.Windows.RoutedEventHandler(this.PasswordBoxGotFocus));
            global::System.Windows.EventManager.RegisterClassHandler(typeof(global::System.Windows.Controls.PasswordBox), 
                                                                     global::System.Windows.UIElement.PreviewMouseDownEvent, 
                                                                     new global::System.Windows.RoutedEventHandler(this.PasswordBoxPreviewMouseDown));
        }

        [global::System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions, global::System.Security.SecurityCritical]
        private static void HandleUnhandledException(object sender, global::System.UnhandledExceptionEventArgs e) {
            ErrorReporter.hne((global::System.Exception)e.ExceptionObject);
        }
        
        private void ApplyLanguage() {
            string language = AppSettings.biu().bje(StringResources.inz(-2001927695), StringResources.inz(-2001927934));
            ErrorReporter.hmw(AppSettings.biu().bja(), StringResources.inz(-2001912879), language);
        }

        protected override void OnExit(global::System.Windows.ExitEventArgs e) {
            ApplicationHost.gld();

            base.OnExit(e);
        }

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeApplication() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            this.Startup += new global::System.Windows.StartupEventHandler(delegate(object sender, global::System.Windows.StartupEventArgs args) {
                var loginLoader = new {
                    Shell = new MainWindow(),
                    Splash = new SplashWindow()
                };
                this.Dispatcher.BeginInvoke(new global::System.Action(async delegate()
                {
                    await global::System.Threading.Tasks.Task.Delay(3000);
                    loginLoader.Splash.Close();
                    ((global::System.Windows.Window)loginLoader.Shell).Show();
                }));
                loginLoader.Splash.ShowDialog();
            });
            this.SessionEnding += new global::System.Windows.SessionEndingCancelEventHandler(this.HandleSessionEnding);
            System.Uri resourceLocater = new System.Uri(StringResources.inz(-2001912851), System.UriKind.Relative);
            
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }
        
        /// <summary>
        /// The Main Entry Point
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.STAThreadAttribute()]
        public static void Main() {
            global::App.ControlCenterApp app = new global::App.ControlCenterApp();
            app.InitializeApplication();

            int exitCode = app.Run();
        }
    }

    /// <summary>
    /// Convert a value. 
    /// </summary>
    [global::System.Windows.Data.ValueConversion(typeof(FlowControl), typeof(int))]
    internal sealed class FlowControlConverter : global::System.Windows.Data.IValueConverter {
        /// <summary> 
        /// Converts a value.  
        /// </summary> 
        /// <param name="value"> 
        /// The value produced by the binding source. 
        /// </param> 
        /// <param name="targetType"> 
        /// The type of the binding target property. 
        /// </param> 
        /// <param name="parameter"> 
        /// The converter parameter to use. 
        /// </param> 
        /// <param name="culture"> 
        /// The culture to use in the converter. 
        /// </param> 
        /// <returns> 
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns> 
        public object Convert(object value, global::System.Type targetType, object parameter, global::System.Globalization.CultureInfo culture) {
            FlowControl flowControl = (FlowControl)value;
            
            switch (flowControl) {
                case FlowControl.None:
                    return 0;
                case FlowControl.XonXoff:
                    return 1;
                case FlowControl.Hardware:
                    return 2;
            }
            
            throw new global::System.ArgumentException(StringResources.inz(-2001880872));
        }
        
        /// <summary> 
        /// Converts a value.  
        /// </summary> 
        /// <param name="value"> 
        /// The value that is produced by the binding target.
        /// </param> 
        /// <param name="targetType"> 
        /// The type to convert to. 
        /// </param> 
        /// <param name="parameter"> 
        /// The converter parameter to use. 
        /// </param> 
        /// <param name="culture"> 
        /// The culture to use in the converter. 
        /// </param> 
        /// <returns> 
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns> 
        public object ConvertBack(object value, global::System.Type targetType, object parameter, global::System.Globalization.CultureInfo culture) 
        {
            int iFlowControl = (int)value;

            switch (iFlowControl)
            {
                case 0:
                    return FlowControl.None;
                case 1:
                    return FlowControl.XonXoff;
                case 2:
                    return FlowControl.Hardware;
            }            

            return System.Windows.DependencyProperty.UnsetValue;
        }
    }
}

using System.Windows;
using System;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Windows.Controls;

namespace App.Views
{
    internal sealed partial class StartupApp : System.Windows.Application
    {
        #region Fields

        public static readonly string AppTitle = LocalizationResources.AppResources.ControlCenterName;
        public static MainViewModel Manager { get; set; }
        private static SessionState sessionState;
        public static MainWindow MainWindowInstance;
        private bool contentLoaded = false;

        #endregion
        public StartupApp()
        {
            SaveDesktopDimensions();

            // register exception handler
            AppDomain.CurrentDomain.UnhandledException += HandleGlobalException;

            //Initialize Singletons
            System.Version ver = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            string log = string.Format("Control Center: {0}.{1}.{2}", ver.Major, ver.Minor, ver.Build);
            Logger.Info("Session start " + log + " by Dralevel");

            SettingsStore.GetInstance().Load();
            AppEnvironment.GetInstance().Initialize();
            DiagnosticsService.Initialize();
        }

        #region Methods
        public static SessionState GetSessionState()
        {
            return sessionState;
        }

        public static void SetSessionState(SessionState state)
        {
            sessionState = state;
        }

        void OnAppStartup(object sender, StartupEventArgs args)
        {
            LoginDisplayContext context = new LoginDisplayContext();
            context.MainWindow = new MainWindow();
            context.LoginDialog = new LoginWindow();
            Dispatcher.BeginInvoke(new Action(context.ShowMainAfterDelay));
            context.LoginDialog.ShowDialog();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            if (SettingsStore.GetInstance().GetInt("Advanced", 0) == 0)
            {
                if (SingleInstanceHelper.IsAlreadyRunning(AppIdentity.InstanceKey))
                {
                    this.Shutdown(1);
                }
            }
            SingleInstanceHelper.AddStartupHandler(new StartupEventHandler((s, k) =>
                {
                    MainWindowInstance.ShowControlCenter(); //Open Control Center after App startup completed
                }));
            EventManager.RegisterClassHandler(typeof(TextBox), UIElement.GotFocusEvent, new RoutedEventHandler((sender, args) => ((TextBox)sender).SelectAll()));
            EventManager.RegisterClassHandler(typeof(TextBox), UIElement.PreviewMouseDownEvent, new RoutedEventHandler((sender, args) =>
            {
                TextBox txtbx;
                TextBox candidate;
                if ((candidate = sender as TextBox) != null)
                {
                    if ((txtbx = candidate) != null)
                    {
                        if (txtbx.IsFocused == false)
                        {
                            txtbx.Focus();
                            txtbx.SelectAll();
                            args.Handled = true;
                        }
                    }
                }
            }));
            EventManager.RegisterClassHandler(typeof(PasswordBox), UIElement.GotFocusEvent, new RoutedEventHandler((s, k) => ((PasswordBox)s).SelectAll()));
            EventManager.RegisterClassHandler(typeof(PasswordBox), UIElement.PreviewMouseDownEvent, new RoutedEventHandler((sender, args) =>
            {
                PasswordBox pasbx;
                PasswordBox candidate;
                if ((candidate = sender as PasswordBox) != null)
                {
                    if ((pasbx = candidate) != null)
                    {
                        if (pasbx.IsFocused == false)
                        {
                            pasbx.Focus();
                            pasbx.SelectAll();
                            args.Handled = true;
                        }
                    }
                }
            }));
        }

        [SecurityCritical]
        [HandleProcessCorruptedStateExceptions]
        static void HandleGlobalException(object sender, UnhandledExceptionEventArgs e)
        {
            Logger.Error(e.ExceptionObject as Exception);
        }

        /// <summary>Saves the DesktopDimensions.</summary>
        private void SaveDesktopDimensions()
        {
            string str = SettingsStore.GetInstance().GetString("User", "Resolution");
            Logger.WriteValue(SettingsStore.GetInstance().GetFilePath(), "DesktopDimensions", str);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            SingleInstanceHelper.Cleanup(); //Destroy Resources

            base.OnExit(e);
        }
        #endregion

        #region InitializeComponents
        /// <summary>
        /// Initialize Application.
        /// </summary>
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent()
        {
            if (contentLoaded)
            {
                return;
            }
            contentLoaded = true;
            this.Startup += new System.Windows.StartupEventHandler(this.OnAppStartup);
            this.SessionEnding += (s, k) =>
                {
                    MainWindowInstance?.HandleSessionEnding();
                    k.Cancel = false;
                };
            System.Uri resourceLocater = new System.Uri("/ControlCenter;component/Base/dje_q9ETR7REVPSLFDHSW63HJDZVY9B49F4X8X4H2WRADJJQYY6N4L2" +
                    "CA_ejd.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        /// <summary>
        /// Starts up the application with the right settings.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [STAThread()]
        public static void Main()
        {
            StartupApp app = new StartupApp();
            app.InitializeComponent();
            app.Run();
        }

        #endregion
    }
}

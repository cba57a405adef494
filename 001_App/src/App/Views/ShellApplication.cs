using System;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace App.Views
{
    internal sealed class ShellApplication : Application
    {
        private static DeviceManager _Manager;
        private static HttpApiClient _Configuration;
        public static ControlCenterView shellWindow;
        private bool _contentLoaded;

        public ShellApplication()
        {
            LogMachineGuid();

            /* on load: set an event handler for a crash try to log it in local log */
            AppDomain.CurrentDomain.UnhandledException += App_UnhandledException;

            /* Log the app version: */
            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            string versionText
                = string.Format(LocalizationResources.AppResources.VersionStringFormat, 
                version.Major, version.Minor, version.Build);

            Logger.WriteLine(LocalizationResources.AppResources.ControlCenterName + versionText + LocalizationResources.AppResources.Started);

            AppSettings.GetInstance().MigrateSettingsFromOldLocationToNewLocation();
            LocalStore.GetInstance().EnsureLoaded();

            SerialPortConfig.ClearVirtualPorts();
        }

        public static readonly string AppTitle = LocalizationResources.AppResources.ControlCenterName;

        /// <summary>
        /// The shell window (MainApplication.MainWindow), not WPF's instance property of the same name.
        /// </summary>
        public static new MainWindow MainWindow => shellWindow;

        /// <summary>
        /// The program's message boxes (005's MessageBoxes). The input prompt is the main window's.
        /// </summary>
        internal abstract class Messages : MessageBoxes
        {
            public static bool ShowInputDialog(string title, string message, ref string resultString) => shellWindow.PromptForInput(title, message, ref resultString);
        }

        internal abstract class MessageBoxHelper : MessageBoxes
        {
        }

        // Singleton Instance:
        public static DeviceManager Manager
        {
            get
            {
                return _Manager;
            }
            set
            {
                _Manager = value;
            }
        }

        public static HttpApiClient GetConfiguration()
        {
            return _Configuration;
        }

        public static void SetConfiguration(HttpApiClient configuration)
        {
            _Configuration = configuration;
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            if (AppSettings.GetInstance().ReadIntSetting(CheckSettingsStrings.UseSilentMode, 0) == 0)
            {
                if (ApplicationLifecycle.IsAnotherInstanceRunning(AppDispatcher.InstanceKey))
                {
                    Shutdown(1);
                }
            }

            ApplicationLifecycle.RegisterActivationHandler((sender, args) => shellWindow.RestoreWindow());

            /* Register TextBox focus event. */
            EventManager.RegisterClassHandler(typeof(TextBox), TextBox.GotFocusEvent,
                new RoutedEventHandler(TextBox_GotFocus));

            /* Register TextBox mouse down event. */
            EventManager.RegisterClassHandler(typeof(TextBox), TextBox.PreviewMouseDownEvent,
                new RoutedEventHandler(TextBox_PreviewMouseDown));

            /* Register PasswordBox focus event. */
            EventManager.RegisterClassHandler(typeof(PasswordBox), PasswordBox.GotFocusEvent,
                new RoutedEventHandler(delegate(object sender, RoutedEventArgs args) { (sender as PasswordBox).SelectAll(); })); /* select all content in textbox on focus. */

            /* Register PasswordBox mouse down event. */
            EventManager.RegisterClassHandler(typeof(PasswordBox), PasswordBox.PreviewMouseDownEvent,
                new RoutedEventHandler(PasswordBox_PreviewMouseDown));

            /* Load the Control Center: */
            ControlCenterView mainView = new ControlCenterView();
            LogoWindow startupDialog = new LogoWindow();

            /* Begin splash process. */
            this.Dispatcher.InvokeAsync(async delegate
            {
                await Task.Delay(3000); /* switch to main Window after displaying the splash window for 3 seconds. */
                mainView.Show();
                startupDialog.Close(); /* close splash window. */
            });

            /* Open splash window while logic runs. */
            startupDialog.ShowDialog();
        }

        void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            ((TextBox)sender).SelectAll(); /* select all content in textbox on focus. */
        }

        void TextBox_PreviewMouseDown(object sender, RoutedEventArgs e)
        {
            var tb = sender as TextBox;
            if (!tb.IsFocused)
            {
                tb.Focus();
                tb.SelectAll();
                e.Handled = true;
            }
        }

        void PasswordBox_PreviewMouseDown(object sender, RoutedEventArgs e)
        {
            var pb = sender as PasswordBox;
            if (!pb.IsFocused)
            {
                pb.Focus();
                pb.SelectAll();
                e.Handled = true;
            }
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        [System.Security.SecurityCritical]
        private static void App_UnhandledException(object dummy, UnhandledExceptionEventArgs Param)
        {
            Logger.WriteUnknownExceptionToLocalLog((Exception)Param.ExceptionObject);
        }

        private void LogMachineGuid()
        {
            string machineGuid
                = AppSettings.GetInstance().ReadSetting(SettingsString.WireLessGUIDKey, SettingsString.WireLessGUIDDefault);
            Logger.WriteMachineGUIDToLocalLog(AppSettings.GetInstance().GetVersion(), LocalizationResources.AppResources.MachineGuid, machineGuid);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            ApplicationLifecycle.Release();
            base.OnExit(e);
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeShellComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            this.SessionEnding += new System.Windows.SessionEndingCancelEventHandler((object sender, SessionEndingCancelEventArgs args) =>
            {
                if (shellWindow != null)
                {
                    shellWindow.ForceClose();
                }

                args.Cancel = true;
            });
            System.Uri resourceLocater = new System.Uri("/ControlCenter;component/app.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [System.STAThreadAttribute()]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public static void Main()
        {
            ShellApplication app = new ShellApplication();
            app.InitializeShellComponent();
            app.Run();
        }
    }
}

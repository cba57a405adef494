using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Resources;
using System.Runtime.ExceptionServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace App.Network
{
    internal sealed class AppStartup : Application, IStartupHook
    {
        public AppStartup()
        {
            InitializeLogging();
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            string text = string.Format(StringDecoder.eai(-1160711282), version.Major, version.Minor, version.Build);
            Logger.bie(StringDecoder.eai(-1160711268) + text + StringDecoder.eai(-1160711316));
        }

        public void ActivateMainWindow()
        {
            MainWindowInstance.RequestActivate();
        }

        public Window GetMainWindow()
        {
            return MainWindowInstance;
        }

        private void App_Startup(object sender, StartupEventArgs e)
        {
            AppStartup.StartupState state = new AppStartup.StartupState();
            startupGuard = new StartupGuard(this);
            if (!startupGuard.__n60e1c4ab76636a5b55348400(StringDecoder.eai(-1160711297)))
            {
                Shutdown(1);
                return;
            }
            state.mainWindow = new MainWindow();
            base.Dispatcher.BeginInvoke(new Action(state.ShowWindow), new object[0]);
        }

        [HandleProcessCorruptedStateExceptions]
        [System.Security.SecurityCritical]
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Logger.bii((Exception)e.ExceptionObject);
        }

        private void InitializeLogging()
        {
            string text = EnvironmentInfo.dqs().drc(StringDecoder.eai(-1160717198), StringDecoder.eai(-1160717243));
            Logger.bia(EnvironmentInfo.dqs().dqy(), StringDecoder.eai(-1160711392), text);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeApp()
        {
            if (contentLoaded)
            {
                return;
            }
            contentLoaded = true;
            base.Startup += App_Startup;
            Application.LoadComponent(this, new Uri(StringDecoder.eai(-1160711373), UriKind.Relative));
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [STAThread]
        public static void Main()
        {
            AppStartup app = new AppStartup();
            app.InitializeApp();
            app.Run();
        }

        public static MainWindow MainWindowInstance;

        private StartupGuard startupGuard;

        private bool contentLoaded;

        private sealed class StartupState
        {
            internal void ShowWindow()
            {
                mainWindow.Show();
            }

            public MainWindow mainWindow;
        }
    }
}

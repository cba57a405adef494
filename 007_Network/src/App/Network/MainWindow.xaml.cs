using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Windows;

namespace App.Network
{
    public sealed partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            Window.StyleProperty.OverrideMetadata(typeof(Window), new FrameworkPropertyMetadata
            {
                DefaultValue = FindResource(typeof(Window))
            });
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            AppStartup.MainWindowInstance = this;
            DispatcherHelper.bat(base.Dispatcher);
            viewModel = new ProxySettingsViewModel();
            base.DataContext = viewModel;
        }

        public void RequestActivate()
        {
            base.Dispatcher.BeginInvoke(new Action(ActivateWindow), new object[0]);
        }

        private void MainWindow_SourceInitialized(object sender, EventArgs e)
        {
            WindowHelper.cts((Window)sender);
        }

        private void dje_zDVEDWAV9UKC7M2AZGXRR5STBMKBQ_ejd(object sender, EventArgs e)
        {
            Close();
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        internal Delegate CreateHandler(Type delegateType, string handler)
        {
            return Delegate.CreateDelegate(delegateType, this, handler);
        }

        private void ActivateWindow()
        {
            if (base.WindowState == WindowState.Minimized || base.Visibility != Visibility.Visible)
            {
                Show();
                base.WindowState = WindowState.Normal;
            }
            Activate();
            Topmost = true;
            Topmost = false;
            base.Focus();
        }

        private ProxySettingsViewModel viewModel;
    }
}

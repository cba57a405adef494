using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Markup;

namespace App.Network
{
    public sealed class MainWindow : Window, IComponentConnector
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
        public void InitializeComponent()
        {
            if (contentLoaded)
            {
                return;
            }
            contentLoaded = true;
            Application.LoadComponent(this, new Uri(StringDecoder.eai(-1160711916), UriKind.Relative));
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        internal Delegate CreateHandler(Type delegateType, string handler)
        {
            return Delegate.CreateDelegate(delegateType, this, handler);
        }

        [DebuggerNonUserCode]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            if (connectionId != 1)
            {
                contentLoaded = true;
                return;
            }
            ((MainWindow)target).SourceInitialized += MainWindow_SourceInitialized;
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

        private bool contentLoaded;
    }
}

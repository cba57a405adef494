using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Timers;

namespace App.Views
{
    internal sealed class StartupWindow : Window, IComponentConnector
    {
        private System.Timers.Timer _hoverTimer;

        internal Grid RootGrid;

        internal Label HoverLabel;

        internal DeviceHost Host;

        private bool _contentLoaded;

        public StartupWindow()
        {
            _hoverTimer = new System.Timers.Timer();
            _hoverTimer.Elapsed += OnHoverTimerElapsed;
            _hoverTimer.Interval = 400.0;
            _hoverTimer.AutoReset = false;
            InitializeComponent();
            Host.loq.jrd.Tag = this;
            Host.loq.jrd.Height = new GridLength(0.0);
        }

        private void OnWindowClosing(object sender, CancelEventArgs e)
        {
            Host.Device.DeviceWindow.msd = null;
            Host.Device.DeviceWindow.Show();
        }

        private void OnHoverLabelMouseLeave(object sender, MouseEventArgs e)
        {
            _hoverTimer.Stop();
        }

        private void OnHoverTimerElapsed(object sender, ElapsedEventArgs e)
        {
            Host.Dispatcher.Invoke(new Action(ShowToolbarRow));
        }

        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (!_contentLoaded)
            {
                _contentLoaded = true;
                Uri resourceLocator = new Uri(StringResources.htg(-1781218432), UriKind.Relative);
                Application.LoadComponent(this, resourceLocator);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [DebuggerNonUserCode]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    ((StartupWindow)target).Closing += OnWindowClosing;
                    break;
                case 2:
                    RootGrid = (Grid)target;
                    break;
                case 3:
                    HoverLabel = (Label)target;
                    HoverLabel.MouseEnter += delegate
                    {
                        _hoverTimer.Start();
                    };
                    HoverLabel.MouseLeave += OnHoverLabelMouseLeave;
                    break;
                case 4:
                    Host = (DeviceHost)target;
                    break;
                default:
                    _contentLoaded = true;
                    break;
            }
        }

        private void ShowToolbarRow()
        {
            Host.loq.jrd.Height = new GridLength(40.0);
        }
    }
}

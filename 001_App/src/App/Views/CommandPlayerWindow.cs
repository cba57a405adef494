#pragma warning disable CS1591

namespace App.Views
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Timers;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Threading;
    using System.Windows.Markup;
    
    
    /// <summary>
    /// CommandPlayerWindow
    /// </summary>
    internal sealed partial class CommandPlayerWindow : System.Windows.Window
    {
        private System.Timers.Timer hoverTimer;
        
        public CommandPlayerWindow() {
            this.hoverTimer = new System.Timers.Timer();
            this.hoverTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.OnHoverTimerElapsed);
            this.hoverTimer.Interval = 400;
            this.hoverTimer.AutoReset = false;

            this.InitializeComponent();

            this.PanelHost.RemoteDisplayView.ControlRow.Tag = this;
            this.PanelHost.RemoteDisplayView.ControlRow.Height = new GridLength(0d);
        }

        #region Event Handlers

        private void OnHoverLabelMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.hoverTimer.Start();
        }

        private void OnHoverLabelMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.hoverTimer.Stop();
        }

        private void OnHoverTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            this.PanelHost.Dispatcher.Invoke(this.ShowControlRow);
        }

        #endregion
        
        private void OnWindowClosing(object sender, CancelEventArgs e)
        {
            this.PanelHost.Device.DeviceWindow.RemoteWindow = null;
            this.PanelHost.Device.DeviceWindow.Show();
        }

        private void ShowControlRow()
        {
            this.PanelHost.RemoteDisplayView.ControlRow.Height = new GridLength(40);
        }
    }
}

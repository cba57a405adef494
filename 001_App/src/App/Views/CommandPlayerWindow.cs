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
    internal sealed class CommandPlayerWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector
    {
        private System.Timers.Timer hoverTimer;
        
        internal System.Windows.Controls.Grid ContentGrid;
        
        internal System.Windows.Controls.Label HoverLabel;
        
        internal DevicePage PanelHost;
        
        private bool contentLoaded;
        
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
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (this.contentLoaded) {
                return;
            }
            this.contentLoaded = true;
            System.Uri resourceLocater = new System.Uri(StringTable.Get(739819919), System.UriKind.Relative);
            
            #line 1 "..\..\Devices\CommandPlayerWindow.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        /// <summary>
        /// Connect
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
                ((CommandPlayerWindow)(target)).Closing += new System.ComponentModel.CancelEventHandler((object sender, CancelEventArgs e) => { this.PanelHost.Device.DeviceWindow.CommandPlayer = null; this.PanelHost.Device.DeviceWindow.Show(); });
                return;
            case 2:
                this.ContentGrid = ((System.Windows.Controls.Grid)(target));
                return;
            case 3:
                this.HoverLabel = ((System.Windows.Controls.Label)(target));
                this.HoverLabel.MouseEnter += new System.Windows.Input.MouseEventHandler(this.OnHoverLabelMouseEnter);
                this.HoverLabel.MouseLeave += new System.Windows.Input.MouseEventHandler(this.OnHoverLabelMouseLeave);
                return;
            case 4:
                this.PanelHost = ((DevicePage)(target));
                return;
            }
            this.contentLoaded = true;
        }

        private void ShowControlRow()
        {
            this.PanelHost.RemoteDisplayView.ControlRow.Height = new GridLength(40);
        }
    }
}

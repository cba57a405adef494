using System;
using System.Windows;
using System.Windows.Controls;

namespace App.Views
{
    /// <summary>
    /// The remote desktop page of the device window (DeviceWindow.RemoteView, and the PanelHost of the
    /// full-screen RemoteDisplayWindow): the device's remote display with a chat side panel that opens and
    /// closes beside it.
    /// </summary>
    internal sealed partial class DevicePage : UserControl
    {
        private DeviceModel device;
        private bool sidePanelExpanded;

        /// <summary>
        /// The width the side panel gets the first time it opens; later it reopens at the width the user
        /// left it.
        /// </summary>
        private double sidePanelWidth = 150;

        public DevicePage()
        {
            InitializeComponent();
            // The chat panel takes its mode in its constructor, so it is built here rather than in the
            // layout; its action button closes the side panel.
            SidePanel = new ChatPanel(false) { Visibility = Visibility.Collapsed };
            SidePanel.ButtonClicked += TogglePanel;
            SidePanelHost.Content = SidePanel;
        }

        /// <summary>
        /// Raised after each toggle of the side panel.
        /// </summary>
        public event Action LayoutChanged;

        public ChatPanel SidePanel { get; }

        /// <summary>
        /// The session shown. Its frames go to this page's display from now on.
        /// </summary>
        public DeviceModel Device
        {
            get { return device; }
            set
            {
                device = value;
                SidePanel.Device = value;
                if (value != null)
                    value.RemoteDisplay.DisplayHandler = new DeviceHandle(RemoteDisplayView.HandleDisplayUpdate);
                // Where the device allows chat, the display's expand button opens and closes the chat panel.
                if (value != null && value.DeviceInfo.IsRemoteAccessChat)
                    RemoteDisplayView.ExpandButtonPressed += TogglePanel;
            }
        }

        /// <summary>
        /// Opens or closes the side panel.
        /// </summary>
        public void TogglePanel()
        {
            sidePanelExpanded = !sidePanelExpanded;
            SidePanel.Visibility = sidePanelExpanded ? Visibility.Visible : Visibility.Collapsed;
            Splitter.Visibility = sidePanelExpanded ? Visibility.Visible : Visibility.Collapsed;

            if (sidePanelExpanded)
            {
                RightColumn.Width = new GridLength(sidePanelWidth, GridUnitType.Pixel);
            }
            else
            {
                sidePanelWidth = RightColumn.Width.Value;
                RightColumn.Width = new GridLength(0, GridUnitType.Pixel);
            }
            LeftColumn.Width = new GridLength(1, GridUnitType.Star);

            LayoutChanged?.Invoke();
        }
    }
}

namespace App.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// The shell's state page (MainWindow.statePanel, with the manager as its data context). MainView
    /// shows a device's state here: it calls ShowDevices, then selects the device in DevicesGrid and
    /// scrolls it into view.
    /// </summary>
    internal sealed partial class StatePanel : UserControl
    {
        public StatePanel()
        {
            InitializeComponent();
            StateTabs.SelectedIndex = AppSettings.GetInstance().Get<int>("StatePanelTab", 0);
        }

        /// <summary>Keeps the tab the user left open for the next start (MainWindow, when it closes).</summary>
        public void nfg()
        {
            AppSettings.GetInstance().SetValue("StatePanelTab", StateTabs.SelectedIndex.ToString());
        }

        /// <summary>Drops the selected device (the hub, at sign-out).</summary>
        public void Clear()
        {
            DevicesGrid.SelectedItem = null;
        }

        /// <summary>Brings the devices tab to the front.</summary>
        public void ShowDevices()
        {
            StateTabs.SelectedItem = DevicesTab;
        }
    }
}

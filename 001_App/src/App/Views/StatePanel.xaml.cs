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
        }

        /// <summary>Brings the devices tab to the front.</summary>
        public void ShowDevices()
        {
            StateTabs.SelectedItem = DevicesTab;
        }
    }
}

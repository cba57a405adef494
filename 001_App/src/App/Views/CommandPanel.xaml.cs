namespace App.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// The settings pane (MainWindow.settingsPanel), built with the manager, which is its data
    /// context.
    /// </summary>
    internal sealed partial class CommandPanel : UserControl
    {
        public CommandPanel(DeviceManager viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}

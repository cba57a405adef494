namespace App.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// An account page (MainWindow.exportPanel), two-factor sign-in. It shares its view model with
    /// DeviceDetailsPage and ViewModelPage, so the three show one state; the view model is its data
    /// context.
    /// </summary>
    internal sealed partial class DeviceOverviewPage : UserControl
    {
        public DeviceOverviewPage(AccountViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }

        /// <summary>Empties the account fields the three pages share (the hub, at sign-out).</summary>
        public void Reset()
        {
            ((AccountViewModel)DataContext).ClearAccountData();
        }
    }
}

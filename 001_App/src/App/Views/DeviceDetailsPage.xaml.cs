namespace App.Views
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// An account page (MainWindow.recordPanel): the user's personal data and the e-mail activation. It
    /// shares its view model with ViewModelPage and DeviceOverviewPage, so the three show one state; the
    /// view model is its data context. Each time it is shown it asks the server for the account; when it
    /// is left the refresh that waits for the e-mail activation stops.
    /// </summary>
    internal sealed partial class DeviceDetailsPage : UserControl
    {
        public DeviceDetailsPage(AccountViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            Loaded += delegate { viewModel.RefreshSession(); };
            Unloaded += delegate { viewModel.StopRefreshTimer(); };
        }

        public AccountViewModel GetViewModel()
        {
            return (AccountViewModel)DataContext;
        }

        /// <summary>Puts the edited fields back to the account as the server last sent it.</summary>
        private void OnRevertClick(object sender, RoutedEventArgs e)
        {
            GetViewModel().RevertPersonalInfo();
        }
    }
}

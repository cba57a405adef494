namespace App.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// An account page (MainWindow.recordPanel). It shares its view model with ViewModelPage and
    /// DeviceOverviewPage, so the three show one state; the view model is its data context.
    /// </summary>
    internal sealed partial class DeviceDetailsPage : UserControl
    {
        public DeviceDetailsPage(AccountViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }

        public AccountViewModel GetViewModel()
        {
            return (AccountViewModel)DataContext;
        }
    }
}

namespace App.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// An account page (MainWindow.reportPanel), the password change. It shares its view model with
    /// DeviceDetailsPage and DeviceOverviewPage, so the three show one state; the view model is its data
    /// context.
    /// </summary>
    internal sealed partial class ViewModelPage : UserControl
    {
        public ViewModelPage(AccountViewModel viewModel)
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

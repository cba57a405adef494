namespace App.Firewall
{
    using FirstFloor.ModernUI.Windows.Navigation;

    internal sealed partial class LogsPage : ViewBase
    {
        private LogsViewModel viewModel;

        public LogsPage(LogsViewModel viewModel)
        {
            this.viewModel = viewModel;
            this.InitializeComponent();
            base.DataContext = viewModel;
        }

        /// <summary>
        /// When disconnected, the cached domain properties are handled first; domain state is
        /// requested only while connected and with the administrator in the root folder, so
        /// otherwise the page shows whatever it already has.
        /// </summary>
        public override void OnNavigatedTo(NavigationEventArgs e)
        {
            if (MainApplication.Manager.ServerProtocol.IsDisconnected)
            {
                MainApplication.Manager.CurrentDomainProperties.fxw();
            }
            if (MainApplication.Manager.ServerProtocol.IsConnected && MainApplication.Manager.IsAdministratorInRootFolder)
            {
                MainApplication.Manager.RequestDomainState();
            }
        }
    }
}

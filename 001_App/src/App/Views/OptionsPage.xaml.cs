namespace App.Views
{
    using FirstFloor.ModernUI.Windows.Navigation;

    /// <summary>
    /// The domain's options page (MainWindow.detailPanel). It shares its view model with DomainPage, so
    /// both show one state.
    /// </summary>
    internal sealed partial class OptionsPage : PageBase
    {
        private DomainSettingsViewModel viewModel;

        public OptionsPage(DomainSettingsViewModel viewModel)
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
                MainApplication.Manager.CurrentDomainProperties.ResetLicenseState();
            }
            if (MainApplication.Manager.ServerProtocol.IsConnected && MainApplication.Manager.IsAdministratorInRootFolder)
            {
                MainApplication.Manager.RequestDomainState();
            }
        }
    }
}

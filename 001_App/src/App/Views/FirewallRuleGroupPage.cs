namespace App.Views
{
    sealed partial class FirewallRuleGroupPage : System.Windows.Controls.UserControl, FirstFloor.ModernUI.Windows.IContent
    {
        public FirewallRuleGroupPage()
        {
            this.InitializeComponent();
        }

        public void OnNavigatedTo(FirstFloor.ModernUI.Windows.Navigation.NavigationEventArgs e)
        {
            (this.DataContext as RemoteUsbViewModel).RequestPortList();
        }

        public void OnFragmentNavigation(FirstFloor.ModernUI.Windows.Navigation.FragmentNavigationEventArgs e) { }
        public void OnNavigatedFrom(FirstFloor.ModernUI.Windows.Navigation.NavigationEventArgs e) { }
        public void OnNavigatingFrom(FirstFloor.ModernUI.Windows.Navigation.NavigatingCancelEventArgs e) { }
    }
}

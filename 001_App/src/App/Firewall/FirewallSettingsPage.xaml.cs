using FirstFloor.ModernUI.Windows.Controls;
using FirstFloor.ModernUI.Windows.Navigation;
using System.Windows;
using System.Windows.Controls;

namespace App.Firewall
{
    /// <summary>
    /// FirewallSettingsPage.xaml 的交互逻辑
    /// </summary>
    internal sealed partial class RulePage : ViewBase
    {
        private RuleSetViewModel viewModel;

        public RulePage(RuleSetViewModel VM)
        {
            SetViewModel(VM);
            DataContext = GetViewModel();
            InitializeComponent();
        }
        public RuleSetViewModel GetViewModel() { return viewModel; }
        private void SetViewModel(RuleSetViewModel VM) { viewModel = VM; }
        public override void OnNavigatedTo(NavigationEventArgs e)
        {
            GetViewModel().gla();
        }
    }
}

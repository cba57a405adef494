/*
 * Start page that tells ShellApplication.Manager each time it is navigated to.
 */
using FirstFloor.ModernUI.Windows.Navigation;

namespace App.Views
{
    internal sealed partial class StartPage : PageBase
    {
        public StartPage()
        {
            InitializeComponent();
        }

        public override void OnNavigatedTo(NavigationEventArgs e)
        {
            ShellApplication.Manager.OnStartPageShown();
        }
    }
}

/*
 * Code-behind for the login page: it passes key presses and link clicks to application-level
 * objects and refreshes the view model whenever the page is navigated to.
 */
namespace Administration
{
    using System.CodeDom.Compiler;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Markup;

    /// <summary>
    /// Logon
    /// </summary>
    internal sealed partial class LoginPage : PageBase {
        
        public LoginPage() {
            // Loads the XAML markup. The named controls, such as DomainTextBox, exist only after
            // this call.
            this.InitializeComponent();
        }
        
        private void OnPasswordBoxKeyDown(object sender, System.Windows.Input.KeyEventArgs e) {
            // Only the Return key triggers the manager call; every other key is ignored.
            if ((e.Key == System.Windows.Input.Key.Return)) {
                MainApplication.Manager.lmc();
            }
        }
        
        private void OnActiveWindowLinkClick(object sender, System.Windows.RoutedEventArgs e) {
            MainApplication.ActiveWindow.mxx(true);
        }
        
        private void OnLoginDialogLinkClick(object sender, System.Windows.RoutedEventArgs e) {
            // Fills the request with the page's current domain and username text, then shows the
            // dialog modally. The call blocks until the dialog closes.
            LoginRequest request = new LoginRequest(new ClientInfo(MainApplication.GetConfigStore()));
            request.DomainName = this.DomainTextBox.Text;
            request.Username = this.UsernameTextBox.Text;
            LoginDialog dialog = new LoginDialog(request);
            dialog.ShowDialog();
        }

        public override void OnNavigatedTo(FirstFloor.ModernUI.Windows.Navigation.NavigationEventArgs e) {
            // Runs on every navigation to this page, so the news is refreshed each time it is
            // shown.
            this.ViewModel.RefreshNews();
        }
    }
}

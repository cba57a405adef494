/*
 * Handles the login page's events. One link calls AppHost.lru.mug(true). Another builds a
 * LoginRequest from the domain and user name fields and shows it in a modal SendRequestDialog.
 * Return in the password box calls AppHost.Manager.lbc, and navigating to the page calls
 * LogHost.khx.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using System.ServiceProcess;

namespace App.Views {
    using System.Windows;
    
    
    /// <summary>
    /// Interaction logic for LoginPage.xaml
    /// </summary>
    internal sealed partial class LoginPage : BasePage {

        public LoginPage() {
            this.InitializeComponent();
        }

        private void AlternativeLink_Click(object sender, System.Windows.RoutedEventArgs e) {
            AppHost.lru.mug(true);
        }

        private void SendRequestLink_Click(object sender, System.Windows.RoutedEventArgs e) {
            // Only the domain and user name are copied into the request, taken as typed.
            LoginRequest request = new LoginRequest(new UserProfile(AppHost.lrw()));
            request.DomainName = this.DomainInput.Text;
            request.Username = this.UsernameInput.Text;
            SendRequestDialog dialog = new SendRequestDialog(request);
            dialog.ShowDialog();
        }

        private void PasswordInput_KeyDown(object sender, System.Windows.Input.KeyEventArgs e) {
            // Only the Return key acts. Every other key passes through to the password box
            // unchanged.
            if (e.Key == System.Windows.Input.Key.Return) {
                AppHost.Manager.lbc();
            }
        }

        public override void OnNavigatedTo(FirstFloor.ModernUI.Windows.Navigation.NavigationEventArgs e) {
            this.LogHost.khx();
        }
    }
}

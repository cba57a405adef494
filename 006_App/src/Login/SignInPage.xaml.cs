using System;
using System.Windows;
using System.Windows.Controls;
using App.Network;

namespace LegacyRouterConfigurator.Login
{
    /// <summary>
    /// The cloud sign-in page, which SignInNavigator opens: it edits the session's account and server
    /// settings and signs in through TokenAcquirer (the identity provider of the program's settings, with
    /// the main window and the proxy of ServerOptionsProvider); on success the session signs in with the
    /// access token.
    /// </summary>
    internal sealed partial class SignInPage : UserControl
    {
        public SignInPage()
        {
            InitializeComponent();
            DataContext = AppDialogs.Session;
        }

        private void OnSignIn(object sender, RoutedEventArgs e)
        {
            SettingsViewModel session = AppDialogs.Session;
            session.UserPassword = PasswordInput.Password;
            Properties.Settings settings = Properties.Settings.GetInstance();
            AuthContext context = new AuthContext(settings.IdentityProviderUrl, settings.ClientId, session.UserName, session.Domain, session.UserPassword, session.CertificateDir);
            TokenAcquirer acquirer = new TokenAcquirer(context, AuthMode.Interactive, AppDialogs.MainWindow, new ServerOptionsProvider());
            acquirer.AddResultHandler(OnSignInCompleted);
            SignInButton.IsEnabled = false;
            StatusText.Text = string.Empty;
            acquirer.StartAuthorization();
        }

        private void OnSignInCompleted(object sender, OperationCompletedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                SignInButton.IsEnabled = true;
                if (e.GetResult() == OperationCompletedEventArgs.OperationResult.Succeeded)
                {
                    AppDialogs.Session.SignIn(new JwtToken(e.GetDetail()));
                }
                else
                {
                    StatusText.Text = e.GetMessage();
                }
            }));
        }

        private void OnSignOut(object sender, RoutedEventArgs e)
        {
            AppDialogs.Session.SignOut();
        }
    }
}

using System.Threading;
using System.Windows;

namespace App.Views
{
    internal sealed partial class StartupApp
    {
        private sealed class LoginDisplayContext
        {
            public LoginWindow LoginDialog;
            public MainWindow MainWindow;
            internal void ShowMainAfterDelay()
            {
                // Sleeps on the UI thread, so no input or repaint is processed for three seconds.
                Thread.Sleep(3000);
                // Closing the login dialog ends its modal ShowDialog loop.
                LoginDialog.Close();
                MainWindow.Show();
            }
        }
    }
}

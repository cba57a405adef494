using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace App.Views
{
    internal sealed partial class StartupApp
    {
        private sealed class LoginDisplayContext
        {
            public LoginWindow LoginDialog;
            public MainWindow MainWindow;
            internal async void ShowMainAfterDelay()
            {
                // Waits three seconds without blocking the UI thread, so input and repaint continue.
                await Task.Delay(3000);
                // Closing the login dialog ends its modal ShowDialog loop.
                LoginDialog.Close();
                MainWindow.Show();
            }
        }
    }
}

/*
 * A page that, each time it is navigated to, enables the app through the manager and switches the
 * main window into its Off mode.
 */
using System.Windows;
using System.Windows.Controls;
using FirstFloor.ModernUI.Windows.Controls;
using FirstFloor.ModernUI.Windows.Navigation;

namespace App.Firewall
{
    /// <summary>
    /// Interaction logic for NoMapPage.xaml
    /// </summary>
    internal sealed partial class NoMapPage : PageBase
    {
        public NoMapPage()
        {
            InitializeComponent();
        }

        public override void OnNavigatedTo(NavigationEventArgs e)
        {
            MainApplication.Manager.EnableApp();

            MainApplication.MainWindow.SetMode(MainWindow.AppMode.Off);
        }
    }
}

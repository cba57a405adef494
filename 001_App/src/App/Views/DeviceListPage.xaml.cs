using System.Windows;
using System.Windows.Controls;
using FirstFloor.ModernUI.Windows;
using FirstFloor.ModernUI.Windows.Navigation;

namespace App.Views
{
    /// <summary>
    /// The processes page of the device window (DeviceWindow.StatusView) over the device session it is built
    /// with: the session's process list with a kill button per row, asked for on each visit and with the
    /// refresh button; a loading line shows until the first list came (ProcessListWatcher).
    /// </summary>
    internal sealed partial class DeviceListPage : UserControl, IContent
    {
        private readonly DeviceModel device;

        public DeviceListPage(DeviceModel device)
        {
            InitializeComponent();
            this.device = device;
            DataContext = device;
            LoadingText.DataContext = new ProcessListWatcher(device);
        }

        private void OnRefresh(object sender, RoutedEventArgs e)
        {
            device.RequestProcessList();
        }

        public void OnNavigatedTo(NavigationEventArgs e)
        {
            device.RequestProcessList();
        }

        public void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
        }

        public void OnFragmentNavigation(FragmentNavigationEventArgs e)
        {
        }

        public void OnNavigatedFrom(NavigationEventArgs e)
        {
        }
    }
}

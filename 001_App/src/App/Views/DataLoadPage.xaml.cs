using System;
using System.Windows.Controls;
using FirstFloor.ModernUI.Windows;
using FirstFloor.ModernUI.Windows.Navigation;

namespace App.Views
{
    /// <summary>
    /// The data logger page of the device window (DeviceWindow.DataloggerPanel) over the session's log
    /// export view model, its DataContext. Like the PHMI pages page, it asks the device for its log lists
    /// on the first visit only.
    /// </summary>
    internal sealed partial class DataLoadPage : UserControl, IContent
    {
        public DataLoadPage()
        {
            InitializeComponent();
        }

        public void OnNavigatedTo(NavigationEventArgs e)
        {
            // The view model leaves a failed send to its caller.
            var model = (LogExportViewModel)DataContext;
            try
            {
                if (!model.HasLoadedLists())
                    model.RequestLogList();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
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

/*
 * Shows one device inside a ModernUI navigation frame: the Device property supplies the page's
 * bindings, and navigation callbacks turn the device's memory polling on while the page is shown
 * and off when it is left.
 */
using ControlCenter.Controller;
using FirstFloor.ModernUI.Windows;
using FirstFloor.ModernUI.Windows.Navigation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace App.Devices
{
    internal sealed partial class DevicePage : UserControl, IContent
    {
        public DevicePage()
        {
            this.InitializeComponent();
        }

        public static readonly DependencyProperty DeviceProperty = DependencyProperty.Register("Device", typeof(ControlCenter.Controller.Device), typeof(DevicePage));

        public ControlCenter.Controller.Device Device
        {
            get
            {
                return (ControlCenter.Controller.Device)GetValue(DeviceProperty);
            }
            set
            {
                SetValue(DeviceProperty, value);
                // Making the device the DataContext lets the page's XAML bindings resolve against
                // its members.
                DataContext = value;
            }
        }

        public void OnFragmentNavigation(FragmentNavigationEventArgs e)
        {
        }

        public void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Paired with OnNavigatedTo, so polling runs only while this page is displayed.
            Device.EnableMemoryPolling = false;
        }

        public void OnNavigatedTo(NavigationEventArgs e)
        {
            Device.EnableMemoryPolling = true;
        }

        public void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Return pushes the box's text into its bound source at once, without waiting for the
            // binding's usual update trigger, then moves focus to InputTextBox.
            if (e.Key == Key.Return)
            {
                (sender as TextBox).GetBindingExpression(TextBox.TextProperty).UpdateSource();
                this.InputTextBox.Focus();
            }
        }
    }
}

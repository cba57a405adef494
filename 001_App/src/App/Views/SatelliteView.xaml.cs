using FirstFloor.ModernUI.Windows;
using FirstFloor.ModernUI.Windows.Navigation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace App.Views
{
    internal sealed partial class ConnectionPage : UserControl, IContent
    {
        public ConnectionPage()
        {
            InitializeComponent();
        }

        public void OnNavigatedTo(NavigationEventArgs e)
        {
            var model = (PhmiScreenViewModel)DataContext;
            // The page list is requested only while missing, so returning to the page does not ask
            // again.
            if (model.Pages == null)
                model.RequestPageList();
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

        private void ConnectToDevice(object sender, RoutedEventArgs e)
        {
            // A TextBox binding with the default LostFocus trigger has not yet pushed its text, so
            // this commits it before the command reads the view model.
            UpdateSource();
            ((PhmiScreenViewModel)DataContext).ConnectDisconnectCommand.Execute(null);
        }

        private void UpdateSource()
        {
            FrameworkElement currentControl = Keyboard.FocusedElement as FrameworkElement;
            // Only a focused TextBox with a Text binding is committed; any other focused element,
            // or none, leaves the sources untouched.
            if (currentControl is TextBox &&
                currentControl.GetBindingExpression(TextBox.TextProperty) != null)
            {
                currentControl.GetBindingExpression(TextBox.TextProperty)
                    .UpdateSource();
            }
        }
    }
}

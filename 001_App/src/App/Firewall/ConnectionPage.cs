/*
 * Hosts a connection view whose ConnectionViewModel comes from DataContext. On each navigation in,
 * it asks the model to build its pages unless Pages is already set. The Connect click first
 * commits the focused text box's pending text to its binding, then runs the model's
 * connect/disconnect command. The other navigation callbacks do nothing.
 */
namespace App.Firewall
{
    using FirstFloor.ModernUI.Windows;
    using FirstFloor.ModernUI.Windows.Navigation;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Newtonsoft.Json;

    /// <summary>
    /// Interaction logic for ConnectionPage.xaml
    /// </summary>
    internal sealed partial class ConnectionPage : UserControl, IContent
    {
        public ConnectionPage()
        {
            InitializeComponent();
        }

        public void OnNavigatedTo(NavigationEventArgs e)
        {
            ConnectionViewModel container = (ConnectionViewModel)this.DataContext;

            // Pages stays non-null after the first build, so later visits reuse the existing pages
            // instead of adding them again.
            if (container.Pages == null)
            {
                container.AddPages();
            }
        }

        public void OnNavigatingFrom(NavigatingCancelEventArgs e) { }

        public void OnFragmentNavigation(FragmentNavigationEventArgs e) { }

        public void OnNavigatedFrom(NavigationEventArgs e) { }

		private void Connect(object sender, RoutedEventArgs e)
		{
			UpdateSource();

			// invoke the default connect command
			((ConnectionViewModel)this.DataContext).ConnectDisconnectCommand.Execute(null);
		}

		private void UpdateSource()
		{
			var element = Keyboard.FocusedElement as FrameworkElement;
			var textBox = element as TextBox;
			if (textBox != null)
			{
				var binding = textBox.GetBindingExpression(TextBox.TextProperty);
				if (binding != null)
				{
					binding.UpdateSource();
				}
			}
		}
	}
}

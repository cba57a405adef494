using FirstFloor.ModernUI.Windows;
using FirstFloor.ModernUI.Windows.Controls;
using FirstFloor.ModernUI.Windows.Navigation;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

namespace App.Views
{
	internal sealed partial class DevicePage2 : UserControl, IContent
	{
		public DevicePage2()
		{
			InitializeComponent();
		}

		public static readonly DependencyProperty DeviceProperty = DependencyProperty.Register(StringTable.blv(739809049),
			typeof(DeviceInfo2),
			typeof(DevicePage2));

		public DeviceInfo2 Device
		{
			get { return (DeviceInfo2)GetValue(DeviceProperty); }
			set { SetValue(DeviceProperty, value); DataContext = value; }
		}

		void OnInputKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				(sender as TextBox).GetBindingExpression(TextBox.TextProperty).UpdateSource();
				InputBox.Focus();
			}
		}

		public void OnFragmentNavigation(FragmentNavigationEventArgs e)
		{
		}

		public void OnNavigatedFrom(NavigationEventArgs e)
		{
			Device.EnableMemoryPolling = false;
		}

		public void OnNavigatedTo(NavigationEventArgs e)
		{
			Device.EnableMemoryPolling = true;
		}

		public void OnNavigatingFrom(NavigatingCancelEventArgs e)
		{
		}
	}
}

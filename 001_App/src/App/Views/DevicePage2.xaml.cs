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
	internal sealed class DevicePage2 : UserControl, IContent, IComponentConnector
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

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		public void InitializeComponent()
		{
			if (_contentLoaded)
			{
				return;
			}
			_contentLoaded = true;
			var resourceLocater = new System.Uri(StringTable.blv(739832961), System.UriKind.Relative);
			Application.LoadComponent(this, resourceLocater);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		void IComponentConnector.Connect(int connectionId, object target)
		{
			switch (connectionId)
			{
			case 1:
				((System.Windows.Controls.TextBox)(target)).KeyDown += new System.Windows.Input.KeyEventHandler(this.OnInputKeyDown);
				return;
			case 2:
				this.InputBox = ((System.Windows.Controls.TextBox)(target));
				return;
			default:
				this._contentLoaded = true;
				return;
			}
		}

		internal System.Windows.Controls.TextBox InputBox;

		private bool _contentLoaded;
	}
}

using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using FirstFloor.ModernUI.Windows.Navigation;

namespace App.Views
{
	/// <summary>
	/// The domain's page (MainWindow.contentListView): its name, contact and licences, and the creation of a
	/// domain with its administrator. It shares its view model with OptionsPage, so both show one state.
	/// </summary>
	internal sealed partial class DomainPage : PageBase
	{
		DomainSettingsViewModel viewModel;

		public DomainPage(DomainSettingsViewModel domainJobTestControl)
		{
			InitializeComponent();
			this.viewModel = domainJobTestControl;
			DataContext = domainJobTestControl;
		}

		public override void OnNavigatedTo(NavigationEventArgs e)
		{
			// When disconnected, pending domain edits and the view model are cleared so stale data
			// is not shown after reconnecting.
			if (MainApplication.Manager.ServerProtocol.IsDisconnected)
			{
				MainApplication.Manager.CurrentDomainProperties.ResetLicenseState();
				MainApplication.Manager.DomainEdit = string.Empty;

				viewModel.ClearAdminFields();
			}
			// Checked separately from the disconnect branch; domains refresh only for a connected
			// administrator in the root folder.
			if (MainApplication.Manager.ServerProtocol.IsConnected && MainApplication.Manager.IsAdministratorInRootFolder)
			{
				MainApplication.Manager.RequestDomainRefresh();
			}
		}

		// A password box has no bindable text: what the user types goes to the view model's admin password
		// and its confirmation, which CreateDomain checks.
		private void OnAdminPasswordChanged(object sender, RoutedEventArgs e)
		{
			viewModel.AdminPassword = ((PasswordBox)sender).Password;
		}

		private void OnConfirmAdminPasswordChanged(object sender, RoutedEventArgs e)
		{
			viewModel.ConfirmAdminPassword = ((PasswordBox)sender).Password;
		}
	}

	/// <summary>
	/// Hands a command the values of a multi-binding as one array: a licence row's unregister button gives
	/// DomainSettingsViewModel the domain and the licence's edition this way.
	/// </summary>
	internal sealed class CommandArgumentsConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			return values.Clone();
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}

using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using FirstFloor.ModernUI.Windows.Navigation;
using System.Windows.Threading;
using System.Diagnostics.CodeAnalysis;

namespace App.Firewall
{
	internal sealed partial class DomainJobLanWanPage : ViewBase
	{
		LogsViewModel viewModel;

		public DomainJobLanWanPage(LogsViewModel domainJobTestControl)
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
				MainApplication.Manager.CurrentDomainProperties.Clear();
				MainApplication.Manager.DomainEdit = string.Empty;

				viewModel.Reset();
			}
			// Checked separately from the disconnect branch; domains refresh only for a connected
			// administrator in the root folder.
			if (MainApplication.Manager.ServerProtocol.IsConnected && MainApplication.Manager.IsAdministratorInRootFolder)
			{
				MainApplication.Manager.RefreshDomains();
			}
		}
	}
}

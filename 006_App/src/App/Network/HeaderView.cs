/*
 * Header user control that, after building its XAML content, shows the version string from
 * NetworkHelper and the localized application name.
 */
using System.Windows;
using System.Windows.Controls;

namespace App.Network
{
	internal sealed partial class HeaderView : UserControl
	{
		public HeaderView()
		{
			this.InitializeComponent();
			this.VersionText.Text = NetworkHelper.GetVersionString();
			this.AppNameText.Text = LocalizationResources.AppResources.LegacyRouterConfiguratorName;
		}
	}
}

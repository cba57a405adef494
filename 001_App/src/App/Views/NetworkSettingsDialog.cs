/*
 * Collects a subnet address, mask and gateway in three IP boxes and returns each as a string
 * through FeatureFlags.UInt32ToIp. The OK button starts disabled. OnAddressPropertyChanged
 * re-checks it, and it is enabled only when all three boxes are valid and
 * FeatureFlags.IsNetworkAddress accepts the subnet with its mask.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using FirstFloor.ModernUI.Windows.Controls;

namespace App.Views
{
	internal sealed partial class NetworkSettingsDialog : ModernDialog, INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		public NetworkSettingsDialog()
		{
			InitializeComponent();
            // Bindings in the dialog's markup resolve against the dialog's own properties.
            base.DataContext = this;
			base.Buttons = new List<Button> { base.OkButton, base.CancelButton };
			base.OkButton.IsEnabled = false;
		}

		/// <summary>
		/// Edits a device's routing rule (the device node's routing rule commands): the boxes start with the
		/// rule's subnet, mask and gateway. A null rule is a new one, and the boxes start empty.
		/// </summary>
		public NetworkSettingsDialog(App.Firewall.RoutingRule rule) : this()
		{
			if (rule != null)
			{
				SubnetIpBox.IPAddressAsUInt32 = FeatureFlags.IpToUInt32(rule.SubnetIP);
				SubnetMaskBox.IPAddressAsUInt32 = FeatureFlags.IpToUInt32(rule.SubnetMask);
				GatewayIpBox.IPAddressAsUInt32 = FeatureFlags.IpToUInt32(rule.GatewayIP);
			}
		}

		public string SubnetIP
		{
			get
			{
                // An empty box gives 0, so the conversion never receives null.
                return FeatureFlags.UInt32ToIp(SubnetIpBox.IPAddressAsUInt32 ?? 0);
			}
		}

		public string SubnetMask
		{
			get
			{
                return FeatureFlags.UInt32ToIp(SubnetMaskBox.IPAddressAsUInt32 ?? 0);
			}
		}

		public string GatewayIP
		{
			get
			{
                return FeatureFlags.UInt32ToIp(GatewayIpBox.IPAddressAsUInt32 ?? 0);
			}
		}

		private void UpdateOkButton()
		{
			// Because && short-circuits, the network-address check runs only after both subnet
			// boxes are valid.
			base.OkButton.IsEnabled = SubnetIpBox.IsValid && SubnetMaskBox.IsValid && FeatureFlags.IsNetworkAddress(SubnetIP, SubnetMask) && GatewayIpBox.IsValid;
		}

		private void OnAddressPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only the property named by this string-table entry triggers a re-check.
			if (e.PropertyName == StringTable.blv(739781615))
			{
				UpdateOkButton();
			}
		}

		protected void RaisePropertyChanged(string propertyName)
		{
			// The local copy keeps an unsubscribe between the check and the call from invoking
			// null.
			PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
			if (propertyChanged != null)
			{
				propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}

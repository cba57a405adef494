/*
 * Holds the Wi-Fi settings shown in a view and notifies bindings when they change. Each setter
 * returns early when the value is unchanged. Otherwise it stores the value, sets the shared
 * MainViewModel's ApplyWiFi flag and raises PropertyChanged. Changing Mode first runs the public
 * reset methods, whose setters raise their own notifications. Selected property changes on the
 * MainViewModel are passed on as notifications from this object. DisableWifi runs the same resets
 * but clears ApplyWiFi at the end.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Accounts.Passwords
{
	internal sealed class WifiSettings : INotifyPropertyChanged
	{
		private readonly MainViewModel _Main;
		private WifiMode _Mode;
		private string _SSID;
		private bool _EnableDHCP;
		private string _IpAddress;
		private string _SubnetMask;
		private string _Gateway;
		private string _Dns1;
		private string _Dns2;
		private WifiSecurityMode _SecurityMode;
		private string _SecurityKey;
		private string _SecurityUsername;
		private string _AccessPointPassword;
		private bool _IsEnableNATWiFiToLAN;

		public event PropertyChangedEventHandler PropertyChanged;

		public WifiSettings(MainViewModel main)
		{
			_Main = main;
			// Lets OnMainPropertyChanged re-raise notifications here whenever the main view model
			// reports certain property changes.
			_Main.PropertyChanged += OnMainPropertyChanged;

			// Maps each mode to a display text looked up through ResourceLookup, so a view can
			// offer the modes as choices.
			ModeValues = new Dictionary<WifiMode, string>
			{
				{ WifiMode.Disabled, ResourceLookup.fix(719894243) },
				{ WifiMode.Adapter, ResourceLookup.fix(719922642) },
				{ WifiMode.AccessPoint, ResourceLookup.fix(719922656) }
			};

			SecurityModeValues = new Dictionary<WifiSecurityMode, string>
			{
				{ WifiSecurityMode.WPA2_Personal, ResourceLookup.fix(719922675) },
				{ WifiSecurityMode.WPA2_Enterprise, ResourceLookup.fix(719922567) }
			};
		}

		#region Supported

		public bool IsSupported
		{
			get
			{
				// Over USB, Wi-Fi counts as supported without any router check. Otherwise a router
				// must be selected and its hardware features must include the WiFi bit. Other
				// feature bits make no difference.
				if (!_Main.IsUSB)
				{
					if (_Main.SelectedRouter == null)
					{
						return false;
					}
					if ((_Main.SelectedRouter.GetHardwareFeatures() & HardwareFeatures.WiFi) != HardwareFeatures.WiFi)
					{
						return false;
					}
				}
				return true;
			}
		}

		#endregion

		#region Mode

		public Dictionary<WifiMode, string> ModeValues
		{
			get;
			private set;
		}

		public WifiMode Mode
		{
			get
			{
				return _Mode;
			}

			set
			{
				if (_Mode == value)
				{
					return;
				}

				// The resets run before _Mode is assigned, so the old mode's SSID, addresses,
				// security and NAT choice are cleared whichever mode is chosen.
				ResetSsid();
				ResetNetworkAddresses();
				ResetSecurity();
				DisableNatWifiToLan();
				_Mode = value;
				// Set after the resets so it is true even when none of the reset setters changed
				// anything.
				_Main.ApplyWiFi = true;

				// When ICS cannot use Wi-Fi, every mode change also switches the container's Wi-Fi
				// flag off.
				if (!_Main.IsWiFiAvailableForICS)
				{
					_Main.WiFiContainer.WiFiEnabled = false;
				}

				// Access point mode forces static addressing. ResetNetworkAddresses has just set
				// EnableDHCP to true, so this always flips it. For example, going from Adapter to
				// AccessPoint sets EnableDHCP to true and then to false, raising two
				// notifications.
				if (IsModeAccessPoint)
				{
					EnableDHCP = false;
				}

				RaisePropertyChanged(ResourceLookup.fix(719934886));
				RaisePropertyChanged(ResourceLookup.fix(719922589));
				RaisePropertyChanged(ResourceLookup.fix(719922610));
				RaisePropertyChanged(ResourceLookup.fix(719922506));
			}
		}

		public bool IsModeDisabled
		{
			get
			{
				return (Mode == WifiMode.Disabled);
			}
		}

		public bool IsModeAccessPoint
		{
			get
			{
				return (Mode == WifiMode.AccessPoint);
			}
		}

		#endregion

		#region SSID

		public string SSID
		{
			get
			{
				return _SSID;
			}

			set
			{
				// String == compares content, so assigning equal text neither sets ApplyWiFi nor
				// raises a notification.
				if (_SSID == value)
				{
					return;
				}

				_SSID = value;
				_Main.ApplyWiFi = true;

				RaisePropertyChanged(ResourceLookup.fix(719924919));
			}
		}

		#endregion

		#region DHCP/Static

		public bool EnableDHCP
		{
			get
			{
				return _EnableDHCP;
			}

			set
			{
				if (_EnableDHCP == value)
				{
					return;
				}

				_EnableDHCP = value;
				_Main.ApplyWiFi = true;

				RaisePropertyChanged(ResourceLookup.fix(719927804));
			}
		}

		public string IpAddress
		{
			get
			{
				return _IpAddress;
			}

			set
			{
				if (_IpAddress == value)
				{
					return;
				}

				_IpAddress = value;
				_Main.ApplyWiFi = true;

				RaisePropertyChanged(ResourceLookup.fix(719896639));
			}
		}

		public string SubnetMask
		{
			get
			{
				return _SubnetMask;
			}

			set
			{
				if (_SubnetMask == value)
				{
					return;
				}

				_SubnetMask = value;
				_Main.ApplyWiFi = true;

				RaisePropertyChanged(ResourceLookup.fix(719898575));
			}
		}

		public string Gateway
		{
			get
			{
				return _Gateway;
			}

			set
			{
				if (_Gateway == value)
				{
					return;
				}

				_Gateway = value;
				_Main.ApplyWiFi = true;

				RaisePropertyChanged(ResourceLookup.fix(719924994));
			}
		}

		public string Dns1
		{
			get
			{
				return _Dns1;
			}

			set
			{
				if (_Dns1 == value)
				{
					return;
				}

				_Dns1 = value;
				_Main.ApplyWiFi = true;

				RaisePropertyChanged(ResourceLookup.fix(719922696));
			}
		}

		public string Dns2
		{
			get
			{
				return _Dns2;
			}

			set
			{
				if (_Dns2 == value)
				{
					return;
				}

				_Dns2 = value;
				_Main.ApplyWiFi = true;

				RaisePropertyChanged(ResourceLookup.fix(719922707));
			}
		}

		#endregion

		#region Security

		public Dictionary<WifiSecurityMode, string> SecurityModeValues
		{
			get;
			private set;
		}

		public WifiSecurityMode SecurityMode
		{
			get
			{
				return _SecurityMode;
			}

			set
			{
				if (_SecurityMode == value)
				{
					return;
				}

				_SecurityMode = value;
				_Main.ApplyWiFi = true;

				// Besides its own notification, this raises two more names, so bindings that
				// depend on the security mode re-read their values.
				RaisePropertyChanged(ResourceLookup.fix(719924802));
				RaisePropertyChanged(ResourceLookup.fix(719922536));
				RaisePropertyChanged(ResourceLookup.fix(719922441));
			}
		}

		public bool IsSecurityModeWPA2Personal
		{
			get
			{
				return (SecurityMode == WifiSecurityMode.WPA2_Personal);
			}
		}

		public bool IsSecurityModeWPA2Enterprise
		{
			get
			{
				return (SecurityMode == WifiSecurityMode.WPA2_Enterprise);
			}
		}

		public string SecurityKey
		{
			get
			{
				return _SecurityKey;
			}

			set
			{
				if (_SecurityKey == value)
				{
					return;
				}

				_SecurityKey = value;
				_Main.ApplyWiFi = true;

				RaisePropertyChanged(ResourceLookup.fix(719924821));
			}
		}

		public string SecurityUsername
		{
			get
			{
				return _SecurityUsername;
			}

			set
			{
				if (_SecurityUsername == value)
				{
					return;
				}

				_SecurityUsername = value;
				_Main.ApplyWiFi = true;

				RaisePropertyChanged(ResourceLookup.fix(719924839));
			}
		}

		public string AccessPointPassword
		{
			get
			{
				return _AccessPointPassword;
			}

			set
			{
				if (_AccessPointPassword == value)
				{
					return;
				}

				_AccessPointPassword = value;
				_Main.ApplyWiFi = true;

				RaisePropertyChanged(ResourceLookup.fix(719924862));
			}
		}

		#endregion

		#region Miscellaneous
		
		public bool IsEnableNATWiFiToLAN
		{
			get
			{
				return _IsEnableNATWiFiToLAN;
			}

			set
			{
				if (_IsEnableNATWiFiToLAN == value)
				{
					return;
				}

				_IsEnableNATWiFiToLAN = value;
				_Main.ApplyWiFi = true;

				RaisePropertyChanged(ResourceLookup.fix(719922476));
			}
		}

		public bool IsSupportedNATWiFiToLAN
		{
			get
			{
				// Over USB, NAT from Wi-Fi to LAN needs only access point mode. With a router it
				// also needs a selected router whose firmware version is at least 1010. For
				// example, firmware 1009 in AccessPoint mode gives false.
				if (_Main.IsUSB)
				{
					return (Mode == WifiMode.AccessPoint);
				}
				return ((_Main.SelectedRouter != null) && (_Main.SelectedRouter.FirmwareVersion >= 1010) && (Mode == WifiMode.AccessPoint));
			}
		}

		#endregion

		#region Reset

		public void ResetSsid()
		{
			SSID = string.Empty;
		}

		public void ResetNetworkAddresses()
		{
			// A reset network configuration means DHCP on and all static address fields empty.
			EnableDHCP = true;
			IpAddress = string.Empty;
			SubnetMask = string.Empty;
			Gateway = string.Empty;
			Dns1 = string.Empty;
			Dns2 = string.Empty;
		}

		public void ResetSecurity()
		{
			// Security falls back to WPA2_Personal, the enum's zero value.
			SecurityMode = WifiSecurityMode.WPA2_Personal;
			SecurityUsername = string.Empty;
			SecurityKey = string.Empty;
			AccessPointPassword = string.Empty;
		}

		public void DisableNatWifiToLan()
		{
			IsEnableNATWiFiToLAN = false;
		}

		public void DisableWifi()
		{
			// When the mode actually changes, this assignment already runs the resets. The
			// explicit calls below cover the case where Mode was already Disabled and the setter
			// returned early.
			Mode = WifiMode.Disabled;
			ResetSsid();
			ResetNetworkAddresses();
			ResetSecurity();
			DisableNatWifiToLan();
			// Cleared last because every setter called above may have set ApplyWiFi to true.
			_Main.ApplyWiFi = false;
		}

		#endregion

		#region INotifyPropertyChanged

		protected void RaisePropertyChanged(string propertyName)
		{
			// Copying the handler to a local keeps the null check and the call on the same
			// delegate, even if subscribers change in between.
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		private void OnMainPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only these two property names from the main view model are passed on. All other
			// names are ignored.
			if (e.PropertyName == ResourceLookup.fix(719933681) || e.PropertyName == ResourceLookup.fix(719933693))
			{
				RaisePropertyChanged(ResourceLookup.fix(719933586));
				RaisePropertyChanged(ResourceLookup.fix(719922506));
			}
		}

		#endregion

		/// <summary>
		/// The explicit numbers make Disabled the default for the _Mode field.
		/// </summary>
		public enum WifiMode
		{
			Disabled = 0,
			Adapter = 1,
			AccessPoint = 2
		}

		public enum WifiSecurityMode
		{
			WPA2_Personal = 0,
			WPA2_Enterprise = 1
		}
	}
}

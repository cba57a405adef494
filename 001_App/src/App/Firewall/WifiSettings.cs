/*
 * Holds the Wi‑Fi settings that a bound view edits, and marks the shared DeviceConfig as needing a
 * Wi‑Fi apply whenever a setting really changes. Each setter compares against the stored value,
 * stores it, sets data.ApplyWiFi and raises PropertyChanged for itself and for any flags derived
 * from it. Changing Mode first wipes the SSID, IP, security and NAT values through the reset
 * helpers. Reset returns everything to Disabled and clears ApplyWiFi last. Changes to the config's
 * router, target or USB state are relayed as changes to the two support flags.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace App.Firewall
{
	internal sealed class WifiSettings : INotifyPropertyChanged
	{
		/// <summary>
		/// Shared configuration: every changing setter writes ApplyWiFi here, and the support flags
		/// read IsUSB and SelectedRouter from it.
		/// </summary>
		private readonly DeviceConfig data;

		private WifiMode mode;

		private string ssid;

		private bool enableDhcp;

		private string ipAddress;

		private string subnetMask;

		private string gateway;

		private string dns1;

		private string dns2;

		private SecurityType securityMode;

		private string securityKey;

		private string securityUsername;

		private string accessPointPassword;

		private bool isEnableNatWifiToLan;

		public WifiSettings(DeviceConfig data)
		{
			this.data = data;
			// Lets IsSupported and IsSupportedNatWifiToLan be re-announced when the config's
			// router or USB state changes; see OnDataPropertyChanged.
			this.data.PropertyChanged += new PropertyChangedEventHandler(this.OnDataPropertyChanged);
			ModeValues = new Dictionary<WifiMode, string>
			{
				{
					WifiMode.Disabled,
					"Disabled"
				},
				{
					WifiMode.Adapter,
					"WiFi-to-LAN"
				},
				{
					WifiMode.AccessPoint,
					"Access Point"
				}
			};
			SecurityModeValues = new Dictionary<SecurityType, string>
			{
				{
					SecurityType.WPA2_Personal,
					"WPA2 Personal"
				},
				{
					SecurityType.WPA2_Enterprise,
					"WPA2 Enterprise"
				}
			};
		}

		/// <summary>
		/// USB wins before the router is looked at. Otherwise a selected router is needed whose
		/// jch() result has bit 8192 set, e.g. 8193 &amp; 8192 = 8192 gives true, while 4096 gives
		/// false.
		/// </summary>
		public bool IsSupported
		{
			get
			{
				if (this.data.IsUSB)
				{
					return true;
				}
				if (this.data.SelectedRouter == null)
				{
					return false;
				}
				return (this.data.SelectedRouter.jch() & (NetworkFlags)8192U) == (NetworkFlags)8192U;
			}
		}

		public Dictionary<WifiMode, string> ModeValues { get; private set; }

		public WifiMode Mode
		{
			get
			{
				return this.mode;
			}
			set
			{
				// Assigning the current mode again leaves every other value untouched.
				if (this.mode != value)
				{
					// These resets run while mode still holds the old value, and each changed
					// field raises its own notification and sets ApplyWiFi.
					this.ClearSsid();
					this.ResetIpSettings();
					this.ResetSecurity();
					this.DisableNat();
					this.mode = value;
					this.data.ApplyWiFi = true;
					if (!this.data.IsWiFiAvailableForICS)
					{
						this.data.edf.WiFiEnabled = false;
					}
					// ResetIpSettings above turns DHCP on, so this must come after it to leave
					// DHCP off in access point mode.
					if (this.IsModeAccessPoint)
					{
						this.EnableDHCP = false;
					}
					// The derived flags have no setters, so they are announced here by name.
					this.OnPropertyChanged("Mode");
					this.OnPropertyChanged("IsModeDisabled");
					this.OnPropertyChanged("IsModeAccessPoint");
					this.OnPropertyChanged("IsSupportedNatWifiToLan");
				}
			}
		}

		public bool IsModeDisabled
		{
			get
			{
				return this.Mode == WifiMode.Disabled;
			}
		}

		public bool IsModeAccessPoint
		{
			get
			{
				return this.Mode == WifiMode.AccessPoint;
			}
		}

		public string SSID
		{
			get
			{
				return this.ssid;
			}
			set
			{
				// ssid starts null, so clearing it to an empty string counts as a change and sets
				// ApplyWiFi.
				if (this.ssid != value)
				{
					this.ssid = value;
					this.data.ApplyWiFi = true;
					this.OnPropertyChanged("SSID");
				}
			}
		}

		public bool EnableDHCP
		{
			get
			{
				return this.enableDhcp;
			}
			set
			{
				if (this.enableDhcp != value)
				{
					this.enableDhcp = value;
					this.data.ApplyWiFi = true;
					this.OnPropertyChanged("EnableDHCP");
				}
			}
		}

		public string IpAddress
		{
			get
			{
				return this.ipAddress;
			}
			set
			{
				if (this.ipAddress != value)
				{
					this.ipAddress = value;
					this.data.ApplyWiFi = true;
					this.OnPropertyChanged("IpAddress");
				}
			}
		}

		public string SubnetMask
		{
			get
			{
				return this.subnetMask;
			}
			set
			{
				if (this.subnetMask != value)
				{
					this.subnetMask = value;
					this.data.ApplyWiFi = true;
					this.OnPropertyChanged("SubnetMask");
				}
			}
		}

		public string Gateway
		{
			get
			{
				return this.gateway;
			}
			set
			{
				if (this.gateway != value)
				{
					this.gateway = value;
					this.data.ApplyWiFi = true;
					this.OnPropertyChanged("Gateway");
				}
			}
		}

		public string Dns1
		{
			get
			{
				return this.dns1;
			}
			set
			{
				if (this.dns1 != value)
				{
					this.dns1 = value;
					this.data.ApplyWiFi = true;
					this.OnPropertyChanged("Dns1");
				}
			}
		}

		public string Dns2
		{
			get
			{
				return this.dns2;
			}
			set
			{
				if (this.dns2 != value)
				{
					this.dns2 = value;
					this.data.ApplyWiFi = true;
					this.OnPropertyChanged("Dns2");
				}
			}
		}

		public Dictionary<SecurityType, string> SecurityModeValues { get; private set; }

		/// <summary>
		/// The field starts at WPA2_Personal, the enum's zero member, so ResetSecurity on a fresh
		/// instance raises nothing for it.
		/// </summary>
		public SecurityType SecurityMode
		{
			get
			{
				return this.securityMode;
			}
			set
			{
				// Both WPA2 flags are computed from this value and are re-announced with it.
				if (this.securityMode != value)
				{
					this.securityMode = value;
					this.data.ApplyWiFi = true;
					this.OnPropertyChanged("SecurityMode");
					this.OnPropertyChanged("IsSecurityModeWPA2Personal");
					this.OnPropertyChanged("IsSecurityModeWPA2Enterprise");
				}
			}
		}

		public bool IsSecurityModeWPA2Personal
		{
			get
			{
				return this.SecurityMode == SecurityType.WPA2_Personal;
			}
		}

		public bool IsSecurityModeWPA2Enterprise
		{
			get
			{
				return this.SecurityMode == SecurityType.WPA2_Enterprise;
			}
		}

		public string SecurityKey
		{
			get
			{
				return this.securityKey;
			}
			set
			{
				if (this.securityKey != value)
				{
					this.securityKey = value;
					this.data.ApplyWiFi = true;
					this.OnPropertyChanged("SecurityKey");
				}
			}
		}

		public string SecurityUsername
		{
			get
			{
				return this.securityUsername;
			}
			set
			{
				if (this.securityUsername != value)
				{
					this.securityUsername = value;
					this.data.ApplyWiFi = true;
					this.OnPropertyChanged("SecurityUsername");
				}
			}
		}

		public string AccessPointPassword
		{
			get
			{
				return this.accessPointPassword;
			}
			set
			{
				if (this.accessPointPassword != value)
				{
					this.accessPointPassword = value;
					this.data.ApplyWiFi = true;
					this.OnPropertyChanged("AccessPointPassword");
				}
			}
		}

		public bool IsEnableNatWifiToLan
		{
			get
			{
				return this.isEnableNatWifiToLan;
			}
			set
			{
				if (this.isEnableNatWifiToLan != value)
				{
					this.isEnableNatWifiToLan = value;
					this.data.ApplyWiFi = true;
					this.OnPropertyChanged("IsEnableNatWifiToLan");
				}
			}
		}

		/// <summary>
		/// Always false outside AccessPoint mode. Over USB access point mode is enough; otherwise
		/// the router's jar must be at least 1010, e.g. 1009 gives false and 1010 gives true.
		/// </summary>
		public bool IsSupportedNatWifiToLan
		{
			get
			{
				if (this.data.IsUSB && this.Mode == WifiMode.AccessPoint)
				{
					return true;
				}
				RouterDevice router = this.data.SelectedRouter;
				return router != null && router.jar >= 1010 && this.Mode == WifiMode.AccessPoint;
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// With no subscribers, raising a change does nothing.
		/// </summary>
		protected void OnPropertyChanged(string propertyName)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		private void OnDataPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only these three config names trigger a refresh; all other config changes are
			// ignored here.
			if (e.PropertyName == "SelectedRouter" || e.PropertyName == "SelectedTarget" || e.PropertyName == "IsUSB")
			{
				this.OnPropertyChanged("IsSupported");
				this.OnPropertyChanged("IsSupportedNatWifiToLan");
			}
		}

		public void ClearSsid()
		{
			this.SSID = string.Empty;
		}

		public void ResetIpSettings()
		{
			// DHCP on with blank addresses is the reset state; the Mode setter turns DHCP back off
			// for access point mode.
			this.EnableDHCP = true;
			this.IpAddress = string.Empty;
			this.SubnetMask = string.Empty;
			this.Gateway = string.Empty;
			this.Dns1 = string.Empty;
			this.Dns2 = string.Empty;
		}

		public void ResetSecurity()
		{
			this.SecurityMode = SecurityType.WPA2_Personal;
			this.SecurityUsername = string.Empty;
			this.SecurityKey = string.Empty;
			this.AccessPointPassword = string.Empty;
		}

		public void DisableNat()
		{
			this.IsEnableNatWifiToLan = false;
		}

		/// <summary>
		/// The Mode setter only clears values when the mode differs, so the helpers are called
		/// again to clear them even when the mode was already Disabled.
		/// </summary>
		public void Reset()
		{
			this.Mode = WifiMode.Disabled;
			this.ClearSsid();
			this.ResetIpSettings();
			this.ResetSecurity();
			this.DisableNat();
			// Set last because every setter above that changed a value set ApplyWiFi to true, so a
			// reset leaves nothing pending.
			this.data.ApplyWiFi = false;
		}

		/// <summary>
		/// Disabled is the zero member, so a new instance starts with Wi‑Fi disabled.
		/// </summary>
		public enum WifiMode
		{
			Disabled,
			Adapter,
			AccessPoint
		}

		public enum SecurityType
		{
			WPA2_Personal,
			WPA2_Enterprise
		}
	}
}

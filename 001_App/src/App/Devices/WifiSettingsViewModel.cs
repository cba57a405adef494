/*
 * Holds editable Wi-Fi settings for the controller's USB connection or selected router and exposes
 * them for data binding. Each setter ignores an unchanged value; otherwise it stores it, sets the
 * controller's ApplyWiFi flag and raises PropertyChanged, so any real edit marks the settings as
 * pending. Changing Mode first clears the SSID, addressing, security and NAT values through those
 * same setters, then stores the new mode. Reset restores defaults and clears ApplyWiFi last,
 * because the setters it calls set the flag again. The support checks read IsUSB and
 * SelectedRouter afresh on every access.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace App.Devices
{
	internal sealed class WifiSettingsViewModel : INotifyPropertyChanged
	{
		/// <summary>
		/// Shared with the rest of the app; every setter here writes its ApplyWiFi flag.
		/// </summary>
		private readonly RouterController controller;
		private WifiMode mode;
		private string ssid;
		private bool enableDHCP;
		private string ipAddress;
		private string subnetMask;
		private string gateway;
		private string dns1;
		private string dns2;
		private WifiSecurityMode securityMode;
		private string securityKey;
		private string securityUsername;
		private string accessPointPassword;
		private bool isEnableNATWiFiToLAN;

		public WifiSettingsViewModel(RouterController routerController)
		{
			controller = routerController;
			// Relays two of the controller's property changes as two notifications of this model's
			// own, so bound views re-read values that depend on the controller.
			controller.PropertyChanged += (sender, e) =>
			{
				if (e.PropertyName == ResourceLookup.cbu(-655655829) || e.PropertyName == ResourceLookup.cbu(-655655809))
				{
					RaisePropertyChanged(ResourceLookup.cbu(-655655864));
					RaisePropertyChanged(ResourceLookup.cbu(-655687504));
				}
			};

			// Each enum member gets one label; Add would throw if a key were added twice.
			var modeValues = new Dictionary<WifiMode, string>();
			modeValues.Add(WifiMode.Disabled, ResourceLookup.cbu(-655716180));
			modeValues.Add(WifiMode.Adapter, ResourceLookup.cbu(-655687416));
			modeValues.Add(WifiMode.AccessPoint, ResourceLookup.cbu(-655687398));
			ModeValues = modeValues;
			var securityModeValues = new Dictionary<WifiSecurityMode, string>();
			securityModeValues.Add(WifiSecurityMode.WPA2_Personal, ResourceLookup.cbu(-655687319));
			securityModeValues.Add(WifiSecurityMode.WPA2_Enterprise, ResourceLookup.cbu(-655687307));
			SecurityModeValues = securityModeValues;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public bool IsSupported
		{
			get
			{
				// A USB connection counts as supported whether or not a router is selected.
				if (controller.IsUSB)
				{
					return true;
				}

				if (controller.SelectedRouter == null)
				{
					return false;
				}

				// All bits of the WiFi flag must be set in the capability mask, not just any one
				// of them.
				return (controller.SelectedRouter.ehy() & RouterCapabilities.WiFi) == RouterCapabilities.WiFi;
			}
		}

		public Dictionary<WifiMode, string> ModeValues
		{
			get; private set;
		}

		public WifiMode Mode
		{
			get => mode;
			set
			{
				// Setting the current mode again changes nothing: no fields are cleared and
				// ApplyWiFi is left as it was.
				if (mode != value)
				{
					// These helpers run through the property setters, so each value that actually
					// changes raises its own notification and sets ApplyWiFi.
					ClearSsid();
					ResetAddressing();
					ResetSecurity();
					DisableNatWiFiToLan();

					// The mode must be stored before the IsModeAccessPoint check below, which
					// reads it.
					mode = value;
					controller.ApplyWiFi = true;
					if (!controller.IsWiFiAvailableForICS)
					{
						controller.fmz.WiFiEnabled = false;
					}
					// ResetAddressing has just set DHCP on, so it ends up off only for AccessPoint
					// and stays on for Disabled or Adapter.
					if (IsModeAccessPoint)
					{
						EnableDHCP = false;
					}

					RaisePropertyChanged(ResourceLookup.cbu(-655658668));
					RaisePropertyChanged(ResourceLookup.cbu(-655687329));
					RaisePropertyChanged(ResourceLookup.cbu(-655687512));
					RaisePropertyChanged(ResourceLookup.cbu(-655687504));
				}
			}
		}

		public bool IsModeDisabled => Mode == WifiMode.Disabled;

		public bool IsModeAccessPoint => Mode == WifiMode.AccessPoint;

		public string SSID
		{
			get => ssid;
			set
			{
				// String comparison is by value, so assigning equal text neither notifies nor sets
				// ApplyWiFi.
				if (ssid != value)
				{
					ssid = value;
					controller.ApplyWiFi = true;

					RaisePropertyChanged(ResourceLookup.cbu(-655685211));
				}
			}
		}

		public bool EnableDHCP
		{
			get => enableDHCP;
			set
			{
				if (enableDHCP != value)
				{
					enableDHCP = value;
					controller.ApplyWiFi = true;

					RaisePropertyChanged(ResourceLookup.cbu(-655661698));
				}
			}
		}

		public string IpAddress
		{
			get => ipAddress;
			set
			{
				if (ipAddress != value)
				{
					ipAddress = value;
					controller.ApplyWiFi = true;

					RaisePropertyChanged(ResourceLookup.cbu(-655695553));
				}
			}
		}

		public string SubnetMask
		{
			get => subnetMask;
			set
			{
				if (subnetMask != value)
				{
					subnetMask = value;
					controller.ApplyWiFi = true;

					RaisePropertyChanged(ResourceLookup.cbu(-655695601));
				}
			}
		}

		public string Gateway
		{
			get => gateway;
			set
			{
				if (gateway != value)
				{
					gateway = value;
					controller.ApplyWiFi = true;

					RaisePropertyChanged(ResourceLookup.cbu(-655681800));
				}
			}
		}

		public string Dns1
		{
			get => dns1;
			set
			{
				if (dns1 != value)
				{
					dns1 = value;
					controller.ApplyWiFi = true;

					RaisePropertyChanged(ResourceLookup.cbu(-655687182));
				}
			}
		}

		public string Dns2
		{
			get => dns2;
			set
			{
				if (dns2 != value)
				{
					dns2 = value;
					controller.ApplyWiFi = true;

					RaisePropertyChanged(ResourceLookup.cbu(-655687223));
				}
			}
		}

		public Dictionary<WifiSecurityMode, string> SecurityModeValues
		{
			get; private set;
		}

		public WifiSecurityMode SecurityMode
		{
			get => securityMode;
			set
			{
				// When the mode changes, three notifications go out so that views also re-read
				// values that depend on the security mode.
				if (securityMode != value)
				{
					securityMode = value;
					controller.ApplyWiFi = true;

					RaisePropertyChanged(ResourceLookup.cbu(-655685192));
					RaisePropertyChanged(ResourceLookup.cbu(-655687534));
					RaisePropertyChanged(ResourceLookup.cbu(-655687437));
				}
			}
		}

		public bool IsSecurityModeWPA2Personal => SecurityMode == WifiSecurityMode.WPA2_Personal;

		public bool IsSecurityModeWPA2Enterprise => SecurityMode == WifiSecurityMode.WPA2_Enterprise;

		public string SecurityKey
		{
			get => securityKey;
			set
			{
				if (securityKey != value)
				{
					securityKey = value;
					controller.ApplyWiFi = true;

					RaisePropertyChanged(ResourceLookup.cbu(-655685241));
				}
			}
		}

		public string SecurityUsername
		{
			get => securityUsername;
			set
			{
				if (securityUsername != value)
				{
					securityUsername = value;
					controller.ApplyWiFi = true;

					RaisePropertyChanged(ResourceLookup.cbu(-655685227));
				}
			}
		}

		public string AccessPointPassword
		{
			get => accessPointPassword;
			set
			{
				if (accessPointPassword != value)
				{
					accessPointPassword = value;
					controller.ApplyWiFi = true;

					RaisePropertyChanged(ResourceLookup.cbu(-655685124));
				}
			}
		}

		public bool IsEnableNATWiFiToLAN
		{
			get => isEnableNATWiFiToLAN;
			set
			{
				if (isEnableNATWiFiToLAN != value)
				{
					isEnableNATWiFiToLAN = value;
					controller.ApplyWiFi = true;

					RaisePropertyChanged(ResourceLookup.cbu(-655687634));
				}
			}
		}

		public bool IsSupportedNATWiFiToLAN
		{
			get
			{
				// Without USB, or with USB but another mode, the result falls to the router check
				// below, which also demands AccessPoint.
				if (controller.IsUSB && Mode == WifiMode.AccessPoint)
				{
					return true;
				}

				Router router = controller.SelectedRouter;
				bool supported = false;
				if (router != null)
				{
					// For example, egi 1010 in AccessPoint mode gives true, while egi 1009, or any
					// value in Adapter mode, gives false.
					supported = router.egi >= 1010 && Mode == WifiMode.AccessPoint;
				}

				return supported;
			}
		}

		/// <summary>
		/// The null-conditional call means nothing is raised when no handler is attached.
		/// </summary>
		protected void RaisePropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

		public void ClearSsid() => SSID = string.Empty;

		/// <summary>
		/// Leaves DHCP on and every static address field empty.
		/// </summary>
		public void ResetAddressing()
		{
			EnableDHCP = true;
			IpAddress = string.Empty;
			SubnetMask = string.Empty;
			Gateway = string.Empty;
			Dns1 = string.Empty;
			Dns2 = string.Empty;
		}

		public void ResetSecurity()
		{
			SecurityMode = WifiSecurityMode.WPA2_Personal;
			SecurityUsername = string.Empty;
			SecurityKey = string.Empty;
			AccessPointPassword = string.Empty;
		}

		public void DisableNatWiFiToLan() => IsEnableNATWiFiToLAN = false;

		/// <summary>
		/// Order matters: setters inside may set ApplyWiFi, so it is cleared only at the end.
		/// </summary>
		public void Reset()
		{
			// If the mode is already Disabled this setter does nothing, so the explicit resets
			// that follow are still needed.
			Mode = WifiMode.Disabled;
			ClearSsid();
			ResetAddressing();
			ResetSecurity();
			DisableNatWiFiToLan();
			// Marks the freshly reset values as having nothing pending to apply.
			controller.ApplyWiFi = false;
		}

		public enum WifiSecurityMode
		{
			WPA2_Personal = 0,
			WPA2_Enterprise = 1
		}

		public enum WifiMode
		{
			Disabled = 0,
			Adapter = 1,
			AccessPoint = 2
		}
	}
}

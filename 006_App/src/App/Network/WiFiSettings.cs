/*
 * Holds the Wi-Fi part of a router's settings as bindable properties for a RouterSettingsViewModel
 * owner. Each setter acts only on a real change: it stores the value, sets the owner's ApplyWiFi
 * flag and raises PropertyChanged. Changing Mode clears every other setting through those same
 * setters. DisableAndReset restores the defaults and then clears ApplyWiFi again. Some property
 * changes on the owner are relayed as this object's own notifications, and the support checks read
 * the owner's USB state and its selected router.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;

namespace App.Network;

internal sealed class WiFiSettings : INotifyPropertyChanged
{
	public enum WiFiMode
	{
		Disabled,
		Adapter,
		AccessPoint
	}

	public enum WiFiSecurityMode
	{
		WPA2_Personal,
		WPA2_Enterprise
	}

	/// <summary>
	/// Display text for each mode, filled once in the constructor; the private setter lets bindings
	/// read it but not replace it.
	/// </summary>
	private Dictionary<WiFiMode, string> modeValues;

	private WiFiMode mode;

	private string ssid;

	private bool enableDhcp;

	private string ipAddress;

	private string subnetMask;

	private string gateway;

	private string dns1;

	private string dns2;

	private Dictionary<WiFiSecurityMode, string> securityModeValues;

	private WiFiSecurityMode securityMode;

	private string securityKey;

	private string securityUsername;

	private string accessPointPassword;

	private bool enableNatWiFiToLan;

	private PropertyChangedEventHandler propertyChanged;

	private RouterSettingsViewModel owner;

	/// <summary>
	/// A USB connection always counts as supported. Otherwise a router must be selected and must
	/// report the WiFi capability bit; with no router selected the result is false.
	/// </summary>
	public bool IsSupported
	{
		get
		{
			if (owner.IsUSB)
			{
				return true;
			}
			if (owner.SelectedRouter == null)
			{
				return false;
			}
			return (owner.SelectedRouter.GetCapabilities() & DeviceCapabilities.WiFi) == DeviceCapabilities.WiFi;
		}
	}

	public Dictionary<WiFiMode, string> ModeValues
	{
		get
		{
			return modeValues;
		}
		private set
		{
			modeValues = value;
		}
	}

	public WiFiMode Mode
	{
		get
		{
			return mode;
		}
		set
		{
			// The resets run before the new mode is stored, so handlers they trigger still see the
			// old Mode. Each reset goes through a setter, so each one also sets ApplyWiFi.
			if (mode != value)
			{
				ResetSsid();
				ResetIpSettings();
				ResetSecuritySettings();
				ResetNatSettings();
				mode = value;
				owner.ApplyWiFi = true;
				// This is evaluated after the new mode is stored. When it is false, the sharing
				// host's Wi-Fi flag is cleared.
				if (!owner.IsWiFiAvailableForICS)
				{
					owner.InternetSharingHost.WiFiEnabled = false;
				}
				// ResetIpSettings has just set EnableDHCP to true, and access point mode overrides
				// that: Adapter to AccessPoint ends with DHCP false, while AccessPoint to Adapter
				// ends with DHCP true.
				if (IsModeAccessPoint)
				{
					EnableDHCP = false;
				}
				RaisePropertyChanged(StringLookup.ahn(-74283173));
				RaisePropertyChanged(StringLookup.ahn(-74265752));
				RaisePropertyChanged(StringLookup.ahn(-74265835));
				RaisePropertyChanged(StringLookup.ahn(-74265795));
			}
		}
	}

	public bool IsModeDisabled => Mode == WiFiMode.Disabled;

	public bool IsModeAccessPoint => Mode == WiFiMode.AccessPoint;

	public string SSID
	{
		get
		{
			return ssid;
		}
		set
		{
			// String inequality here is ordinal, so assigning the same text again raises nothing
			// and leaves ApplyWiFi untouched.
			if (ssid != value)
			{
				ssid = value;
				owner.ApplyWiFi = true;
				RaisePropertyChanged(StringLookup.ahn(-74253083));
			}
		}
	}

	public bool EnableDHCP
	{
		get
		{
			return enableDhcp;
		}
		set
		{
			if (enableDhcp != value)
			{
				enableDhcp = value;
				owner.ApplyWiFi = true;
				RaisePropertyChanged(StringLookup.ahn(-74257769));
			}
		}
	}

	public string IpAddress
	{
		get
		{
			return ipAddress;
		}
		set
		{
			if (ipAddress != value)
			{
				ipAddress = value;
				owner.ApplyWiFi = true;
				RaisePropertyChanged(StringLookup.ahn(-74281740));
			}
		}
	}

	public string SubnetMask
	{
		get
		{
			return subnetMask;
		}
		set
		{
			if (subnetMask != value)
			{
				subnetMask = value;
				owner.ApplyWiFi = true;
				RaisePropertyChanged(StringLookup.ahn(-74281756));
			}
		}
	}

	public string Gateway
	{
		get
		{
			return gateway;
		}
		set
		{
			if (gateway != value)
			{
				gateway = value;
				owner.ApplyWiFi = true;
				RaisePropertyChanged(StringLookup.ahn(-74252877));
			}
		}
	}

	public string Dns1
	{
		get
		{
			return dns1;
		}
		set
		{
			if (dns1 != value)
			{
				dns1 = value;
				owner.ApplyWiFi = true;
				RaisePropertyChanged(StringLookup.ahn(-74265652));
			}
		}
	}

	public string Dns2
	{
		get
		{
			return dns2;
		}
		set
		{
			if (dns2 != value)
			{
				dns2 = value;
				owner.ApplyWiFi = true;
				RaisePropertyChanged(StringLookup.ahn(-74265661));
			}
		}
	}

	public Dictionary<WiFiSecurityMode, string> SecurityModeValues
	{
		get
		{
			return securityModeValues;
		}
		private set
		{
			securityModeValues = value;
		}
	}

	public WiFiSecurityMode SecurityMode
	{
		get
		{
			return securityMode;
		}
		set
		{
			if (securityMode != value)
			{
				securityMode = value;
				owner.ApplyWiFi = true;
				RaisePropertyChanged(StringLookup.ahn(-74253160));
				RaisePropertyChanged(StringLookup.ahn(-74265889));
				RaisePropertyChanged(StringLookup.ahn(-74265860));
			}
		}
	}

	/// <summary>
	/// These flags are derived from SecurityMode on each read and have no backing fields.
	/// </summary>
	public bool IsSecurityModeWPA2Personal => SecurityMode == WiFiSecurityMode.WPA2_Personal;

	public bool IsSecurityModeWPA2Enterprise => SecurityMode == WiFiSecurityMode.WPA2_Enterprise;

	public string SecurityKey
	{
		get
		{
			return securityKey;
		}
		set
		{
			if (securityKey != value)
			{
				securityKey = value;
				owner.ApplyWiFi = true;
				RaisePropertyChanged(StringLookup.ahn(-74253177));
			}
		}
	}

	public string SecurityUsername
	{
		get
		{
			return securityUsername;
		}
		set
		{
			if (securityUsername != value)
			{
				securityUsername = value;
				owner.ApplyWiFi = true;
				RaisePropertyChanged(StringLookup.ahn(-74253131));
			}
		}
	}

	public string AccessPointPassword
	{
		get
		{
			return accessPointPassword;
		}
		set
		{
			if (accessPointPassword != value)
			{
				accessPointPassword = value;
				owner.ApplyWiFi = true;
				RaisePropertyChanged(StringLookup.ahn(-74253220));
			}
		}
	}

	public bool IsEnableNatWiFiToLan
	{
		get
		{
			return enableNatWiFiToLan;
		}
		set
		{
			if (enableNatWiFiToLan != value)
			{
				enableNatWiFiToLan = value;
				owner.ApplyWiFi = true;
				RaisePropertyChanged(StringLookup.ahn(-74265957));
			}
		}
	}

	public bool IsSupportedNatWiFiToLan
	{
		get
		{
			// A USB connection in access point mode is enough. Otherwise a selected router needs
			// FirmwareBuild of at least 1010 and Mode must be AccessPoint: build 1009 gives false,
			// build 1010 gives true, and no router gives false.
			if (owner.IsUSB && Mode == WiFiMode.AccessPoint)
			{
				return true;
			}
			RouterInfo selectedRouter = owner.SelectedRouter;
			bool result = false;
			if (selectedRouter != null)
			{
				result = selectedRouter.FirmwareBuild >= 1010 && Mode == WiFiMode.AccessPoint;
			}
			return result;
		}
	}

	/// <summary>
	/// Add and remove build a combined or reduced delegate and install it with CompareExchange.
	/// They retry whenever another thread changed the field in the meantime, so concurrent
	/// subscriptions are not lost.
	/// </summary>
	public event PropertyChangedEventHandler PropertyChanged
	{
		add
		{
			PropertyChangedEventHandler propertyChangedEventHandler = propertyChanged;
			PropertyChangedEventHandler propertyChangedEventHandler2;
			do
			{
				propertyChangedEventHandler2 = propertyChangedEventHandler;
				PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Combine(propertyChangedEventHandler2, value);
				propertyChangedEventHandler = Interlocked.CompareExchange(ref propertyChanged, value2, propertyChangedEventHandler2);
			}
			while (propertyChangedEventHandler != propertyChangedEventHandler2);
		}
		remove
		{
			PropertyChangedEventHandler propertyChangedEventHandler = propertyChanged;
			PropertyChangedEventHandler propertyChangedEventHandler2;
			do
			{
				propertyChangedEventHandler2 = propertyChangedEventHandler;
				PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Remove(propertyChangedEventHandler2, value);
				propertyChangedEventHandler = Interlocked.CompareExchange(ref propertyChanged, value2, propertyChangedEventHandler2);
			}
			while (propertyChangedEventHandler != propertyChangedEventHandler2);
		}
	}

	public WiFiSettings(RouterSettingsViewModel owner)
	{
		this.owner = owner;
		// This subscription lets OnOwnerPropertyChanged re-raise notifications. No unsubscribe
		// appears in this class.
		this.owner.PropertyChanged += OnOwnerPropertyChanged;
		Dictionary<WiFiMode, string> dictionary = new Dictionary<WiFiMode, string>();
		dictionary.Add(WiFiMode.Disabled, StringLookup.ahn(-74265726));
		dictionary.Add(WiFiMode.Adapter, StringLookup.ahn(-74265675));
		dictionary.Add(WiFiMode.AccessPoint, StringLookup.ahn(-74265689));
		ModeValues = dictionary;
		Dictionary<WiFiSecurityMode, string> dictionary2 = new Dictionary<WiFiSecurityMode, string>();
		dictionary2.Add(WiFiSecurityMode.WPA2_Personal, StringLookup.ahn(-74265774));
		dictionary2.Add(WiFiSecurityMode.WPA2_Enterprise, StringLookup.ahn(-74265730));
		SecurityModeValues = dictionary2;
	}

	protected void RaisePropertyChanged(string name)
	{
		// The delegate is copied to a local first, so a concurrent unsubscribe cannot null it
		// between the check and the call.
		PropertyChangedEventHandler propertyChangedEventHandler = propertyChanged;
		if (propertyChangedEventHandler != null)
		{
			propertyChangedEventHandler(this, new PropertyChangedEventArgs(name));
		}
	}

	private void OnOwnerPropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		// Either of the two owner property names triggers two notifications from this object, so
		// bindings re-read values that depend on owner state.
		if (e.PropertyName == StringLookup.ahn(-74284393) || e.PropertyName == StringLookup.ahn(-74284405))
		{
			RaisePropertyChanged(StringLookup.ahn(-74284364));
			RaisePropertyChanged(StringLookup.ahn(-74265795));
		}
	}

	public void ResetSsid()
	{
		SSID = string.Empty;
	}

	public void ResetIpSettings()
	{
		// DHCP on with every static address field empty is the default state.
		EnableDHCP = true;
		IpAddress = string.Empty;
		SubnetMask = string.Empty;
		Gateway = string.Empty;
		Dns1 = string.Empty;
		Dns2 = string.Empty;
	}

	public void ResetSecuritySettings()
	{
		// Security returns to WPA2 Personal, and the credentials for both security modes and the
		// access point password are cleared.
		SecurityMode = WiFiSecurityMode.WPA2_Personal;
		SecurityUsername = string.Empty;
		SecurityKey = string.Empty;
		AccessPointPassword = string.Empty;
	}

	public void ResetNatSettings()
	{
		IsEnableNatWiFiToLan = false;
	}

	public void DisableAndReset()
	{
		// If Mode is already Disabled this setter does nothing, so the explicit resets below are
		// still needed.
		Mode = WiFiMode.Disabled;
		ResetSsid();
		ResetIpSettings();
		ResetSecuritySettings();
		ResetNatSettings();
		// This must stay last: every reset setter above sets ApplyWiFi to true, and this line
		// leaves the defaults marked as not needing to be applied.
		owner.ApplyWiFi = false;
	}
}

using FirstFloor.ModernUI.Presentation;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using ControlCenterResources;

namespace App
{
    /// <summary>
    /// Wireless settings bound to the settings view for the router or USB device in the shared
    /// context. Any effective edit sets the context's ApplyWiFi flag, and Reset clears it.
    /// </summary>
    internal sealed class WifiSettings : INotifyPropertyChanged
    {
        #region Fields
        private Modes mode;
        private string ssid;
        private bool enableDHCP;
        private string ipAddress;
        private string subnetMask;
        private string gateway;
        private string dns1;
        private string dns2;
        private SecurityModeType securityMode;
        private string securityKey;
        private string securityUsername;
        private string accessPointPassword;
        private bool enableNATWiFiToLAN;
        private RouterContext model;
        #endregion

        public WifiSettings(RouterContext routerContext)
        { 
            model = routerContext;
            // The handler is attached for the life of the context and is never detached, so the
            // context keeps this instance alive.
            model.PropertyChanged += (sender, e) =>
            {
                // Only these two context properties change the support answers, so other context
                // changes raise nothing here.
                if (e.PropertyName == nameof(RouterContext.IsUSB)
                    || e.PropertyName == nameof(RouterContext.SelectedRouter))
                {
                    OnPropertyChanged(nameof(IsSupported));
                    OnPropertyChanged(nameof(IsSupportedNATWiFiToLAN));
                }
            };

            // Mode values are empty strings, so any label a binding shows comes from elsewhere.
            // The keys are the selectable modes.
            var modeValues = new Dictionary<Modes, string>();
            modeValues.Add(Modes.Disabled, "");
            modeValues.Add(Modes.Adapter, "");
            modeValues.Add(Modes.AccessPoint, "");
            ModeValues = modeValues;

            var securityModeValues = new Dictionary<SecurityModeType, string>();
            securityModeValues.Add(SecurityModeType.WPA2_Personal, "");
            securityModeValues.Add(SecurityModeType.WPA2_Enterprise, "");
            SecurityModeValues = securityModeValues;
        }

        #region Events
        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Enums
        /// <summary>
        /// Wi-Fi Mode items.
        /// </summary>
        public enum Modes
        {
            Disabled,
            Adapter,
            AccessPoint,
        }

        /// <summary>
        /// Wi-Fi Security Mode items.
        /// </summary>
        public enum SecurityModeType
        {
            WPA2_Personal,
            WPA2_Enterprise,
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the enabled or not.
        /// </summary>
        public bool IsSupported
        {
            get
            {
                // A USB device counts as Wi-Fi capable without asking it. A router counts only
                // when one is selected.
                if (model.IsUSB)
                {
                    return true;
                }
                else if (model.SelectedRouter == null)
                {
                    return false;
                }
                RouterCapability value = model.SelectedRouter.wifiStatus();
                // All bits of WIFI_AP_CAPABLE must be set; a partial overlap gives false.
                return ((value & RouterCapability.WIFI_AP_CAPABLE) == RouterCapability.WIFI_AP_CAPABLE);
            }
        }

        /// <summary>
        /// Gets the available mode list.
        /// </summary>
        public Dictionary<Modes, string> ModeValues { get; private set; }

        /// <summary>
        /// Gets or sets the Mode.
        /// </summary>
        public Modes Mode
        {
            get
            {
                return mode;
            }
            set
            {
                // Setting the same mode again is a no-op, so the resets below run only on a real
                // change.
                if (mode != value)
                {
                    // The resets run before the new mode is stored. Their own change notifications
                    // therefore still see the old Mode.
                    ClearSsid();
                    ResetAddressing();
                    ResetSecurity();
                    // Sharing is switched off because IsSupportedNATWiFiToLAN may be false in the
                    // new mode.
                    DisableNat();
                    mode = value;
                    // Set explicitly because the resets raise the flag only when a value actually
                    // differed.
                    model.ApplyWiFi = true;
                    // Leaving Wi-Fi enabled in the active configuration is allowed only while the
                    // context reports Wi-Fi as usable for sharing.
                    if (!model.IsWiFiAvailableForICS)
                    {
                        model.activeConfigManager.WiFiEnabled = false;
                    }
                    // This comes after the resets, which turn DHCP on, so access point mode always
                    // ends with DHCP off.
                    if (IsModeAccessPoint)
                    {
                        EnableDHCP = false;
                    }
                    // The derived flags and the sharing support all depend on Mode, so each is
                    // announced too.
                    OnPropertyChanged(nameof(Mode));
                    OnPropertyChanged(nameof(IsModeAccessPoint));
                    OnPropertyChanged(nameof(IsModeDisabled));
                    OnPropertyChanged(nameof(IsSupportedNATWiFiToLAN));
                }
            }
        }

        /// <summary>
        /// Gets the value indicating if the disabled mode is selected. 
        /// </summary>
        public bool IsModeDisabled
        {
            get
            {
                return Mode == Modes.Disabled;
            }
        }

        /// <summary>
        /// Gets the value indicating if the selected Mode is AccessPoint.
        /// </summary>
        public bool IsModeAccessPoint
        {
            get
            {
                return Mode == Modes.AccessPoint;
            }
        }

        /// <summary>
        /// Gets or sets the WiFi SSID.
        /// </summary>
        public string SSID
        {
            get
            {
                return ssid;
            }
            set
            {
                // Ordinal string comparison: null and empty differ, so clearing a null SSID still
                // counts as a pending change.
                if (ssid != value)
                {
                    ssid = value;
                    model.ApplyWiFi = true;
                    OnPropertyChanged(nameof(SSID));
                }
            }
        }

        /// <summary>
        /// Gets or sets the EnableDHCP status.
        /// </summary>
        public bool EnableDHCP
        {
            get
            {
                return enableDHCP;
            }
            set
            {
                if (enableDHCP != value)
                {
                    enableDHCP = value;
                    model.ApplyWiFi = true;
                    OnPropertyChanged(nameof(EnableDHCP));
                }
            }
        }

        /// <summary>
        /// Gets or sets the Ip Address.
        /// </summary>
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
                    model.ApplyWiFi = true;
                    OnPropertyChanged(nameof(IpAddress));
                }
            }
        }

        /// <summary>
        /// Gets or sets the Subnet Mask.
        /// </summary>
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
                    model.ApplyWiFi = true;
                    OnPropertyChanged(nameof(SubnetMask));
                }
            }
        }

        /// <summary>
        /// Gets or sets the Gateway.
        /// </summary>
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
                    model.ApplyWiFi = true;
                    OnPropertyChanged(nameof(Gateway));
                }
            }
        }

        /// <summary>
        /// Gets or sets the Dns1.
        /// </summary>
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
                    model.ApplyWiFi = true;
                    OnPropertyChanged(nameof(Dns1));
                }
            }
        }

        /// <summary>
        /// Gets or sets the Dns2.
        /// </summary>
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
                    model.ApplyWiFi = true;
                    OnPropertyChanged(nameof(Dns2));
                }
            }
        }

        /// <summary>
        /// Gets available the security mode list.
        /// </summary>
        public Dictionary<SecurityModeType, string> SecurityModeValues { get; private set; }

        /// <summary>
        /// Gets or sets the security mode.
        /// </summary>
        public SecurityModeType SecurityMode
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
                    model.ApplyWiFi = true;
                    OnPropertyChanged(nameof(SecurityMode));
                    // Raising SecurityModeValues makes bound lists refresh, although the
                    // dictionary itself is unchanged. Both WPA2 flags follow the mode.
                    OnPropertyChanged(nameof(SecurityModeValues));
                    OnPropertyChanged(nameof(IsSecurityModeWPA2Personal));
                    OnPropertyChanged(nameof(IsSecurityModeWPA2Enterprise));
                }
            }
        }

        /// <summary>
        /// Gets the value indicating if the security mode is WPA2 Personal.
        /// </summary>
        public bool IsSecurityModeWPA2Personal
        {
            get
            {
                return SecurityMode == SecurityModeType.WPA2_Personal;
            }
        }

        /// <summary>
        /// Gets the value indicating if the security mode is WPA2 Enterprise
        /// </summary>
        public bool IsSecurityModeWPA2Enterprise
        {
            get
            {
                return SecurityMode == SecurityModeType.WPA2_Enterprise;
            }
        }

        /// <summary>
        /// Gets or sets the security preshared key.
        /// </summary>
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
                    model.ApplyWiFi = true;
                    OnPropertyChanged(nameof(SecurityKey));
                }
            }
        }

        /// <summary>
        /// Gets or sets the security authentication username.
        /// </summary>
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
                    model.ApplyWiFi = true;
                    OnPropertyChanged(nameof(SecurityUsername));
                }
            }
        }

        /// <summary>
        /// Gets or sets the Access Point password.
        /// </summary>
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
                    model.ApplyWiFi = true;
                    OnPropertyChanged(nameof(AccessPointPassword));
                }
            }
        }

        /// <summary>
        /// Gets or sets the WiFi Internet Sharing (NAT to LAN) feature.
        /// </summary>
        public bool IsEnableNATWiFiToLAN
        {
            get
            {
                return enableNATWiFiToLAN;
            }
            set
            {
                if (enableNATWiFiToLAN != value)
                {
                    enableNATWiFiToLAN = value;
                    model.ApplyWiFi = true;
                    OnPropertyChanged(nameof(IsEnableNATWiFiToLAN));
                }
            }
        }

        /// <summary>
        /// Gets the value indicating if the Internet Sharing (NAT to LAN) feature is supported.
        /// </summary>
        public bool IsSupportedNATWiFiToLAN
        {
            get
            {
                // A USB device supports sharing in access point mode regardless of firmware.
                if (model.IsUSB && Mode == Modes.AccessPoint)
                {
                    return true;
                }

                var router = model.SelectedRouter;
                bool supported = false;
                if (router != null)
                {
                    // A router needs firmware build 1010 or later and access point mode. For
                    // example, build 1009 gives false and 1010 gives true.
                    supported = router.firmwareBuildNo >= 1010 && Mode == Modes.AccessPoint;
                }

                return supported;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            // The delegate is copied first, so a handler removed on another thread after the null
            // check is not invoked through a null reference.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Reset SSID to default.
        /// </summary>
        public void ClearSsid()
        {
            // The property is assigned rather than the field, so the UI is notified and ApplyWiFi
            // is raised when the SSID was not already empty.
            SSID = string.Empty;
        }

        /// <summary>
        /// Reset IP to default.
        /// </summary>
        public void ResetAddressing()
        {
            // The default is DHCP on with every static address field emptied. The Mode setter
            // turns DHCP off again for access point mode.
            EnableDHCP = true;
            IpAddress = string.Empty;
            SubnetMask = string.Empty;
            Gateway = string.Empty;
            Dns1 = string.Empty;
            Dns2 = string.Empty;
        }

        /// <summary>
        /// Reset Security to default.
        /// </summary>
        public void ResetSecurity()
        {
            // The defaults are WPA2 Personal with empty credentials. Each assignment raises
            // ApplyWiFi only if the value changed.
            SecurityMode = SecurityModeType.WPA2_Personal;
            SecurityUsername = string.Empty;
            SecurityKey = string.Empty;
            AccessPointPassword = string.Empty;
        }

        /// <summary>
        /// Reset Firewall (Internet Sharing) to default.
        /// </summary>
        public void DisableNat()
        {
            IsEnableNATWiFiToLAN = false;
        }

        /// <summary>
        /// Reset WiFi Settings to default.
        /// </summary>
        public void Reset()
        {
            // Setting Mode runs the same resets when the mode differs. The explicit calls below
            // cover the case where the mode is already Disabled.
            Mode = Modes.Disabled;
            ClearSsid();
            ResetAddressing();
            ResetSecurity();
            DisableNat();
            // This must come last, because every reset above may have set the flag. The reset
            // state is treated as nothing pending.
            model.ApplyWiFi = false;
        }
        #endregion
    }
}

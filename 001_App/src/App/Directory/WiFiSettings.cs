/*
 * Holds a router host's wireless settings as bindable state and marks the host whenever a setting
 * really changes. Each setter compares the new value with the stored one. Only on a difference
 * does it store the value, set routerHost.ApplyWiFi and raise PropertyChanged for its own name and
 * for any read-only property derived from it. The host also feeds back in: its own change
 * notifications make this object re-announce IsSupported, which reads the host's USB state and
 * selected router. Reset goes through the same setters and then clears ApplyWiFi, so that clearing
 * has to stay last.
 */
#pragma warning disable 1591

namespace App.Directory
{
    using System.Collections.Generic;
    using System.ComponentModel;

    /// <summary>
    /// Acts as a change-notifying view model, so a binding on any property is refreshed only
    /// through the names passed to OnPropertyChanged.
    /// </summary>
    internal sealed class WiFiSettings : INotifyPropertyChanged
    {
        #region Enums

        public enum WiFiSecurityMode
        {
            WPA2_Personal,
            WPA2_Enterprise,
        }

        public enum WiFiMode
        {
            Disabled,
            Adapter,
            AccessPoint,
        }

        #endregion

        #region Fields

        /// <summary>
        /// The strings need not match the enum names: the constructor maps Adapter to "AdHoc".
        /// </summary>
        private Dictionary<WiFiMode, string> modeValues;
        private WiFiMode mode = WiFiMode.Disabled;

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

        /// <summary>
        /// Shared with the caller and used in both directions: setters write its ApplyWiFi flag,
        /// IsSupported reads its state, and its PropertyChanged event drives IsSupported
        /// notifications here.
        /// </summary>
        private RouterHost routerHost;

        #endregion

        #region Constructors

        public WiFiSettings(RouterHost host)
        {
            routerHost = host;
            // IsSupported has no setter of its own, so listeners only learn of a change through
            // this relay from the host properties it depends on.
            routerHost.PropertyChanged += delegate(object sender, PropertyChangedEventArgs e)
            {
                if (e.PropertyName == "ExtendIcsCurrentStatus" || e.PropertyName == "SelectedAdapter")
                {
                    OnPropertyChanged("IsSupported");
                }
            };
            ModeValues = new Dictionary<WiFiMode, string>
            {
                { WiFiMode.Disabled, "Disabled" },
                { WiFiMode.Adapter, "AdHoc" },
                { WiFiMode.AccessPoint, "AccessPoint" },
            };

            SecurityModeValues = new Dictionary<WiFiSecurityMode, string>
            {
                { WiFiSecurityMode.WPA2_Personal, "WPA2_Personal" },
                { WiFiSecurityMode.WPA2_Enterprise, "WPA2_Enterprise" },
            };
        }

        #endregion

        #region Properties

        public bool IsSupported
        {
            get
            {
                // A USB host counts as supported before any router is checked, so a null
                // SelectedRouter does not matter in that case.
                if (routerHost.IsUSB)
                {
                    return true;
                }

                if (routerHost.SelectedRouter == null)
                {
                    return false;
                }

                // Tests the single bit 8192 (2^13) of the flags returned by fze(). For example,
                // flags of 8193 give 8193 & 8192 = 8192, so the result is true, while flags of
                // 4096 give 0, so it is false.
                return (routerHost.SelectedRouter.fze() & (RouterFlags)8192u) == (RouterFlags)8192u;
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
                // Assigning the current mode again does nothing: no flag is set and no event is
                // raised.
                if (mode != value)
                {
                    mode = value;
                    // Marks the host as having wireless changes pending; Reset is the one place in
                    // this class that clears it.
                    routerHost.ApplyWiFi = true;
                    // Whenever the host reports that wireless is not available for ICS, any mode
                    // change also forces bgi.WiFiEnabled off, whichever mode is chosen.
                    if (!routerHost.IsWiFiAvailableForICS)
                    {
                        routerHost.bgi.WiFiEnabled = false;
                    }

                    // Mode is announced along with the values derived from it. EnableDHCP is
                    // included because its getter depends on the mode. IsModeAdapter is announced
                    // although no such property is declared in this class.
                    OnPropertyChanged("Mode");
                    OnPropertyChanged("IsModeAdapter");
                    OnPropertyChanged("IsModeDisabled");
                    OnPropertyChanged("IsModeAccessPoint");
                    OnPropertyChanged("EnableDHCP");
                }
            }
        }

        public bool IsModeDisabled 
        {
            get
            {
                return Mode == WiFiMode.Disabled;
            }
        }

        public bool IsModeAccessPoint
        {
            get
            {
                return Mode == WiFiMode.AccessPoint;
            }
        }

        public string SSID
        {
            get
            {
                return ssid;
            }

            set
            {
                // C# string != compares contents, so assigning an equal but separate string leaves
                // ApplyWiFi untouched. Going from null to an empty string does count as a change.
                if (ssid != value)
                {
                    ssid = value;
                    routerHost.ApplyWiFi = true;
                    OnPropertyChanged("SSID");
                }
            }
        }

        public bool EnableDHCP
        {
            get
            {
                // In AccessPoint mode the getter reports false but keeps the stored flag.
                // Switching back to another mode shows the earlier choice again, which is why the
                // Mode setter re-announces EnableDHCP.
                if (Mode != WiFiMode.AccessPoint)
                {
                    return enableDhcp;
                }

                return false;
            }

            set
            {
                // Compares against the field, not the getter. So in AccessPoint mode, setting true
                // still stores the value, sets ApplyWiFi and raises EnableDHCP, even though the
                // getter keeps returning false.
                if (enableDhcp != value)
                {
                    enableDhcp = value;
                    routerHost.ApplyWiFi = true;
                    OnPropertyChanged("EnableDHCP");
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
                    routerHost.ApplyWiFi = true;
                    OnPropertyChanged("IpAddress");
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
                    routerHost.ApplyWiFi = true;
                    OnPropertyChanged("SubnetMask");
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
                    routerHost.ApplyWiFi = true;
                    OnPropertyChanged("Gateway");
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
                    routerHost.ApplyWiFi = true;
                    OnPropertyChanged("Dns1");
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
                    routerHost.ApplyWiFi = true;
                    OnPropertyChanged("Dns2");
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
                // Raises the two derived boolean names as well, because they have no setters and
                // bindings to them would otherwise stay stale.
                if (securityMode != value)
                {
                    securityMode = value;
                    routerHost.ApplyWiFi = true;
                    OnPropertyChanged("SecurityMode");
                    OnPropertyChanged("IsSecurityModeWPA2Personal");
                    OnPropertyChanged("IsSecurityModeWPA2Enterprise");
                }
            }
        }

        public bool IsSecurityModeWPA2Personal
        {
            get
            {
                return SecurityMode == WiFiSecurityMode.WPA2_Personal;
            }
        }

        public bool IsSecurityModeWPA2Enterprise
        {
            get
            {
                return SecurityMode == WiFiSecurityMode.WPA2_Enterprise;
            }
        }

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
                    routerHost.ApplyWiFi = true;
                    OnPropertyChanged("SecurityKey");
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
                    routerHost.ApplyWiFi = true;
                    OnPropertyChanged("SecurityUsername");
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
                    routerHost.ApplyWiFi = true;
                    OnPropertyChanged("AccessPointPassword");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Methods

        protected void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot leave a null to invoke.
            PropertyChangedEventHandler propertyChangedEventHandler = PropertyChanged;
            if (propertyChangedEventHandler != null)
            {
                propertyChangedEventHandler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public void Reset()
        {
            // Each assignment goes through its setter. Values that differ from the defaults set
            // ApplyWiFi and raise their own notifications, and a change of Mode can also switch
            // off bgi.WiFiEnabled as in the Mode setter.
            Mode = WiFiMode.Disabled;
            SSID = string.Empty;
            // Setting true even while Mode is AccessPoint is harmless: the stored flag only shows
            // once the mode leaves AccessPoint.
            EnableDHCP = true;
            IpAddress = string.Empty;
            SubnetMask = string.Empty;
            Gateway = string.Empty;
            Dns1 = string.Empty;
            Dns2 = string.Empty;
            SecurityMode = WiFiSecurityMode.WPA2_Personal;
            SecurityKey = string.Empty;
            SecurityUsername = string.Empty;

            // Must come after all the setters above, because any of them may set ApplyWiFi back to
            // true. Placed earlier, a reset to defaults would leave the host marked as having
            // changes to apply.
            routerHost.ApplyWiFi = false;
        }

        #endregion
    }
}

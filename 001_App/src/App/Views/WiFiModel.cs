/*
 * Holds the editable Wi-Fi settings that a view binds to, and raises PropertyChanged for each
 * change so bound controls refresh. Every setter that changes a value also sets the shared
 * ControlCenter.ApplyWiFi flag, which marks the settings as pending. Changing Mode first clears
 * the SSID, addressing, security and NAT fields through the Reset methods, then stores the new
 * mode and adjusts the settings that depend on it. The support checks read the ControlCenter's USB
 * state and selected router, and they are raised again whenever the ControlCenter reports a change
 * to IsUSB or IsRouterMode. ResetMode restores every default and clears ApplyWiFi last, so a
 * freshly reset model shows nothing pending.
 */
using System.Windows;
using System.ComponentModel;
using System.Collections.Generic;

namespace App.Views
{
    /// <summary>
    /// Every settings setter writes _controlCenter.ApplyWiFi whenever its value actually changes,
    /// so this model owns that flag only while it edits.
    /// </summary>
    internal sealed class WiFiModel : INotifyPropertyChanged
    {
        #region Settings

        private readonly ControlCenter _controlCenter;
        /// <summary>
        /// The enum default is 0, so a new model starts in WiFiMode.Disabled without any
        /// assignment.
        /// </summary>
        private WiFiMode _mode;
        private string _ssid;
        private bool _enableDHCP;
        private string _ipAddress;
        private string _subnetMask;
        private string _gateway;
        private string _dns1;
        private string _dns2;
        /// <summary>
        /// Defaults to WPA2_Personal, the enum's zero value.
        /// </summary>
        private WiFiSecurityMode _securityMode;
        private string _securityKey;
        private string _securityUsername;
        private string _accessPointPassword;
        private bool _enableNATWiFiToLan;

        public WiFiModel(ControlCenter controlCenter)
        {
            _controlCenter = controlCenter;
            // IsSupported reads IsUSB and the selected router, so the view must be told to re-read
            // it whenever the ControlCenter reports these changes.
            _controlCenter.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "IsUSB" || e.PropertyName == "IsRouterMode")
                {
                    NotifyPropertyChanged("IsSupported");
                    NotifyPropertyChanged("IsSupportedNATWiFiToLan");
                }
            };

            // Display labels keyed by enum value; the private setter means only the constructor
            // fills them.
            ModeValues = new Dictionary<WiFiMode, string>
            {
                { WiFiMode.Disabled, "Disabled" },
                { WiFiMode.Adapter, "Adapter" },
                { WiFiMode.AccessPoint, "Access Point" },
            };

            SecurityModeValues = new Dictionary<WiFiSecurityMode, string>
            {
                { WiFiSecurityMode.WPA2_Personal, "WPA2-Personal" },
                { WiFiSecurityMode.WPA2_Enterprise, "WPA2-Enterprise" },
            };
        }

        public bool IsSupported
        {
            get
            {
                // A USB connection counts as supported whatever router is selected; otherwise a
                // router must be selected and must report the flag.
                if (_controlCenter.IsUSB)
                {
                    return true;
                }

                if (_controlCenter.SelectedRouter == null)
                {
                    return false;
                }

                // The mask test needs every bit of WirelessDualChannel to be set, so other ability
                // bits in the result do not matter.
                return (_controlCenter.SelectedRouter.GetAbilitiesEx() & AbilitiesEx.WirelessDualChannel) == AbilitiesEx.WirelessDualChannel;
            }
        }

        public Dictionary<WiFiMode, string> ModeValues { get; private set; }

        public WiFiMode Mode
        {
            get { return _mode; }
            set
            {
                // Assigning the current mode again changes nothing, and it neither clears the
                // fields nor marks ApplyWiFi.
                if (_mode != value)
                {
                    // The resets run while the old mode is still stored; each one goes through the
                    // public setters, so they raise their own notifications and set ApplyWiFi.
                    ResetSSID();
                    ResetDHCP();
                    ResetPASK();
                    ResetNATWiFiToLAN();
                    _mode = value;
                    _controlCenter.ApplyWiFi = true;
                    // After the mode changes, Wi-Fi may no longer qualify for internet sharing, so
                    // sharing over Wi-Fi is switched off rather than left enabled.
                    if (!_controlCenter.IsWiFiAvailableForICS)
                    {
                        _controlCenter.InternetSharing.WiFiEnabled = false;
                    }
                    // ResetDHCP has just set EnableDHCP to true, and access point mode turns it
                    // back off; for example, switching from Adapter to AccessPoint ends with
                    // EnableDHCP false and blank static fields.
                    if (IsModeAccessPoint)
                    {
                        EnableDHCP = false;
                    }
                    // The derived Is... properties have no setters of their own, so the mode
                    // setter raises them here.
                    NotifyPropertyChanged("Mode");
                    NotifyPropertyChanged("IsModeDisabled");
                    NotifyPropertyChanged("IsModeAccessPoint");
                    NotifyPropertyChanged("SSID");
                    NotifyPropertyChanged("EnableNATWiFiToLan");
                    NotifyPropertyChanged("IsSupportedNATWiFiToLAN");
                }
            }
        }

        public bool IsModeDisabled
        {
            get { return (Mode == WiFiMode.Disabled); }
        }

        public bool IsModeAccessPoint
        {
            get { return (Mode == WiFiMode.AccessPoint); }
        }

        public string SSID
        {
            get { return _ssid; }
            set
            {
                // C# compares strings by value, so assigning identical text does not mark
                // ApplyWiFi or notify.
                if (_ssid != value)
                {
                    _ssid = value;
                    _controlCenter.ApplyWiFi = true;
                    NotifyPropertyChanged("SSID");
                }
            }
        }

        public bool EnableDHCP
        {
            get { return _enableDHCP; }
            set
            {
                if (_enableDHCP != value)
                {
                    _enableDHCP = value;
                    _controlCenter.ApplyWiFi = true;
                    NotifyPropertyChanged("EnableDHCP");
                }
            }
        }

        public string IpAddress
        {
            get { return _ipAddress; }
            set
            {
                if (_ipAddress != value)
                {
                    _ipAddress = value;
                    _controlCenter.ApplyWiFi = true;
                    NotifyPropertyChanged("IpAddress");
                }
            }
        }

        public string SubnetMask
        {
            get { return _subnetMask; }
            set
            {
                if (_subnetMask != value)
                {
                    _subnetMask = value;
                    _controlCenter.ApplyWiFi = true;
                    NotifyPropertyChanged("SubnetMask");
                }
            }
        }

        public string Gateway
        {
            get { return _gateway; }
            set
            {
                if (_gateway != value)
                {
                    _gateway = value;
                    _controlCenter.ApplyWiFi = true;
                    NotifyPropertyChanged("Gateway");
                }
            }
        }

        public string Dns1
        {
            get { return _dns1; }
            set
            {
                if (_dns1 != value)
                {
                    _dns1 = value;
                    _controlCenter.ApplyWiFi = true;
                    NotifyPropertyChanged("Dns1");
                }
            }
        }

        public string Dns2
        {
            get { return _dns2; }
            set
            {
                if (_dns2 != value)
                {
                    _dns2 = value;
                    _controlCenter.ApplyWiFi = true;
                    NotifyPropertyChanged("Dns2");
                }
            }
        }

        public Dictionary<WiFiSecurityMode, string> SecurityModeValues { get; private set; }

        public WiFiSecurityMode SecurityMode
        {
            get { return _securityMode; }
            set
            {
                if (_securityMode != value)
                {
                    _securityMode = value;
                    // Changing the security mode also raises SecurityUsername and SecurityKey, so
                    // fields that depend on the mode are re-read even though their values are
                    // unchanged.
                    _controlCenter.ApplyWiFi = true;
                    NotifyPropertyChanged("SecurityMode");
                    NotifyPropertyChanged("IsSecurityModeWPA2Personal");
                    NotifyPropertyChanged("IsSecurityModeWPA2Enterprise");
                    NotifyPropertyChanged("SecurityUsername");
                    NotifyPropertyChanged("SecurityKey");
                }
            }
        }

        public bool IsSecurityModeWPA2Personal
        {
            get { return (SecurityMode == WiFiSecurityMode.WPA2_Personal); }
        }

        public bool IsSecurityModeWPA2Enterprise
        {
            get { return (SecurityMode == WiFiSecurityMode.WPA2_Enterprise); }
        }

        public string SecurityKey
        {
            get { return _securityKey; }
            set
            {
                if (_securityKey != value)
                {
                    _securityKey = value;
                    _controlCenter.ApplyWiFi = true;
                    NotifyPropertyChanged("SecurityKey");
                }
            }
        }

        public string SecurityUsername
        {
            get { return _securityUsername; }
            set
            {
                if (_securityUsername != value)
                {
                    _securityUsername = value;
                    _controlCenter.ApplyWiFi = true;
                    NotifyPropertyChanged("SecurityUsername");
                }
            }
        }

        public string AccessPointPassword
        {
            get { return _accessPointPassword; }
            set
            {
                if (_accessPointPassword != value)
                {
                    _accessPointPassword = value;
                    _controlCenter.ApplyWiFi = true;
                    NotifyPropertyChanged("AccessPointPassword");
                }
            }
        }

        public bool IsEnableNATWiFiToLAN
        {
            get { return _enableNATWiFiToLan; }
            set
            {
                if (_enableNATWiFiToLan != value)
                {
                    _enableNATWiFiToLan = value;
                    _controlCenter.ApplyWiFi = true;
                    NotifyPropertyChanged("IsEnableNATWiFiToLAN");
                }
            }
        }

        public bool IsSupportedNATWiFiToLAN
        {
            get
            {
                // A USB connection needs only access point mode; a router connection also needs
                // firmware of at least 1010.
                if (_controlCenter.IsUSB && IsModeAccessPoint)
                {
                    return true;
                }

                Router selectedRouter = _controlCenter.SelectedRouter;
                return (selectedRouter != null && selectedRouter.ActiveFirmwareVersion >= 1010 && IsModeAccessPoint);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot cause a null invocation.
            PropertyChangedEventHandler propertyChangedHandler = PropertyChanged;
            if (propertyChangedHandler != null)
            {
                propertyChangedHandler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region Reset Method

        public void ResetSSID()
        {
            // Empty string, not null, is the cleared value for every text field in these reset
            // methods.
            SSID = string.Empty;
        }

        public void ResetDHCP()
        {
            // The reset default is DHCP on with blank static addressing fields.
            EnableDHCP = true;
            IpAddress = string.Empty;
            SubnetMask = string.Empty;
            Gateway = string.Empty;
            Dns1 = string.Empty;
            Dns2 = string.Empty;
        }

        public void ResetPASK()
        {
            // The security reset also raises the WPA2 mode notifications through the SecurityMode
            // setter when the mode was Enterprise.
            SecurityMode = WiFiSecurityMode.WPA2_Personal;
            SecurityUsername = string.Empty;
            SecurityKey = string.Empty;
            AccessPointPassword = string.Empty;
        }

        public void ResetNATWiFiToLAN()
        {
            IsEnableNATWiFiToLAN = false;
        }

        public void ResetMode()
        {
            // If the mode is already Disabled this assignment does nothing, so the explicit resets
            // below still clear the fields in that case.
            Mode = WiFiMode.Disabled;
            ResetSSID();
            ResetDHCP();
            ResetPASK();
            ResetNATWiFiToLAN();
            // This must come last, because every setter called above may have set ApplyWiFi to
            // true.
            _controlCenter.ApplyWiFi = false;
        }

        #endregion

        /// <summary>
        /// The values start at 0 so that Disabled is the field default; Mode uses them as
        /// dictionary keys for ModeValues.
        /// </summary>
        public enum WiFiMode
        {
            Disabled = 0,
            Adapter = 1,
            AccessPoint = 2,
        }

        /// <summary>
        /// WPA2_Personal is 0, which matches both the field default and the value that ResetPASK
        /// restores.
        /// </summary>
        public enum WiFiSecurityMode
        {
            WPA2_Personal = 0,
            WPA2_Enterprise = 1,
        }
    }
}

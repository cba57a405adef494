/*
 * Holds the Wi-Fi configuration being edited for a RouterHost and reports each change through
 * INotifyPropertyChanged. Each setter acts only when the value differs: it stores the value, sets
 * the host's ApplyWiFi flag and raises one or more property names. Changing Mode first clears the
 * SSID, IP, security and NAT fields through the Reset helpers and then stores the new mode. Reset
 * returns every field to its default and clears ApplyWiFi last. The support checks read the host's
 * USB state and its selected router, and the host's own change events are re-raised as
 * notifications on this object.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Networking
{
    internal sealed class WiFiSetting : INotifyPropertyChanged
    {
        /// <summary>
        /// Subscribes to the host's change events, then builds the two lookup tables of display
        /// text. The subscription is made once here and is not removed anywhere in this class.
        /// </summary>
        public WiFiSetting(RouterHost host)
        {
            this.host = host;
            this.host.PropertyChanged += (sender, e) =>
            {
                // When the host reports either of two property names read from StringTable, two
                // other names, also read from StringTable, are raised on this object so its
                // listeners refresh.
                if (e.PropertyName == StringTable.gei(-2068772736) || e.PropertyName == StringTable.gei(-2068772620))
                {
                    this.OnPropertyChanged(StringTable.gei(-2068772639));
                    this.OnPropertyChanged(StringTable.gei(-2068742616));
                }
            };
            // Maps each WiFiMode to its display text. The private setter means only the
            // constructor assigns the table.
            Dictionary<WiFiMode, string> modes = new Dictionary<WiFiMode, string>();
            modes.Add(WiFiMode.Disabled, StringTable.gei(-2068779929));
            modes.Add(WiFiMode.Adapter, StringTable.gei(-2068742512));
            modes.Add(WiFiMode.AccessPoint, StringTable.gei(-2068742526));
            this.ModeValues = modes;
            // Maps each security mode to its display text, built the same way as the mode table.
            Dictionary<WiFiSecurityMode, string> securityModes = new Dictionary<WiFiSecurityMode, string>();
            securityModes.Add(WiFiSecurityMode.WPA2_Personal, StringTable.gei(-2068742415));
            securityModes.Add(WiFiSecurityMode.WPA2_Enterprise, StringTable.gei(-2068742419));
            this.SecurityModeValues = securityModes;
        }

        /// <summary>
        /// USB hosts count as supported without a router. Otherwise a router must be selected, and
        /// its flags must include WiFiSupport.
        /// </summary>
        public bool IsSupported
        {
            get
            {
                if (this.host.IsUSB)
                {
                    return true;
                }
                if (this.host.SelectedRouter == null)
                {
                    return false;
                }
                return (this.host.SelectedRouter.GetFlags() & RouterFlags.WiFiSupport) == RouterFlags.WiFiSupport;
            }
        }

        public Dictionary<WiFiMode, string> ModeValues
        {
            get
            {
                return this.modeValues;
            }
            private set
            {
                this.modeValues = value;
            }
        }

        /// <summary>
        /// Changing the mode discards every mode-specific setting, so a value entered under one
        /// mode never carries into another.
        /// </summary>
        public WiFiMode Mode
        {
            get
            {
                return this.mode;
            }
            set
            {
                if (this.mode != value)
                {
                    // These run before the new mode is stored. Each reset goes through the public
                    // setters, so each raises its own notifications and sets ApplyWiFi.
                    this.ResetSSID();
                    this.ResetIpSettings();
                    this.ResetSecurity();
                    this.ResetNat();
                    this.mode = value;
                    this.host.ApplyWiFi = true;
                    // If the host reports Wi-Fi as unavailable for ICS, the ICS Wi-Fi option is
                    // switched off.
                    if (!this.host.IsWiFiAvailableForICS)
                    {
                        this.host.IcsSetting.WiFiEnabled = false;
                    }
                    // ResetIpSettings above has just set DHCP to true. In AccessPoint mode it is
                    // turned back off, so switching from Adapter to AccessPoint ends with
                    // EnableDHCP false, and switching to Adapter leaves it true.
                    if (this.IsModeAccessPoint)
                    {
                        this.EnableDHCP = false;
                    }
                    // ModeValues is raised even though its table did not change, along with every
                    // flag derived from Mode, so all mode-dependent bindings re-read their values.
                    this.OnPropertyChanged("ModeValues");
                    this.OnPropertyChanged("IsModeDisabled");
                    this.OnPropertyChanged("IsModeAccessPoint");
                    this.OnPropertyChanged("IsSupportedNATWiFiToLAN");
                    this.OnPropertyChanged("Mode");
                }
            }
        }

        public bool IsModeDisabled
        {
            get
            {
                return this.Mode == WiFiMode.Disabled;
            }
        }

        public bool IsModeAccessPoint
        {
            get
            {
                return this.Mode == WiFiMode.AccessPoint;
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
                // The comparison is ordinal string equality, so null and string.Empty count as
                // different values. The first ResetSSID after construction therefore still assigns
                // the field and raises a notification.
                if (this.ssid != value)
                {
                    this.ssid = value;
                    this.host.ApplyWiFi = true;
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
                    this.host.ApplyWiFi = true;
                    // Both "DHCP" and "EnableDHCP" are raised, so listeners on either name
                    // refresh.
                    this.OnPropertyChanged("DHCP");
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
                    this.host.ApplyWiFi = true;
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
                    this.host.ApplyWiFi = true;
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
                    this.host.ApplyWiFi = true;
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
                    this.host.ApplyWiFi = true;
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
                    this.host.ApplyWiFi = true;
                    this.OnPropertyChanged("Dns2");
                }
            }
        }

        public Dictionary<WiFiSecurityMode, string> SecurityModeValues
        {
            get
            {
                return this.securityModeValues;
            }
            private set
            {
                this.securityModeValues = value;
            }
        }

        /// <summary>
        /// A change raises "Security" and both derived flags. SecurityKey and SecurityUsername also
        /// raise "Security", so one listener on that name catches any security edit.
        /// </summary>
        public WiFiSecurityMode SecurityMode
        {
            get
            {
                return this.securityMode;
            }
            set
            {
                if (this.securityMode != value)
                {
                    this.securityMode = value;
                    this.host.ApplyWiFi = true;
                    this.OnPropertyChanged("Security");
                    this.OnPropertyChanged("IsSecurityModeWPA2Personal");
                    this.OnPropertyChanged("IsSecurityModeWPA2Enterprise");
                }
            }
        }

        public bool IsSecurityModeWPA2Personal
        {
            get
            {
                return this.SecurityMode == WiFiSecurityMode.WPA2_Personal;
            }
        }

        public bool IsSecurityModeWPA2Enterprise
        {
            get
            {
                return this.SecurityMode == WiFiSecurityMode.WPA2_Enterprise;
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
                    this.host.ApplyWiFi = true;
                    this.OnPropertyChanged("Security");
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
                    this.host.ApplyWiFi = true;
                    this.OnPropertyChanged("Security");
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
                    this.host.ApplyWiFi = true;
                    this.OnPropertyChanged("AccessPointPassword");
                }
            }
        }

        public bool IsEnableNATWiFiToLAN
        {
            get
            {
                return this.isEnableNatWiFiToLan;
            }
            set
            {
                if (this.isEnableNatWiFiToLan != value)
                {
                    this.isEnableNatWiFiToLan = value;
                    this.host.ApplyWiFi = true;
                    this.OnPropertyChanged("IsEnableNATWiFiToLAN");
                }
            }
        }

        /// <summary>
        /// USB hosts need only AccessPoint mode. Otherwise a selected router must have firmware
        /// 1010 or later and the mode must be AccessPoint. For example, firmware 1009 in
        /// AccessPoint mode gives false, firmware 1010 gives true, and firmware 1010 in Adapter
        /// mode gives false.
        /// </summary>
        public bool IsSupportedNATWiFiToLAN
        {
            get
            {
                if (this.host.IsUSB && this.Mode == WiFiMode.AccessPoint)
                {
                    return true;
                }
                RouterInfo selectedRouter = this.host.SelectedRouter;
                bool result = false;
                if (selectedRouter != null)
                {
                    result = (selectedRouter.FirmwareVersion >= 1010UL && this.Mode == WiFiMode.AccessPoint);
                }
                return result;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The handler is copied to a local first, so a subscriber removed between the null check
        /// and the call cannot cause a call through null.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public void ResetSSID()
        {
            this.SSID = string.Empty;
        }

        /// <summary>
        /// DHCP is set to true and every static address field is emptied. When reached from the
        /// Mode setter, the setter may then override DHCP.
        /// </summary>
        public void ResetIpSettings()
        {
            this.EnableDHCP = true;
            this.IpAddress = string.Empty;
            this.SubnetMask = string.Empty;
            this.Gateway = string.Empty;
            this.Dns1 = string.Empty;
            this.Dns2 = string.Empty;
        }

        /// <summary>
        /// Restores WPA2_Personal as the security mode and empties all credentials, including the
        /// access point password.
        /// </summary>
        public void ResetSecurity()
        {
            this.SecurityMode = WiFiSecurityMode.WPA2_Personal;
            this.SecurityUsername = string.Empty;
            this.SecurityKey = string.Empty;
            this.AccessPointPassword = string.Empty;
        }

        public void ResetNat()
        {
            this.IsEnableNATWiFiToLAN = false;
        }

        /// <summary>
        /// If the mode is already Disabled, the Mode setter returns without resetting anything. The
        /// explicit reset calls that follow cover that case.
        /// </summary>
        public void Reset()
        {
            this.Mode = WiFiMode.Disabled;
            this.ResetSSID();
            this.ResetIpSettings();
            this.ResetSecurity();
            this.ResetNat();
            // ApplyWiFi is cleared last, because each setter called above may have set it to true.
            // Moving this line earlier would leave the flag set after a reset.
            this.host.ApplyWiFi = false;
        }

        /// <summary>
        /// Until a setter or Reset runs, the string fields are null, mode is Disabled, securityMode
        /// is WPA2_Personal and enableDhcp is false, which are the language defaults.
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

        private bool isEnableNatWiFiToLan;

        /// <summary>
        /// Host shared by every setter: each change sets its ApplyWiFi flag, and the support checks
        /// read its USB state and selected router.
        /// </summary>
        private RouterHost host;

        /// <summary>
        /// Disabled is the first member, so it is the default value of the mode field.
        /// </summary>
        public enum WiFiMode
        {
            Disabled,
            Adapter,
            AccessPoint
        }

        /// <summary>
        /// WPA2_Personal is the first member, so it is the default value of securityMode and is
        /// also the value ResetSecurity restores.
        /// </summary>
        public enum WiFiSecurityMode
        {
            WPA2_Personal,
            WPA2_Enterprise
        }
    }
}

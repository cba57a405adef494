using System.Collections.Generic;
using System.ComponentModel;

namespace App.Devices {
    /// <summary>
    /// Holds the Wi-Fi settings edited in the window and raises PropertyChanged for bindings. Every
    /// setter acts only when the value really changes, and then it sets owner.ApplyWiFi to true.
    /// The Reset and Clear methods go through those same setters, so they also notify and mark the
    /// settings as changed.
    /// </summary>
    internal sealed class WifiSettings : INotifyPropertyChanged {
        private Dictionary<WifiMode, string> modeValues;
        private WifiMode mode;
        private string ssid;
        private bool enableDhcp;
        private string ipAddress;
        private string subnetMask;
        private string gateway;
        private string dns1;
        private string dns2;
        private Dictionary<WifiSecurityMode, string> securityModeValues;
        private WifiSecurityMode securityMode;
        private string securityKey;
        private string securityUsername;
        private string accessPointPassword;
        /// <summary>
        /// Each setter writes ApplyWiFi on the owner, and IsSupported reads the owner's USB and
        /// router state.
        /// </summary>
        private mj owner;
        public WifiSettings(mj owner) {
            this.owner = owner;
            // When the owner raises either of two property names, this object re-raises a single
            // name of its own, so bindings on this object re-evaluate when the owner's state
            // changes.
            this.owner.PropertyChanged += (object sender, PropertyChangedEventArgs e) => {if (e.PropertyName == dn.bwv(1058435625) || e.PropertyName == dn.bwv(1058435637)) {RaisePropertyChanged(dn.bwv(1058435592));}};
            // The two lookup tables are built only here and pair each enum value with its display
            // string.
            ModeValues = new Dictionary<WifiMode, string> {
                {WifiMode.Disabled, dn.bwv(1058524918)},
                {WifiMode.Adapter, dn.bwv(1058423415)},
                {WifiMode.AccessPoint, dn.bwv(1058423361)}
            };
            SecurityModeValues = new Dictionary<WifiSecurityMode, string> {{WifiSecurityMode.WPA2_Personal, dn.bwv(1058423382)}, {WifiSecurityMode.WPA2_Enterprise, dn.bwv(1058423338)}};
        }
        /// <summary>
        /// A USB owner is always supported. Otherwise a missing router gives false, and a present
        /// one needs bit 8192 (0x2000) set in gpj(). For example, 0x2001 &amp; 0x2000 gives 0x2000,
        /// which is true, while 0x1FFF gives 0, which is false.
        /// </summary>
        public bool IsSupported => owner.IsUSB ? true : owner.SelectedRouter == null ? false : (owner.SelectedRouter.gpj() & (xk) 8192u) == (xk) 8192u;
        public Dictionary<WifiMode, string> ModeValues {
            get {return modeValues;}
            private set {modeValues = value;}
        }
        public WifiMode Mode {
            get {return mode;}
            set {
                // The SSID, IP and security resets run while the old mode is still stored.
                // ApplyWiFi is then forced true even if every reset was a no-op.
                if (mode != value) {
                    ClearSsid();
                    ResetIpSettings();
                    ResetSecuritySettings();
                    mode = value;
                    owner.ApplyWiFi = true;
                    // If the owner reports that Wi-Fi is unavailable for ICS, the owner's
                    // WiFiEnabled flag on dhd is switched off whenever the mode changes.
                    if (!owner.IsWiFiAvailableForICS) {
                        owner.dhd.WiFiEnabled = false;
                    }
                    // ResetIpSettings has just turned DHCP on, so access-point mode always ends
                    // with DHCP off.
                    if (IsModeAccessPoint) {
                        EnableDHCP = false;
                    }
                    RaisePropertyChanged(dn.bwv(1058427289));
                    RaisePropertyChanged(dn.bwv(1058423356));
                    RaisePropertyChanged(dn.bwv(1058423319));
                }
            }
        }
        public bool IsModeDisabled => Mode == WifiMode.Disabled;
        public bool IsModeAccessPoint => Mode == WifiMode.AccessPoint;
        public string SSID {
            get {return ssid;}
            set {
                // String != compares by value, so assigning an equal string leaves ApplyWiFi and
                // the listeners untouched. A new object starts with null, so the first assignment
                // of an empty string still counts as a change.
                if (ssid != value) {
                    ssid = value;
                    owner.ApplyWiFi = true;
                    RaisePropertyChanged(dn.bwv(1058425818));
                }
            }
        }
        public bool EnableDHCP {
            get {return enableDhcp;}
            set {
                if (enableDhcp != value) {
                    enableDhcp = value;
                    owner.ApplyWiFi = true;
                    RaisePropertyChanged(dn.bwv(1058429093));
                }
            }
        }
        public string IpAddress {
            get {return ipAddress;}
            set {
                if (ipAddress != value) {
                    ipAddress = value;
                    owner.ApplyWiFi = true;
                    RaisePropertyChanged(dn.bwv(1058529179));
                }
            }
        }
        public string SubnetMask {
            get {return subnetMask;}
            set {
                if (subnetMask != value) {
                    subnetMask = value;
                    owner.ApplyWiFi = true;
                    RaisePropertyChanged(dn.bwv(1058528875));
                }
            }
        }
        public string Gateway {
            get {return gateway;}
            set {
                if (gateway != value) {
                    gateway = value;
                    owner.ApplyWiFi = true;
                    RaisePropertyChanged(dn.bwv(1058425703));
                }
            }
        }
        public string Dns1 {
            get {return dns1;}
            set {
                if (dns1 != value) {
                    dns1 = value;
                    owner.ApplyWiFi = true;
                    RaisePropertyChanged(dn.bwv(1058423709));
                }
            }
        }
        public string Dns2 {
            get {return dns2;}
            set {
                if (dns2 != value) {
                    dns2 = value;
                    owner.ApplyWiFi = true;
                    RaisePropertyChanged(dn.bwv(1058423402));
                }
            }
        }
        public Dictionary<WifiSecurityMode, string> SecurityModeValues {
            get {return securityModeValues;}
            private set {securityModeValues = value;}
        }
        public WifiSecurityMode SecurityMode {
            get {return securityMode;}
            set {
                // Changing the security mode raises three notifications, so bindings tied to the
                // mode re-evaluate along with the mode itself.
                if (securityMode != value) {
                    securityMode = value;
                    owner.ApplyWiFi = true;
                    RaisePropertyChanged(dn.bwv(1058425767));
                    RaisePropertyChanged(dn.bwv(1058423535));
                    RaisePropertyChanged(dn.bwv(1058423502));
                }
            }
        }
        public bool IsSecurityModeWPA2Personal => SecurityMode == WifiSecurityMode.WPA2_Personal;
        public bool IsSecurityModeWPA2Enterprise => SecurityMode == WifiSecurityMode.WPA2_Enterprise;
        public string SecurityKey {
            get {return securityKey;}
            set {
                if (securityKey != value) {
                    securityKey = value;
                    owner.ApplyWiFi = true;
                    RaisePropertyChanged(dn.bwv(1058425780));
                }
            }
        }
        public string SecurityUsername {
            get {return securityUsername;}
            set {
                if (securityUsername != value) {
                    securityUsername = value;
                    owner.ApplyWiFi = true;
                    RaisePropertyChanged(dn.bwv(1058425738));
                }
            }
        }
        public string AccessPointPassword {
            get {return accessPointPassword;}
            set {
                if (accessPointPassword != value) {
                    accessPointPassword = value;
                    owner.ApplyWiFi = true;
                    RaisePropertyChanged(dn.bwv(1058425443));
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected void RaisePropertyChanged(string propertyName) {
            // Copying the delegate to a local first means an unsubscribe between the null check
            // and Invoke cannot leave a null to call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) {
                handler.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public void ClearSsid() {
            SSID = string.Empty;
        }
        public void ResetIpSettings() {
            // The IP reset turns DHCP on and empties the static address fields. Each setter that
            // actually changes a value notifies and sets ApplyWiFi.
            EnableDHCP = true;
            IpAddress = string.Empty;
            SubnetMask = string.Empty;
            Gateway = string.Empty;
            Dns1 = string.Empty;
            Dns2 = string.Empty;
        }
        public void ResetSecuritySettings() {
            // WPA2_Personal is the enum's zero value. On a fresh object this line is therefore a
            // no-op, and it does not notify.
            SecurityMode = WifiSecurityMode.WPA2_Personal;
            SecurityUsername = string.Empty;
            SecurityKey = string.Empty;
            AccessPointPassword = string.Empty;
        }
        /// <summary>
        /// If the mode was not Disabled, the Mode setter already ran the three resets, and the
        /// calls below find nothing left to change. If the mode was already Disabled, the setter
        /// does nothing, so the explicit calls do the work. ApplyWiFi is cleared last, overriding
        /// the true that the setters wrote. Moving that line earlier would leave the reset marked
        /// as pending.
        /// </summary>
        public void ResetAll() {
            Mode = WifiMode.Disabled;
            ClearSsid();
            ResetIpSettings();
            ResetSecuritySettings();
            owner.ApplyWiFi = false;
        }
        /// <summary>
        /// Disabled is the zero value, so a new WifiSettings starts in Disabled mode without the
        /// Mode setter ever running.
        /// </summary>
        public enum WifiMode {Disabled, Adapter, AccessPoint}
        public enum WifiSecurityMode {WPA2_Personal, WPA2_Enterprise}
    }
}

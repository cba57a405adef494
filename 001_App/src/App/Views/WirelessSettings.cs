/*
 * Holds the wireless settings a user edits for a router and reports each change through
 * PropertyChanged. Every property setter checks whether the value really changed. If it did, the
 * setter stores it, sets ApplyWiFi on the shared RouterConfigurationViewModel and raises
 * notifications. Changing Mode first clears the SSID, addressing, security and NAT values, then
 * stores the new mode. Reset does the same clearing, and then sets ApplyWiFi back to false. Some
 * support checks read the capability data of the selected router from that shared view model.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace App.Views
{
    internal sealed class WirelessSettings : INotifyPropertyChanged
    {
        /// <summary>
        /// Shared with the owning view model: the setters write its ApplyWiFi flag, and the support
        /// checks read its USB state and its selected router.
        /// </summary>
        private readonly RouterConfigurationViewModel routerConfiguration;

        private WirelessMode mode;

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

        private bool enableNatWifiToLan;

        /// <summary>
        /// The enum defaults make a new instance start in Disabled mode with WPA2_Personal
        /// security. The strings start as null, so the first ClearSsid or reset changes them to
        /// empty and sets ApplyWiFi.
        /// </summary>
        public WirelessSettings(RouterConfigurationViewModel configuration)
        {
            routerConfiguration = configuration;
            // The handler passes two outer property names on as two of this object's own
            // notifications, so bindings to this object refresh when the router state changes. The
            // subscription lasts as long as the configuration object does.
            routerConfiguration.PropertyChanged += delegate (object sender, PropertyChangedEventArgs e)
            {
                if (e.PropertyName == StringTable.blv(739885509) || e.PropertyName == StringTable.blv(739885553))
                {
                    RaisePropertyChanged(StringTable.blv(739885546));
                    RaisePropertyChanged(StringTable.blv(739841430));
                }
            };
            // These map each enum value to its display text from StringTable. They are built once
            // and only replaced from inside the class.
            ModeValues = new Dictionary<WirelessMode, string>
            {
                {
                    WirelessMode.Disabled,
                    StringTable.blv(739801944)
                },
                {
                    WirelessMode.Adapter,
                    StringTable.blv(739840542)
                },
                {
                    WirelessMode.AccessPoint,
                    StringTable.blv(739840520)
                }
            };
            SecurityModeValues = new Dictionary<SecurityType, string>
            {
                {
                    SecurityType.WPA2_Personal,
                    StringTable.blv(739840575)
                },
                {
                    SecurityType.WPA2_Enterprise,
                    StringTable.blv(739841491)
                }
            };
        }

        public bool IsSupported
        {
            get
            {
                // USB counts as supported without any router. With no router selected the answer
                // is false. Otherwise every bit of DeviceFlags.IeeeAC must be set in the router's
                // capability flags.
                if (routerConfiguration.IsUSB)
                {
                    return true;
                }
                if (routerConfiguration.SelectedRouter == null)
                {
                    return false;
                }
                return (routerConfiguration.SelectedRouter.GetCapabilityFlags() & DeviceFlags.IeeeAC) == DeviceFlags.IeeeAC;
            }
        }

        public Dictionary<WirelessMode, string> ModeValues { get; private set; }

        public WirelessMode Mode
        {
            get
            {
                return mode;
            }
            set
            {
                // Setting the current mode again does nothing, so it does not clear the user's
                // entries.
                if (mode != value)
                {
                    // These four resets run before mode is assigned, and each goes through its
                    // property setter. That means each one raises its own notification and sets
                    // ApplyWiFi.
                    ClearSsid();
                    ResetAddressing();
                    ResetSecurity();
                    DisableNatWifiToLan();
                    mode = value;
                    routerConfiguration.ApplyWiFi = true;
                    // Wi-Fi internet sharing is switched off when the new wireless state no longer
                    // allows it.
                    if (!routerConfiguration.IsWiFiAvailableForICS)
                    {
                        routerConfiguration.internetSharingConfig.WiFiEnabled = false;
                    }
                    // This check runs after mode is assigned, so it sees the new mode. For
                    // example, switching from Adapter to AccessPoint: ResetAddressing sets
                    // EnableDHCP to true, then this step turns it back to false. A new access
                    // point therefore never starts with DHCP on.
                    if (IsModeAccessPoint)
                    {
                        EnableDHCP = false;
                    }
                    RaisePropertyChanged(StringTable.blv(739885697));
                    RaisePropertyChanged(StringTable.blv(739841477));
                    RaisePropertyChanged(StringTable.blv(739841534));
                    RaisePropertyChanged(StringTable.blv(739841430));
                }
            }
        }

        public bool IsModeDisabled => Mode == WirelessMode.Disabled;

        public bool IsModeAccessPoint => Mode == WirelessMode.AccessPoint;

        public string SSID
        {
            get
            {
                return ssid;
            }
            set
            {
                // Strings compare by value here, so writing the same text again leaves ApplyWiFi
                // and any listeners untouched. Changing null to empty counts as a change.
                if (ssid != value)
                {
                    ssid = value;
                    routerConfiguration.ApplyWiFi = true;
                    RaisePropertyChanged(StringTable.blv(739896018));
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
                // Every setter below follows the same pattern: compare, store, mark Wi-Fi for
                // applying, then notify. Listeners therefore never see a notification while the
                // stored value is still the old one.
                if (enableDhcp != value)
                {
                    enableDhcp = value;
                    routerConfiguration.ApplyWiFi = true;
                    RaisePropertyChanged(StringTable.blv(739898900));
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
                    routerConfiguration.ApplyWiFi = true;
                    RaisePropertyChanged(StringTable.blv(739789243));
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
                    routerConfiguration.ApplyWiFi = true;
                    RaisePropertyChanged(StringTable.blv(739789227));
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
                    routerConfiguration.ApplyWiFi = true;
                    RaisePropertyChanged(StringTable.blv(739896217));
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
                    routerConfiguration.ApplyWiFi = true;
                    RaisePropertyChanged(StringTable.blv(739840592));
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
                    routerConfiguration.ApplyWiFi = true;
                    RaisePropertyChanged(StringTable.blv(739840607));
                }
            }
        }

        public Dictionary<SecurityType, string> SecurityModeValues { get; private set; }

        public SecurityType SecurityMode
        {
            get { return securityMode; }
            set
            {
                // A change of security mode raises three names, not one, so bindings that depend
                // on the mode refresh as well.
                if (securityMode != value)
                {
                    securityMode = value;
                    routerConfiguration.ApplyWiFi = true;
                    RaisePropertyChanged(StringTable.blv(739896025));
                    RaisePropertyChanged(StringTable.blv(739841456));
                    RaisePropertyChanged(StringTable.blv(739841361));
                }
            }
        }

        /// <summary>
        /// These are derived values with no backing field. They only change when SecurityMode
        /// changes.
        /// </summary>
        public bool IsSecurityModeWPA2Personal => SecurityMode == SecurityType.WPA2_Personal;

        public bool IsSecurityModeWPA2Enterprise => SecurityMode == SecurityType.WPA2_Enterprise;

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
                    routerConfiguration.ApplyWiFi = true;
                    RaisePropertyChanged(StringTable.blv(739896012));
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
                    routerConfiguration.ApplyWiFi = true;
                    RaisePropertyChanged(StringTable.blv(739896034));
                }
            }
        }

        public string AccessPointPassword
        {
            get { return accessPointPassword; }
            set
            {
                if (accessPointPassword != value)
                {
                    accessPointPassword = value;
                    routerConfiguration.ApplyWiFi = true;
                    RaisePropertyChanged(StringTable.blv(739895957));
                }
            }
        }

        public bool IsEnableNATWiFiToLAN
        {
            get { return enableNatWifiToLan; }
            set
            {
                if (enableNatWifiToLan != value)
                {
                    enableNatWifiToLan = value;
                    routerConfiguration.ApplyWiFi = true;
                    RaisePropertyChanged(StringTable.blv(739841396));
                }
            }
        }

        public bool IsSupportedNATWiFiToLAN
        {
            get
            {
                // USB in AccessPoint mode is supported without any router. Otherwise a router must
                // be selected, its deviceType must be at least 1010, and the mode must be
                // AccessPoint. For example, a deviceType of 1009 in AccessPoint mode gives false,
                // and a deviceType of 1010 in Adapter mode also gives false.
                if (routerConfiguration.IsUSB && Mode == WirelessMode.AccessPoint)
                {
                    return true;
                }
                DeviceRecord router = routerConfiguration.SelectedRouter;
                bool supported = false;
                if (router != null)
                {
                    supported = router.deviceType >= 1010 && Mode == WirelessMode.AccessPoint;
                }
                return supported;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string propertyName)
        {
            // The handler is copied into a local first, so a listener that unsubscribes between
            // the null check and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public void ClearSsid()
        {
            SSID = string.Empty;
        }

        /// <summary>
        /// DHCP is turned back on and the static address fields are emptied. In AccessPoint mode
        /// the Mode setter turns DHCP off again after this call.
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
            // WPA2_Personal is the enum's first value, so this returns security to the same state
            // a new instance starts in.
            SecurityMode = SecurityType.WPA2_Personal;
            SecurityUsername = string.Empty;
            SecurityKey = string.Empty;
            AccessPointPassword = string.Empty;
        }

        public void DisableNatWifiToLan()
        {
            IsEnableNATWiFiToLAN = false;
        }

        public void Reset()
        {
            // If the mode is already Disabled, this assignment does nothing. The explicit resets
            // below still clear the fields in that case.
            Mode = WirelessMode.Disabled;
            ClearSsid();
            ResetAddressing();
            ResetSecurity();
            DisableNatWifiToLan();
            // This line must come last. Each reset above went through a setter that set ApplyWiFi
            // to true, and this overrides them so that a reset alone leaves nothing pending to
            // apply.
            routerConfiguration.ApplyWiFi = false;
        }

        /// <summary>
        /// The numeric order gives Disabled the value zero, which is why an unset mode reads as
        /// Disabled.
        /// </summary>
        public enum WirelessMode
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

/*
 * Holds an editable Wi-Fi configuration and ties it to a shared akd object. Each setter ignores a
 * value equal to the current one; otherwise it stores the value, sets akd.ApplyWiFi and raises
 * PropertyChanged so bound views refresh. Changing Mode first runs the public reset methods for
 * SSID, addressing and security, so those resets flag ApplyWiFi and raise notifications too.
 * DisableWifi runs the same resets and then clears ApplyWiFi, which leaves the configuration empty
 * and marked as nothing to apply. The constructor also relays two of akd's property notifications
 * as one notification of its own.
 */
using System.Collections.Generic;

using System.ComponentModel;

namespace AdminAudit
{
    using System;

    internal sealed class WifiSettings : INotifyPropertyChanged
    {

        public enum WifiMode
        {

            Disabled,


            Adapter,

            AccessPoint

        }

        public enum WifiSecurityMode
        {

            
            WPA2_Personal,


            WPA2_Enterprise

        }

        /// <summary>
        /// Maps each WifiMode to text from Resources; the constructor fills it with an entry for
        /// each of the three modes.
        /// </summary>
        private Dictionary<WifiMode, string> modeValues;

        private WifiMode mode;

        private string ssid;

        private bool enableDhcp;

        private string ipAddress;

        private string subnetMask;

        private string gateway;

        private string dns1;

        private string dns2;

        
        /// <summary>
        /// Maps each WifiSecurityMode to text from Resources; the constructor fills it with both
        /// modes.
        /// </summary>
        private Dictionary<WifiSecurityMode, string> securityModeValues;

        private WifiSecurityMode securityMode;

        private string securityKey;

        private string securityUsername;

        private string accessPointPassword;

        /// <summary>
        /// Backing delegate for the custom PropertyChanged accessors below; OnPropertyChanged reads
        /// it directly.
        /// </summary>
        private PropertyChangedEventHandler propertyChanged;

        /// <summary>
        /// Shared object that receives the ApplyWiFi flag from every setter and the reset and
        /// disable methods.
        /// </summary>
        private akd settings;

        
        public WifiSettings(akd settings)
        {
            this.settings = settings;
                       // This subscription lasts for this object's lifetime, and
                       // OnSettingsPropertyChanged keeps only two property names from it.
                       this.settings.PropertyChanged += this.OnSettingsPropertyChanged;
            Dictionary<WifiMode, string> modes = new Dictionary<WifiMode, string>();
            modes.Add(WifiMode.Disabled, Resources.arg(252984128));
            modes.Add(WifiMode.Adapter, Resources.arg(253081462));
            modes.Add(WifiMode.AccessPoint, Resources.arg(253081444));

            // Goes through the private setter, which raises no notification, so views must read
            // ModeValues after construction.
            this.ModeValues = modes;

            Dictionary<WifiSecurityMode, string> securityModes = new Dictionary<WifiSecurityMode, string>();
            securityModes.Add(WifiSecurityMode.WPA2_Personal, Resources.arg(253081361));
            securityModes.Add(WifiSecurityMode.WPA2_Enterprise, Resources.arg(253081357));
            this.SecurityModeValues = securityModes;
        }

        public bool IsSupported
        {
            get
            {
                // A USB connection counts as supported before any router check, even when
                // SelectedRouter is null.
                if (this.settings.IsUSB)
                    return true;

                if (this.settings.SelectedRouter == null)
                    return false;

                // This is a flag test: it is true only when every bit of jd.WiFi is also set in
                // fvy(), and other bits set alongside it do not matter.
                return (this.settings.SelectedRouter.fvy() & jd.WiFi) == jd.WiFi;
            }
        }

        public Dictionary<WifiMode, string> ModeValues
        {
            get { return this.modeValues; }

            private set { this.modeValues = value; }
        }

        public WifiMode Mode
        {

            get { return this.mode; }


            set
            {
                // Setting the current mode again does nothing, so the resets below run only on a
                // real change.
                if (this.mode != value)
                {

                    // The resets run before the mode field changes, and each goes through the
                    // public setters, so every field they change raises its own notification and
                    // sets ApplyWiFi.
                    this.ClearSsid();
                    this.ResetAddressing();
                    this.ResetSecurity();
                                        this.mode = value;
                                        this.settings.ApplyWiFi = true;
                    // If akd reports Wi-Fi as unavailable for ICS, any mode change also switches
                    // icx.WiFiEnabled off.
                    if (!this.settings.IsWiFiAvailableForICS)
                    {
                        this.settings.icx.WiFiEnabled = false;
                    }


                    // ResetAddressing has just turned DHCP on, so switching from Adapter with DHCP
                    // on to AccessPoint ends with DHCP off and one EnableDHCP notification.
                    if (this.IsModeAccessPoint)
                    {

                        this.EnableDHCP = false;
                    }

                                        // Three names are raised because other properties depend
                                        // on Mode, such as IsModeDisabled and IsModeAccessPoint.
                                        this.OnPropertyChanged(Resources.arg(253076828));
                    this.OnPropertyChanged(Resources.arg(253081403));
                    this.OnPropertyChanged(Resources.arg(253079766));
                }

            }
        }

        public bool IsModeDisabled
        {
            get { return this.Mode == WifiMode.Disabled; }
        }

        public bool IsModeAccessPoint
        {
            get { return this.Mode == WifiMode.AccessPoint; }
        }

        public string SSID
        {
            get { return this.ssid; }

            set
            {
                // String != compares contents, so null and empty count as different, and replacing
                // null with empty counts as a change.
                if (this.ssid != value)
                {

                    this.ssid = value;
                    
                    this.settings.ApplyWiFi = true;
                    
                    this.OnPropertyChanged(Resources.arg(253083549));
                }
            }
        }

        public bool EnableDHCP
        {
            get { return this.enableDhcp; }


            // The same pattern is used for every setter below: compare, store, set ApplyWiFi,
            // notify.
            set
            {
                if (this.enableDhcp != value)
                {

                    this.enableDhcp = value;

                    this.settings.ApplyWiFi = true;

                    this.OnPropertyChanged(Resources.arg(253079168));
                }
            }
        }

        public string IpAddress
        {
            get { return this.ipAddress; }


            set
            {
                if (this.ipAddress != value)
                {

                    this.ipAddress = value;

                    this.settings.ApplyWiFi = true;

                    this.OnPropertyChanged(Resources.arg(252979757));
                }
            }
        }

        public string SubnetMask
        {
            get { return this.subnetMask; }


            set
            {
                if (this.subnetMask != value)
                {

                    this.subnetMask = value;

                    this.settings.ApplyWiFi = true;

                    this.OnPropertyChanged(Resources.arg(252980189));
                }
            }
        }

        public string Gateway
        {
            get { return this.gateway; }


            set
            {
                if (this.gateway != value)
                {

                    this.gateway = value;

                    this.settings.ApplyWiFi = true;

                    this.OnPropertyChanged(Resources.arg(253083206));
                }
            }
        }

        public string Dns1
        {
            get { return this.dns1; }


            set
            {
                if (this.dns1 != value)
                {

                    this.dns1 = value;

                    this.settings.ApplyWiFi = true;

                    this.OnPropertyChanged(Resources.arg(253081432));
                }
            }
        }

        public string Dns2
        {
            get { return this.dns2; }


            set
            {
                if (this.dns2 != value)
                {

                    this.dns2 = value;

                    this.settings.ApplyWiFi = true;

                    this.OnPropertyChanged(Resources.arg(253081421));
                }
            }
        }

        
        public Dictionary<WifiSecurityMode, string> SecurityModeValues
        {
            get { return this.securityModeValues; }


            private set { this.securityModeValues = value; }
        }

        public WifiSecurityMode SecurityMode
        {

            get { return this.securityMode; }


            set
            {
                if (this.securityMode != value)
                {

                    this.securityMode = value;

                    this.settings.ApplyWiFi = true;

                                        // Three notifications, so properties that depend on
                                        // SecurityMode, such as the WPA2 flags, refresh with it.
                                        this.OnPropertyChanged(Resources.arg(253083526));
                    this.OnPropertyChanged(Resources.arg(253079758));
                    this.OnPropertyChanged(Resources.arg(253079785));
                }
            }
        }

        public bool IsSecurityModeWPA2Personal
        {
            get { return this.SecurityMode == WifiSecurityMode.WPA2_Personal; }
        }

        public bool IsSecurityModeWPA2Enterprise
        {
            get { return this.SecurityMode == WifiSecurityMode.WPA2_Enterprise; }
        }

        public string SecurityKey
        {
            get { return this.securityKey; }


            set
            {
                if (this.securityKey != value)
                {

                    this.securityKey = value;

                    this.settings.ApplyWiFi = true;

                    this.OnPropertyChanged(Resources.arg(253083571));
                }
            }
        }

        public string SecurityUsername
        {
            get { return this.securityUsername; }


            set
            {
                if (this.securityUsername != value)
                {

                    this.securityUsername = value;

                    this.settings.ApplyWiFi = true;

                    this.OnPropertyChanged(Resources.arg(253083565));
                }
            }
        }

        public string AccessPointPassword
        {
            get { return this.accessPointPassword; }


            set
            {
                if (this.accessPointPassword != value)
                {

                    this.accessPointPassword = value;

                    this.settings.ApplyWiFi = true;

                    this.OnPropertyChanged(Resources.arg(253083482));
                }
            }
        }

        /// <summary>
        /// Lock-free add: it combines the handler with a snapshot and swaps the result in only if
        /// the field still holds that snapshot. Otherwise another thread changed it in between, and
        /// the loop retries with the newer value.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler propertyChangedEventHandler = this.propertyChanged;
                PropertyChangedEventHandler propertyChangedEventHandler2;
                do
                {
                    propertyChangedEventHandler2 = propertyChangedEventHandler;
                   
                    PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Combine((Delegate)propertyChangedEventHandler2, (Delegate)value);
                    propertyChangedEventHandler = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.propertyChanged, value2, propertyChangedEventHandler2);
                }
                while (propertyChangedEventHandler != propertyChangedEventHandler2);
            }
            remove
            {
                PropertyChangedEventHandler propertyChangedEventHandler = this.propertyChanged;
                PropertyChangedEventHandler propertyChangedEventHandler2;
                do
                {
                    propertyChangedEventHandler2 = propertyChangedEventHandler;
                    
                    // Removing a handler that is not subscribed gives back the same delegate, so
                    // the swap succeeds and the event is unchanged.
                    PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Remove((Delegate)propertyChangedEventHandler2, (Delegate)value);
                    propertyChangedEventHandler = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.propertyChanged, value2, propertyChangedEventHandler2);
                }
                while (propertyChangedEventHandler != propertyChangedEventHandler2);
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // Copying to a local first means a handler removed on another thread after the null
            // check cannot leave a null delegate to be called.
            PropertyChangedEventHandler propertyChangedEventHandler = this.propertyChanged;
            if (propertyChangedEventHandler != null)
            {
                propertyChangedEventHandler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void OnSettingsPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            
            // Either of the two akd property names produces the same single notification from this
            // object; all other akd changes are ignored.
            if (args.PropertyName == Resources.arg(253069068) || args.PropertyName == Resources.arg(253069104))
            {
                this.OnPropertyChanged(Resources.arg(253069103));
            }
        }

        public void ClearSsid()
        {

            // Goes through the SSID setter, so an SSID that is already empty raises nothing and
            // leaves ApplyWiFi untouched.
            this.SSID = string.Empty;
        }

        public void ResetAddressing()
        {

            // The default addressing is DHCP on with all static fields blank; the Mode setter
            // turns DHCP off again afterwards for AccessPoint.
            this.EnableDHCP = true;

            this.IpAddress = string.Empty;

            this.SubnetMask = string.Empty;

            this.Gateway = string.Empty;

            this.Dns1 = string.Empty;

            this.Dns2 = string.Empty;
        }

        public void ResetSecurity()
        {

            // WPA2_Personal is the default security mode after a reset; if it is already set, the
            // setter raises nothing.
            this.SecurityMode = WifiSecurityMode.WPA2_Personal;

            this.SecurityUsername = string.Empty;
            
            this.SecurityKey = string.Empty;
            
            this.AccessPointPassword = string.Empty;
        }
        
        public void DisableWifi()
        {
            // If Mode is already Disabled, this setter returns early without resetting, so the
            // explicit resets below are still needed.
            this.Mode = WifiMode.Disabled;
            
            this.ClearSsid();
            
            this.ResetAddressing();
            
            this.ResetSecurity();
            
            // This must stay last: each reset above can set ApplyWiFi back to true, and clearing
            // it afterwards leaves the disabled state unflagged.
            this.settings.ApplyWiFi = false;
        }
    }
}

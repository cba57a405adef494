namespace App.Views
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Bindable port-forwarding rule. Ports and the internal address are kept as strings so the
    /// form can hold partial input, and they are checked on request.
    /// </summary>
    internal sealed class PortMappingRule : INotifyPropertyChanged
    {
        public enum ProtocolType
        {
            TCP,
            UDP,
            FTP,
            HTTP
        }

        public enum NetworkInterfaceType
        {
            LAN,
            WAN
        }


        // These dictionaries convert the enum into a string, and back again.

        public static readonly Dictionary<NetworkInterfaceType, string> InterfaceTypeNames = new Dictionary<NetworkInterfaceType, string>();
        public static readonly Dictionary<string, NetworkInterfaceType> InterfaceTypeValues = new Dictionary<string, NetworkInterfaceType>();
        public static readonly Dictionary<ProtocolType, string> ProtocolNames = new Dictionary<ProtocolType, string>();
        public static readonly Dictionary<string, ProtocolType> ProtocolValues = new Dictionary<string, ProtocolType>();
        private string _name;
        private string _externalPort;
        private NetworkInterfaceType _externalAdapter;
        private NetworkInterfaceType _internalAdapter;
        private string _internalIp;
        private string _internalPort;
        private ProtocolType _protocol;
        private bool _translateSource;
        private bool _isEnabled;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Builds both maps from the enum names, so ProtocolValues["UDP"] gives UDP. Lookups are
        /// case-sensitive, and indexing with a string that is not an enum name throws
        /// KeyNotFoundException.
        /// </summary>
        static PortMappingRule()
        {
            foreach (NetworkInterfaceType networkInterfaceType in Enum.GetValues(typeof(NetworkInterfaceType)))
            {
                InterfaceTypeNames.Add(networkInterfaceType, networkInterfaceType.ToString());
                InterfaceTypeValues.Add(networkInterfaceType.ToString(), networkInterfaceType);
            }

            foreach (ProtocolType enumType in Enum.GetValues(typeof(ProtocolType)))
            {
                ProtocolNames.Add(enumType, enumType.ToString());
                ProtocolValues.Add(enumType.ToString(), enumType);
            }
        }

        /// <summary>
        /// Strings start empty rather than null so IsNameEmpty and Description work before any
        /// input. A new rule maps WAN to LAN over TCP, is enabled and translates the source.
        /// </summary>
        public PortMappingRule()
        {
            _name = string.Empty;
            _internalAdapter = NetworkInterfaceType.LAN;
            _internalIp = string.Empty;
            _internalPort = string.Empty;
            _externalAdapter = NetworkInterfaceType.WAN;
            _externalPort = string.Empty;
            _protocol = ProtocolType.TCP;
            _translateSource = true;
            _isEnabled = true;
        }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                RaisePropertyChanged();
                // IsNameEmpty and Description are computed from the name, so bound views are told
                // to re-read them.
                RaisePropertyChanged("IsNameEmpty");
                RaisePropertyChanged("Description");
            }
        }

        public string ExternalPort
        {
            get { return _externalPort; }
            set
            {
                _externalPort = value;
                RaisePropertyChanged();
                // The port flags depend on this text, so both are re-announced on every change.
                RaisePropertyChanged("IsExternalPort80Used");
                RaisePropertyChanged("IsExternalPort443Used");
            }
        }

        public NetworkInterfaceType ExternalAdapter
        {
            get { return _externalAdapter; }
            set
            {
                _externalAdapter = value;
                RaisePropertyChanged();
            }
        }

        public NetworkInterfaceType InternalAdapter
        {
            get { return _internalAdapter; }
            set
            {
                _internalAdapter = value;
                RaisePropertyChanged();
            }
        }

        public string InternalIp
        {
            get { return _internalIp; }
            set
            {
                _internalIp = value;
                RaisePropertyChanged();
            }
        }

        public string InternalPort
        {
            get { return _internalPort; }
            set
            {
                _internalPort = value;
                RaisePropertyChanged();
            }
        }

        public ProtocolType Protocol
        {
            get { return _protocol; }
            set
            {
                _protocol = value;
                RaisePropertyChanged();
            }
        }

        public bool TranslateSource
        {
            get { return _translateSource; }
            set
            {
                _translateSource = value;
                RaisePropertyChanged();
            }
        }

        public bool Enable
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                RaisePropertyChanged();
                // Description shows the disabled suffix, so it changes with this flag.
                RaisePropertyChanged("Description");
            }
        }

        public string Description
        {
            // A rule named "Web" that is disabled reads "Web (disabled)".
            get { return _name + (_isEnabled ? string.Empty : " (disabled)"); }
        }

        public bool IsNameEmpty
        { get { return _name.Length == 0; } }

        public bool IsExternalPort80Used
        { get { return _externalPort == "80"; } }

        public bool IsExternalPort443Used
        { get { return _externalPort == "443"; } }

        // Form validation

        public static string CheckName(string mappingName)
        {
            // Returns an empty string when the name is acceptable, otherwise the message to show.
            // A null name throws.
            return (mappingName.IndexOf(";") == -1) ? string.Empty : "Name may not contain the ';' character";
        }

        public static string GetAdapterLabel(NetworkInterfaceType adapter)
        {
            // Any value other than LAN gets the WAN label.
            return adapter == NetworkInterfaceType.LAN ? "IPv4 (LAN)" : "IPv6 (WAN)";
        }

        public bool IsInternalIpEmpty()
        {
            return FeatureFlags.dve(_internalIp);
        }

        public bool ArePortsValid()
        {
            // Both ports must parse as integers in 1..65535. "0", "65536", "abc" or an empty
            // string fail, and the checks stop at the first failure.
            return int.TryParse(_internalPort, out var internalPort) && int.TryParse(_externalPort, out var externalPort) && internalPort >= 1 && internalPort <= 65535 && externalPort >= 1 && externalPort <= 65535;
        }

        protected void RaisePropertyChanged([CallerMemberName] String propertyName = "")
        {
            // The handler is copied first so an unsubscribe between the null check and the call
            // cannot leave a null delegate.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}

/*
 * Holds one port-forwarding rule as a bindable object. Each property setter stores its field and
 * raises PropertyChanged for that property and for any computed property that reads it, so a bound
 * view refreshes Description, IsNameEmpty and the port 80/443 flags without extra calls. Static
 * tables built once in the static constructor translate the two enums to and from their names, and
 * two static helpers map strings and adapter values to "LAN" or "WAN" labels. Port and IP values
 * are kept as raw strings and are only checked when a caller invokes the validation methods.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Networking
{
    sealed class PortMappingEntry : INotifyPropertyChanged
    {
        public enum NetworkInterfaceType
        {
            LAN,
            WAN
        }
        public enum ProtocolType
        {
            TCP,
            UDP,
            FTP,
            HTTP
        }
        /// <summary>
        /// Lookup tables between each enum value and its ToString name. The string-keyed maps use
        /// the default case-sensitive comparer, so "TCP" maps to ProtocolType.TCP while "tcp" is
        /// not found.
        /// </summary>
        public static readonly Dictionary<NetworkInterfaceType, string> InterfaceTypeNames;
        public static readonly Dictionary<string, NetworkInterfaceType> InterfaceTypeValues;
        public static readonly Dictionary<ProtocolType, string> ProtocolNames;
        public static readonly Dictionary<string, ProtocolType> ProtocolValues;

        static PortMappingEntry()
        {
            InterfaceTypeNames = new Dictionary<NetworkInterfaceType, string>();
            InterfaceTypeValues = new Dictionary<string, NetworkInterfaceType>();
            // Building the maps from Enum.GetValues means a new enum member is added to both maps
            // without further edits. Two members sharing one value would make Add throw on the
            // duplicate key.
            foreach (NetworkInterfaceType networkInterfaceType in Enum.GetValues(typeof(NetworkInterfaceType)))
            {
                InterfaceTypeNames.Add(networkInterfaceType, networkInterfaceType.ToString());
                InterfaceTypeValues.Add(networkInterfaceType.ToString(), networkInterfaceType);
            }

            ProtocolNames = new Dictionary<ProtocolType, string>();
            ProtocolValues = new Dictionary<string, ProtocolType>();
            foreach (ProtocolType protocolType in Enum.GetValues(typeof(ProtocolType)))
            {
                ProtocolNames.Add(protocolType, protocolType.ToString());
                ProtocolValues.Add(protocolType.ToString(), protocolType);
            }
        }

        private string _name;
        private string _externalPort;
        private NetworkInterfaceType _externalAdapter;
        private NetworkInterfaceType _internalAdapter;
        private string _internalIp;
        private string _internalPort;
        private ProtocolType _protocol;
        private bool _translateSource;
        private bool _enabled;

        /// <summary>
        /// The defaults describe an enabled TCP rule from WAN to LAN with source translation on.
        /// The name, IP and ports start empty, so ArePortsValid returns false until both ports are
        /// filled.
        /// </summary>
        public PortMappingEntry()
        {
            _name = string.Empty;
            _internalAdapter = NetworkInterfaceType.LAN;
            _internalIp = string.Empty;
            _internalPort = string.Empty;
            _externalAdapter = NetworkInterfaceType.WAN;
            _externalPort = string.Empty;
            _protocol = ProtocolType.TCP;
            _translateSource = true;
            _enabled = true;
        }

        #region Properties

        /// <summary>
        /// The setter also announces IsNameEmpty and Description, which are both computed from the
        /// name, and it notifies even when the new value equals the old one. IsNameEmpty reads
        /// Name.Length, so Name is expected to be non-null.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
                OnPropertyChanged("IsNameEmpty");
                OnPropertyChanged("Description");
            }
        }

        /// <summary>
        /// Changing the port re-announces the two flags that compare it against the literal strings
        /// "80" and "443".
        /// </summary>
        public string ExternalPort
        {
            get { return _externalPort; }
            set
            {
                _externalPort = value;
                OnPropertyChanged("ExternalPort");
                OnPropertyChanged("IsExternalPort80Used");
                OnPropertyChanged("IsExternalPort443Used");
            }
        }

        public NetworkInterfaceType ExternalAdapter
        {
            get { return _externalAdapter; }
            set
            {
                _externalAdapter = value;
                OnPropertyChanged("ExternalAdapter");
            }
        }

        public NetworkInterfaceType InternalAdapter
        {
            get { return _internalAdapter; }
            set
            {
                _internalAdapter = value;
                OnPropertyChanged("InternalAdapter");
            }
        }

        public string InternalIp
        {
            get { return _internalIp; }
            set
            {
                _internalIp = value;
                OnPropertyChanged("InternalIp");
            }
        }

        public string InternalPort
        {
            get { return _internalPort; }
            set
            {
                _internalPort = value;
                OnPropertyChanged("InternalPort");
            }
        }

        public ProtocolType Protocol
        {
            get { return _protocol; }
            set
            {
                _protocol = value;
                OnPropertyChanged("Protocol");
            }
        }

        public bool TranslateSource
        {
            get { return _translateSource; }
            set
            {
                _translateSource = value;
                OnPropertyChanged("TranslateSource");
            }
        }


        /// <summary>
        /// Description depends on the enabled state, so it is re-announced here as well.
        /// </summary>
        public bool Enable
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
                OnPropertyChanged("Enable");
                OnPropertyChanged("Description");
            }
        }

        /// <summary>
        /// For example, Name "Web" with Enable false gives "Web (disabled)"; when enabled it is
        /// just "Web".
        /// </summary>
        public string Description
        {
            get { return Name + (Enable ? string.Empty : " (disabled)"); }
        }

        public bool IsNameEmpty
        {
            get { return Name.Length == 0; }
        }

        /// <summary>
        /// The comparison is on the raw text, so "080" or " 80" does not count as port 80.
        /// </summary>
        public bool IsExternalPort80Used
        {
            get { return ExternalPort == "80"; }
        }

        public bool IsExternalPort443Used
        {
            get { return ExternalPort == "443"; }
        }

        #endregion

        #region Converters

        /// <summary>
        /// Returns "WAN" when the text contains "WAN" anywhere, case-sensitively, and "LAN" for
        /// everything else, including an empty string. For example, "WAN2" gives "WAN" and "wan"
        /// gives "LAN".
        /// </summary>
        public static string ClassifyAddress(string value)
        {
            if (value.IndexOf("WAN") != -1)
            {
                return "WAN";
            }
            else
            {
                return "LAN";
            }
        }

        /// <summary>
        /// Any value other than LAN, including an out-of-range cast integer, is labelled "WAN".
        /// </summary>
        public static string GetAdapterLabel(NetworkInterfaceType interfaceType)
        {
            if (interfaceType == NetworkInterfaceType.LAN)
            {
                return "LAN";
            }
            else
            {
                return "WAN";
            }
        }

        #endregion

        #region Validation

        /// <summary>
        /// Whether the address text is valid is decided entirely by NetworkHelper.IsValidIpAddress.
        /// </summary>
        public bool IsInternalIpValid()
        {
            return NetworkHelper.IsValidIpAddress(InternalIp);
        }

        /// <summary>
        /// Both ports must parse as integers within 1 to 65535. For example, internal "8080" with
        /// external "0" fails the range check, and an empty or non-numeric string fails at parsing
        /// before the range is checked.
        /// </summary>
        public bool ArePortsValid()
        {
            int exIP, inIP;
            if (!int.TryParse(InternalPort, out inIP) || !int.TryParse(ExternalPort, out exIP))
                return false;
            if (1 <= exIP && exIP <= 65535 && 1 <= inIP && inIP <= 65535)
                return true;
            else
                return false;
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string info)
        {
            // Copying the delegate to a local before the null check means a subscriber removed on
            // another thread cannot leave a null delegate to be called.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(info));
            }
        }

        #endregion

    }
}

/*
 * Holds one port mapping rule as a bindable object whose setters raise PropertyChanged for the
 * changed property and, for some, for values derived from it. Static lookup tables map each member
 * of the two nested enums to and from its ToString name, built once before the type is first used.
 * Setters accept any text, so validation is left to the caller through IsInternalIpValid and
 * ArePortsValid; ports stay strings so unparsable input can still be held and shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace App.Network
{
    internal sealed class PortMappingRule : INotifyPropertyChanged {
        /// <summary>
        /// Filled by the static constructor; the name keys are the exact enum member names as
        /// ToString returns them, e.g. NetworkInterfaceType.WAN maps to and from "WAN".
        /// </summary>
        public static readonly Dictionary<NetworkInterfaceType, string> interfaceTypeNames;
        public static readonly Dictionary<string, NetworkInterfaceType> interfaceTypesByName;
        public static readonly Dictionary<ProtocolType, string> protocolNames;
        public static readonly Dictionary<string, ProtocolType> protocolsByName;

        private string name;
        private string externalPort;
        private NetworkInterfaceType externalAdapter;
        private NetworkInterfaceType internalAdapter;
        private string internalIp;
        private string internalPort;
        private ProtocolType protocol;
        private bool translateSource;
        private bool enable;

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChangedCore(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so this relies on each enum member having a
        /// distinct value and name; an alias value added to either enum would make type
        /// initialization fail.
        /// </summary>
        static PortMappingRule() {
            interfaceTypeNames = new Dictionary<NetworkInterfaceType, string>();
            interfaceTypesByName = new Dictionary<string, NetworkInterfaceType>();
            foreach (NetworkInterfaceType interfaceType in (NetworkInterfaceType[]) Enum.GetValues(typeof(NetworkInterfaceType))) {
                interfaceTypeNames.Add(interfaceType, interfaceType.ToString());
                interfaceTypesByName.Add(interfaceType.ToString(), interfaceType);
            }
            protocolNames = new Dictionary<ProtocolType, string>();
            protocolsByName = new Dictionary<string, ProtocolType>();
            foreach (ProtocolType protocolType in (ProtocolType[]) Enum.GetValues(typeof(ProtocolType))) {
                protocolNames.Add(protocolType, protocolType.ToString());
                protocolsByName.Add(protocolType.ToString(), protocolType);
            }
        }

        /// <summary>
        /// Defaults describe an enabled TCP rule from the WAN side to the LAN side with source
        /// translation on; the text fields start empty rather than null so IsNameEmpty and the
        /// string comparisons can read them.
        /// </summary>
        public PortMappingRule() {
            name = String.Empty;
            internalAdapter = NetworkInterfaceType.LAN;
            internalIp = String.Empty;
            internalPort = String.Empty;
            externalAdapter = NetworkInterfaceType.WAN;
            externalPort = String.Empty;
            protocol = ProtocolType.TCP;
            translateSource = true;
            enable = true;
        }

        public string Name {
            get { return name; }
            // Also raises change events for two table-named properties, so bindings to values
            // derived from the name refresh together with it.
            set {
                name = value;
                OnPropertyChanged(nameof(Name));
                OnPropertyChanged(StringTable.Get(-74281424));
                OnPropertyChanged(StringTable.Get(-74281506));
            }
        }
        public string ExternalPort {
            get { return externalPort; }
            set {
                externalPort = value;
                OnPropertyChanged(StringTable.Get(-74281524));
                OnPropertyChanged(StringTable.Get(-74281477));
                OnPropertyChanged(StringTable.Get(-74281570));
            }
        }
        public NetworkInterfaceType ExternalAdapter {
            get { return externalAdapter; }
            set {
                externalAdapter = value;
                OnPropertyChanged(StringTable.Get(-74281598));
            }
        }
        public NetworkInterfaceType InternalAdapter {
            get { return internalAdapter; }
            set {
                internalAdapter = value;
                OnPropertyChanged(StringTable.Get(-74281556));
            }
        }
        public string InternalIp {
            get { return internalIp; }
            set {
                internalIp = value;
                OnPropertyChanged(StringTable.Get(-74281637));
            }
        }
        public string InternalPort {
            get { return internalPort; }
            set {
                internalPort = value;
                OnPropertyChanged(StringTable.Get(-74281556));
            }
        }
        public ProtocolType Protocol {
            get { return protocol; }
            set {
                protocol = value;
                OnPropertyChanged(StringTable.Get(-74281656));
            }
        }
        public bool TranslateSource {
            get { return translateSource; }
            set {
                translateSource = value;
                OnPropertyChanged(StringTable.Get(-74281605));
            }
        }
        public bool Enable {
            get { return enable; }
            set {
                enable = value;
                OnPropertyChanged(nameof(Enable));
                OnPropertyChanged(StringTable.Get(-74281506));
            }
        }

        public string Description {
            // A disabled rule gets a table suffix appended to its name; an enabled one shows the
            // bare name.
            get { return name + (enable ? String.Empty : StringTable.Get(-74281706)); }
        }

        public bool IsNameEmpty {
            // Reads name.Length directly, so Name must not be set to null.
            get { return name.Length == 0; }
        }

        public bool IsExternalPort80Used {
            // Exact string equality on the raw text, so a value with extra spaces or leading zeros
            // does not match even if it parses to the same number.
            get { return externalPort == StringTable.Get(-74281724); }
        }

        public bool IsExternalPort443Used {
            get { return externalPort == StringTable.Get(-74281667); }
        }

        /// <summary>
        /// Returns one of two table strings depending on whether value contains a third; value must
        /// not be null, and IndexOf(string) compares culture-sensitively.
        /// </summary>
        public static string GetStatusText(string value) {
            if (value.IndexOf(StringTable.Get(-74281677)) == -1)
                return StringTable.Get(-74281764);
            return StringTable.Get(-74281690);
        }

        public static string GetAdapterLabel(NetworkInterfaceType interfaceType) {
            if (interfaceType == NetworkInterfaceType.LAN)
                return StringTable.Get(-74281774);
            return StringTable.Get(-74281787);
        }

        public bool IsInternalIpValid() {
            return NetworkHelper.IsValidIPv4(internalIp);
        }

        public bool ArePortsValid() {
            int internalValue;
            int externalValue;
            // int.TryParse returns false for null or non-numeric text, and the || skips parsing
            // externalPort once internalPort has already failed.
            if (!int.TryParse(internalPort, out internalValue) || !int.TryParse(externalPort, out externalValue))
                return false;
            // Both ports must fall in 1..65535: for example internal "8080" and external "0" both
            // parse but fail on the external lower bound, giving false.
            return internalValue >= 1 && internalValue <= 65535 && externalValue >= 1 && externalValue <= 65535;
        }

        protected void OnPropertyChanged(string name) {
            OnPropertyChangedCore(name);
        }

        public enum NetworkInterfaceType {
            LAN = 0,
            WAN = 1
        }

        public enum ProtocolType {
            TCP = 0,
            UDP = 1,
            FTP = 2,
            HTTP = 3
        }
    }
}

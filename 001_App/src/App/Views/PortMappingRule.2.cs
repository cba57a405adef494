/*
 * Holds one port-mapping rule as bindable properties, raising PropertyChanged for each edited
 * property and also for the computed properties that depend on it. A static constructor builds
 * two-way lookup tables between each nested enum value and its name text. New instances start as
 * an enabled TCP rule from LAN to WAN with empty name, address and ports. Checks on the ports and
 * the internal address run only when called, not on assignment, so invalid text can be stored
 * freely.
 */
namespace App.Views {
	#region using ...
	using System;
	using System.Runtime.CompilerServices;
	using System.ComponentModel;
	using System.Windows;
	using System.Windows.Controls;
	using System.Collections.Generic;
	using System.Net.NetworkInformation;
	#endregion
	internal sealed class PortMappingRule : INotifyPropertyChanged {
		private string name;
		public string Name {
			get { return this.name; }
			set {
				// Description and IsNameEmpty are computed from name, so they are announced here
				// too.
				this.name=value;
				this.OnPropertyChanged("Name");
				this.OnPropertyChanged("Description");
				this.OnPropertyChanged("IsNameEmpty");
			}
		}
		private string externalPort;
		public string ExternalPort {
			get { return this.externalPort; }
			set {
				// The two port checks compare this string exactly, so they are re-announced with
				// it.
				this.externalPort=value;
				this.OnPropertyChanged("ExternalPort");
				this.OnPropertyChanged("IsExternalPort80Used");
				this.OnPropertyChanged("IsExternalPort443Used");
			}
		}
		private NetworkInterfaceType externalAdapter;
		public NetworkInterfaceType ExternalAdapter {
			get { return this.externalAdapter; }
			set {
				this.externalAdapter=value;
				this.OnPropertyChanged("ExternalAdapter");
			}
		}
		private NetworkInterfaceType internalAdapter;
		public NetworkInterfaceType InternalAdapter {
			get { return this.internalAdapter; }
			set {
				this.internalAdapter=value;
				this.OnPropertyChanged("InternalAdapter");
			}
		}
		private string internalIp;
		public string InternalIp {
			get { return this.internalIp; }
			set {
				this.internalIp=value;
				this.OnPropertyChanged("InternalIp");
			}
		}
		private string internalPort;
		public string InternalPort {
			get { return this.internalPort; }
			set {
				this.internalPort=value;
				this.OnPropertyChanged("InternalPort");
			}
		}
		private ProtocolType protocol;
		public ProtocolType Protocol {
			get { return this.protocol; }
			set {
				this.protocol=value;
				this.OnPropertyChanged("Protocol");
			}
		}
		private bool translateSource;
		public bool TranslateSource {
			get { return this.translateSource; }
			set {
				this.translateSource=value;
				this.OnPropertyChanged("TranslateSource");
			}
		}

		private bool enable;
		public bool Enable {
			get { return this.enable; }
			set {
				this.enable=value;
				// Description gains a suffix while disabled, so it is re-announced.
				this.OnPropertyChanged("Enable");
				this.OnPropertyChanged("Description");
			}
		}

		public string Description {
			get {
				// Example: name "Web" with enable false gives "Web / 禁用"; when enabled it is just
				// "Web".
				return this.name + (!this.enable ? " / 禁用" : string.Empty);
			}
		}
		public static readonly Dictionary<NetworkInterfaceType, string> NetworkInterfaceNames;
		public static readonly Dictionary<string, NetworkInterfaceType> NetworkInterfaceValues;
		public static readonly Dictionary<ProtocolType, string> ProtocolNames;
		public static readonly Dictionary<string, ProtocolType> ProtocolValues;
		/// <summary>
		/// Names come from ToString, so LAN maps to "LAN" and "LAN" maps back to LAN; enum member
		/// names are unique, so Add never meets a duplicate key.
		/// </summary>
		static PortMappingRule () {
			NetworkInterfaceNames=new Dictionary<NetworkInterfaceType, string>();
			NetworkInterfaceValues=new Dictionary<string, NetworkInterfaceType>();
			//NetworkInterfaceType
			foreach(NetworkInterfaceType N in Enum.GetValues(typeof(NetworkInterfaceType))) {
				NetworkInterfaceNames.Add(N, N.ToString());
				NetworkInterfaceValues.Add(N.ToString(), N);
			}
			ProtocolNames=new Dictionary<ProtocolType, string>();
			ProtocolValues=new Dictionary<string, ProtocolType>();
			foreach(ProtocolType N in Enum.GetValues(typeof(ProtocolType))) {
				ProtocolNames.Add(N, N.ToString());
				ProtocolValues.Add(N.ToString(), N);
			}
		}

		public PortMappingRule () {
			name=string.Empty;
			internalAdapter=NetworkInterfaceType.LAN;
			internalIp=string.Empty;
			internalPort=string.Empty;
			externalAdapter=NetworkInterfaceType.WAN;
			externalPort=string.Empty;
			protocol=ProtocolType.TCP;
			translateSource=true;
			enable=true;
		}

		public bool IsNameEmpty {
			// Relies on name being non-null; the constructor sets it to an empty string.
			get { return this.name.Length==0; }
		}

		public bool IsExternalPort80Used {
			// Exact string match: " 80" or "080" does not count as port 80.
			get { return this.externalPort=="80"; }
		}

		public bool IsExternalPort443Used {
			get { return this.externalPort=="443"; }
		}

		public static string ValidateAddress (string protocol) {
			string P=protocol;
			// Any text containing the exact characters TCP returns the first label; every other
			// input, including UDP, FTP or HTTP, returns the second. A null argument throws at
			// IndexOf.
			if(P.IndexOf("TCP")!=-1) {
				return "传输控制协议";
			} else {
				return "广播协议";
			}
		}

		public static string GetAdapterLabel (NetworkInterfaceType adapterType) {
			NetworkInterfaceType A = adapterType;
			// Only LAN gets the first label; any other value gets the WAN label.
			if(A==NetworkInterfaceType.LAN) {
				return "局域网(LAN)";
			} else {
				return "广域网(WAN)";
			}
		}

		public bool IsInternalIpValid () {
			return GuidComparer.IsValidAddress(this.internalIp);
		}

		public bool ArePortsValid () {
			int localPort;
			int remotePort;
			// TryParse fails on empty, non-numeric or out-of-int-range text, so the empty defaults
			// return false. Example: internal "8080" with external "80" passes; "0" or "70000"
			// fails the 1 to 65535 range.
			bool successLocalConvert=int.TryParse(this.internalPort, out localPort);
			bool successREmoteConvert=int.TryParse(this.externalPort, out remotePort);
			if(successLocalConvert&&successREmoteConvert) {
				if(localPort>=1&&localPort<=65535&&remotePort>=1&&remotePort<=65535) {
					return true;
				} else {
					return false;
				}
			}
			return false;
		}
#region "Notify Property Changes"
		/// <summary>
		/// 属性改变事件
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// 属性变更通知
		/// </summary>
		/// <param name="propertyName"></param>
		protected void OnPropertyChanged (string propertyName) {
			// Copying the handler first means an unsubscribe between the null check and the call
			// cannot cause a null invocation.
			PropertyChangedEventHandler localP=this.PropertyChanged;
			if(localP!=null) {
				localP(this, new PropertyChangedEventArgs(propertyName));
			}
		}
#endregion

#region Enums
		public enum NetworkInterfaceType {
			LAN,
			WAN
		}

		public enum ProtocolType {
			TCP,
			UDP,
			FTP,
			HTTP
		}
#endregion
	}
}

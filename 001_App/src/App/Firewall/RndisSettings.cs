using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace App.Firewall
{
	internal sealed partial class RndisSettings : ObservableModel
	{
		public static readonly Dictionary<LanWanInterface, string> InterfaceNames;
		public static readonly Dictionary<string, LanWanInterface> InterfacesByName;
		private LanWanInterface networkInterface;

		/// <summary>
		/// Keeps the two lookups in step so each interface round-trips through its name, "LAN" or
		/// "WAN".
		/// </summary>
		static RndisSettings()
		{
			InterfaceNames = new Dictionary<LanWanInterface, string>();
			InterfaceNames[LanWanInterface.LAN] = "LAN";
			InterfaceNames[LanWanInterface.WAN] = "WAN";
			InterfacesByName = new Dictionary<string, LanWanInterface>();
			InterfacesByName["LAN"] = LanWanInterface.LAN;
			InterfacesByName["WAN"] = LanWanInterface.WAN;
		}

		public RndisSettings()
		{
			networkInterface = LanWanInterface.LAN;
		}

		/// <summary>
		/// Copies address, mask and interface so edits to the copy leave the source unchanged.
		/// </summary>
		public RndisSettings(RndisSettings formatter)
		{
			IpAddress = formatter.IpAddress;
			SubnetMask = formatter.SubnetMask;
			NetworkInterface = formatter.networkInterface;
		}

		public bool IsValid()
		{
			// Both the address and the mask must pass; an invalid address fails without checking
			// the mask.
			if (AddressHelper.IsValid(IpAddress))
			{
				return AddressHelper.IsValid(SubnetMask);
			}
			return false;
		}

		/// <summary>
		/// Gets or sets the network interface.
		/// </summary>
		public LanWanInterface NetworkInterface
		{
			get
			{
				return networkInterface;
			}
			set
			{
				// Notifies only on an actual change.
				if (value != networkInterface)
				{
					networkInterface = value;
					RaisePropertyChanged("NetworkInterface");
				}
			}
		}

		public bool IsNetworkAddress()
		{
			uint num = AddressHelper.ToUInt32(IpAddress);
			return (num & ~AddressHelper.ToUInt32(SubnetMask)) == 0;
		}

		public enum LanWanInterface
		{
			LAN,
			WAN
		}
	}
}

using System;

/// <summary>
/// Reads the fields of an Ethernet frame (EtherType, MAC addresses, and for IPv4 the addresses,
/// protocol and TCP/UDP ports) and formats byte counts for the traffic tables. Every reader gets
/// the frame as buffer, offset and length; a frame too short for a field yields the "none" value.
/// The SDK's traffic and filter classes call it ByteFormatter.
/// </summary>
internal static class MacAddressFormatter
{
	/// <summary>EtherType values as they stand on the wire; Any is a filter's wildcard.</summary>
	internal enum EthernetType
	{
		Any = -1,
		IPv4 = 0x0800,
		ARP = 0x0806,
		IPv6 = 0x86DD,
		// The other EtherTypes the packet-filter rule editor (FilterRuleDialog) offers.
		WOL = 0x0842,
		TRILL = 0x22F3,
		DECnet_Phase_IV = 0x6003,
		Reverse_ARP = 0x8035,
		AppleTalk = 0x809B,
		AppleTalk_ARP = 0x80F3,
		IEEE_802_1Q_AND_802_1AQ = 0x8100,
		IPX_0x8137 = 0x8137,
		IPX_0x8138 = 0x8138,
		QNX_Qnet = 0x8204,
		Ethernet_flow_control = 0x8808,
		IEEE_802_3 = 0x8809,
		CobraNet = 0x8819,
		MPLS_unicast = 0x8847,
		MPLS_multicast = 0x8848,
		PPPoE_Discovery_Stage = 0x8863,
		PPPoE_Session_Stage = 0x8864,
		Jumbo_Frames = 0x8870,
		HomePlug_1_0_MME = 0x887B,
		IEEE_802_1X = 0x888E,
		PROFINET = 0x8892,
		HyperSCSI = 0x889A,
		AoE = 0x88A2,
		EtherCAT = 0x88A4,
		IEEE_802_1ad_AND_802_1aq = 0x88A8,
		Ethernet_Powerlink = 0x88AB,
		LLDP = 0x88CC,
		SERCOS_III = 0x88CD,
		HomePlug_AVMME = 0x88E1,
		Media_Redundancy_Protocol_IEC62439_2 = 0x88E3,
		MAC_security_IEEE_802_1AE = 0x88E5,
		Precision_Time_Protocol_IEEE_1588 = 0x88F7,
		IEEE_802_1ag_CFM_Protocol = 0x8902,
		FCoE = 0x8906,
		FCoE_Initialization_Protocol = 0x8914,
		RoCE = 0x8915,
		HSR = 0x892F,
		Ethernet_Configuration_Testing_Protocol = 0x9000,
		Q_in_Q = 0x9100,
		Veritas_LLT = 0xCAFE,
	}

	/// <summary>IP protocol numbers as they stand on the wire; Any is a filter's wildcard.</summary>
	internal enum IPProtocolType
	{
		Any = -1,
		ICMP = 1,
		TCP = 6,
		UDP = 17,		// The other IP protocol numbers the packet-filter rule editor (FilterRuleDialog) offers.
		HOPOPT = 0,
		IGMP = 2,
		IPv4 = 4,
		ST = 5,
		CBT = 7,
		EGP = 8,
		IGP = 9,
		BBN_RCC_MON = 10,
		NVPII = 11,
		PUP = 12,
		ARGUS = 13,
		EMCON = 14,
		XNET = 15,
		CHAOS = 16,
		MUX = 18,
		DCN_MEAS = 19,
		HMP = 20,
		PRM = 21,
		XNS_IDP = 22,
		TRUNK_1 = 23,
		TRUNK_2 = 24,
		LEAF_1 = 25,
		LEAF_2 = 26,
		RDP = 27,
		IRTP = 28,
		ISO_TP4 = 29,
		NETBLT = 30,
		MFE_NSP = 31,
		MERIT_INP = 32,
		DCCP = 33,
		_3PC = 34,
		IDPR = 35,
		XTP = 36,
		DDP = 37,
		IDPR_CMTP = 38,
		TP_PLUS_PLUS = 39,
		IL = 40,
		IPv6 = 41,
		SDRP = 42,
		IPv6_Route = 43,
		IPv6_Frag = 44,
		IDRP = 45,
		RSVP = 46,
		GRE = 47,
		MHRP = 48,
		BNA = 49,
		ESP = 50,
		AH = 51,
		I_NLSP = 52,
		SWIPE = 53,
		NARP = 54,
		MOBILE = 55,
		TLSP = 56,
		SKIP = 57,
		IPv6_ICMP = 58,
		IPv6_NoNxt = 59,
		IPv6_Opts = 60,
		CFTP = 62,
		SAT_EXPAK = 64,
		KRYPTOLAN = 65,
		RVD = 66,
		IPPC = 67,
		SAT_MON = 69,
		VISA = 70,
		IPCV = 71,
		CPNX = 72,
		CPHB = 73,
		WSN = 74,
		PVP = 75,
		BR_SAT_MON = 76,
		SUN_ND = 77,
		WB_MON = 78,
		WB_EXPAK = 79,
		ISO_IP = 80,
		VMTP = 81,
		SECURE_VMTP = 82,
		VINES = 83,
		TTP_IPTM = 84,
		NSFNET_IGP = 85,
		DGP = 86,
		TCF = 87,
		EIGRP = 88,
		OSPF = 89,
		Sprite_RPC = 90,
		LARP = 91,
		MTP = 92,
		AX_DOT_25 = 93,
		IPIP = 94,
		MICP = 95,
		SCC_SP = 96,
		ETHERIP = 97,
		ENCAP = 98,
		GMTP = 100,
		IFMP = 101,
		PNNI = 102,
		PIM = 103,
		ARIS = 104,
		SCPS = 105,
		QNX = 106,
		A_SLASH_N = 107,
		IPComp = 108,
		SNP = 109,
		Compaq_Peer = 110,
		IPX_in_IP = 111,
		VRRP = 112,
		PGM = 113,
		L2TP = 115,
		DDX = 116,
		IATP = 117,
		STP = 118,
		SRP = 119,
		UTI = 120,
		SMP = 121,
		SM = 122,
		PTP = 123,
		IS_IS_over_IP = 124,
		FIRE = 125,
		CRTP = 126,
		CRUDP = 127,
		SSCOPMCE = 128,
		IPLT = 129,
		SPS = 130,
		PIPE = 131,
		SCTP = 132,
		FC = 133,
		RSVP_E2E_IGNO = 134,
		MobilityHeader = 135,
		UDPLite = 136,
		MPLS_in_IP = 137,
		manet = 138,
		HIP = 139,
		Shim6 = 140,
		WESP = 141,
		ROHC = 142,
	}

	private const int EthernetHeaderLength = 14;
	private const int Ipv4MinimumHeaderLength = 20;

	public static EthernetType GetEthernetType(byte[] packet, int offset, int length)
	{
		if (length < EthernetHeaderLength)
			return EthernetType.Any;
		return (EthernetType)((packet[offset + 12] << 8) | packet[offset + 13]);
	}

	/// <summary>True for an IPv6 frame, which the traffic tables count under one key.</summary>
	public static bool IsIPv6Frame(byte[] packet, int offset, int length)
	{
		return GetEthernetType(packet, offset, length) == EthernetType.IPv6;
	}

	public static void GetSourceMacAddress(byte[] packet, int offset, int length, out byte[] mac)
	{
		mac = CopyField(packet, offset + 6, 6, length >= EthernetHeaderLength);
	}

	public static void GetDestinationMacAddress(byte[] packet, int offset, int length, out byte[] mac)
	{
		mac = CopyField(packet, offset, 6, length >= EthernetHeaderLength);
	}

	public static void GetSourceIpAddress(byte[] packet, int offset, int length, out string address)
	{
		address = ReadIpv4Address(packet, offset, length, 12);
	}

	public static void GetDestinationIpAddress(byte[] packet, int offset, int length, out string address)
	{
		address = ReadIpv4Address(packet, offset, length, 16);
	}

	public static IPProtocolType GetIPProtocol(byte[] packet, int offset, int length)
	{
		if (length < EthernetHeaderLength + Ipv4MinimumHeaderLength)
			return IPProtocolType.Any;
		return (IPProtocolType)packet[offset + EthernetHeaderLength + 9];
	}

	/// <summary>The TCP/UDP ports, found after the IPv4 header of the length its IHL gives; 0 when
	/// the frame ends first.</summary>
	public static void GetPort(byte[] packet, int offset, int length, out ushort destinationPort, out ushort sourcePort)
	{
		destinationPort = 0;
		sourcePort = 0;
		if (length < EthernetHeaderLength + Ipv4MinimumHeaderLength)
			return;
		int transport = EthernetHeaderLength + (packet[offset + EthernetHeaderLength] & 0x0F) * 4;
		if (length < transport + 4)
			return;
		sourcePort = (ushort)((packet[offset + transport] << 8) | packet[offset + transport + 1]);
		destinationPort = (ushort)((packet[offset + transport + 2] << 8) | packet[offset + transport + 3]);
	}

	/// <summary>"00:1A:2B:3C:4D:5E"; empty for no address.</summary>
	public static string ConvertMacHexaToString(byte[] mac)
	{
		if (mac == null)
			return string.Empty;
		return BitConverter.ToString(mac).Replace('-', ':');
	}

	/// <summary>A byte count in the largest unit that keeps it at or above 1: "512 B", "1.50 KB".</summary>
	public static string GetUnitAutomatically(int bytes)
	{
		string[] units = { "B", "KB", "MB", "GB" };
		double value = bytes;
		int unit = 0;
		while (Math.Abs(value) >= 1024.0 && unit < units.Length - 1)
		{
			value /= 1024.0;
			unit++;
		}
		return unit == 0 ? bytes + " B" : value.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + " " + units[unit];
	}

	public static string HumanReadablePacketSize(int bytes)
	{
		return GetUnitAutomatically(bytes);
	}

	/// <summary>A rate in bytes per second: "1.50 KB/s".</summary>
	public static string FormatSpeed(int bytesPerSecond)
	{
		return GetUnitAutomatically(bytesPerSecond) + "/s";
	}

	private static string ReadIpv4Address(byte[] packet, int offset, int length, int field)
	{
		if (length < EthernetHeaderLength + Ipv4MinimumHeaderLength)
			return string.Empty;
		int at = offset + EthernetHeaderLength + field;
		return packet[at] + "." + packet[at + 1] + "." + packet[at + 2] + "." + packet[at + 3];
	}

	private static byte[] CopyField(byte[] packet, int start, int count, bool present)
	{
		if (!present)
			return null;
		byte[] field = new byte[count];
		Buffer.BlockCopy(packet, start, field, 0, count);
		return field;
	}
}

/// <summary>Direction of a counted packet. Input is the name the address table uses for Received.</summary>
internal enum PacketCountMode
{
	Received = 0,
	Input = Received,
	Outbound = 1,
}

/*
 * Holds one packet-filter rule: Ethernet type, IP protocol, source and destination MACs, address
 * ranges and port ranges, and an allow or deny action. The constructor copies a PacketInfo into
 * this shape. It converts the type and protocol across enums and maps the firewall action. Create
 * builds a rule whose ranges span every value, with only the action chosen by the caller.
 */
using App.ServerMessages;

internal struct PacketFilter {
	public MacAddressFormatter.EthernetType EtherType;
	public MacAddressFormatter.IPProtocolType IpProtocol;
	public byte[] DestinationMac;
	public byte[] SourceMac;
	public uint SourceAddressStart;
	public uint SourceAddressEnd;
	/// <summary>
	/// The constructor copies both the Start/End pair and this range, while Create leaves it at its
	/// default value.
	/// </summary>
	public IpAddressRange SourceAddress;
	public uint DestinationAddressStart;
	public uint DestinationAddressEnd;
	public IpAddressRange DestinationAddress;
	public ushort SourcePortStart;
	public ushort SourcePortEnd;
	public ushort DestinationPortStart;
	public ushort DestinationPortEnd;
	public FilterAction Action;
	/// <summary>
	/// Each field is copied one to one, except EtherType, IpProtocol and Action, which change enum
	/// type.
	/// </summary>
	public PacketFilter(PacketInfo packet)
	{
		DestinationAddressStart = packet.DestinationAddressStart;
		DestinationAddressEnd = packet.DestinationAddressEnd;
		DestinationAddress = packet.DestinationAddress;
		DestinationPortStart = packet.DestinationPortStart;
		DestinationPortEnd = packet.DestinationPortEnd;
		SourceMac = packet.SourceMac;
		SourceAddressStart = packet.SourceAddressStart;
		SourceAddressEnd = packet.SourceAddressEnd;
		SourceAddress = packet.SourceAddress;
		SourcePortStart = packet.SourcePortStart;
		SourcePortEnd = packet.SourcePortEnd;
		DestinationMac = packet.DestinationMac;
		// Enum casts convert by underlying number, so each value keeps its number under the
		// MacAddressFormatter enum.
		EtherType = (MacAddressFormatter.EthernetType)packet.EtherType;
		IpProtocol = (MacAddressFormatter.IPProtocolType)packet.IpProtocol;
		// Any action that is neither Deny nor Allow ends up as Allow, the same as Allow itself.
		if (packet.Action == FirewallAction.Deny)
		{
			Action = FilterAction.Deny;
		}
		else if (packet.Action == FirewallAction.Allow)
		{
			Action = FilterAction.Allow;
		}
		else
		{
			Action = FilterAction.Allow;
		}
	}

	public static readonly uint MinAddressValue = 0u;
	public static readonly uint MaxAddressValue = uint.MaxValue;
	public static readonly ushort MinPortValue = 0;
	public static readonly ushort MaxPortValue = ushort.MaxValue;
	/// <summary>
	/// Because this is null, rules from Create carry no MAC address in either direction.
	/// </summary>
	public static readonly byte[] NullBytes = null;

	public static PacketFilter Create(FilterAction action)
	{
		// Starting from default means SourceAddress and DestinationAddress stay at their defaults,
		// since only the Start/End pairs are set below.
		PacketFilter result = default(PacketFilter);
		result.EtherType = MacAddressFormatter.EthernetType.Any;
		result.IpProtocol = MacAddressFormatter.IPProtocolType.Any;
		result.DestinationMac = NullBytes;
		result.SourceAddressStart = MinAddressValue;
		// The span 0 to uint.MaxValue covers all 4294967296 values a 32-bit address can take.
		result.SourceAddressEnd = MaxAddressValue;
		result.SourcePortStart = MinPortValue;
		result.SourcePortEnd = MaxPortValue;
		result.SourceMac = NullBytes;
		result.DestinationAddressStart = MinAddressValue;
		result.DestinationAddressEnd = MaxAddressValue;
		result.DestinationPortStart = MinPortValue;
		result.DestinationPortEnd = MaxPortValue;
		result.Action = action;
		return result;
	}
}

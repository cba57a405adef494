using App.ServerMessages;

/// <summary>
/// A firewall rule as it comes from the server: the frame kind, MAC addresses, inclusive address
/// and port spans on each side, and the action. PacketFilter copies it into a filter rule.
/// </summary>
internal struct PacketInfo
{
	public int EtherType;
	public int IpProtocol;
	public byte[] SourceMac;
	public byte[] DestinationMac;
	public uint SourceAddressStart;
	public uint SourceAddressEnd;
	public IpAddressRange SourceAddress;
	public uint DestinationAddressStart;
	public uint DestinationAddressEnd;
	public IpAddressRange DestinationAddress;
	public ushort SourcePortStart;
	public ushort SourcePortEnd;
	public ushort DestinationPortStart;
	public ushort DestinationPortEnd;
	public FirewallAction Action;
}

/// <summary>An inclusive span of IPv4 addresses, each held as a host-order number.</summary>
internal struct IpAddressRange
{
	public uint Start;
	public uint End;

	public IpAddressRange(uint start, uint end)
	{
		Start = start;
		End = end;
	}

	public bool Contains(uint address)
	{
		return address >= Start && address <= End;
	}
}

/// <summary>What a filter rule does with a packet it matches; the values of FirewallAction.</summary>
internal enum FilterAction
{
	Deny = 0,
	Allow = 1,
}

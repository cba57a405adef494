/*
 * Decides whether an Ethernet frame held in a byte buffer may pass in a given direction.
 * AllowOutbound and AllowInbound both go through IsAllowed, which first walks that direction's
 * rule list and then applies an aggregate port check. A frame passes only if both steps accept it.
 * The rule lists and the default action are fixed at construction and are held as the caller's own
 * list references.
 */
using System.Collections.Generic;

internal sealed class PacketFilter2
{
    /// <summary>
    /// Used only when no rule decided and the frame is not ARP; any value other than Allow means
    /// deny.
    /// </summary>
    private FilterAction defaultAction;

    private List<PacketFilter> outboundFilters;

    private List<PacketFilter> inboundFilters;

    public PacketFilter2(FilterAction type, List<PacketFilter> outbound, List<PacketFilter> inbound)
    {
        defaultAction = type;
        outboundFilters = outbound;
        inboundFilters = inbound;
    }

    public bool AllowOutbound(byte[] data, int packetOffset, int packetSlotLength, uint[] aggregatePortFilter, ConnectionFlags wirelessTypeFlags)
    {
        return IsAllowed(data, packetOffset, packetSlotLength, aggregatePortFilter, wirelessTypeFlags, Direction.Outbound);
    }

    public bool AllowInbound(byte[] data, int packetOffset, int packetSlotLength, uint[] aggregatePortFilter, ConnectionFlags wirelessTypeFlags)
    {
        return IsAllowed(data, packetOffset, packetSlotLength, aggregatePortFilter, wirelessTypeFlags, Direction.Inbound);
    }

    private List<PacketFilter> GetFilters(Direction direcetion)
    {
        Direction value = direcetion;
        if (value == Direction.Outbound)
        {
            return outboundFilters;
        }
        return inboundFilters;
    }

    private bool IsAllowed(byte[] data, int packetOffset, int packetSlotLength, uint[] aggregatePortFilter, ConnectionFlags wirelessTypeFlags, Direction direction)
    {
        if (!MatchesRules(data, packetOffset, packetSlotLength, aggregatePortFilter, wirelessTypeFlags, direction))
        {
            return false;
        }
        return PassesPortFilter(data, packetOffset, packetSlotLength, aggregatePortFilter, wirelessTypeFlags, direction);
    }

    /// <summary>
    /// Only IPv4 TCP or UDP frames for which cxs returns true are checked here; every other frame
    /// passes. A null or empty port list counts as a match. A frame whose ports do not match still
    /// passes when its direction's unfiltered flag is set in wirelessTypeFlags. For example, an
    /// inbound frame passes regardless of ports if AllowUnfilteredInbound is set.
    /// </summary>
    private bool PassesPortFilter(byte[] data, int packetOffset, int length, uint[] aggregatePortFilter, ConnectionFlags wirelessTypeFlags, Direction direction)
    {
        if (PacketDecoder.cxt(data, packetOffset, length) != PacketDecoder.EthernetType.IPv4)
        {
            return true;
        }
        PacketDecoder.IPProtocolType protocolType;
        switch (protocolType = PacketDecoder.cxu(data, packetOffset, length))
        {
            case PacketDecoder.IPProtocolType.UDP:
            case PacketDecoder.IPProtocolType.TCP:
                break;
            default:
                return true;
        }
        if (!PacketDecoder.cxs(data, packetOffset, length))
        {
            return true;
        }
        bool flag = (wirelessTypeFlags & ConnectionFlags.AllowUnfilteredInbound) == ConnectionFlags.AllowUnfilteredInbound;
        bool flag2 = (wirelessTypeFlags & ConnectionFlags.AllowUnfilteredOutbound) == ConnectionFlags.AllowUnfilteredOutbound;
        bool portMatches = (aggregatePortFilter == null || aggregatePortFilter.Length == 0) ? true : PacketDecoder.cxx(data, packetOffset, length, aggregatePortFilter);
        if (direction == Direction.Inbound && !portMatches && !flag)
        {
            return false;
        }
        if (direction == Direction.Outbound && !portMatches && !flag2)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Rules are tried in list order, and the first matching rule whose action is Allow or Deny
    /// decides. A matching rule with any other action is passed over. Header fields are decoded
    /// once before the loop. For non-IPv4 frames the addresses and ports stay 0, and only the MAC
    /// and EtherType conditions are checked.
    /// </summary>
    private bool MatchesRules(byte[] data, int packetOffset, int length, uint[] aggregatePortFilter, ConnectionFlags wirelessTypeFlags, Direction direction)
    {
        List<PacketFilter> list = GetFilters(direction);
        byte[] sourceMacAddress;
        PacketDecoder.cxw(data, packetOffset, length, out sourceMacAddress);
        byte[] destMacAddress;
        PacketDecoder.cxv(data, packetOffset, length, out destMacAddress);
        PacketDecoder.EthernetType ethType = PacketDecoder.cxt(data, packetOffset, length);
        uint sourceAddress = 0;
        uint destAddress = 0;
        PacketDecoder.IPProtocolType protocolType = default(PacketDecoder.IPProtocolType);
        ushort packetSourcePort = 0;
        ushort packetDestPort = 0;
        if (ethType == PacketDecoder.EthernetType.IPv4)
        {
            PacketDecoder.cyb(data, packetOffset, length, out sourceAddress);
            PacketDecoder.cxy(data, packetOffset, length, out destAddress);
            protocolType = PacketDecoder.cxu(data, packetOffset, length);
            if (protocolType == PacketDecoder.IPProtocolType.TCP || protocolType == PacketDecoder.IPProtocolType.UDP)
            {
                PacketDecoder.cyc(data, packetOffset, length, out packetSourcePort, out packetDestPort);
            }
        }
        foreach (PacketFilter item in list)
        {
            bool flag = true;
            // A rule MAC field equal to PacketFilter.NoBytes places no condition on that address.
            if (item.sourceMac != PacketFilter.NoBytes && !AddressMatcher.aut(sourceMacAddress, item.sourceMac))
            {
                flag = false;
            }
            if (flag && item.destMac != PacketFilter.NoBytes && !AddressMatcher.aut(destMacAddress, item.destMac))
            {
                flag = false;
            }
            // A rule EtherType of Any matches every frame type.
            if (flag && item.etherType != PacketDecoder.EthernetType.Any && item.etherType != ethType)
            {
                flag = false;
            }
            if (flag && ethType == PacketDecoder.EthernetType.IPv4)
            {
                // For the source address, sourceV6 selects the mode. Range treats sourceV4 and
                // destV4 as inclusive bounds. Subnet treats sourceV4 as the network and destV4 as
                // the mask, so sourceV4 0x0A000000 with mask 0xFF000000 matches 0x0A010203. Any
                // other mode adds no address condition.
                if (item.sourceV6 == Address.Range)
                {
                    if (sourceAddress < item.sourceV4 || sourceAddress > item.destV4)
                    {
                        flag = false;
                    }
                }
                else if (item.sourceV6 == Address.Subnet && (sourceAddress & item.destV4) != (item.sourceV4 & item.destV4))
                {
                    flag = false;
                }
                if (flag)
                {
                    // The destination address uses the same scheme, with destV6 as the mode and
                    // sourceHost and destHost as the bounds or as network and mask.
                    if (item.destV6 == Address.Range)
                    {
                        if (destAddress < item.sourceHost || destAddress > item.destHost)
                        {
                            flag = false;
                        }
                    }
                    else if (item.destV6 == Address.Subnet && (destAddress & item.destHost) != (item.sourceHost & item.destHost))
                    {
                        flag = false;
                    }
                }
                if (flag && item.protocol != PacketDecoder.IPProtocolType.Any && item.protocol != protocolType)
                {
                    flag = false;
                }
                // The packet source port is checked against sourcePort..destPort, and the packet
                // destination port against minSourcePort..maxSourcePort, both inclusive. For
                // example, a rule with minSourcePort 80 and maxSourcePort 80 accepts only
                // destination port 80.
                if (flag)
                {
                    // Port ranges apply when either bound is set; a rule with neither bound set
                    // does not restrict that port.
                    if ((protocolType == PacketDecoder.IPProtocolType.TCP || protocolType == PacketDecoder.IPProtocolType.UDP) && (((item.sourcePort != PacketFilter.MinPort || item.destPort != PacketFilter.MaxPort) && (packetSourcePort < item.sourcePort || packetSourcePort > item.destPort)) || ((item.minSourcePort != PacketFilter.MinPort || item.maxSourcePort != PacketFilter.MaxPort) && (packetDestPort < item.minSourcePort || packetDestPort > item.maxSourcePort))))
                    {
                        flag = false;
                    }
                }
            }
            if (flag)
            {
                if (item.action == FilterAction.Allow)
                {
                    return true;
                }
                if (item.action == FilterAction.Deny)
                {
                    return false;
                }
            }
        }
        // ARP frames that no rule decided are allowed whatever the default action is.
        if (ethType == PacketDecoder.EthernetType.ARP)
        {
            return true;
        }
        if (defaultAction != FilterAction.Allow)
        {
            return false;
        }
        return true;
    }
}

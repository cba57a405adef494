using ControlCenterResources;
using ControlCenterSDK;
using System;
using System.Collections.Generic;
using System.Net;

internal static class IpAddressParser
{
    /// <summary>
    /// Throws on the first entry that is not a valid address, including an empty entry from a
    /// trailing or doubled splitter.
    /// </summary>
    public static List<IPAddress> ParseAddresses(string source, char splitter)
    {
        List<IPAddress> list = new List<IPAddress>();
        foreach (String s in source.Split(splitter))
        {
            list.Add(IPAddress.Parse(s.ToString()));
        }
        return list;
    }

    /// <summary>
    /// Any failure yields an empty list rather than a partial one.
    /// </summary>
    public static List<IPAddress> TryParseAddresses(string source, char splitter)
    {
        try
        {
            return ParseAddresses(source, splitter);
        }
        catch
        {
            return new List<IPAddress>();
        }
    }

    public static List<AddressAndMask> ParseAddressAndMasks(string source, char splitter, char addr_mask_splitter)
    {
        List<AddressAndMask> list = new List<AddressAndMask>();
        foreach (string s in source.Split(splitter))
        {
            string[] addr_mask = s.Split(addr_mask_splitter);
            // Entries without a mask part are skipped; extra parts after the second are ignored.
            if (addr_mask.Length >= 2)
            {
                list.Add(new AddressAndMask(addr_mask[0], addr_mask[1]));
            }
        }
        return list;
    }

    public static List<AddressAndMask> TryParseAddressAndMasks(string source, char splitter, char addr_mask_splitter)
    {
        try
        {
            return ParseAddressAndMasks(source, splitter, addr_mask_splitter);
        }
        catch
        {
            return new List<AddressAndMask>();
        }
    }

    /// <summary>
    /// Pairs addresses and masks by position, so both lists must keep the same order.
    /// </summary>
    public static List<AddressAndMask> PairAddressesAndMasks(string addresses, string masks, char splitter)
    {
        List<IPAddress> address_list = ParseAddresses(addresses, splitter);
        List<IPAddress> mask_list = ParseAddresses(masks, splitter);

        // Counts must match exactly, otherwise pairing by index would shift masks onto the wrong
        // addresses.
        if (address_list.Count != mask_list.Count) 
        { throw new ArgumentException(SResources.ASC_8846_ADDR_MASK_NOT_SAME); }

        List<AddressAndMask> list = new List<AddressAndMask>();
        for (int i = 0; i < address_list.Count; i++)
        {
            list.Add(new AddressAndMask(address_list[i], mask_list[i]));
        }

        return list;
    }

    public static List<AddressAndMask> TryPairAddressesAndMasks(string addresses, string masks, char splitter)
    {
        try
        {
            return PairAddressesAndMasks(addresses, masks, splitter);
        }
        catch
        {
            return new List<AddressAndMask>();
        }
    }
}

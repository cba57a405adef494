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
	}

	/// <summary>IP protocol numbers as they stand on the wire; Any is a filter's wildcard.</summary>
	internal enum IPProtocolType
	{
		Any = -1,
		ICMP = 1,
		TCP = 6,
		UDP = 17,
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
	public static bool IspHeader(byte[] packet, int offset, int length)
	{
		return GetEthernetType(packet, offset, length) == EthernetType.IPv6;
	}

	/// <summary>The name the protocol table calls <see cref="IspHeader"/> by: true for a frame it does
	/// not break down by protocol.</summary>
	public static bool IsValidPacket(byte[] packet, int offset, int length)
	{
		return IspHeader(packet, offset, length);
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

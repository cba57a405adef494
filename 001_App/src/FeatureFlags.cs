using System.Globalization;
using System.Text;

/// <summary>
/// The address conversions the IP and MAC address boxes call: a dotted IPv4 address and its number, first
/// octet in the high byte, and a MAC address and its hex digits, two per byte.
/// </summary>
internal static class FeatureFlags
{
    /// <summary>"192.168.1.2" is 0xC0A80102. The text is four octets of 0 to 255 (the boxes check them).</summary>
    public static uint IpToUInt32(string ip)
    {
        uint value = 0;
        foreach (string octet in ip.Split('.'))
        {
            value = (value << 8) | byte.Parse(octet, CultureInfo.InvariantCulture);
        }
        return value;
    }

    public static string UInt32ToIp(uint ip)
    {
        return (ip >> 24) + "." + ((ip >> 16) & 0xFF) + "." + ((ip >> 8) & 0xFF) + "." + (ip & 0xFF);
    }

    /// <summary>True when the address has no bits outside the mask, so it names a network: "192.168.1.0" fits
    /// "255.255.255.0", "192.168.1.5" does not (the routing rule editor's check, as InterfaceConfig makes it).</summary>
    public static bool IsNetworkAddress(string ip, string mask)
    {
        return (IpToUInt32(ip) & ~IpToUInt32(mask)) == 0;
    }

    /// <summary>"001a2b3c4d5e" is { 0x00, 0x1A, 0x2B, 0x3C, 0x4D, 0x5E }; null for text that is not whole
    /// pairs of hex digits.</summary>
    public static byte[] MacFromHex(string hex)
    {
        if (hex == null || hex.Length % 2 != 0)
        {
            return null;
        }
        byte[] mac = new byte[hex.Length / 2];
        for (int i = 0; i < mac.Length; i++)
        {
            if (!byte.TryParse(hex.Substring(2 * i, 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out mac[i]))
            {
                return null;
            }
        }
        return mac;
    }

    /// <summary>Two lower-case hex digits per byte, without separators.</summary>
    public static string MacToHex(byte[] mac)
    {
        StringBuilder hex = new StringBuilder(mac.Length * 2);
        foreach (byte b in mac)
        {
            hex.Append(b.ToString("x2", CultureInfo.InvariantCulture));
        }
        return hex.ToString();
    }
}

using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// The members of NetworkHelper that its callers use beside the IP checks in GlobalUtil.cs (the same
/// class, declared there as IpAddressHelper).
/// </summary>
internal static partial class NetworkHelper
{
    public static bool IsValidIPv4(string ip) => IsValidIpv4Address(ip);

    public static bool IsValid(string ip) => IsValidIpv4Address(ip);

    public static uint ToUInt32(string ip) => IpToUInt32(ip);

    public static uint ToIpNumber(IPAddress address) => IpToUInt32(address.ToString());

    /// <summary>
    /// True when both addresses, each under its own mask, name the same network.
    /// </summary>
    public static bool InSameSubnet(string firstIp, string firstMask, string secondIp, string secondMask)
    {
        return (IpToUInt32(firstIp) & IpToUInt32(firstMask)) == (IpToUInt32(secondIp) & IpToUInt32(secondMask));
    }

    public static byte[] ComputeSha1(string text)
    {
        return ComputeSha1(Encoding.UTF8.GetBytes(text));
    }

    public static byte[] ComputeSha1(byte[] data)
    {
        using (SHA1 sha1 = SHA1.Create())
        {
            return sha1.ComputeHash(data);
        }
    }

    public static string ToHexString(byte[] data)
    {
        return BitConverter.ToString(data).Replace("-", string.Empty).ToLower();
    }

    public static string GetAppDirectory()
    {
        return Path.GetDirectoryName(typeof(NetworkHelper).Assembly.Location);
    }

    public static int GetTickCount()
    {
        return Environment.TickCount;
    }

    public static string GetVersionString()
    {
        return typeof(NetworkHelper).Assembly.GetName().Version.ToString();
    }
}

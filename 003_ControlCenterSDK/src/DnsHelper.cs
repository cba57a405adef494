/*
 * Turns a host string into an IPAddress: spaces are stripped, a string IpValidator accepts is
 * parsed directly, and any other string is resolved through DNS, taking the first InterNetwork
 * (IPv4) address.
 */
using System;
using System.Net;
using System.Net.Sockets;

internal sealed class DnsHelper
{
    private const string StrippedText = " ";

    public static IPHostEntry ResolveHost(string host)
    {
        return Dns.GetHostEntry(host);
    }

    public static IPAddress ParseIpv4Address(string host)
    {
        try
        {
            IPAddress result = null;
            host = host.Replace(StrippedText, string.Empty);

            if (IpValidator.IsValid(host))
            {
                result = IPAddress.Parse(host);
            }
            else
            {
                foreach (IPAddress address in ResolveHost(host).AddressList)
                {
                    if (address.AddressFamily == AddressFamily.InterNetwork)
                        return address;
                }
            }

            // Stays null when the DNS answer holds no IPv4 address.
            return result;
        }
        catch (Exception)
        {
            // Any exception, from a null host to a failed lookup, becomes null.
            return null;
        }
    }
}

/*
 * Turns a host string into one IPv4 address by parsing it directly or looking it up through DNS;
 * any failure, including a null host, yields null instead of an exception.
 */
using System;
using System.Net;
using System.Net.Sockets;

internal sealed class AddressResolver
{
	public static IPHostEntry ResolveHost(string host)
	{
		return Dns.GetHostEntry(host);
	}

	public static IPAddress ParseOrResolveAddress(string host)
	{
		try
		{
			IPAddress iPAddress = null;
			host = host.Replace(StringResolver.fgm(1213828033), string.Empty);
			if (qa.dww(host))
			{
				IPAddress iPAddress2 = IPAddress.Parse(host);
				iPAddress = iPAddress2;
			}
			else
			{
				IPAddress[] addressList = ResolveHost(host).AddressList;
				// A name that resolves only to IPv6 addresses falls through to null.
				foreach (IPAddress iPAddress3 in addressList)
				{
					if (iPAddress3.AddressFamily == AddressFamily.InterNetwork)
					{
						return iPAddress3;
					}
				}
				iPAddress = null;
			}
			return iPAddress;
		}
		catch (Exception)
		{
			return null;
		}
	}
}

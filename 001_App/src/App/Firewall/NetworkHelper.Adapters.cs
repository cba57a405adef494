using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Net.Sockets;

/// <summary>
/// The part of NetworkHelper (006_App/src/NetworkHelper.cs and GlobalUtil.cs, linked into the Control
/// Center) that the server hub uses: the machine's IPv4 addresses (ServerManager.LocalIP).
/// </summary>
internal static partial class NetworkHelper
{
    /// <summary>One IPv4 address of an adapter that is up.</summary>
    internal sealed class NetworkAdapter
    {
        public string ipAddress;
    }

    /// <summary>Every IPv4 address of the adapters that are up, the loopback adapter left out.</summary>
    public static List<NetworkAdapter> GetIPv4Addresses()
    {
        List<NetworkAdapter> adapters = new List<NetworkAdapter>();
        foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
        {
            if (networkInterface.OperationalStatus != OperationalStatus.Up || networkInterface.NetworkInterfaceType == NetworkInterfaceType.Loopback)
            {
                continue;
            }
            foreach (UnicastIPAddressInformation address in networkInterface.GetIPProperties().UnicastAddresses)
            {
                if (address.Address.AddressFamily == AddressFamily.InterNetwork)
                {
                    adapters.Add(new NetworkAdapter { ipAddress = address.Address.ToString() });
                }
            }
        }
        return adapters;
    }
}

/*
 * Reads the machine's network interfaces into NetworkAdapterInfo records and answers queries over
 * them. CreateInterfacesData walks NetworkInterface.GetAllNetworkInterfaces. CheckedInterface
 * drops tunnel, loopback, unknown and not-present adapters and copies the rest, and the Clone
 * helpers keep only IPv4 data. Each public query calls GetNetworkAdapters again, so every call
 * re-enumerates the system instead of reusing earlier results. RefreshDnsCache separately runs an
 * external command and logs the outcome.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

internal static class NetworkAdapterHelper
{
    public static List<NetworkAdapterInfo> GetNetworkAdapters()
    {
        return CreateInterfacesData();
    }

    public static string GetAdapterId(NetworkAdapterInfo networkInterfaces)
    {
        var networkInterfaceLocalVariable = networkInterfaces;
        var adapterId = networkInterfaceLocalVariable.Id;
        return adapterId;
    }

    public static string NormalizeValue(string value)
    {
        var interfaceValue = value;
        return interfaceValue;
    }

    public static void RefreshDnsCache()
    {
        RunNetworkCommand();
    }

    public static bool IsVirtualAdapter(NetworkAdapterInfo networkInterface)
    {
        // Lowercases the description and treats the adapter as virtual if it contains either of
        // two resolved constants.
        if (networkInterface.Description.ToLower().Contains(StringResolver.StringConstant(1213827773)) == true || networkInterface.Description.ToLower().Contains(StringResolver.StringConstant(1213827805)) == true)
        {
            return true;
        }
        return false;
    }

    public static bool HasAddressMatching(string adapterName)
    {
        // Only the first adapter whose Name equals adapterName exactly is examined: the method
        // returns false after it even if a later adapter shares the name, and false when no name
        // matches.
        foreach (NetworkAdapterInfo iface in GetNetworkAdapters())
        {
            if (iface.Name == adapterName)
            {
                foreach (NamePair address in iface.IPAddresses)
                {
                    if (AddressMatcher.Matches(address.Name))
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        return false;
    }

    public static bool IsExcluded(NetworkAdapterInfo networkInterface)
    {
        return false;
    }

    /// <summary>
    /// Appends the MAC bytes of each non-virtual adapter to the caller's list. Any exception
    /// returns false, but bytes added before the failure stay in macs.
    /// </summary>
    public static bool CollectPhysicalAddresses(List<byte[]> macs)
    {
        try
        {
            foreach (NetworkAdapterInfo iface in GetNetworkAdapters())
            {
                if (IsVirtualAdapter(iface))
                {
                    continue;
                }

                if (!IsExcluded(iface))
                {
                    // Mac holds PhysicalAddress.ToString output, e.g. "001A2B3C4D5E", which Parse
                    // turns back into six bytes.
                    macs.Add(PhysicalAddress.Parse(iface.Mac).GetAddressBytes());
                }
            }
            return true;
        }
        catch
        {
            return false;
        }
    }

    public static bool IsValidAddress(string address)
    {
        return false;
    }

    public static NetworkAdapterInfo FindAdapter(string AdapterId)
    {
        var result = default(NetworkAdapterInfo);
        return result;
    }

    private static List<NetworkAdapterInfo> CreateInterfacesData()
    {
        // The catch below swallows any enumeration failure, so callers get the adapters collected
        // up to that point, or an empty list.
        var networkInterfaces = new List<NetworkAdapterInfo>();

        try
        {
            var networkInterface = new NetworkAdapterInfo();

            var allNetworkInterfaces = NetworkInterface.GetAllNetworkInterfaces();

            for (int i = 0; i < allNetworkInterfaces.Length; i++)
            {
                // CheckedInterface fills the instance passed by ref and returns false for rejected
                // adapters, which are then not added.
                if (CheckedInterface(allNetworkInterfaces[i], ref networkInterface))

                    networkInterfaces.Add(networkInterface);
            }
        }
        catch
        {
        }
        return networkInterfaces;
    }

    private static bool CheckedInterface(NetworkInterface adapter, ref NetworkAdapterInfo networkInterface)
    {
        // Adapters that are present but down still pass; only these three interface types and the
        // NotPresent status reject.
        if (adapter.NetworkInterfaceType == NetworkInterfaceType.Tunnel || adapter.NetworkInterfaceType == NetworkInterfaceType.Loopback || adapter.NetworkInterfaceType == NetworkInterfaceType.Unknown || adapter.OperationalStatus == OperationalStatus.NotPresent )
        {
            return false;
        }

        networkInterface.Name = adapter.Name;
        networkInterface.LongNameVerbose = adapter.Name;
        networkInterface.Description = adapter.Description;
        networkInterface.Id = adapter.Id;
        networkInterface.Mac = adapter.GetPhysicalAddress().ToString();
        networkInterface.IPAddresses = CloneIPAddresses(adapter);
        networkInterface.Gateways = CloneGateway(adapter);
        networkInterface.DnsAddresses = CloneDnsAddress(adapter);
        // Speed is not read from the adapter; it is always 0.
        networkInterface.Speed = 0;
        return true;
    }

    private static List<NamePair> CloneIPAddresses(NetworkInterface adapter)
    {
        List<NamePair> iPAddressDatas = new List<NamePair>();
        foreach (UnicastIPAddressInformation ip in adapter.GetIPProperties().UnicastAddresses)
        {
            IPAddress maskIp = ip.IPv4Mask;

            if (ip.Address.AddressFamily != AddressFamily.InterNetwork)
            {
                continue;
            }

            if (maskIp != null)
            {
                iPAddressDatas.Add(new NamePair() { Name = ip.Address.ToString(), Token = maskIp.ToString() });
            }
        }

        return iPAddressDatas;
    }

    private static List<NamePair> CloneGateway(NetworkInterface adapter)
    {
        List<NamePair> iPAddressDatas = new List<NamePair>();
        foreach (GatewayIPAddressInformation gateway in adapter.GetIPProperties().GatewayAddresses)
        {
            if (gateway.Address.AddressFamily != AddressFamily.InterNetwork)
            {
                continue;
            }

            // IPv4 gateways equal to one resolved constant are dropped; Token stays empty because
            // gateways carry no mask.
            if (gateway.Address.ToString() != StringResolver.StringConstant(1213829325))
            {
                iPAddressDatas.Add(new NamePair() { Name = gateway.Address.ToString(), Token = string.Empty});
            }
        }
        return iPAddressDatas;
    }

    private static List<string> CloneDnsAddress(NetworkInterface adapter)
    {
        List<string> dnsAddresses = new List<string>();
        foreach (IPAddress ipAddress in adapter.GetIPProperties().DnsAddresses)
        {
            if (ipAddress.AddressFamily != AddressFamily.InterNetwork)
            {
                continue;
            }

            // The same constant that filters gateways also filters DNS servers.
            if (ipAddress.ToString() != StringResolver.StringConstant(1213829325))
            {
                dnsAddresses.Add(ipAddress.ToString());
            }
        }
        return dnsAddresses;
    }

    private static void RunNetworkCommand()
    {
        try
        {
            var startInfo = new ProcessStartInfo { FileName = StringResolver.StringConstant(1213827777), Arguments = StringResolver.StringConstant(1213827831), Verb = StringResolver.StringConstant(1213827822), UseShellExecute = false, CreateNoWindow = true };

            var process = new Process { StartInfo = startInfo };

            process.Start();

            // Waits at most 15 seconds. If the process is still running after that, the method
            // goes on, closes the handle and still logs the success message.
            process.WaitForExit(15000);

            // Close releases the Process object's resources but does not end the process.
            process.Close();

            var successEventMessage = StringResolver.StringConstant(1213827810);

            Logger.LogInfo(successEventMessage);
        }
        catch
        {
            // A failure to start the process lands here and is logged instead of thrown.
            string failedEventMessage = StringResolver.StringConstant(1213827589);
            Logger.LogError(failedEventMessage);
        }
    }
}

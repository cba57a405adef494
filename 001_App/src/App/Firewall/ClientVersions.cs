/// <summary>
/// The client versions the device node (App.Firewall.DeviceViewModel) tells apart, packed like
/// RemoteDevice.ClientVersion (major * 1000000 + minor * 10000 + revision).
/// </summary>
internal static class ClientVersions
{
    /// <summary>
    /// From this version on a device's client reaches VPN through its private bridge address, so one that
    /// reports none cannot be reached. At 0 every version counts: a device other than a router that reports
    /// no bridge address gets the "VPN not connected" message.
    /// </summary>
    public static readonly uint MinimumBridgeVersion = 0;
}

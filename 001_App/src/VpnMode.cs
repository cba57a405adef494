/// <summary>
/// How a device session's VPN runs (DeviceModel.vpnMode): as this computer's VPN client, or direct
/// (the older Firewall status view names its progress bar for this mode DirectModeProgress). The code
/// shows no values.
/// </summary>
internal enum VpnMode
{
    Direct,
    Client,
}

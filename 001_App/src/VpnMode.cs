/// <summary>
/// How a device session's VPN runs (DeviceModel.vpnMode): as this computer's VPN client, or direct.
/// </summary>
internal enum VpnMode
{
    Direct,
    Client,
}

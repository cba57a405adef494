/*
 * Lists two VPN transport protocols: TCP is zero and UDP is one.
 */
namespace ControlCenter
{
    internal enum VPNTransportProtocolEnum
    {
        TCP,
        UDP,
    }
}

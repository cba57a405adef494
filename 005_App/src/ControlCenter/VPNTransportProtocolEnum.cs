/*
 * Chooses TCP or UDP as VPN transport; default(VPNTransportProtocolEnum) is TCP.
 */
namespace ControlCenter
{
  internal enum VPNTransportProtocolEnum
  {
    TCP = 0,
    UDP = 1,
  }
}

/*
 * Proxy mode codes from Auto (0x00, the default value) up to Undefined (0x04).
 */
namespace App.ServerMessages {
 internal enum ProxyType {
  Auto = 0x00,
  None = 0x01,
  SOCKS5 = 0x02,
  HTTP = 0x03,
  Undefined = 0x04
 }
}

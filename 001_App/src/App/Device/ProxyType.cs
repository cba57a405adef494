/*
 * Proxy kinds; Auto is zero and so the default, and Undefined comes last.
 */
namespace App.Device
{
    internal enum ProxyType
    {
        Auto = 0,
        None = 1,
        SOCKS5 = 2,
        Http = 3,
        Undefined = 4,
    }
}

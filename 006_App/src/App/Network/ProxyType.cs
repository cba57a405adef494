/*
 * Lists proxy modes; Auto is zero, so it is the default value.
 */
namespace App.Network
{
    internal enum ProxyType
    {
        Auto = 0,
        None = 1,
        SOCKS5 = 2,
        HTTP = 3,
        Undefined = 4
    }
}

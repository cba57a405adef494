/*
 * Proxy modes with implicit values, so Auto is zero and the default.
 */
namespace AdminConsole
{
    internal enum ProxyType
    {
        Auto,
        None,
        SOCKS5,
        HTTP,
        Undefined
    }
}

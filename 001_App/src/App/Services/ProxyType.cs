/*
 * Proxy choices; Auto is the default zero value and Undefined comes last.
 */
namespace App.Services {
    internal enum ProxyType {
        Auto,
        None,
        SOCKS5,
        HTTP,
        Undefined
    }
}

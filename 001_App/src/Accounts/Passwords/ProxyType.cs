/*
 * Auto is zero and so the default; Undefined is last, at four.
 */
namespace Accounts.Passwords
{
    enum ProxyType
    {
        Auto,
        None,
        SOCKS5,
        HTTP,
        Undefined
    }
}

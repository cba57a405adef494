/*
 * Two kinds: Runtime at zero, the default, and User at one.
 */
namespace Accounts.Passwords
{
    enum RequestorKind
    {
        Runtime,
        User
    }
}

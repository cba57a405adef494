/*
 * Values are Stable 0, Beta 2 and Certified 3, so no member holds 1.
 */
namespace Accounts.Passwords
{
    enum ReleaseChannel
    {
        Stable,
        Beta = 2,
        Certified
    }
}

/*
 * Deny is zero, so an unassigned PermissionEffect reads as Deny.
 */
namespace Accounts.Passwords
{
    enum PermissionEffect
    {
        Deny,
        Allow
    }
}

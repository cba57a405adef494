/*
 * Two-outcome access result; Deny is zero, so default(AccessDecision) denies.
 */
namespace App.Device
{
    internal enum AccessDecision
    {
        Deny = 0,
        Allow = 1,
    }
}

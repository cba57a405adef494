/*
 * Access outcome with two values; Deny is declared first, so it is zero and the default.
 */
namespace AdminConsole
{
    internal enum AccessDecision
    {
        Deny,
        Allow
    }
}

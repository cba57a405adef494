/*
 * NoValue is -1 and All is zero, then the types count upward to RoutingRule at eight.
 */
namespace Accounts.Passwords
{
    enum ResourceType
    {
        NoValue = -1,
        All,
        FirewallRule,
        FirewallPolicy,
        Folder,
        Group,
        Machine,
        User,
        Domain,
        RoutingRule
    }
}

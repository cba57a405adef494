/*
 * Target object kinds 1 to 8, plus NoValue at -1 and All at 0, the default.
 */
namespace App.Device
{
    internal enum TargetObjectType
    {
        NoValue = -1,
        All = 0,
        FirewallRule = 1,
        FirewallPolicy = 2,
        Folder = 3,
        Group = 4,
        Machine = 5,
        User = 6,
        Domain = 7,
        RoutingRule = 8,
    }
}

/*
 * Kinds of objects; NoValue (-1) and All (0) sit below the concrete kinds, which run from 1 to 8.
 */
namespace App.Services {
    internal enum ObjectType {
        NoValue = -1,
        All = 0,
        FirewallRule = 1,
        FirewallPolicy = 2,
        Folder = 3,
        Group = 4,
        Machine = 5,
        User = 6,
        Domain = 7,
        RoutingRule = 8
    }
}

using System.Windows.Controls;

namespace App.Management
{
    // Defines the type of an access control entry.
    internal enum PolicyTargetType : int
    {
        // No value defined.
        NoValue = -1,

        // All types.
        All = 0,

        // Firewall rule.
        FirewallRule = 1,

        // Firewall policy.
        FirewallPolicy = 2,

        // Folder.
        Folder = 3,

        // Group.
        Group = 4,

        // Machine.
        Machine = 5,

        // User.
        User = 6,

        // Domain.
        Domain = 7,

        // Routing rule.
        RoutingRule = 8,
    }
}

/*
 * Holds a default firewall action and a flag for inheriting firewall settings.
 */
using App.ServerMessages;

internal sealed partial class FirewallSettings
{
    public FirewallAction DefaultFirewallAction { get; set; }
    public bool InheritFirewall { get; set; }
}

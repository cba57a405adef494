/// <summary>
/// What a packet-filter rule carries for "any": every IPv4 address and every port, the bounds of the SDK's
/// catch-all PacketFilter. The rule editor (FilterRuleDialog) returns them for the parts set to Any and
/// reads a rule that holds them as Any; the policy node (FirewallRulesFolder) sends them for the fields the
/// editor left empty.
/// </summary>
internal static class DefaultValues
{
    public static readonly uint IPAddress1 = PacketFilter.MinAddressValue;
    public static readonly uint IPAddress2 = PacketFilter.MaxAddressValue;
    public static readonly ushort IPPort1 = PacketFilter.MinPortValue;
    public static readonly ushort IPPort2 = PacketFilter.MaxPortValue;

    // The same four as the rule editor (FilterRuleDialog) reads them.
    public static uint fss => IPAddress1;
    public static uint fst => IPAddress2;
    public static ushort fsu => IPPort1;
    public static ushort fsv => IPPort2;
}

namespace App.Firewall
{
    /// <summary>
    /// A routing rule of a device (DeviceViewModel.RoutingRules): the subnet behind the device, its mask
    /// and the gateway, under the rule's server id. The SDK's RoutingRule struct is another thing: a
    /// route the local network service adds for a VPN.
    /// </summary>
    internal sealed class RoutingRule
    {
        public RoutingRule(int id)
        {
            ID = id;
        }

        public int ID { get; }

        public string SubnetIP { get; set; }

        public string SubnetMask { get; set; }

        public string GatewayIP { get; set; }
    }
}

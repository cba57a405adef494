using System.ComponentModel;

namespace App.Firewall
{
    /// <summary>
    /// A routing rule of a device (DeviceViewModel.RoutingRules): the subnet behind the device, its mask
    /// and the gateway, under the rule's server id. The SDK's RoutingRule struct is another thing: a
    /// route the local network service adds for a VPN. A change raises PropertyChanged, so an edited
    /// rule's row shows its new values.
    /// </summary>
    internal sealed class RoutingRule : INotifyPropertyChanged
    {
        private string subnetIP;
        private string subnetMask;
        private string gatewayIP;

        public RoutingRule(int id)
        {
            ID = id;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public int ID { get; }

        public string SubnetIP
        {
            get { return subnetIP; }
            set { subnetIP = value; OnPropertyChanged(nameof(SubnetIP)); }
        }

        public string SubnetMask
        {
            get { return subnetMask; }
            set { subnetMask = value; OnPropertyChanged(nameof(SubnetMask)); }
        }

        public string GatewayIP
        {
            get { return gatewayIP; }
            set { gatewayIP = value; OnPropertyChanged(nameof(GatewayIP)); }
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace App.Firewall
{
    /// <summary>
    /// One row under a folder or a device (a firewall policy associated with a user or group, allowed
    /// or denied, set here or inherited) or under a firewall policy (a packet-filter rule: MAC address,
    /// Ethernet type, two IPv4 addresses, the second one a range end or a subnet mask, IP protocol and
    /// two ports). The hub and the tree items build both kinds by ID and fill the fields of their kind;
    /// the hub later changes fields of a shown row in place, so each change is notified.
    /// </summary>
    internal sealed class FirewallRule : INotifyPropertyChanged
    {
        private bool allow;
        private int userID;
        private int groupID;
        private int folderID;
        private int machineID;
        private int firewallPolicyID;
        private string firewallPolicyName;
        private string userGroupDisplay;
        private bool inherited;
        private byte[] macAddress;
        private EthernetFrameType.EthernetType ethernetType;
        private uint ipAddress1;
        private uint ipAddress2;
        private bool isIPAddress2Subnet;
        private ushort ipPort1;
        private ushort ipPort2;
        private EthernetFrameType.IPProtocolType protocolType;

        public FirewallRule(int id)
        {
            ID = id;
        }

        public int ID { get; }

        public bool Allow { get => allow; set => Set(ref allow, value); }

        public int UserID { get => userID; set => Set(ref userID, value); }

        public int GroupID { get => groupID; set => Set(ref groupID, value); }

        public int FolderID { get => folderID; set => Set(ref folderID, value); }

        public int MachineID { get => machineID; set => Set(ref machineID, value); }

        public int FirewallPolicyID { get => firewallPolicyID; set => Set(ref firewallPolicyID, value); }

        public string FirewallPolicyName { get => firewallPolicyName; set => Set(ref firewallPolicyName, value); }

        public string UserGroupDisplay { get => userGroupDisplay; set => Set(ref userGroupDisplay, value); }

        public bool Inherited { get => inherited; set => Set(ref inherited, value); }

        public byte[] MACAddress { get => macAddress; set => Set(ref macAddress, value); }

        public EthernetFrameType.EthernetType EthernetType { get => ethernetType; set => Set(ref ethernetType, value); }

        public uint IPAddress1 { get => ipAddress1; set => Set(ref ipAddress1, value); }

        public uint IPAddress2 { get => ipAddress2; set => Set(ref ipAddress2, value); }

        public bool IsIPAddress2Subnet { get => isIPAddress2Subnet; set => Set(ref isIPAddress2Subnet, value); }

        public ushort IPPort1 { get => ipPort1; set => Set(ref ipPort1, value); }

        public ushort IPPort2 { get => ipPort2; set => Set(ref ipPort2, value); }

        public EthernetFrameType.IPProtocolType ProtocolType { get => protocolType; set => Set(ref protocolType, value); }

        public event PropertyChangedEventHandler PropertyChanged;

        private void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return;
            }
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    /// <summary>
    /// The order of a folder's or device's policy associations: the ones set on the item itself
    /// first, then the inherited ones, each part by user or group name.
    /// </summary>
    internal sealed class FirewallPolicyAssociation_ByInheritedAndUsername_Comparer : IComparer
    {
        public int Compare(object x, object y)
        {
            FirewallRule first = (FirewallRule)x;
            FirewallRule second = (FirewallRule)y;
            if (first.Inherited != second.Inherited)
            {
                return first.Inherited ? 1 : -1;
            }
            return string.Compare(first.UserGroupDisplay, second.UserGroupDisplay, System.StringComparison.CurrentCultureIgnoreCase);
        }
    }
}

/// <summary>The kind of a firewall rule's second IPv4 address: the end of a range, or a subnet mask (1).
/// The rule editor (FilterRuleDialog) names the two IPAddress and SubnetMask.</summary>
internal enum IpAddressKind
{
    Range = 0,
    Subnet = 1,
    IPAddress = Range,
    SubnetMask = Subnet
}

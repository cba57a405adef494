using System.Collections.Generic;

// The directory records the server sends the hub (App.Firewall.ServerManager) and the tree items read:
// folders, devices, firewall policies, the directory load that carries them, a new folder's notice and a
// device's connection state. A reply's Result comes first.

/// <summary>A folder of the domain: fwe its ID, fwf its name, fwg its parent folder's ID (0 at the root),
/// fwh the permission mask the signed-in account holds on it, fwi whether it stops inheriting firewall
/// policies, fwj its default firewall action; the hub stamps the domain's entry with the domain name.</summary>
[BinaryContract]
internal struct DeviceEntry
{
    [FieldId(0)]
    public int fwe;
    [FieldId(1)]
    public string fwf;
    [FieldId(2)]
    public int fwg;
    [FieldId(3)]
    public int fwh;
    [FieldId(4)]
    public bool fwi;
    [FieldId(5)]
    public PolicyAction fwj;
    [FieldId(6)]
    public string Domain;
}

/// <summary>A device of the domain, with the folder that holds it and the last location reported for it
/// (latitude and longitude in units of 1e-7 degrees, the place's text and the provider it was seen
/// through), then the device's details that its record (RemoteDevice.UpdateFromDetails) takes from each
/// load.</summary>
[BinaryContract]
internal struct DeviceRecord
{
    [FieldId(0)]
    public int DeviceId;
    [FieldId(1)]
    public int FolderId;
    [FieldId(2)]
    public string Name;
    [FieldId(3)]
    public byte[] Guid;
    [FieldId(4)]
    public int Latitude;
    [FieldId(5)]
    public int Longitude;
    [FieldId(6)]
    public string Accuracy;
    [FieldId(7)]
    public string ISP;
    [FieldId(8)]
    public string PublicIP;
    [FieldId(9)]
    public string PrivateIP;
    [FieldId(10)]
    public string PrivateBridgeIP;
    [FieldId(11)]
    public string PrivateWANIP;
    [FieldId(12)]
    public int ProtocolVersion;
    [FieldId(13)]
    public int ProtocolFlags;
    [FieldId(14)]
    public int ClientVersion;
    [FieldId(15)]
    public int OemId;
    [FieldId(16)]
    public int OSPlatformID;
    [FieldId(17)]
    public int OSMajor;
    [FieldId(18)]
    public int OSMinor;
    [FieldId(19)]
    public int OSBuild;
    [FieldId(20)]
    public int OSServicePack;
    [FieldId(21)]
    public int OSSuiteMask;
    [FieldId(22)]
    public int SystemFamily;
    [FieldId(23)]
    public List<LicenseData> Licenses;
    [FieldId(24)]
    public byte[] MacAddress;
    [FieldId(25)]
    public TimeWithOffset DomainRegistrationTime;
    [FieldId(26)]
    public TimeWithOffset LastLoginTime;
    [FieldId(27)]
    public TimeWithOffset LastLogOffTime;
    [FieldId(28)]
    public int PermissionMask;
    [FieldId(29)]
    public bool DontInheritFirewallPolicies;
    [FieldId(30)]
    public PolicyAction DefaultFirewallAction;
    [FieldId(31)]
    public int ClientBrandId;
    [FieldId(32)]
    public int TagSoftwareLicense;
    [FieldId(33)]
    public string Notes;
    [FieldId(34)]
    public int UpdateStatus;
    [FieldId(35)]
    public int CpuArchitecture;
    [FieldId(36)]
    public bool IsOnline;
    [FieldId(37)]
    public TimeWithOffset AssistanceRequestDate;
    [FieldId(38)]
    public int FirmwareVersion;

    /// <summary>The name the device record reads DeviceId by.</summary>
    public int Id => DeviceId;
}

/// <summary>A firewall policy (the tree's FirewallRulesFolder) and the folder that holds it.</summary>
[BinaryContract]
internal struct FirewallNodeInfo
{
    [FieldId(0)]
    public int Id;
    [FieldId(1)]
    public int FolderId;
    [FieldId(2)]
    public string Name;
}

/// <summary>
/// The reply to a directory load: Result (1 when the load succeeded), then the contents of one folder:
/// the folder records (its own among them), and the devices, groups, users and firewall policies under
/// it. ChangeMask says which lists are complete, so that what they miss is removed from the tree:
/// 1 devices, 2 users, 4 groups, 8 firewall policies.
/// </summary>
[BinaryContract]
internal struct DeviceChangeArgs
{
    [FieldId(0)]
    public int Result;
    [FieldId(1)]
    public int FolderId;
    [FieldId(2)]
    public int ChangeMask;
    [FieldId(3)]
    public List<DeviceEntry> Entries;
    [FieldId(4)]
    public List<DeviceRecord> Devices;
    [FieldId(5)]
    public List<GroupAssignment> Groups;
    [FieldId(6)]
    public List<UserInfo> Users;
    [FieldId(7)]
    public List<FirewallNodeInfo> FirewallNodes;

    /// <summary>The name the hub's folder matcher reads FolderId by.</summary>
    public int ikn => FolderId;
}

/// <summary>The reply to a folder's creation: Result (1 when the folder was created), then hao its ID,
/// hap its parent folder's ID and haq its name.</summary>
[BinaryContract]
internal struct ConnectionUpdateArgs
{
    [FieldId(0)]
    public int Result;
    [FieldId(1)]
    public int hao;
    [FieldId(2)]
    public int hap;
    [FieldId(3)]
    public string haq;

    /// <summary>The name the hub's session part reads Result by (a reply that is not a success is
    /// dropped).</summary>
    public int FrameCount => Result;
}

/// <summary>A device whose connection changed, and its new state.</summary>
[BinaryContract]
internal struct DeviceStatus
{
    [FieldId(0)]
    public int DeviceId;
    [FieldId(1)]
    public App.Firewall.DeviceState State;
}

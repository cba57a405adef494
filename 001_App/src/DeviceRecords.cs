using App.Views;

/// <summary>
/// The kind of device a record reports (RemoteDevice.SystemFamily; the records carry it as a number), in
/// the order RemoteDevice's display switch lists them.
/// </summary>
internal enum SystemFamily
{
    Panel,
    Gateway,
    Router,
    BrandedRouter,
    EdgeController,
    HmiPanel,
    BoxPc,
    PanelPc,
    Workstation,
    CompactRouter,
    IndustrialRouter,
    MobileDevice,
    ThinClient,
    LinuxDevice,
    Display,
    WebRuntime,
}

/// <summary>
/// A device's list record (RemoteDevice.UpdateFromRecord, DeviceRecord2): the reply to
/// MessageKind.LoadComputerDetails, which the hub offers to every device node (ApplyFolderUpdate): its
/// GUID, name, addresses, TAP mode, whether the domain owns it, protocol flags, client and protocol
/// versions, the rights held on it and its licence edition, in the order the device record reads them.
/// </summary>
[BinaryContract]
internal struct SynchronizeDeviceInfo
{
    [FieldId(0)]
    public byte[] Guid;
    [FieldId(1)]
    public string Name;
    [FieldId(2)]
    public string PrivateIP;
    [FieldId(3)]
    public string PrivateBridgeIP;
    [FieldId(4)]
    public string PrivateWANIP;
    [FieldId(5)]
    public string PublicIP;
    [FieldId(6)]
    public int TAP;
    [FieldId(7)]
    public bool IsOwn;
    [FieldId(8)]
    public uint ProtocolFlags;
    [FieldId(9)]
    public uint ClientVersion;
    [FieldId(10)]
    public uint ProtocolVersion;
    [FieldId(11)]
    public AccessPermissions PermissionMask;
    [FieldId(12)]
    public LicenseEdition LicenseType;

    /// <summary>The name the device node reads Guid by.</summary>
    public byte[] GUID => Guid;
}

/// <summary>
/// A device as a peer announces it (RemoteDevice's first constructor): the permissions granted, the
/// protocol version and flags, the client version, the device kind and OS platform, the private, bridge
/// and WAN addresses, the TAP mode and the firmware version, in the order the constructor reads them. Each
/// field holds the item at its place in that list.
/// </summary>
[BinaryContract]
internal struct Transfer
{
    [FieldId(0)]
    public int Ticket;
    [FieldId(1)]
    public uint Started;
    [FieldId(2)]
    public uint Ended;
    [FieldId(3)]
    public uint Elapsed;
    [FieldId(4)]
    public int Retries;
    [FieldId(5)]
    public uint MaxRetries;
    [FieldId(6)]
    public string Endpoint;
    [FieldId(7)]
    public string Agent;
    [FieldId(8)]
    public string Reason;
    [FieldId(9)]
    public int Code;
    [FieldId(10)]
    public int Bytes;
}

/// <summary>
/// A desktop session on the device (RemoteDevice.DesktopSession): its ID, its name and, as Path, the user
/// signed in to it.
/// </summary>
[BinaryContract]
internal struct SessionRecord
{
    [FieldId(0)]
    public int Id;
    [FieldId(1)]
    public string Name;
    [FieldId(2)]
    public string Path;
}

/// <summary>
/// The rights the signed-in account now holds on a device (RemoteDevice.UpdatePermissions).
/// </summary>
[BinaryContract]
internal struct PermissionUpdate
{
    [FieldId(0)]
    public int PermissionMask;
}

/// <summary>
/// 003's DeviceConfiguration, the device's full record (RemoteDevice.UpdateFromFullDetails, the device
/// node's Router): the properties RemoteDevice reads, each from a field. Its Notes field is the assistance
/// request's name; the device's own notes are its Location.
/// </summary>
internal partial struct DeviceConfiguration
{
    public string Name => DeviceName;
    public int FolderID => Id;
    public string PublicIP => Vendor;
    public string PrivateIP => Model;
    public string PrivateBridgeIP => Firmware;
    public string PrivateWANIP => Serial;
    public int ProtocolVersion => Priority;
    public int ProtocolFlags => Retries;
    public int ClientVersion => Interval;
    public int OemId => Index;
    public int OSPlatformID => Width;
    public int OSMajor => Height;
    public int OSMinor => Depth;
    public int OSBuild => Rate;
    public int OSServicePack => MinValue;
    public int OSSuiteMask => MaxValue;
    public int SystemFamily => Port;
    public System.Collections.Generic.List<LicenseData> Licenses => Entries;
    public byte[] MacAddress => Hash;
    public TimeWithOffset DomainRegistrationTime => GatewayAddress;
    public TimeWithOffset LastLoginTime => PrimaryAddress;
    public TimeWithOffset LastLogOffTime => SecondaryAddress;
    public byte[] Guid => Key;
    public int PermissionMask => Version;
    public bool DontInheritFirewallPolicies => UseDhcp;
    public AccessDecision DefaultFirewallAction => (AccessDecision)Mode2;
    public int ClientBrandId => Status;
    public int TagSoftwareLicense => Level;
    public int UpdateStatus => Score;
    public int CpuArchitecture => Weight;
    public bool IsOnline => IsEnabled;
    public int Latitude => Attempts;
    public int Longitude => Limit;
    public string LocationName => Owner;
    public int FirmwareVersion => (int)Bytes;
    public bool RuntimeRequireUserAuthorization => IsLocked;
    public bool CanRequestAssistance => IsHidden;
    public System.DateTime RequestAssistanceExpirationDate => ExpiresAt;
    public TimeWithOffset AssistanceRequestDate => MaskAddress;
    public string RequestAssistanceName => Notes;
    public string RequestAssistanceContactInformation => Alias;
    public string RequestAssistanceDescription => Label;
}

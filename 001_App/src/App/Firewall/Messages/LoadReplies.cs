// The server's load replies that the hub's dispatcher (App.Firewall.ServerManager.HandleMessage) decodes
// without a result check and hands on whole, to a handler that applies it on the UI thread or to one of the
// hub's Apply methods. The dispatcher reads none of their fields, and no part holds the code that applies
// them, so each is a record without fields yet: its fields come with the code that reads them.

/// <summary>The reply to MessageKind.LoadAccountGroups; handed to AccountGroupListHandler.</summary>
[BinaryContract]
internal struct AccountGroupList
{
}

/// <summary>
/// The reply to MessageKind.LoadComputerDetails; handed to ComputerDetailsHandler, which offers it to
/// every device node (ApplyFolderUpdate, where it is SynchronizeDeviceInfo): the device's list record
/// (RemoteDevice.UpdateFromRecord, DeviceRecord2): its GUID, name, addresses, TAP mode, whether the domain
/// owns it, protocol flags, client and protocol versions, the rights held on it and its licence edition,
/// in the order the device record reads them.
/// </summary>
[BinaryContract]
internal struct ComputerDetails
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
    public App.Views.LicenseEdition LicenseType;

    /// <summary>The name the device node reads Guid by.</summary>
    public byte[] GUID => Guid;
}

/// <summary>The reply to MessageKind.LoadFolderDetails; handed to FolderDetailsHandler.</summary>
[BinaryContract]
internal struct FolderDetails
{
}

/// <summary>The reply to MessageKind.LoadPolicies; handed to PolicyListHandler.</summary>
[BinaryContract]
internal struct PolicyList
{
}

/// <summary>The reply to MessageKind.LoadRules; handed to RuleListHandler.</summary>
[BinaryContract]
internal struct RuleList
{
}

/// <summary>The reply to MessageKind.LoadSessions; handed to SessionListHandler.</summary>
[BinaryContract]
internal struct SessionList
{
}

/// <summary>The reply to MessageKind.LoadRuleDetails; handed to RuleDetailsHandler.</summary>
[BinaryContract]
internal struct RuleDetails
{
}

/// <summary>The reply to MessageKind.AccountList; handed to ServerManager.ApplyAccountList.</summary>
[BinaryContract]
internal struct AccountList
{
}

/// <summary>The reply to MessageKind.GroupList; handed to ServerManager.ApplyGroupList.</summary>
[BinaryContract]
internal struct GroupList
{
}

/// <summary>The reply to MessageKind.ComputerList; handed to ServerManager.ApplyComputerList.</summary>
[BinaryContract]
internal struct ComputerList
{
}

/// <summary>The reply to MessageKind.Statistics; handed to ServerManager.ApplyStatistics.</summary>
[BinaryContract]
internal struct Statistics
{
}

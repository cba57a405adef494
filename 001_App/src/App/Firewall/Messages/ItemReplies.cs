using System;
using System.Collections.Generic;
using App.Views;

// The server's replies that the hub's dispatcher (App.Firewall.ServerManager.HandleMessage) reads beyond
// their result (the quota of an add, the tree item a change names, the device a rename or join names), and
// whose handlers read the rest.

/// <summary>
/// The quota replies (this one and the four after it): a result of 0 with LimitReached set reports the
/// quota, Used of Allowed; on success the handler applies the rest. Here the account AccountId moved from
/// the folder SourceFolderId to TargetFolderId.
/// </summary>
[BinaryContract]
internal struct AddAccountResponse
{
    [FieldId(0)]
    public int Result;
    [FieldId(1)]
    public int LimitReached;
    [FieldId(2)]
    public int Used;
    [FieldId(3)]
    public int Allowed;
    [FieldId(4)]
    public int AccountId;
    [FieldId(5)]
    public int SourceFolderId;
    [FieldId(6)]
    public int TargetFolderId;
}

/// <summary>A group added to the folder FolderId.</summary>
[BinaryContract]
internal struct AddUserGroupResponse
{
    [FieldId(0)]
    public int Result;
    [FieldId(1)]
    public int LimitReached;
    [FieldId(2)]
    public int Used;
    [FieldId(3)]
    public int Allowed;
    [FieldId(4)]
    public int FolderId;
    [FieldId(5)]
    public GroupAssignment Group;
}

/// <summary>
/// A packet-filter rule the server saved: the rule as the client sent it (the rule set and every value)
/// and the id the server gave it; a refused rule says whether the limit (Used of Allowed) was reached.
/// </summary>
[BinaryContract]
internal struct AddFirewallRuleResponse
{
    [FieldId(0)]
    public int Result;
    [FieldId(1)]
    public int LimitReached;
    [FieldId(2)]
    public int Used;
    [FieldId(3)]
    public int Allowed;
    [FieldId(4)]
    public EthernetFramePayload Rule;
    [FieldId(5)]
    public int RuleId;
}

[BinaryContract]
internal struct AddAccountGroupResponse
{
    [FieldId(0)]
    public int Result;
    [FieldId(1)]
    public int LimitReached;
    [FieldId(2)]
    public int Used;
    [FieldId(3)]
    public int Allowed;
}

/// <summary>
/// A new firewall policy association, with the policy's name and the user or group's display name.
/// </summary>
[BinaryContract]
internal struct AddPolicyResponse
{
    [FieldId(0)]
    public int Result;
    [FieldId(1)]
    public int LimitReached;
    [FieldId(2)]
    public int Used;
    [FieldId(3)]
    public int Allowed;
    [FieldId(4)]
    public int AssociationId;
    [FieldId(5)]
    public PolicyAssociationRecord Association;
    [FieldId(6)]
    public string PolicyName;
    [FieldId(7)]
    public string PrincipalDisplay;
}

/// <summary>
/// A device's new name and settings: a result of 0 is a failure. A blank name leaves the device's, and each
/// setting is new only when its Changed flag is set; an empty AssistanceExpiration is no expiry.
/// </summary>
[BinaryContract]
internal struct RenameDeviceResponse
{
    [FieldId(0)]
    public int Result;
    [FieldId(1)]
    public byte[] DeviceGuid;
    [FieldId(2)]
    public int DeviceId;
    [FieldId(3)]
    public string DeviceName;
    [FieldId(4)]
    public bool InheritanceChanged;
    [FieldId(5)]
    public bool DontInherit;
    [FieldId(6)]
    public bool DefaultActionChanged;
    [FieldId(7)]
    public AccessDecision DefaultAction;
    [FieldId(8)]
    public bool UserAuthorizationChanged;
    [FieldId(9)]
    public bool RequireUserAuthorization;
    [FieldId(10)]
    public bool AssistanceChanged;
    [FieldId(11)]
    public bool CanRequestAssistance;
    [FieldId(12)]
    public DateTime AssistanceExpiration;
}

/// <summary>A computer deleted; a ComputerId of 0 names none.</summary>
[BinaryContract]
internal struct DeleteComputerResponse
{
    [FieldId(0)]
    public int Result;
    [FieldId(1)]
    public int ComputerId;
}

[BinaryContract]
internal struct RemoveComputerResponse
{
    [FieldId(0)]
    public int Result;
    [FieldId(1)]
    public int ComputerId;
}

/// <summary>A computer renamed: result 1 renames the tree item, 2 warns.</summary>
[BinaryContract]
internal struct RenameComputerResponse
{
    [FieldId(0)]
    public int Result;
    [FieldId(1)]
    public int ComputerId;
    [FieldId(2)]
    public string Name;
}

/// <summary>
/// A folder updated: a blank Name leaves the folder's name, and the inheritance and default action are
/// read only when their Changed flags are set.
/// </summary>
[BinaryContract]
internal struct UpdateFolderResponse
{
    [FieldId(0)]
    public int Result;
    [FieldId(1)]
    public int FolderId;
    [FieldId(2)]
    public string Name;
    [FieldId(3)]
    public bool InheritanceChanged;
    [FieldId(4)]
    public bool DontInherit;
    [FieldId(5)]
    public bool DefaultActionChanged;
    [FieldId(6)]
    public AccessDecision DefaultAction;
}

/// <summary>
/// A device joined to the domain. When the server neither joined nor refused it, a private server's
/// client connects to Address and Port. On a join the device with the GUID DeviceGuid takes the update
/// (DeviceViewModel.ApplyDeviceUpdate): the device's status, which its record takes
/// (RemoteDevice.UpdateFromStatus): name, versions and flags, addresses, whether it is online and its
/// last log-in and log-off.
/// </summary>
[BinaryContract]
internal struct JoinDomainResponse
{
    [FieldId(0)]
    public JoinResult Result;
    [FieldId(1)]
    public int DeviceId;
    [FieldId(2)]
    public string Address;
    [FieldId(3)]
    public int Port;
    [FieldId(4)]
    public byte[] DeviceGuid;
    [FieldId(5)]
    public string Name;
    [FieldId(6)]
    public uint ProtocolVersion;
    [FieldId(7)]
    public uint ProtocolFlags;
    [FieldId(8)]
    public uint ClientVersion;
    [FieldId(9)]
    public string PublicIP;
    [FieldId(10)]
    public string PrivateIP;
    [FieldId(11)]
    public string PrivateBridgeIP;
    [FieldId(12)]
    public string PrivateWANIP;
    [FieldId(13)]
    public bool IsOnline;
    [FieldId(14)]
    public TimeWithOffset LastLoginTime;
    [FieldId(15)]
    public TimeWithOffset LastLogOffTime;

    /// <summary>The names the device record reads DeviceId and DeviceGuid by.</summary>
    public int Id => DeviceId;

    public byte[] Guid => DeviceGuid;
}

/// <summary>
/// The users and groups assigned to a folder or a device (Target). A failed load (result 0) is applied
/// with both lists emptied.
/// </summary>
[BinaryContract]
internal struct AssignmentList
{
    [FieldId(0)]
    public int Result;
    [FieldId(1)]
    public PolicyTarget Target;
    [FieldId(2)]
    public List<UserInfo> Users;
    [FieldId(3)]
    public List<GroupAssignment> Groups;
}

using System;
using System.Collections.Generic;
using App.Views;

// The records the server sends the server hub (App.Firewall.ServerManager) and that the hub hands to the
// tree and the pages; each field's FieldId is its place in the binary form.

/// <summary>
/// One connection of the history (the hub's RefreshConnectionList makes a ConnectionInfo row of each): UID
/// the device and MachineName its name, MyAccountID the account and MyFailedLogin its name, when the
/// session started and ended, and the supervisor's public address.
/// </summary>
[BinaryContract]
internal struct ConnectionRecord
{
    [FieldId(0)]
    public int UID;
    [FieldId(1)]
    public int MyAccountID;
    [FieldId(2)]
    public string MachineName;
    [FieldId(3)]
    public string MyFailedLogin;
    [FieldId(4)]
    public OffsetTimestamp StartConnection;
    [FieldId(5)]
    public OffsetTimestamp FinishConnection;
    [FieldId(6)]
    public int ConnectionID;
    [FieldId(7)]
    public bool HasComment;
    [FieldId(8)]
    public string SupervisorPublicIP;
}

/// <summary>The domain's details and licence (MessageKind.DomainInfo).</summary>
[BinaryContract]
internal struct DomainInfo
{
    [FieldId(0)]
    public string Domain;
    [FieldId(1)]
    public string City;
    [FieldId(2)]
    public string CompanyName;
    [FieldId(3)]
    public string Address;
    [FieldId(4)]
    public string Country;
    [FieldId(5)]
    public string State;
    [FieldId(6)]
    public string Zip;
    [FieldId(7)]
    public DomainAction LicenseStatus;
    [FieldId(8)]
    public DateTime ExpirationTime;
    [FieldId(9)]
    public List<LicenseRecord> Features;
}

/// <summary>
/// A permission the server added on a folder (FolderId) or a device (DeviceId), for an account
/// (AccountId) or a group (GroupId), with the allowed, denied and locked rights.
/// </summary>
[BinaryContract]
internal struct PermissionRecord
{
    [FieldId(0)]
    public int FolderId;
    [FieldId(1)]
    public int Id;
    [FieldId(2)]
    public int AccountId;
    [FieldId(3)]
    public int GroupId;
    [FieldId(4)]
    public int DeviceId;
    [FieldId(5)]
    public DomainBranchPermissions AllowMask;
    [FieldId(6)]
    public DomainBranchPermissions DenyMask;
    [FieldId(7)]
    public DomainBranchPermissions LockedMask;
    [FieldId(8)]
    public string Name;
}

/// <summary>
/// One permission of a folder's or a device's list as a PermissionEntry loads it: its id,
/// the group and the account it is for (one of them 0), its name, and the allowed, denied and locked
/// rights as numbers.
/// </summary>
[BinaryContract]
internal struct AccessEntryData
{
    [FieldId(0)]
    public int HDomainObjectID;
    [FieldId(1)]
    public int Mhgroupid;
    [FieldId(2)]
    public int Mhuserid;
    [FieldId(3)]
    public string Caption;
    [FieldId(4)]
    public int AllowPermissionMask;
    [FieldId(5)]
    public int DenyPermissionMask;
    [FieldId(6)]
    public int PermissionMask;
    [FieldId(7)]
    public bool Inheres;
}

/// <summary>The folder (NodeType ou) or the device (machine) whose policies an AccountGroupResponse lists.</summary>
[BinaryContract]
internal struct PolicyResponseHeader
{
    [FieldId(0)]
    public BoolFlag NodeType;
    [FieldId(1)]
    public int NodeId;
}

/// <summary>
/// The association AssociationId on the folder or machine TargetId: each Changed flag says whether the
/// value after it is new.
/// </summary>
[BinaryContract]
internal struct PolicyAssociationChange
{
    [FieldId(0)]
    public BoolFlag TargetType;
    [FieldId(1)]
    public int TargetId;
    [FieldId(2)]
    public bool ActionChanged;
    [FieldId(3)]
    public PolicyAction Action;
    [FieldId(4)]
    public bool PolicyChanged;
    [FieldId(5)]
    public int PolicyId;
    [FieldId(6)]
    public bool PrincipalChanged;
    [FieldId(7)]
    public BoolFlag PrincipalType;
    [FieldId(8)]
    public int PrincipalId;
    [FieldId(9)]
    public int AssociationId;
}

/// <summary>The policy PolicyId applied to the folder or machine TargetId for the user or group PrincipalId.</summary>
[BinaryContract]
internal struct PolicyAssociationRecord
{
    [FieldId(0)]
    public int PolicyId;
    [FieldId(1)]
    public BoolFlag TargetType;
    [FieldId(2)]
    public int TargetId;
    [FieldId(3)]
    public BoolFlag PrincipalType;
    [FieldId(4)]
    public int PrincipalId;
    [FieldId(5)]
    public PolicyAction Action;
}

/// <summary>The folder or the machine a reply is about (PolicyList, AssignmentList, ConnectionSettingsResponse).</summary>
[BinaryContract]
internal struct PolicyTarget
{
    [FieldId(0)]
    public BoolFlag TargetType;
    [FieldId(1)]
    public int TargetId;
}

/// <summary>
/// One association of a PolicyList as a DeviceViewModel lists it: the policy applied to the target
/// for its owner (a user or a group, UOwner), with the policy's name and the owner's display name.
/// </summary>
[BinaryContract]
internal struct FirewallPolicyAssociationInfo
{
    [FieldId(0)]
    public int ID;
    [FieldId(1)]
    public PolicyAction Allow;
    [FieldId(2)]
    public BoolFlag UOwner;
    [FieldId(3)]
    public int OwnerID;
    [FieldId(4)]
    public BoolFlag TargetType;
    [FieldId(5)]
    public int TargetID;
    [FieldId(6)]
    public int FirewallPolicyID;
    [FieldId(7)]
    public string FirewallPolicyName;
    [FieldId(8)]
    public string UsernameDomain;
}

/// <summary>The reply to a rule deletion: Result 1 when the rule RuleId was deleted.</summary>
[BinaryContract]
internal struct RuleDeleteNotice
{
    [FieldId(0)]
    public int Result;
    [FieldId(1)]
    public int RuleId;
}

/// <summary>A user account (MessageKind.LoadUser): its id, its folder and what the user editor shows.</summary>
[BinaryContract]
internal struct UserInfo
{
    [FieldId(0)]
    public int Id;
    [FieldId(1)]
    public int FolderId;
    [FieldId(2)]
    public string Name;
    [FieldId(3)]
    public DateTime ExpirationTime;
    [FieldId(4)]
    public string EMail;
    [FieldId(5)]
    public bool IsEmailActivated;
    [FieldId(6)]
    public string FirstName;
    [FieldId(7)]
    public string LastName;
    [FieldId(8)]
    public string Phone;
    [FieldId(9)]
    public bool MustChangePasswordNextLogin;
    [FieldId(10)]
    public bool ForceTwoFactorActivation;
    [FieldId(11)]
    public bool CanReceiveAssistanceRequest;
    [FieldId(12)]
    public bool UseExternalIdentityProvider;
}

/// <summary>A group (MessageKind.LoadGroupAssignment): dqz its id, FolderId its folder, drb its name.</summary>
[BinaryContract]
internal struct GroupAssignment
{
    [FieldId(0)]
    public int dqz;
    [FieldId(1)]
    public int FolderId;
    [FieldId(2)]
    public string drb;
}

// Records the hub takes and passes on without reading a field of them.
[BinaryContract] internal struct AlertInfo { }
[BinaryContract] internal struct DataUpdate { }
[BinaryContract] internal struct CommandInfo { }
[BinaryContract] internal struct FolderChange { }
[BinaryContract] internal struct NotificationItem { }
[BinaryContract] internal struct AnonymousDeviceInfo { }

using System.Collections.Generic;

// The server's replies whose result App.Firewall.ServerManager.HandleMessage checks before it hands them to
// a handler (ServerManager.ServerEvents.cs, ServerManager.ReplyHandlers.cs, ServerManager.TreeUpdaters.cs,
// ServerManager.Handlers.cs), which reads the rest. The dispatcher compares the result with numbers: 1 is
// success for most of them, AddComputerResponse tells 0 and -1 apart, StatusResponse 2 and 3, and a domain
// registration casts StatusResponse's result to RegistrationResult.
// The result comes first.

[BinaryContract]
internal struct DirectoryResponse
{
    [FieldId(0)]
    public int Result;
}

/// <summary>A folder NodeId taken out of its parent ParentId (MessageKind.CreateGroup): its node leaves the parent's.</summary>
[BinaryContract]
internal struct NodeMove
{
    [FieldId(0)]
    public int Result;
    [FieldId(1)]
    public int ParentId;
    [FieldId(2)]
    public int NodeId;
}

/// <summary>
/// The folder FolderId moved from the folder SourceFolderId to TargetFolderId; 0 and -1 are two
/// failures.
/// </summary>
[BinaryContract]
internal struct AddComputerResponse
{
    [FieldId(0)]
    public int Result;
    [FieldId(1)]
    public int FolderId;
    [FieldId(2)]
    public int SourceFolderId;
    [FieldId(3)]
    public int TargetFolderId;
}

/// <summary>The account AccountId taken out of the folder FolderId: its node leaves the folder.</summary>
[BinaryContract]
internal struct DeleteAccountResponse
{
    [FieldId(0)]
    public int Result;
    [FieldId(1)]
    public int FolderId;
    [FieldId(2)]
    public int AccountId;
}

/// <summary>The device DeviceId moved from the folder SourceFolderId to TargetFolderId.</summary>
[BinaryContract]
internal struct MoveComputerResponse
{
    [FieldId(0)]
    public int Result;
    [FieldId(1)]
    public int DeviceId;
    [FieldId(2)]
    public int SourceFolderId;
    [FieldId(3)]
    public int TargetFolderId;
}

/// <summary>The groups the account AccountId belongs to now.</summary>
[BinaryContract]
internal struct AssignComputersResponse
{
    [FieldId(0)]
    public int Result;
    [FieldId(1)]
    public int AccountId;
    [FieldId(2)]
    public List<GroupAssignment> Groups;
}

/// <summary>
/// The permission list of the folder FolderId or, when FolderId is 0, of the device DeviceId.
/// </summary>
[BinaryContract]
internal struct ComputerPolicyResponse
{
    [FieldId(0)]
    public int Result;
    [FieldId(1)]
    public Sheet Permissions;
    [FieldId(2)]
    public int FolderId;
    [FieldId(3)]
    public int DeviceId;
}

/// <summary>A licence serial number taken off the device with this GUID.</summary>
[BinaryContract]
internal struct DeleteFolderResponse
{
    [FieldId(0)]
    public int Result;
    [FieldId(1)]
    public byte[] DeviceGuid;
    [FieldId(2)]
    public string SerialNumber;
}

[BinaryContract]
internal struct StatusResponse
{
    [FieldId(0)]
    public int Result;
}

[BinaryContract]
internal struct UpdateDomainResponse
{
    [FieldId(0)]
    public int Result;
}

[BinaryContract]
internal struct ScheduleResponse
{
    [FieldId(0)]
    public int Result;
    [FieldId(1)]
    public int DeviceId;
}

[BinaryContract]
internal struct UpdateGroupResponse
{
    [FieldId(0)]
    public int Result;
}

/// <summary>A changed packet-filter rule: the client's EthernetFramePayload, each value behind its flag.</summary>
[BinaryContract]
internal struct UpdateRuleResponse
{
    [FieldId(0)]
    public int Result;
    [FieldId(1)]
    public EthernetFramePayload Rule;
}

/// <summary>A removed packet-filter rule: the rule and its rule set, as the client's RangePayload names them.</summary>
[BinaryContract]
internal struct CommentResponse
{
    [FieldId(0)]
    public int Result;
    [FieldId(1)]
    public RangePayload Rule;
}

[BinaryContract]
internal struct AlertResponse
{
    [FieldId(0)]
    public int Result;
    [FieldId(1)]
    public int DeviceId;
}

[BinaryContract]
internal struct ComputerGroupResponse
{
    [FieldId(0)]
    public int Result;
    [FieldId(1)]
    public int DeviceId;
}

/// <summary>
/// A changed routing rule RuleId of the device DeviceId: a blank subnet, mask or gateway leaves the
/// rule's own.
/// </summary>
[BinaryContract]
internal struct FirewallPolicyResponse
{
    [FieldId(0)]
    public int Result;
    [FieldId(1)]
    public int RuleId;
    [FieldId(2)]
    public int DeviceId;
    [FieldId(3)]
    public string SubnetIP;
    [FieldId(4)]
    public string SubnetMask;
    [FieldId(5)]
    public string GatewayIP;
}

[BinaryContract]
internal struct ServiceSettingsResponse
{
    [FieldId(0)]
    public int Result;
    [FieldId(1)]
    public int DeviceId;
}

[BinaryContract]
internal struct PartitionResponse
{
    [FieldId(0)]
    public int Result;
    [FieldId(1)]
    public int DeviceId;
}

/// <summary>The firewall policies that apply to a folder (NodeType ou) or a device (machine).</summary>
[BinaryContract]
internal struct AccountGroupResponse
{
    [FieldId(0)]
    public int Result;
    [FieldId(1)]
    public PolicyResponseHeader Header;
    [FieldId(2)]
    public List<FirewallNodeInfo> Policies;
}

/// <summary>
/// The answer to SendFolderRequest: the firewall policies the folder FolderId can import (its import
/// picker lists them).
/// </summary>
[BinaryContract]
internal struct FolderRequestResponse
{
    [FieldId(0)]
    public int Result;
    [FieldId(1)]
    public int FolderId;
    [FieldId(2)]
    public List<FirewallNodeInfo> Policies;
}

/// <summary>
/// The answer to ProtocolClient.ResetClientDeviceId: the part of the directory the user UserId reaches,
/// as a directory load (its domain's folder is the entry without a parent).
/// </summary>
[BinaryContract]
internal struct UserTreeResponse
{
    [FieldId(0)]
    public int Result;
    [FieldId(1)]
    public int UserId;
    [FieldId(2)]
    public DeviceChangeArgs Tree;
}

/// <summary>The firewall associations of a folder (the other targets are not applied).</summary>
[BinaryContract]
internal struct ConnectionSettingsResponse
{
    [FieldId(0)]
    public int Result;
    [FieldId(1)]
    public PolicyTarget Target;
    [FieldId(2)]
    public List<FirewallNodeInfo> Entries;
}

/// <summary>A change to a firewall policy association (Data).</summary>
[BinaryContract]
internal struct DevicePolicyResponse
{
    [FieldId(0)]
    public int Result;
    [FieldId(1)]
    public PolicyAssociationChange Data;
}

[BinaryContract]
internal struct DeleteAccountGroupResponse
{
    [FieldId(0)]
    public int Result;
    [FieldId(1)]
    public int GroupId;
}

/// <summary>The copy of a rule set the server made: its folder, name and id, as RuleSetResponse.</summary>
[BinaryContract]
internal struct RuleSetCopyResponse
{
    [FieldId(0)]
    public int Result;
    [FieldId(1)]
    public int FolderId;
    [FieldId(2)]
    public string Name;
    [FieldId(3)]
    public int RuleSetId;
}

[BinaryContract]
internal struct ReportUpdateResponse
{
    [FieldId(0)]
    public int Result;
    [FieldId(1)]
    public int DeviceId;
}

[BinaryContract]
internal struct ReportResponse
{
    [FieldId(0)]
    public int Result;
    [FieldId(1)]
    public int DeviceId;
}

[BinaryContract]
internal struct TestEmailResponse
{
    [FieldId(0)]
    public int Result;
}

/// <summary>
/// The reply to saving a rule set: besides the result, the folder and name of the rule set the server
/// saved and its id, which ClipboardItemViewModel waits for to copy the rules into it.
/// </summary>
[BinaryContract]
internal struct RuleSetResponse
{
    [FieldId(0)]
    public int Result;
    [FieldId(1)]
    public int FolderId;
    [FieldId(2)]
    public string Name;
    [FieldId(3)]
    public int RuleSetId;
}

/// <summary>The signed-in account's saved settings (Account), which its editor loads again.</summary>
[BinaryContract]
internal struct SaveAccountSettingsResponse
{
    [FieldId(0)]
    public SaveSettingsResult Result;
    [FieldId(1)]
    public UserInfo Account;
}

[BinaryContract]
internal struct LicenseResponse
{
    [FieldId(0)]
    public LicenseResult Result;
}

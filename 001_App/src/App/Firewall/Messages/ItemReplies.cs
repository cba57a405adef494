using System.Collections.Generic;
using App.Views;

// The server's replies that the hub's dispatcher (App.Firewall.ServerManager.HandleMessage) reads beyond
// their result: the quota of an add, the tree item a change names, the device a rename or join names.

/// <summary>
/// The reply to adding an account, a user group, a firewall rule, an account group or a policy. A result of
/// 0 with LimitReached set reports the quota: Used of Allowed.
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
}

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
}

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
}

/// <summary>A device renamed: a result of 0 is a failure.</summary>
[BinaryContract]
internal struct RenameDeviceResponse
{
    [FieldId(0)]
    public int Result;
    [FieldId(1)]
    public int DeviceId;
    [FieldId(2)]
    public string DeviceName;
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
/// client connects to Address and Port.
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
}

/// <summary>
/// The groups and users assigned to an item. A failed load (result 0) is applied with both lists emptied.
/// </summary>
[BinaryContract]
internal struct AssignmentList
{
    [FieldId(0)]
    public int Result;
    [FieldId(1)]
    public List<GroupAssignment> Groups;
    [FieldId(2)]
    public List<UserInfo> Users;
}

using System.Collections.Generic;
using App.Views;

// The server's load replies that the hub's dispatcher (App.Firewall.ServerManager.HandleMessage) decodes
// without a result check and hands on whole, to a handler that applies it on the UI thread or to one of the
// hub's Apply methods.

/// <summary>The users (Users) of the group GroupId (MessageKind.LoadAccountGroups).</summary>
[BinaryContract]
internal struct AccountGroupList
{
    [FieldId(0)]
    public int GroupId;
    [FieldId(1)]
    public List<UserInfo> Users;
}

/// <summary>A folder's name, inheritance and default firewall action (MessageKind.LoadFolderDetails).</summary>
[BinaryContract]
internal struct FolderDetails
{
    [FieldId(0)]
    public int FolderId;
    [FieldId(1)]
    public string Name;
    [FieldId(2)]
    public bool DontInherit;
    [FieldId(3)]
    public AccessDecision DefaultAction;
}

/// <summary>
/// The firewall policy associations of a folder or a machine, and its default action
/// (MessageKind.LoadPolicies).
/// </summary>
[BinaryContract]
internal struct PolicyList
{
    [FieldId(0)]
    public PolicyTarget Target;
    [FieldId(1)]
    public List<FirewallPolicyAssociationInfo> Associations;
    [FieldId(2)]
    public AccessDecision DefaultAction;
}

/// <summary>
/// The whole rule list (Rules) of the rule set RuleSetId (MessageKind.LoadRules); the handler replaces the
/// set's rules with them.
/// </summary>
[BinaryContract]
internal struct RuleList
{
    [FieldId(0)]
    public int RuleSetId;
    [FieldId(1)]
    public List<RuleListEntry> Rules;
}

/// <summary>The connection history (MessageKind.LoadSessions); the hub's connection list is rebuilt from it.</summary>
[BinaryContract]
internal struct SessionList
{
    [FieldId(0)]
    public List<ConnectionRecord> Sessions;
}

/// <summary>A rule set's name, new only when NameChanged is set (MessageKind.LoadRuleDetails).</summary>
[BinaryContract]
internal struct RuleDetails
{
    [FieldId(0)]
    public int RuleSetId;
    [FieldId(1)]
    public bool NameChanged;
    [FieldId(2)]
    public string Name;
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

// The server's load replies that the hub's dispatcher (App.Firewall.ServerManager.HandleMessage) decodes
// without a result check and hands on whole, to a handler that applies it on the UI thread or to one of the
// hub's Apply methods. The dispatcher reads none of their fields, and no part holds the code that applies
// them, so each is a record without fields yet: its fields come with the code that reads them.

/// <summary>The reply to MessageKind.LoadAccountGroups; handed to AccountGroupListHandler.</summary>
[BinaryContract]
internal struct AccountGroupList
{
}

/// <summary>The reply to MessageKind.LoadComputerDetails; handed to ComputerDetailsHandler.</summary>
[BinaryContract]
internal struct ComputerDetails
{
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

// The server's replies to the hub's requests that carry a result and nothing else the client reads
// (App.Firewall.ServerManager.HandleMessage decodes them). The dispatcher compares the result with numbers:
// 1 is success for most of them, AddComputerResponse tells 0 and -1 apart, StatusResponse 2 and 3, and a
// domain registration casts StatusResponse's result to RegistrationResult.

[BinaryContract]
internal struct DirectoryResponse
{
    [FieldId(0)]
    public int Result;
}

[BinaryContract]
internal struct CreateGroupResponse
{
    [FieldId(0)]
    public int Result;
}

[BinaryContract]
internal struct AddComputerResponse
{
    [FieldId(0)]
    public int Result;
}

[BinaryContract]
internal struct DeleteAccountResponse
{
    [FieldId(0)]
    public int Result;
}

[BinaryContract]
internal struct MoveComputerResponse
{
    [FieldId(0)]
    public int Result;
}

[BinaryContract]
internal struct AssignComputersResponse
{
    [FieldId(0)]
    public int Result;
}

[BinaryContract]
internal struct ComputerPolicyResponse
{
    [FieldId(0)]
    public int Result;
}

[BinaryContract]
internal struct DeleteFolderResponse
{
    [FieldId(0)]
    public int Result;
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
}

[BinaryContract]
internal struct UpdateGroupResponse
{
    [FieldId(0)]
    public int Result;
}

[BinaryContract]
internal struct UpdateRuleResponse
{
    [FieldId(0)]
    public int Result;
}

[BinaryContract]
internal struct CommentResponse
{
    [FieldId(0)]
    public int Result;
}

[BinaryContract]
internal struct AlertResponse
{
    [FieldId(0)]
    public int Result;
}

[BinaryContract]
internal struct ComputerGroupResponse
{
    [FieldId(0)]
    public int Result;
}

[BinaryContract]
internal struct FirewallPolicyResponse
{
    [FieldId(0)]
    public int Result;
}

[BinaryContract]
internal struct ServiceSettingsResponse
{
    [FieldId(0)]
    public int Result;
}

[BinaryContract]
internal struct PartitionResponse
{
    [FieldId(0)]
    public int Result;
}

[BinaryContract]
internal struct AccountGroupResponse
{
    [FieldId(0)]
    public int Result;
}

[BinaryContract]
internal struct ConnectionSettingsResponse
{
    [FieldId(0)]
    public int Result;
}

[BinaryContract]
internal struct DevicePolicyResponse
{
    [FieldId(0)]
    public int Result;
}

[BinaryContract]
internal struct DeleteAccountGroupResponse
{
    [FieldId(0)]
    public int Result;
}

[BinaryContract]
internal struct RuleSetCopyResponse
{
    [FieldId(0)]
    public int Result;
}

[BinaryContract]
internal struct ReportUpdateResponse
{
    [FieldId(0)]
    public int Result;
}

[BinaryContract]
internal struct ReportResponse
{
    [FieldId(0)]
    public int Result;
}

[BinaryContract]
internal struct TestEmailResponse
{
    [FieldId(0)]
    public int Result;
}

/// <summary>
/// The reply to saving a rule set: besides the result, the id of the rule set the server saved, which
/// ClipboardItemViewModel waits for to copy the rules into it.
/// </summary>
[BinaryContract]
internal struct RuleSetResponse
{
    [FieldId(0)]
    public int Result;
    [FieldId(1)]
    public int RuleSetId;
}

[BinaryContract]
internal struct SaveAccountSettingsResponse
{
    [FieldId(0)]
    public SaveSettingsResult Result;
}

[BinaryContract]
internal struct LicenseResponse
{
    [FieldId(0)]
    public LicenseResult Result;
}

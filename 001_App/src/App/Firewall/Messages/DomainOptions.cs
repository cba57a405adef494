/// <summary>
/// The domain's policy options. The hub sends them (ServerManager.SaveDomainOptions) and the server sends
/// them back (MessageKind.DomainOptions).
/// </summary>
[BinaryContract]
internal struct DomainOptions
{
    [FieldId(0)]
    public bool ConnectionCommentEnabled;
    [FieldId(1)]
    public bool ConnectionLogEnabled;
    [FieldId(2)]
    public bool StrongPasswordPolicyEnabled;
    [FieldId(3)]
    public bool MustChangePasswordNextLogin;
    [FieldId(4)]
    public string AssistanceRequestNotificationEmail;
    [FieldId(5)]
    public bool RequireInfoForAssistanceRequest;
    [FieldId(6)]
    public string AccountingNotificationEmail;
}

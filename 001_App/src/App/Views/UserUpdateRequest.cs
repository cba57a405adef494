/// <summary>
/// An administrator's changes to a user account (AccountTreeItem's edit, RequestKind.EditUserRequestV2):
/// each new value with a flag that tells whether it changed, in the order the user node writes them.
/// </summary>
[BinaryContract]
internal struct UserUpdateRequest
{
    [FieldId(0)]
    public int AccountId;
    [FieldId(1)]
    public bool NamePropertyChange;
    [FieldId(2)]
    public string NamePropertyNewValue;
    [FieldId(3)]
    public bool PasswordPropertyChange;
    [FieldId(4)]
    public string PasswordPropertyNewValue;
    [FieldId(5)]
    public bool ExpirationPropertyChange;
    [FieldId(6)]
    public System.DateTime ExpirationTime;
    [FieldId(7)]
    public bool EmailPropertyChange;
    [FieldId(8)]
    public string EmailPropertyNewValue;
    [FieldId(9)]
    public bool FirstNamePropertyChange;
    [FieldId(10)]
    public string FirstNamePropertyNewValue;
    [FieldId(11)]
    public bool LastNamePropertyChange;
    [FieldId(12)]
    public string LastNamePropertyNewValue;
    [FieldId(13)]
    public bool PhonePropertyChange;
    [FieldId(14)]
    public string PhonePropertyNewValue;
    [FieldId(15)]
    public bool MustChangePasswordNextLoginPropertyNewValue;
    [FieldId(16)]
    public bool MustChangePasswordNextLoginPropertyChange;
    [FieldId(17)]
    public bool ForceTwoFactorActivationPropertyChange;
    [FieldId(18)]
    public bool ForceTwoFactorActivationPropertyNewValue;
    [FieldId(19)]
    public bool CanReceiveAssistanceRequestPropertyChange;
    [FieldId(20)]
    public bool CanReceiveAssistanceRequestPropertyNewValue;
    [FieldId(21)]
    public bool UseExternalIdentityProviderPropertyChange;
    [FieldId(22)]
    public bool UseExternalIdentityProviderPropertyNewValue;
}

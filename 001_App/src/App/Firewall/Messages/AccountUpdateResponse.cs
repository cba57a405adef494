using System;

/// <summary>
/// The server's reply to an account update (App.Firewall.ServerManager.HandleMessage). On success the
/// editor of the account takes each field whose Changed flag is set, and the three policy flags always.
/// </summary>
[BinaryContract]
internal struct AccountUpdateResponse
{
    [FieldId(0)]
    public int AccountId;
    [FieldId(1)]
    public AccountUpdateResult Result;
    [FieldId(2)]
    public bool EmailChanged;
    [FieldId(3)]
    public string Email;
    [FieldId(4)]
    public bool NameChanged;
    [FieldId(5)]
    public string Name;
    [FieldId(6)]
    public bool PasswordChanged;
    [FieldId(7)]
    public bool ExpirationChanged;
    [FieldId(8)]
    public DateTime ExpirationTime;
    [FieldId(9)]
    public bool FirstNameChanged;
    [FieldId(10)]
    public string FirstName;
    [FieldId(11)]
    public bool LastNameChanged;
    [FieldId(12)]
    public string LastName;
    [FieldId(13)]
    public bool PhoneChanged;
    [FieldId(14)]
    public string Phone;
    [FieldId(15)]
    public bool MustChangePassword;
    [FieldId(16)]
    public bool ForceTwoFactor;
    [FieldId(17)]
    public bool CanReceiveAssistance;
}

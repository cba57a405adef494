// The records the account pages (AccountViewModel) exchange with the server through the hub.

/// <summary>
/// The signed-in user's changes to their own account (RequestKind.EditUserRequestV2): each new value with
/// a flag that tells whether it changed; CurrentPassword is set only when the e-mail address changes.
/// </summary>
[BinaryContract]
internal struct EditUserRequest
{
    [FieldId(0)]
    public string UserName;
    [FieldId(1)]
    public string CurrentPassword;
    [FieldId(2)]
    public string NewEmail;
    [FieldId(3)]
    public string NewPhone;
    [FieldId(4)]
    public string NewFirstName;
    [FieldId(5)]
    public string NewLastName;
    [FieldId(6)]
    public bool EMailChange;
    [FieldId(7)]
    public bool PhoneChange;
    [FieldId(8)]
    public bool FirstNameChange;
    [FieldId(9)]
    public bool LastNameChange;
}

/// <summary>
/// The signed-in user's account as the server sends it back to the account pages: the personal data,
/// whether the e-mail address is activated, whether the user can receive assistance requests and whether
/// they signed in through an external identity provider.
/// </summary>
[BinaryContract]
internal struct UserProfile
{
    [FieldId(0)]
    public string Email;
    [FieldId(1)]
    public string FirstName;
    [FieldId(2)]
    public string LastName;
    [FieldId(3)]
    public string Phone;
    [FieldId(4)]
    public bool IsEmailActivated;
    [FieldId(5)]
    public bool IsTUGAvailable;
    [FieldId(6)]
    public bool UserLoggedExternally;
}

/// <summary>The first code of the authenticator app, which completes a two-factor activation (RequestKind.VerifyOTPRequest).</summary>
[BinaryContract]
internal struct ActivationMessage
{
    [FieldId(0)]
    public string Code;
}

/// <summary>
/// The server's answer to a two-factor activation request: the text of the QR code the authenticator app
/// reads and the key to type in by hand.
/// </summary>
[BinaryContract]
internal struct TwoFactorInitializeResponse
{
    [FieldId(0)]
    public string QRCodeText;
    [FieldId(1)]
    public string OTPKey;
}

/// <summary>
/// The server's answer to the first code (RequestKind.VerifyOTPRequest) and to a deactivation
/// (RequestKind.DeactivateTwoFactorAuthenticationRequest): the account's two-factor state after it and
/// whether the domain forces two-factor sign-in on the user, as TwoFactorViewModel shows them.
/// </summary>
[BinaryContract]
internal struct TwoFactorStatusResponse
{
    [FieldId(0)]
    public TwoFactorStatus Status;
    [FieldId(1)]
    public bool Forced;
}

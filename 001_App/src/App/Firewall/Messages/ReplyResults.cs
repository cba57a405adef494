// The result codes that the server's replies carry and that the hub's dispatcher
// (App.Firewall.ServerManager.HandleMessage) tells apart.

/// <summary>
/// The result of a sign-in reply (SignInResponse) and of a server notice (NoticeMessage): the
/// dispatcher shows a notice only when it carries NoticeAvailable.
/// </summary>
internal enum ResultCode
{
    NoticeAvailable,
    SignedIn,
    AccountLocked,
    InvalidCredentials,
    AccountDisabled,
    ServerError,
    VersionNotSupported,
    DomainExpired,
    TooManyAttempts,
}

/// <summary>The result of saving the signed-in account's settings (SaveAccountSettingsResponse).</summary>
internal enum SaveSettingsResult
{
    Success,
    ServerError,
    NameInUse,
    InvalidName,
    InvalidPassword,
    InvalidEmail,
    Unknown,
}

/// <summary>
/// Why joining a device to the domain went as it did (JoinDomainResponse): any other value sends a
/// private server's client to the address in the reply.
/// </summary>
internal enum JoinResult
{
    Joined,
    Refused,
}

/// <summary>The result of an account update (AccountUpdateResponse).</summary>
internal enum AccountUpdateResult
{
    Success,
    NameInUse,
    WeakPassword,
    ServerError,
    InvalidName,
    InvalidPassword,
    InvalidEmail,
    EmailInUse,
    InvalidPhone,
    AccessDenied,
    NotFound,
    LastAdministrator,
    InvalidExpiration,
    Unknown,
}

/// <summary>The result of activating a licence key (LicenseResponse).</summary>
internal enum LicenseResult
{
    Activated,
    AlreadyActivated,
    InvalidKey,
    Unknown,
}

/// <summary>
/// Why registering the domain failed: the dispatcher casts a StatusResponse's Result to it after it has
/// taken 1 as success.
/// </summary>
internal enum RegistrationResult
{
    DomainExists,
    InvalidName,
    InvalidEmail,
    LicenseRequired,
    ServerError,
    AccessDenied,
    Pending,
    InvalidCode,
    EmailSent,
    AlreadyRegistered,
    CodeSent,
    Expired,
    Unknown,
}

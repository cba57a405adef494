// The small enums of the server hub (App.Firewall.ServerManager) and its protocol client.

/// <summary>
/// A registry mode the hub reads as a number: 1 gives Basic, 2 gives Full and anything else None
/// (ServerManager.GetAuthenticationMode and GetPasswordPolicyMode).
/// </summary>
internal enum AuthMode
{
    None = 0,
    Basic = 1,
    Full = 2,
}

/// <summary>Why the server could not open a session with a device (the reply to MessageKind.Connect).</summary>
internal enum ConnectError
{
    DeviceOffline,
    AlreadyConnected,
    AccessDenied,
    SessionLimit,
    Timeout,
    VersionMismatch,
    ServiceStopped,
    Rejected,
    LicenseExpired,
    Busy,
    NotAssigned,
    Disabled,
    Unknown,
    Failed,
}

/// <summary>When device sessions go peer-to-peer; the two modes the options list offers.</summary>
internal enum P2PConnectionMode
{
    Always,
    Never,
}

/// <summary>
/// The IP protocol field of a packet-filter rule as the server carries it; the hub casts
/// EthernetFrameType.IPProtocolType to it, so the two keep the same numbers.
/// </summary>
internal enum ProtocolKind
{
}

/// <summary>The result of a sign-in as the hub's OnServerResult handles it.</summary>
internal enum ServerResult
{
    Success,
    SuccessLimited,
    ErrorNoLicensesAvailable,
    ErrorServerMessage,
    ErrorAdminSignin,
    ErrorAdminLockout,
    ErrorInvalidMasterKey,
    ErrorDatabase,
    ErrorInvalidVersion,
    ErrorInvalidAdminKey,
    ErrorNoPrivilegeAdmin,
    ErrorTimeout,
}

/// <summary>The state of the signed-in session the server reports (MessageKind.SessionState).</summary>
internal enum SessionStatus
{
    Restored,
    Rejected,
    PasswordChanged,
    ServerMessage,
    VersionMismatch,
    AdminSignedIn,
    Error,
}

/// <summary>
/// The faults a sign-in result carries as flags: the hub compares None and Connection for equality
/// and tests the others bit by bit, so each has its own bit.
/// </summary>
[System.Flags]
internal enum SignInError
{
    None = 0,
    Connection = 1,
    IncompatibleProtocol = 2,
    ProtocolNotPacked = 4,
    LocalPacketTypeException = 8,
    RuntimePacketTypeException = 16,
    PacketNotAssigned = 32,
}

/// <summary>Why a device session could not start (DeviceInfo.ErrorKind), as ServerManager.ShowErrorMessage tells them apart.</summary>
internal enum DeviceErrorKind
{
    NotFound,
    VersionMismatch,
    ConnectionFailed,
    Busy,
    AccessDenied,
    Rejected,
    Unsupported,
    ClientTooOld,
    ServerTooOld,
}

/// <summary>The resolution a session-state request asks for; the hub sends only Default.</summary>
internal enum ResolutionCode
{
    Default,
}

/// <summary>The category filter of a session-record request; the hub asks for All.</summary>
internal enum RecordCategory
{
    All,
}

/// <summary>The severity filter of a session-record request; the hub asks for All.</summary>
internal enum RecordSeverity
{
    All,
}

/// <summary>
/// The state of the protocol client's connection to the server: the hub connects only from
/// Disconnected and resets the account in the other three (ServerManager.OnToggleConnection).
/// </summary>
internal enum ConnectionStatus
{
    Disconnected,
    Connecting,
    SigningIn,
    Connected,
}

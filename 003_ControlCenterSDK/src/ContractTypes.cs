using System;

// Types that InternalContracts' records and interfaces name.

/// <summary>
/// Kind of a server message; carried in <see cref="PayloadHeader.aesKeyID"/>. The Control Center's files
/// call it MessageKind (the server hub), CommandCode (the hub's requests and the local service pipe) and
/// MessageType (HostNames.cs joins the names).
/// </summary>
internal enum MessageType
{
    Notice,
    RenameDevice,
    Connect,
    LoadDirectory,
    CreateGroup,
    SaveAccountSettings,
    AddComputer,
    AddAccount,
    DeleteComputer,
    UpdateFolder,
    MoveComputer,
    AssignComputers,
    AddUserGroup,
    DeleteAccount,
    RemoveComputer,
    RenameComputer,
    SetComputerPolicy,
    AddFirewallRule,
    DeleteFolder,
    JoinDomain,
    SignIn,
    CreateDomain,
    Announcement,
    UpdateDomain,
    LoadAccountGroups,
    LoadComputerDetails,
    LoadUser,
    LoadGroupAssignment,
    LoadFolderDetails,
    LoadPolicies,
    AddAccountGroup,
    SaveRuleSet,
    DeleteRule,
    SaveSchedule,
    UpdateGroup,
    UpdateRule,
    SaveComment,
    SaveAlert,
    UpdateComputerGroup,
    SaveFirewallPolicy,
    SaveServiceSettings,
    UpdatePartition,
    UpdateAccountGroup,
    LoadAssignments,
    UpdateConnectionSettings,
    UpdateDevicePolicy,
    AddPolicy,
    LoadRules,
    SendInvitation,
    UpdateAccount,
    ActivateLicense,
    DeleteAccountGroup,
    LoadSessions,
    ConnectionComment,
    CopyRuleSet,
    UpdateReport,
    SaveReport,
    LoadRuleDetails,
    AssistanceRequest,
    DeviceStatus,
    DomainInfo,
    DomainOptions,
    RegisterDomain,
    AccountList,
    GroupList,
    ComputerList,
    Synchronized,
    Statistics,
    TestEmail,
    SessionState,
    UpdateUser,
    Refresh,
    DomainRefresh,
    DomainUsers,
    DomainState,
    SessionTimeout,
    IdleTimeout,
    RetryCount,
    LogLevel,
    ConnectionLimit,
    PolicyFlags,
    RangeSetting,
    TrafficLimit,
    AdminCode,
    AccessRights,
    GroupFlag,
    AssistanceRecord,
    PortPair,
    SizePair,
    BoundsPair,
    SequencePair,
    RangeOrder,
    CoordinatePair,
    DeviceCredentials,
    DeviceOwner,
    RemoteOptions,
    DisplayOptions,
    DisplayRectangle,
    HostCode,
    DualFlags,
    Logout,
    PairValue,
    SystemInfo,
    SessionRecordRequest,
    ErrorLog,
    Attachment,
    BinaryPayload,
    RawData,
    Endpoint,
    DeviceName,
    Counter,
    Flag,
    BufferSize,
    Epoch,
    Range,
    EthernetFrame,
    FolderRequest,
    CapacityRequest,
    WriteRequest,
    TimeRange,
    Ehf,
    ClearARPCache,
    ClearUEAIPAddresses,
    AddIPAddressesToUEA,
    SetAdapterIP,
    DeleteAdapterAllDnsAddresses,
    DeleteAdapterAllWinsAddresses,
    StartSECService,
    StartUSBService,
    SetUEANdisDeviceType,
    AddRoutingRules,
    DeleteRoutingRules,
    QueryReceivedGeolocations,
    GUIEventMessage,
    SelectDevice,
    ChangePassword,
    UserInfoRequest,
    EmailActivationRequest,
    UnregisterLicense,
    ConnectionLogsRequest,
    InstallUpdate,
    // the kinds the pages, the account and device views send under the name RequestKind (PageNames.cs)
    EditUserRequestV2,
    ActivateTwoFactorAuthenticationRequest,
    DeactivateTwoFactorAuthenticationRequest,
    VerifyOTPRequest,
    DomainLicense,
    DomainOperationLogsRequest,
    Modify_Domain_Account,
    CloseRequestedAssistance,
    ScheduleUpdate,
    AbortScheduledUpdate,
    CreateRoutingRuleRequest,
    EditDeviceNotesRequest,
    EditMachineGeolocation,
    GenerateRuntimeIndentityRequest,
    ChatMessage,
    SerialPortConfig,
    USBPortListRequest,
    USBPortListReply,
    USBShareRequest,
    USBShareReply,
    USBUnshareRequest,
    USBUnshareReply,
    GetPHMIWebPagesListRequest,
    GetPHMILogListRequest,
    ExportPHMILogsRequest,
    // the user node's request for the tree its account reaches (ProtocolClient.ResetClientDeviceId)
    ResetClientDeviceId,
    // the answer to the password change (App.Firewall.PasswordDialog)
    ChangePasswordResult,
    // the device window's processes, files and system info pages (DevicePageRecords.cs)
    ProcessListRequest,
    ProcessListReply,
    KillProcessRequest,
    FolderListRequest,
    FolderListReply,
    CreateFolderRequest,
    DeleteFilesRequest,
    RenameFileRequest,
    FileDownloadRequest,
    FileDownloadReply,
    FileUploadRequest,
    MemoryInfoRequest,
    MemoryInfoReply,
    // the address the device session's VPN adapter took at run time, with the device's UDP state (App.Views.VpnInitiator)
    VpnTapAddress,
    // the web API's address, asked by the web API client (HttpApiClient) through the hub and given by the access server
    WebApiUrl,
    // a device's routing rule list, asked for when its details load (App.Firewall.DeviceViewModel.OnRefresh)
    RoutingRulesRequest,
}

/// <summary>
/// Licence kinds a device or domain licence record carries: the numbers of 001's App.Views.LicenseEdition
/// under the names LicenseInfo, RemoteDevice and LicenseSettings read them by, so some numbers have two
/// names. The last two are the unlimited editions LicenseSettings counts.
/// </summary>
internal enum LicenseKind
{
    None = 0,
    Undefined = 0,
    NotApplicable = 100,
    Trial = 6,
    Home = 3,
    Standard = 1,
    Professional = 2,
    Business = 4,
    Education = 5,
    Subscription = 7,
    Cloud = 1500,
    CloudProfessional = 1501,
    Bundled = 100,
    BundledProfessional = 101,
    SoftwareStandard = 2,
    SoftwarePremium = 3,
    InformationManagementUnlimited = 1016,
    UbiquityUnlimited = 1017,
}

/// <summary>Outcome of a NAT probe step (<see cref="TrafficPolicy.Endpoint"/>).</summary>
internal enum ResultKind
{
    Success,
}

/// <summary>NAT types the <see cref="NatDetector"/> tells apart.</summary>
internal enum NatType
{
    Failed,
    Blocked,
    OpenInternet,
    FullCone,
    RestrictedCone,
    PortRestrictedCone,
    Symmetric,
}

internal enum TransportKind
{
}

/// <summary>
/// The tag of a serial port's settings record to the device (PortConfigRecord): the request sent when the
/// bridge opens, or the answer sent as it closes (SerialPortConfig names them AccountInfo.Request and Answer).
/// </summary>
internal enum SettingsField
{
    PortSettings,
    PortStatus,
    Request = PortSettings,
    Answer = PortStatus,
}

[Flags]
internal enum RequestFlags
{
    None = 0,
}

internal enum FileErrorKind
{
}

internal enum EndpointProtocol
{
}

internal enum BackoffMode
{
}

/// <summary>The session a device opens; IDeviceSession builds on it.</summary>
internal interface SessionBase
{
}

internal delegate void Callback(object state);

[BinaryContract] internal struct TaskDefinition { }
[BinaryContract] internal struct SettingsData { }
[BinaryContract] internal struct SecretValue { }
[BinaryContract] internal struct ItemData { }
[BinaryContract] internal struct QueuedPacket { }
[BinaryContract] internal struct ReceivedData { }
[BinaryContract] internal struct MemberEntry { }
[BinaryContract] internal struct MemberOwner { }
[BinaryContract] internal struct StatusInfo { }
/// <summary>
/// One licence record: kind, key, remaining count and expiry. DomainLicense reads Kind/Key/Expiration,
/// LicenseInfo reads the same values as mKind/mKey/mCount.
/// </summary>
[BinaryContract]
internal struct LicenseData
{
    [FieldId(0)]
    public LicenseKind Kind;
    [FieldId(1)]
    public string Key;
    [FieldId(2)]
    public int Count;
    [FieldId(3)]
    public DateTime Expiration;

    public LicenseKind mKind => Kind;
    public string mKey => Key;
    public int mCount => Count;
}
/// <summary>
/// A route the local network service adds for a VPN (AdapterCommandClient Add/DeleteRoutingRules): three
/// addresses, in the order the device window's VPN client (VpnClientBase, which calls the record
/// Bibliography) fills them from the device's rule.
/// </summary>
[BinaryContract]
internal struct RoutingRule
{
    [FieldId(0)]
    public string Title;
    [FieldId(1)]
    public string Author;
    [FieldId(2)]
    public string Summary;
}
[BinaryContract] internal struct ErrorEvent { }
[BinaryContract] internal struct RequestEvent { }
[BinaryContract] internal struct ResponseEvent { [FieldId(0)] public string session; }

/// <summary>A camera device of a <see cref="DeviceListEventArgs"/> list; its callers only hold it in the list.</summary>
internal sealed class Camera
{
}

internal sealed class DeviceSession
{
    internal enum OperationStatus
    {
    }
}

/// <summary>Kind of the two addresses a <see cref="RecordSerializer.PayloadRecord"/> carries.</summary>
internal enum AddressKind
{
}


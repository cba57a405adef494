/*
 * Declares the enumerations shared across the Administration namespace: mount and activation
 * states, permission bits, proxy and serial settings, USB class codes, license kinds, and the
 * categories used for operations, audit entries and policies. Only AccessRights is a flags type,
 * and its composite members are bitwise unions of its single bits. Members without explicit values
 * are numbered by their order in the declaration, so inserting or reordering them changes their
 * numbers. OperationType, AuditAction, PolicyType and AuditResult share a layout of NoValue = -1
 * and All = 0, with the real entries starting at 1.
 */
namespace Administration
{
    /// <summary>
    /// NotAvailable is 0, so an unassigned MountState field or a default(MountState) reads as
    /// NotAvailable.
    /// </summary>
    internal enum MountState
    {
        
        NotAvailable,
        
        Mounted,
        
        Unmounting,
        
        Unmounted,
        
        Mounting,
    }

    /// <summary>
    /// Values are single bits that can be combined with | and tested with &amp;, apart from None
    /// and the two composite members.
    /// </summary>
    [System.FlagsAttribute()]
    internal enum AccessRights
    {
        
        /// <summary>
        /// Having no bits set, None can't be detected with HasFlag: HasFlag(None) is true for every
        /// value.
        /// </summary>
        None = 0,
        
        Installer = 2,
        
        NetworkSecurity = 8,
        
        /// <summary>
        /// 4080 is the union of the eight RemoteAccess bits from 16 through 2048
        /// (16+32+64+128+256+512+1024+2048). Adding a remote-access bit without updating this value
        /// leaves the new bit out of RemoteAccessAll.
        /// </summary>
        RemoteAccessAll = 4080,
        
        RemoteAccessFileRead = 16,
        
        RemoteAccessFileWrite = 32,
        
        RemoteAccessDesktopRead = 64,
        
        RemoteAccessDesktopWrite = 128,
        
        RemoteAccessVPN = 256,
        
        RemoteAccessSerialAndUSB = 512,
        
        RemoteAccessChat = 1024,
        
        RemoteAccessSystem = 2048,
        
        /// <summary>
        /// 126976 is the union of the five Administrator bits 4096+8192+16384+32768+65536. A new
        /// administrator bit has to be added here as well.
        /// </summary>
        AdministratorAll = 126976,
        
        AdministratorReadUsers = 4096,
        
        AdministratorWriteUsers = 8192,
        
        AdministratorManageFolders = 16384,
        
        AdministratorViewStatistics = 32768,
        
        AdministratorViewDomainLogs = 65536,
    }

    /// <summary>
    /// The numbers are explicit, so they stay fixed even if members are reordered.
    /// </summary>
    internal enum UpdateChannel
    {
        
        Stable = 0,
        
        Beta = 2,
        
        Certified = 3,
    }

    /// <summary>
    /// Not a flags type, so All is an ordinary value and can't be combined with the others.
    /// KillProcess is 1 and OperationLimitExceeded is 16. New members belong at the end so that
    /// existing numbers don't shift.
    /// </summary>
    internal enum OperationType
    {
        
        NoValue = -1,
        
        All = 0,
        
        KillProcess,
        
        StartProcess,
        
        ChatMessage,
        
        RemoteDesktopStart,
        
        RemoteDesktopEnd,
        
        FileSend,
        
        FileDelete,
        
        FileCopy,
        
        FileRename,
        
        DeviceReboot,
        
        VPNConnectionStart,
        
        VPNConnectionEnd,
        
        VPNCommunication,
        
        SerialConnectionStart,
        
        SerialConnectionStop,
        
        OperationLimitExceeded,
    }

    /// <summary>
    /// Auto is 0 and is therefore the default value.
    /// </summary>
    internal enum ProxyType
    {
        
        Auto,
        
        None,
        
        SOCKS5,
        
        HTTP,
        
        Undefined,
    }

    internal enum PolicySource
    {
        
        Runtime,
        
        User,
    }

    /// <summary>
    /// Deny is 0, so an AccessDecision that was never assigned reads as Deny.
    /// </summary>
    internal enum AccessDecision
    {
        
        Deny,
        
        Allow,
    }

    /// <summary>
    /// The explicit values give the steps their order 0, 1, 2, so states can be compared
    /// numerically.
    /// </summary>
    internal enum ActivationState
    {
        
        Deactivated = 0,
        
        ToBeActivated = 1,
        
        Activated = 2,
    }

    internal enum PasswordRecoveryAction
    {
        
        ResetPassword,
        
        RecoverDomainUsername,
        
        ResetTwoFactor,
    }

    /// <summary>
    /// None is 0 and is the default for an uninitialized setting.
    /// </summary>
    internal enum FlowControl
    {
        
        None,
        
        XonXoff,
        
        Hardware,
    }

    /// <summary>
    /// The only public enum in the namespace. Its values are the USB base class codes found in
    /// device and interface descriptors (for example, 239 = 0xEF and 255 = 0xFF), so a raw class
    /// byte can be cast straight to this type. Codes with no member, such as 4 or 12, still cast to
    /// a value that matches no named member.
    /// </summary>
    public enum UsbClassCode
    {
        
        Device = 0,
        
        Audio = 1,
        
        CommunicationsAndCDCControl = 2,
        
        HID = 3,
        
        Physical = 5,
        
        Image = 6,
        
        Printer = 7,
        
        MassStorage = 8,
        
        Hub = 9,
        
        CDCData = 10,
        
        SmartCard = 11,
        
        ContentSecurity = 13,
        
        Video = 14,
        
        PersonalHealthcare = 15,
        
        AudioVideoDevice = 16,
        
        BillboardDevice = 17,
        
        USBTypeCBridge = 18,
        
        DiagnosticDevice = 220,
        
        WirelessController = 224,
        
        Miscellaneous = 239,
        
        ApplicationSpecific = 254,
        
        VendorSpecific = 255,
    }

    internal enum UsbDataMode
    {
        
        DataOnly = 0,
        
        DataPortConfigCtrlSignals = 1,
        
        DataPortConfig = 2,
    }

    /// <summary>
    /// All values are explicit and are grouped in separate numeric ranges. Undefined = 0 is the
    /// default. New members need their own unused numbers, since a duplicate value would make two
    /// names compare equal.
    /// </summary>
    internal enum LicenseType
    {
        
        Undefined = 0,
        
        Free = 1,
        
        Pro = 2,
        
        Basic = 3,
        
        ProDemo = 4,
        
        BasicDemo = 5,
        
        Pro20 = 6,
        
        ProR = 7,
        
        Expired = 100,
        
        WrongOEM = 101,
        
        RelayServer = 501,
        
        DomainMultiAccessSingleEntity = 1001,
        
        DomainSingleAccessSingleEntity = 1002,
        
        DomainMultiAccessMultiEntity = 1003,
        
        DomainBasicConcurrentRuntimeAccess2 = 1004,
        
        VPNMobile = 1005,
        
        Geolocation = 1006,
        
        DomainBasicConcurrentRuntimeAccess5 = 1007,
        
        DomainBasicConcurrentRuntimeAccess15 = 1008,
        
        ARMobile2 = 1009,
        
        ARMobile5 = 1010,
        
        ARMobile10 = 1011,
        
        UBIQUITYXLite = 1012,
        
        UBIQUITYXConnectivityServiceS = 1013,
        
        UBIQUITYXConnectivityServiceM = 1014,
        
        UBIQUITYXConnectivityServiceL = 1015,
        
        UBIQUITYXConnectivityServiceUNL = 1016,
        
        UBIQUITYXDemo = 1017,
        
        GenericDomainLicense = 1100,
        
        UniQloudRuntime = 1500,
        
        UniQloudRuntimeDemo = 1501,
        
        UniQloudDomain = 1601,
        
        UniQloudStorage50 = 1602,
        
        UniQloudStorage100 = 1603,
        
        UniQloudStorage200 = 1604,
        
        UniQloudStorage500 = 1605,
    }

    /// <summary>
    /// Values are implicit from Login = 1, Logout = 2 onward, so members must only be appended at
    /// the end to keep existing numbers stable.
    /// </summary>
    internal enum AuditAction
    {
        
        NoValue = -1,
        
        All = 0,
        
        Login,
        
        Logout,
        
        AddPermission,
        
        AddDevice,
        
        AddGroup,
        
        AddFolder,
        
        AddUser,
        
        AddUserToGroup,
        
        AddFirewallPolicy,
        
        AddFirewallPolicyAssociation,
        
        AddFirewallRule,
        
        EditPermission,
        
        EditDomain,
        
        EditUserPassword,
        
        EditUserExpirationDate,
        
        EditFirewallRule,
        
        EditFirewallPolicyAssociation,
        
        EditFirewallDefaultAction,
        
        RenameUser,
        
        RenameDevice,
        
        RenameFolder,
        
        RenameGroup,
        
        RenameFirewallPolicy,
        
        MoveDevice,
        
        MoveUser,
        
        MoveGroup,
        
        MoveFolder,
        
        MoveFirewallPolicy,
        
        RemovePermission,
        
        RemoveDevice,
        
        RemoveUser,
        
        RemoveUserFromGroup,
        
        RemoveGroup,
        
        RemoveFolder,
        
        RemoveFirewallPolicy,
        
        RemoveFirewallRule,
        
        RemoveFirewallPolicyAssociation,
        
        RegisterDomainLicense,
        
        RegisterDeviceLicense,
        
        UnregisterDomainLicense,
        
        UnregisterDeviceLicense,
        
        ImportFirewallPolicy,
        
        EditDeviceNotes,
        
        EditDomainOptions,
        
        ScheduleUpdate,
        
        AbortUpdate,
        
        EditDeviceGeolocation,
        
        ResetDeviceGeolocation,
        
        AddRoutingRule,
        
        EditRoutingRule,
        
        RemoveRoutingRule,
        
        EditUser,
        
        ActivateUserEmail,
        
        EditUserMustChangePasswordNextLogin,

        ActivateTwoFactorAuthentication,

        DeactivateTwoFactorAuthentication,

        ResetTwoFactorAuthentication,

        EditUserForceTwoFactorActivation,

        EditRuntimeRequireUserAuthorization,

        EditDeviceCanRequestAssistance,

        CloseRequestAssistance,

        EditUserCanReceiveAssistanceRequest,

        AssistanceRequest,

        UserJoinToDomain,

    }

    /// <summary>
    /// FirewallRule is 1 and RoutingRule is 8. As in the other NoValue/All enums, All is 0 and
    /// isn't a combination of the members.
    /// </summary>
    internal enum PolicyType
    {
        
        NoValue = -1,
        
        All = 0,
        
        FirewallRule,
        
        FirewallPolicy,
        
        Folder,
        
        Group,
        
        Machine,
        
        User,
        
        Domain,
        
        RoutingRule,
    }

    /// <summary>
    /// Failure is 1, Success is 2 and Unauthorized is 3.
    /// </summary>
    internal enum AuditResult
    {
        
        NoValue = -1,
        
        All = 0,
        
        Failure,
        
        Success,
        
        Unauthorized,
    }
}

/*
 * Declares the enumerations shared by the App.Views code, covering remote actions, audit entries,
 * licence editions, permissions, proxies, serial settings, USB classes, and mount and activation
 * states. They are plain value lists with no behaviour. Only PermissionFlags is marked Flags and
 * is meant to be combined bitwise. RemoteActionType, AuditActionType, AuditResult and
 * AuditTargetType all reserve NoValue as -1 and All as 0, so their concrete members start at 1.
 * Where members have no explicit number, the first one is zero, which is the value a field of that
 * type holds by default.
 */
using System;

namespace App.Views {
    /// <summary>
    /// Every member has an explicit number, so reordering members does not change their values; the
    /// next unused number is 17.
    /// </summary>
    internal enum RemoteActionType {
        NoValue = -1,
        All = 0,
        KillProcess = 1,
        StartProcess = 2,
        ChatMessage = 3,
        RemoteDesktopStart = 4,
        RemoteDesktopEnd = 5,
        FileSend = 6,
        FileDelete = 7,
        FileCopy = 8,
        FileRename = 9,
        DeviceReboot = 10,
        VPNConnectionStart = 11,
        VPNConnectionEnd = 12,
        VPNCommunication = 13,
        SerialConnectionStart = 14,
        SerialConnectionStop = 15,
        OperationLimitExceeded = 16,
    }
    internal enum AccountRecoveryType {
        ResetPassword,
        RecoverDomainUsername,
        ResetTwoFactor,
    }
    /// <summary>
    /// Auto is zero, so an unassigned ProxyType field reads as Auto rather than None; Undefined is
    /// the last member and gets 4.
    /// </summary>
    internal enum ProxyType {
        Auto,
        None,
        SOCKS5,
        HTTP,
        Undefined,
    }
    /// <summary>
    /// The concrete actions are numbered 1 to 66 with no gaps. They are not grouped by verb, so
    /// later members such as EditUser (52) come after the Remove entries.
    /// </summary>
    internal enum AuditActionType {
        NoValue = -1,
        All = 0,
        Login = 1,
        Logout = 2,
        AddPermission = 3,
        AddDevice = 4,
        AddGroup = 5,
        AddFolder = 6,
        AddUser = 7,
        AddUserToGroup = 8,
        AddFirewallPolicy = 9,
        AddFirewallPolicyAssociation = 10,
        AddFirewallRule = 11,
        EditPermission = 12,
        EditDomain = 13,
        EditUserPassword = 14,
        EditUserExpirationDate = 15,
        EditFirewallRule = 16,
        EditFirewallPolicyAssociation = 17,
        EditFirewallDefaultAction = 18,
        RenameUser = 19,
        RenameDevice = 20,
        RenameFolder = 21,
        RenameGroup = 22,
        RenameFirewallPolicy = 23,
        MoveDevice = 24,
        MoveUser = 25,
        MoveGroup = 26,
        MoveFolder = 27,
        MoveFirewallPolicy = 28,
        RemovePermission = 29,
        RemoveDevice = 30,
        RemoveUser = 31,
        RemoveUserFromGroup = 32,
        RemoveGroup = 33,
        RemoveFolder = 34,
        RemoveFirewallPolicy = 35,
        RemoveFirewallRule = 36,
        RemoveFirewallPolicyAssociation = 37,
        RegisterDomainLicense = 38,
        RegisterDeviceLicense = 39,
        UnregisterDomainLicense = 40,
        UnregisterDeviceLicense = 41,
        ImportFirewallPolicy = 42,
        EditDeviceNotes = 43,
        EditDomainOptions = 44,
        ScheduleUpdate = 45,
        AbortUpdate = 46,
        EditDeviceGeolocation = 47,
        ResetDeviceGeolocation = 48,
        AddRoutingRule = 49,
        EditRoutingRule = 50,
        RemoveRoutingRule = 51,
        EditUser = 52,
        ActivateUserEmail = 53,
        EditUserMustChangePasswordNextLogin = 54,
        ActivateTwoFactorAuthentication = 55,
        DeactivateTwoFactorAuthentication = 56,
        ResetTwoFactorAuthentication = 57,
        EditUserForceTwoFactorActivation = 58,
        EditRuntimeRequireUserAuthorization = 59,
        EditDeviceCanRequestAssistance = 60,
        CloseRequestAssistance = 61,
        EditUserCanReceiveAssistanceRequest = 62,
        AssistanceRequest = 63,
        UserJoinToDomain = 64,
        ReadmitDevice = 65,
        EditUserSignsInWithExternalAuthentication = 66,
    }
    internal enum SerialForwardingMode {
        DataOnly,
        DataPortConfigCtrlSignals,
        DataPortConfig,
    }
    internal enum DomainEntityKind {
        Runtime = 0,
        User = 1,
    }
    /// <summary>
    /// The values follow the USB base class codes, so a class byte read from a descriptor can be
    /// cast straight to this enum. Codes 4 and 12 have no member, and the high codes are written in
    /// hex (0xDC is 220, 0xFF is 255). Casting an unlisted code still succeeds but yields an
    /// unnamed value.
    /// </summary>
    public enum UsbDeviceClass {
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
        DiagnosticDevice = 0xDC,
        WirelessController = 0xE0,
        Miscellaneous = 0xEF,
        ApplicationSpecific = 0xFE,
        VendorSpecific = 0xFF,
    }
    internal enum ActivationState {
        /// <summary>
        /// The two-factor state before the server has told it (TwoFactorViewModel.StatusInitialized).
        /// </summary>
        NotInitialized = -1,
        Deactivated = 0,
        ToBeActivated = 1,
        Activated = 2,
    }
    /// <summary>
    /// Deny is zero, so a default AccessDecision, such as an unassigned SettingsRecord.Decision,
    /// means Deny.
    /// </summary>
    internal enum AccessDecision {
        Deny,
        Allow,
    }
    /// <summary>
    /// NotAvailable is zero and so is the default. The implicit numbers are Mounted 1, Unmounting
    /// 2, Unmounted 3 and Mounting 4.
    /// </summary>
    internal enum MountState {
        NotAvailable,
        Mounted,
        Unmounting,
        Unmounted,
        Mounting,
    }
    internal enum AuditResult {
        NoValue = -1,
        All = 0,
        Failure = 1,
        Success = 2,
        Unauthorized = 3,
    }
    /// <summary>
    /// Values fall into numeric bands: 0 to 7, 100 and 101, 501, 1001 to 1020 with no gaps, 1100,
    /// 1500 and 1501, and 1601 to 1605.
    /// </summary>
    internal enum LicenseEdition {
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
        UBIQUITYXConnectivityServiceXS = 1018,
        UBIQUITYXConnectivityServiceXL = 1019,
        UBIQUITYXConnectivityServiceXXL = 1020,
        GenericDomainLicense = 1100,
        UniQloudRuntime = 1500,
        UniQloudRuntimeDemo = 1501,
        UniQloudDomain = 1601,
        UniQloudStorage50 = 1602,
        UniQloudStorage100 = 1603,
        UniQloudStorage200 = 1604,
        UniQloudStorage500 = 1605,
    }
    internal enum LoginIdentifierType {
        None,
        Username,
        Email,
    }
    internal enum FlowControl {
        None,
        XonXoff,
        Hardware,
    }
    /// <summary>
    /// Single-bit members can be OR-ed together, and bits 0x1 and 0x4 have no member.
    /// RemoteAccessAll (4080, 0xFF0) is the union of the eight bits from 0x10 to 0x800.
    /// AdministratorAll (126976, 0x1F000) is the union of the five bits from 0x1000 to 0x10000. For
    /// example, RemoteAccessChat | AdministratorReadUsers is 0x1400, and HasFlag(RemoteAccessAll)
    /// is false on it because all eight remote bits are required.
    /// </summary>
    [Flags]
    internal enum PermissionFlags {
        None = 0,
        Installer = 2,
        NetworkSecurity = 8,
        RemoteAccessAll = 4080,
        RemoteAccessFileRead = 0x10,
        RemoteAccessFileWrite = 0x20,
        RemoteAccessDesktopRead = 0x40,
        RemoteAccessDesktopWrite = 0x80,
        RemoteAccessVPN = 0x100,
        RemoteAccessSerialAndUSB = 0x200,
        RemoteAccessChat = 0x400,
        RemoteAccessSystem = 0x800,
        AdministratorAll = 126976,
        AdministratorReadUsers = 0x1000,
        AdministratorWriteUsers = 0x2000,
        AdministratorManageFolders = 0x4000,
        AdministratorViewStatistics = 0x8000,
        AdministratorViewDomainLogs = 0x10000,
    }
    /// <summary>
    /// Beta is set to 2, and Certified, having no number of its own, follows as 3; no member has
    /// the value 1.
    /// </summary>
    internal enum ReleaseChannel {
        Stable,
        Beta = 2,
        Certified,
    }
    internal enum AuditTargetType {
        NoValue = -1,
        All = 0,
        FirewallRule = 1,
        FirewallPolicy = 2,
        Folder = 3,
        Group = 4,
        Machine = 5,
        User = 6,
        Domain = 7,
        RoutingRule = 8,
    }
}

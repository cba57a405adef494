/*
 * Declares shared enumerations for policy, audit, permissions, licensing, serial links, proxies,
 * mounts and remote operations. They hold no logic, so each name's integer comes only from member
 * order and the explicit numbers, and reordering members changes those integers.
 */
namespace App
{
    /// <summary>
    /// Deny is 0, so an unset or default PolicyDecision is Deny.
    /// </summary>
    internal enum PolicyDecision
    {
        Deny,
        Allow
    }

    internal enum AuditObjectType
    {
        /// <summary>
        /// NoValue = -1 puts All at 0 and the real object types from 1, so FirewallRule is 1 and
        /// RoutingRule is 8.
        /// </summary>
        NoValue = -1,
        All,
        FirewallRule,
        FirewallPolicy,
        Folder,
        Group,
        Machine,
        User,
        Domain,
        RoutingRule
    }

    internal enum ExecutionContext
    {
        Runtime,
        User
    }

    /// <summary>
    /// Flags lets members combine with bitwise OR, and ToString lists each named bit that is set.
    /// </summary>
    [System.Flags]
    internal enum UserPermissions
    {
        /// <summary>
        /// None is the empty set; HasFlag(None) returns true for every value, so test bits with a
        /// mask instead.
        /// </summary>
        None = 0,
        /// <summary>
        /// No member uses the values 1 or 4, so those bits are unnamed.
        /// </summary>
        Installer = 2,
        NetworkSecurity = 8,
        /// <summary>
        /// RemoteAccessAll is the OR of the eight RemoteAccess bits: 16+32+64+128+256+512+1024+2048
        /// = 4080.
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
        /// AdministratorAll is the OR of the five Administrator bits: 4096+8192+16384+32768+65536 =
        /// 126976.
        /// </summary>
        AdministratorAll = 126976,
        AdministratorReadUsers = 4096,
        AdministratorWriteUsers = 8192,
        AdministratorManageFolders = 16384,
        AdministratorViewStatistics = 32768,
        AdministratorViewDomainLogs = 65536
    }

    internal enum AuditAction
    {
        /// <summary>
        /// As in AuditObjectType, -1 and All = 0 come first, so Login is 1 and later actions count
        /// up by one in declared order.
        /// </summary>
        NoValue = -1,
        All,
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
        UserJoinToDomain
    }

    internal enum AccountRecoveryAction
    {
        ResetPassword,
        RecoverDomainUsername,
        ResetTwoFactor
    }

    internal enum SerialSignalMode
    {
        DataOnly,
        DataPortConfigCtrlSignals,
        DataPortConfig
    }

    internal enum FlowControl
    {
        None,
        XonXoff,
        Hardware
    }

    internal enum LicenseEdition
    {
        Undefined,
        Free,
        Pro,
        Basic,
        ProDemo,
        BasicDemo,
        Pro20,
        ProR,
        /// <summary>
        /// Expired jumps to 100, so WrongOEM is 101 and values 8 to 99 have no name.
        /// </summary>
        Expired = 100,
        WrongOEM,
        RelayServer = 501,
        /// <summary>
        /// Counting up from 1001 makes UBIQUITYXDemo 1017, so the explicit 1018 on the next member
        /// is also the value it would get anyway.
        /// </summary>
        DomainMultiAccessSingleEntity = 1001,
        DomainSingleAccessSingleEntity,
        DomainMultiAccessMultiEntity,
        DomainBasicConcurrentRuntimeAccess2,
        VPNMobile,
        Geolocation,
        DomainBasicConcurrentRuntimeAccess5,
        DomainBasicConcurrentRuntimeAccess15,
        ARMobile2,
        ARMobile5,
        ARMobile10,
        UBIQUITYXLite,
        UBIQUITYXConnectivityServiceS,
        UBIQUITYXConnectivityServiceM,
        UBIQUITYXConnectivityServiceL,
        UBIQUITYXConnectivityServiceUNL,
        UBIQUITYXDemo,
        UBIQUITYXConnectivityServiceXS = 1018,
        GenericDomainLicense = 1100,
        /// <summary>
        /// UniQloudRuntimeDemo is 1501; UniQloudDomain restarts at 1601, so the storage members run
        /// from 1602 to 1605.
        /// </summary>
        UniQloudRuntime = 1500,
        UniQloudRuntimeDemo,
        UniQloudDomain = 1601,
        UniQloudStorage50,
        UniQloudStorage100,
        UniQloudStorage200,
        UniQloudStorage500
    }

    internal enum ReleaseChannel
    {
        Stable,
        /// <summary>
        /// Beta = 2 makes Certified 3, and no member has the value 1.
        /// </summary>
        Beta = 2,
        Certified
    }

    internal enum ActivationState
    {
        Deactivated,
        ToBeActivated,
        Activated
    }

    internal enum AuditResult
    {
        /// <summary>
        /// Failure is 1, Success 2 and Unauthorized 3, after NoValue and All.
        /// </summary>
        NoValue = -1,
        All,
        Failure,
        Success,
        Unauthorized
    }

    internal enum ProxyType
    {
        /// <summary>
        /// Auto is 0, so a default ProxyType is Auto, not None.
        /// </summary>
        Auto,
        None,
        SOCKS5,
        HTTP,
        Undefined
    }

    internal enum MountState
    {
        NotAvailable,
        Mounted,
        Unmounting,
        Unmounted,
        Mounting
    }

    internal enum RemoteOperationType
    {
        /// <summary>
        /// With NoValue at -1 and All at 0, KillProcess is 1 and OperationLimitExceeded is 16.
        /// </summary>
        NoValue = -1,
        All,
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
        OperationLimitExceeded
    }
}

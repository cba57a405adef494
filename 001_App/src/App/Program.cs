namespace App
{
    /// <summary>
    /// Each member has an explicit number, so a stored or transmitted integer depends on these
    /// numbers, not on the order of declaration. Renumbering a member would make existing values
    /// read back as a different action. Add new actions after the last one (64) with the next free
    /// number.
    /// </summary>
    enum AdminAction
    {
        /// <summary>
        /// No event specified
        /// </summary>
        NoValue = -1,

        /// <summary>
        /// All possible events
        /// </summary>
        All = 0,

        /// <summary>
        /// Login
        /// </summary>
        Login = 1,

        /// <summary>
        /// Logout
        /// </summary>
        Logout = 2,

        /// <summary>
        /// Add Permission
        /// </summary>
        AddPermission = 3,

        /// <summary>
        /// Create Device
        /// </summary>
        AddDevice = 4,

        /// <summary>
        /// Create Group
        /// </summary>
        AddGroup = 5,

        /// <summary>
        /// Create Folder
        /// </summary>
        AddFolder = 6,

        /// <summary>
        /// Create User
        /// </summary>
        AddUser = 7,

        /// <summary>
        /// Add User To Group
        /// </summary>
        AddUserToGroup = 8,

        /// <summary>
        /// Add Firewall Policy
        /// </summary>
        AddFirewallPolicy = 9,

        /// <summary>
        /// Add Firewall Policy Association
        /// </summary>
        AddFirewallPolicyAssociation = 10,

        /// <summary>
        /// Add Firewall Rule
        /// </summary>
        AddFirewallRule = 11,

        /// <summary>
        /// Edit Permission
        /// </summary>
        EditPermission = 12,

        /// <summary>
        /// Edit Domain
        /// </summary>
        EditDomain = 13,

        /// <summary>
        /// Edit User/Domain Password
        /// </summary>
        EditUserPassword = 14,

        /// <summary>
        /// Edit User Expiration Date
        /// </summary>
        EditUserExpirationDate = 15,

        /// <summary>
        /// Edit Firewall Rule
        /// </summary>
        EditFirewallRule = 16,

        /// <summary>
        /// Edit Firewall Policy Association
        /// </summary>
        EditFirewallPolicyAssociation = 17,

        /// <summary>
        /// Edit Firewall Default Action
        /// </summary>
        EditFirewallDefaultAction = 18,

        /// <summary>
        /// Rename User
        /// </summary>
        RenameUser = 19,

        /// <summary>
        /// Rename Device
        /// </summary>
        RenameDevice = 20,

        /// <summary>
        /// Rename Folder
        /// </summary>
        RenameFolder = 21,

        /// <summary>
        /// Rename Group
        /// </summary>
        RenameGroup = 22,

        /// <summary>
        /// Rename Firewall Policy
        /// </summary>
        RenameFirewallPolicy = 23,

        /// <summary>
        /// Move Device
        /// </summary>
        MoveDevice = 24,

        /// <summary>
        /// Move User
        /// </summary>
        MoveUser = 25,

        /// <summary>
        /// Move Group
        /// </summary>
        MoveGroup = 26,

        /// <summary>
        /// Move Folder
        /// </summary>
        MoveFolder = 27,

        /// <summary>
        /// Move Firewall Policy
        /// </summary>
        MoveFirewallPolicy = 28,

        /// <summary>
        /// Remove Permission
        /// </summary>
        RemovePermission = 29,

        /// <summary>
        /// Remove Device
        /// </summary>
        RemoveDevice = 30,

        /// <summary>
        /// Remove User
        /// </summary>
        RemoveUser = 31,

        /// <summary>
        /// Remove User From Group
        /// </summary>
        RemoveUserFromGroup = 32,

        /// <summary>
        /// Remove Group
        /// </summary>
        RemoveGroup = 33,

        /// <summary>
        /// Remove Folder
        /// </summary>
        RemoveFolder = 34,

        /// <summary>
        /// Remove Firewall Policy
        /// </summary>
        RemoveFirewallPolicy = 35,

        /// <summary>
        /// Remove Firewall Rule
        /// </summary>
        RemoveFirewallRule = 36,

        /// <summary>
        /// Remove Firewall Policy Association
        /// </summary>
        RemoveFirewallPolicyAssociation = 37,

        /// <summary>
        /// Register Domain License
        /// </summary>
        RegisterDomainLicense = 38,

        /// <summary>
        /// Register Device License
        /// </summary>
        RegisterDeviceLicense = 39,

        /// <summary>
        /// Unregister Domain License
        /// </summary>
        UnregisterDomainLicense = 40,

        /// <summary>
        /// Unregister Device License
        /// </summary>
        UnregisterDeviceLicense = 41,

        /// <summary>
        /// Import Firewall Policy
        /// </summary>
        ImportFirewallPolicy = 42,

        /// <summary>
        /// Edit Device Notes
        /// </summary>
        EditDeviceNotes = 43,

        /// <summary>
        /// Edit Domain Options
        /// </summary>
        EditDomainOptions = 44,

        /// <summary>
        /// Schedule an update to devices in the domain
        /// </summary>
        ScheduleUpdate = 45,

        /// <summary>
        /// Abort an update to devices in the domain
        /// </summary>
        AbortUpdate = 46,

        /// <summary>
        /// Edit Device Gelocation (allow modification)
        /// </summary>
        EditDeviceGeolocation = 47,

        /// <summary>
        /// Reset (remove) Device geolocation
        /// </summary>
        ResetDeviceGeolocation = 48,

        /// <summary>
        /// Add Access Policy Rule
        /// </summary>
        AddRoutingRule = 49,

        /// <summary>
        /// Edit Access Policy Rule
        /// </summary>
        EditRoutingRule = 50,

        /// <summary>
        /// Remove Access Policy Rule
        /// </summary>
        RemoveRoutingRule = 51,

        /// <summary>
        /// Edit User
        /// </summary>
        EditUser = 52,

        /// <summary>
        /// Activate User email address
        /// </summary>
        ActivateUserEmail = 53,

        /// <summary>
        /// Edit User "must change password at next login"
        /// </summary>
        EditUserMustChangePasswordNextLogin = 54,

        /// <summary>
        /// Activate Two Factor Authentication (TOTP)
        /// </summary>
        ActivateTwoFactorAuthentication = 55,

        /// <summary>
        /// Deactivate Two Factor Authentication (TOTP)
        /// </summary>
        DeactivateTwoFactorAuthentication = 56,

        /// <summary>
        /// Reset Two Factor Authentication (admin function).
        /// </summary>
        ResetTwoFactorAuthentication = 57,

        /// <summary>
        /// Edit User "require two factor authentication"
        /// </summary>
        EditUserForceTwoFactorActivation = 58,

        /// <summary>
        /// Edit Runtime "require user authorization"
        /// </summary>
        EditRuntimeRequireUserAuthorization = 59,

        /// <summary>
        /// Edit Device "can request assistance"
        /// </summary>
        EditDeviceCanRequestAssistance = 60,

        /// <summary>
        /// Close an assistance request
        /// </summary>
        CloseRequestAssistance = 61,

        /// <summary>
        /// Edit User "can receive assistance requests"
        /// </summary>
        EditUserCanReceiveAssistanceRequest = 62,

        /// <summary>
        /// Assistance request
        /// </summary>
        AssistanceRequest = 63,

        /// <summary>
        /// User joined to domain via joinDomain
        /// </summary>
        UserJoinToDomain = 64,
    }

    /// <summary>
    /// The numbers are explicit, so a stored setting keeps its meaning as long as these values stay
    /// the same.
    /// </summary>
    enum FlowControl
    {
        /// <summary>
        /// Zero makes None the value of a default FlowControl, so an unset port setting uses no
        /// flow control.
        /// </summary>
        None = 0,

        /// <summary>
        /// XON/XOFF protocol
        /// </summary>
        XonXoff = 1,

        /// <summary>
        /// Hardware protocol
        /// </summary>
        Hardware = 2,
    }

    /// <summary>
    /// No member has an explicit number, so the values follow declaration order: Deactivated is 0,
    /// ToBeActivated is 1 and Activated is 2. Inserting or reordering a member changes the number
    /// of every member after it.
    /// </summary>
    enum ActivationState
    {
        /// <summary>
        /// Being first (0), this is the value of a default ActivationState, so an app whose state
        /// was never set counts as not activated.
        /// </summary>
        Deactivated, // The app is not activated
        /// <summary>
        /// This value sits between the two end states. Code that treats only Activated as active
        /// will still treat this state as inactive.
        /// </summary>
        ToBeActivated, // The app is to be activated
        /// <summary>
        /// As the last member, this is 2. It moves only if a member is inserted before it.
        /// </summary>
        Activated // The app is activated
    }

    /// <summary>
    /// The numbers are spaced out by kind. Editions are 1 to 7, states that replace an edition are
    /// 100 and 101, the relay server is 501, domain licences and add-ons are 1001 to 1017 plus
    /// 1100, and the cloud storage entries are 1500, 1501 and 1601 to 1605. The declaration order
    /// does not follow the numbers, because 1500 to 1605 are listed before 1001. Read the numeric
    /// value, not the position in the list, before adding a member.
    /// </summary>
    enum LicenseType
    {
        /// <summary>
        /// Undefined
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// License type Free/Mobile. Formerly 'Full edition'.
        /// </summary>
        Free = 1,

        /// <summary>
        /// License type Pro. Formerly 'Professional edition'.
        /// </summary>
        Pro = 2,

        /// <summary>
        /// License type Basic. Formerly 'Basic edition'.
        /// </summary>
        Basic = 3,

        /// <summary>
        /// Pro Demo licence type. Not encoded in the licence string.
        /// </summary>
        ProDemo = 4,

        /// <summary>
        /// Basic Demo licence type. Not encoded in the licence string.
        /// </summary>
        BasicDemo = 5,

        /// <summary>
        /// License type Pro20
        /// </summary>
        Pro20 = 6,

        /// <summary>
        /// License type Pro (RDP)
        /// </summary>
        ProR = 7,

        /// <summary>
        /// License type goes into demo state. E.g. periodically demo licence has expired.
        /// </summary>
        Expired = 100,

        /// <summary>
        /// The license has been deployed with a wrong OEM
        /// </summary>
        WrongOEM = 101,

        /// <summary>
        /// Relay server license
        /// </summary>
        RelayServer = 501,

        /// <summary>
        /// Cloud storage runtime license
        /// </summary>
        UniQloudRuntime = 1500,

        /// <summary>
        /// Cloud storage runtime license for evaluation purpose
        /// </summary>
        UniQloudRuntimeDemo = 1501,

        /// <summary>
        /// Domain license for the cloud storage product family
        /// </summary>
        UniQloudDomain = 1601,

        /// <summary>
        /// 50 GB Cloud Storage
        /// </summary>
        UniQloudStorage50 = 1602,

        /// <summary>
        /// 100 GB Cloud Storage
        /// </summary>
        UniQloudStorage100 = 1603,

        /// <summary>
        /// 200 GB Cloud Storage
        /// </summary>
        UniQloudStorage200 = 1604,

        /// <summary>
        /// 500 GB Cloud Storage
        /// </summary>
        UniQloudStorage500 = 1605,

        /// <summary>
        /// Domain with multiple access for a single entity
        /// </summary>
        DomainMultiAccessSingleEntity = 1001,

        /// <summary>
        /// Domain with single access for a single entity
        /// </summary>
        DomainSingleAccessSingleEntity = 1002,

        /// <summary>
        /// Domain with multiple access for multiple entities
        /// </summary>
        DomainMultiAccessMultiEntity = 1003,

        /// <summary>
        /// Basic domain with 2 concurrent runtime accesses
        /// </summary>
        DomainBasicConcurrentRuntimeAccess2 = 1004,

        /// <summary>
        /// This license enables the server to provide VPN access to android and iOS devices only
        /// </summary>
        VPNMobile = 1005,

        /// <summary>
        /// The domain owner can use geolocation feature
        /// </summary>
        Geolocation = 1006,

        /// <summary>
        /// Basic domain with 5 concurrent runtime accesses
        /// </summary>
        DomainBasicConcurrentRuntimeAccess5 = 1007,

        /// <summary>
        /// Basic domain with 15 concurrent runtime accesses
        /// </summary>
        DomainBasicConcurrentRuntimeAccess15 = 1008,

        /// <summary>
        /// Grants ActiveSupport 02 to VPN Runtime
        /// </summary>
        ARMobile2 = 1009,

        /// <summary>
        /// Grants ActiveSupport 05 to VPN Runtime
        /// </summary>
        ARMobile5 = 1010,

        /// <summary>
        /// Grants ActiveSupport 10 to VPN Runtime
        /// </summary>
        ARMobile10 = 1011,

        /// <summary>
        /// Ubiquity X Lite license
        /// </summary>
        UBIQUITYXLite = 1012,

        /// <summary>
        /// X Connectivity Service Service Offer license
        /// </summary>
        UBIQUITYXConnectivityServiceS = 1013,

        /// <summary>
        /// X Connectivity Service Service Offer license
        /// </summary>
        UBIQUITYXConnectivityServiceM = 1014,

        /// <summary>
        /// X Connectivity Service Service Offer license
        /// </summary>
        UBIQUITYXConnectivityServiceL = 1015,

        /// <summary>
        /// X Connectivity Service Service Offer license
        /// </summary>
        UBIQUITYXConnectivityServiceUNL = 1016,

        /// <summary>
        /// Ubiquity X demo license
        /// </summary>
        UBIQUITYXDemo = 1017,

        /// <summary>
        /// Generic Domain
        /// </summary>
        GenericDomainLicense = 1100,
    }

    /// <summary>
    /// The numbers do not follow the mount lifecycle. Mounting (4) comes after Unmounted (3), so
    /// comparing states with &lt; or &gt; does not say how far a mount has progressed. Compare for
    /// equality instead.
    /// </summary>
    enum MountState
    {
        /// <summary>
        /// Zero makes this the value of a default or uninitialised MountState.
        /// </summary>
        NotAvailable = 0,
        /// <summary>
        /// Mounted (1) and Mounting (4) are separate values, so a check for a usable mount must
        /// test Mounted itself rather than a numeric range.
        /// </summary>
        Mounted = 1,
        /// <summary>
        /// Like Mounting, this is a transitional state that sits between its two end states in
        /// meaning but not in number.
        /// </summary>
        Unmounting = 2,
        /// <summary>
        /// Unmounted (3) is distinct from NotAvailable (0). A storage that was unmounted is still
        /// known, while zero also covers a state that was never set.
        /// </summary>
        Unmounted = 3,
        /// <summary>
        /// This is the highest value even though it is an intermediate state. Add new states after
        /// 4 rather than between existing ones, to keep stored numbers stable.
        /// </summary>
        Mounting = 4,
    }

    /// <summary>
    /// As in AdminAction, NoValue (-1) and All (0) are markers rather than real object kinds, and
    /// real targets start at 1. The numbers are explicit, so a stored value keeps its meaning only
    /// if existing members are never renumbered.
    /// </summary>
    enum PermissionTarget
    {
        /// <summary>
        /// No object
        /// </summary>
        NoValue = -1,

        /// <summary>
        /// Any object
        /// </summary>
        All = 0,

        /// <summary>
        /// Firewall Rule object
        /// </summary>
        FirewallRule = 1,

        /// <summary>
        /// Firewall Policy object
        /// </summary>
        FirewallPolicy = 2,

        /// <summary>
        /// Folder object
        /// </summary>
        Folder = 3,

        /// <summary>
        /// Group object
        /// </summary>
        Group = 4,

        /// <summary>
        /// Machine object
        /// </summary>
        Machine = 5,

        /// <summary>
        /// User object
        /// </summary>
        User = 6,

        /// <summary>
        /// Domain object
        /// </summary>
        Domain = 7,

        /// <summary>
        /// Routing rule object
        /// </summary>
        RoutingRule = 8,
    }

    /// <summary>
    /// Deny is 0, so a default or zero-initialised RoutingAction denies. Swapping the numbers would
    /// turn every unset action into Allow.
    /// </summary>
    enum RoutingAction
    {
        /// <summary>
        /// Deny the routing
        /// </summary>
        Deny = 0,

        /// <summary>
        /// Allow the routing
        /// </summary>
        Allow = 1,
    }
}

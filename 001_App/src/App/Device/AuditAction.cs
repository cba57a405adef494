/*
 * Audited administrative actions, grouped mostly by verb: add, edit, rename, move and remove, then
 * license registration, policy import, update scheduling, geolocation, routing rules and user
 * account settings. Every member has an explicit number, so reordering the lines would not change
 * any value.
 */
namespace App.Device
{
    internal enum AuditAction
    {
        /// <summary>
        /// NoValue is the only negative member, which keeps it apart from All; All is zero and so
        /// is also the default value.
        /// </summary>
        NoValue = -1,
        All = 0,
        /// <summary>
        /// Concrete actions run from 1 to 58 with no gaps, so the next free number is 59.
        /// </summary>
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
    }
}

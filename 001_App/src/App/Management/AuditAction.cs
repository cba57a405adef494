using System.Linq;

namespace App.Management
{
    // Defines the type of an audit log.
    internal enum AuditAction : int
    {
        // No value defined.
        NoValue = -1,

        // All actions.
        All = 0,

        // Logged in.
        Login = 1,

        // Logged out.
        Logout = 2,

        // Added permission.
        AddPermission = 3,

        // Added device.
        AddDevice = 4,

        // Added group.
        AddGroup = 5,

        // Added folder.
        AddFolder = 6,

        // Added user.
        AddUser = 7,

        // Added user to group.
        AddUserToGroup = 8,

        // Added firewall policy.
        AddFirewallPolicy = 9,

        // Added firewall policy association.
        AddFirewallPolicyAssociation = 10,

        // Added firewall rule.
        AddFirewallRule = 11,

        // Edited permission.
        EditPermission = 12,

        // Edited domain.
        EditDomain = 13,

        // Edited user password.
        EditUserPassword = 14,

        // Edited user expiration date.
        EditUserExpirationDate = 15,

        // Edited firewall rule.
        EditFirewallRule = 16,

        // Edited firewall policy association.
        EditFirewallPolicyAssociation = 17,

        // Edited firewall policy default action.
        EditFirewallDefaultAction = 18,

        // Renamed user.
        RenameUser = 19,

        // Renamed device.
        RenameDevice = 20,

        // Renamed folder.
        RenameFolder = 21,

        // Renamed group.
        RenameGroup = 22,

        // Renamed firewall policy.
        RenameFirewallPolicy = 23,

        // Moved device.
        MoveDevice = 24,

        // Moved user.
        MoveUser = 25,

        // Moved group.
        MoveGroup = 26,

        // Moved folder.
        MoveFolder = 27,

        // Moved firewall policy.
        MoveFirewallPolicy = 28,

        // Removed permission.
        RemovePermission = 29,

        // Removed device.
        RemoveDevice = 30,

        // Removed user.
        RemoveUser = 31,

        // Removed user from group.
        RemoveUserFromGroup = 32,

        // Removed group.
        RemoveGroup = 33,

        // Removed folder.
        RemoveFolder = 34,

        // Removed firewall policy.
        RemoveFirewallPolicy = 35,

        // Removed firewall rule.
        RemoveFirewallRule = 36,

        // Removed firewall policy association.
        RemoveFirewallPolicyAssociation = 37,

        // Registered domain license.
        RegisterDomainLicense = 38,

        // Registered device license.
        RegisterDeviceLicense = 39,

        // Unregistered domain license.
        UnregisterDomainLicense = 40,

        // Unregistered device licenser.
        UnregisterDeviceLicense = 41,

        // Imported firewall policy.
        ImportFirewallPolicy = 42,

        // Edited device notes.
        EditDeviceNotes = 43,

        // Edited domain options.
        EditDomainOptions = 44,

        // Scheduled an update.
        ScheduleUpdate = 45,

        // Aborted an update.
        AbortUpdate = 46,

        // Edited device geolocation.
        EditDeviceGeolocation = 47,

        // Reset device geolocation.
        ResetDeviceGeolocation = 48,

        // Add routing rule.
        AddRoutingRule = 49,

        // Edited routing rule.
        EditRoutingRule = 50,

        // Removed routing rule.
        RemoveRoutingRule = 51,

        // Edited user.
        EditUser = 52,

        // Activated user email.
        ActivateUserEmail = 53,

        // Edited user password change.
        EditUserMustChangePasswordNextLogin = 54,

        // Activated two factor authentication for user.
        ActivateTwoFactorAuthentication = 55,

        // Deactivated two factor authentication for user.
        DeactivateTwoFactorAuthentication = 56,

        // Resetted two factor authentication for user.
        ResetTwoFactorAuthentication = 57,

        // Edited user force two factor activation.
        EditUserForceTwoFactorActivation = 58
    }
}

/*
 * Integer codes for actions: NoValue is set to -1, All takes zero, and every other member counts
 * up by one, from Login at 1 to AssistanceRequest at 63.
 */
namespace Accounts.Passwords
{
    enum AuditAction
    {
        /// <summary>
        /// Set explicitly below zero, so it never coincides with default(AuditAction) or any
        /// counted member.
        /// </summary>
        NoValue = -1,
        /// <summary>
        /// Being zero, All is what default(AuditAction) or an unassigned AuditAction field holds.
        /// </summary>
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
        /// <summary>
        /// Appending a member after this one leaves all earlier integer values as they are, while
        /// inserting one higher up shifts every member below it by one.
        /// </summary>
        AssistanceRequest
    }
}

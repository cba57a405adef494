/*
 * Lists administrative action kinds, mostly grouped by verb, with every value implicit except the
 * first.
 */
namespace AdminConsole
{
    internal enum AuditAction
    {
        /// <summary>
        /// The explicit -1 keeps this outside the run of implicit values, so All gets zero and is
        /// default(AuditAction).
        /// </summary>
        NoValue=-1,
        /// <summary>
        /// Each later member is one more than the one before, so inserting or reordering members
        /// renumbers all that follow.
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
        /// <summary>
        /// These two edit actions sit after the other groups rather than among the Edit members,
        /// and their position fixes their numbers.
        /// </summary>
        EditDeviceNotes,
        EditDomainOptions,
        ScheduleUpdate,
        AbortUpdate
    }
}

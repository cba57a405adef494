namespace App.Views
{
	using System.Linq;

    internal enum FlowControl
	{
		None,
		XonXoff,
		Hardware
	}

    internal enum OperationResult
	{
		/// <summary>
		/// NoValue is pinned at -1 so that All falls to 0 and the following members count up from
		/// there by declaration order.
		/// </summary>
		NoValue = -1,

		All,

		Failure,

		Success,

		Unauthorized
	}

    internal enum AuditAction
	{
		/// <summary>
		/// Only NoValue is pinned, so every later action takes its number from its position. Add
		/// new actions at the end, or every value after the insertion point shifts.
		/// </summary>
		NoValue = -1,

		// All

		All,

		// Tasks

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

    internal enum PermissionEffect
	{
		Deny = 0,

		Allow = 1
	}

    internal enum PrincipalScope
	{
		/// <summary>Domain runtime configuration and operations (EX ENGINE)</summary>
		Runtime = 0,

		/// <summary>Domain edit and authorization (UX EDITOR)</summary>
		User = 1
	}

    /// <summary>
    /// The numbers do not follow the lifecycle order: Mounting is 4, after Unmounted at 3. Compare
    /// states by name, not by numeric range.
    /// </summary>
    internal enum MountState
	{
		/// <summary>
		/// The mount point path is not available.
		/// </summary>
		NotAvailable = 0,

		/// <summary>
		/// The mount point path is mounted now and is available.
		/// </summary>
		Mounted = 1,

		/// <summary>
		/// The mount point path is unmounting now and is not available.
		/// </summary>
		Unmounting = 2,

		/// <summary>
		/// The mount point path was unmounted and is not available.
		/// </summary>
		Unmounted = 3,

		/// <summary>
		/// The mount point path is mounting now and is not available.
		/// </summary>
		Mounting = 4
	}

    internal enum TargetKind
	{
		/// <summary>
		/// Same layout as AuditAction and OperationResult: -1 for NoValue, 0 for All, then members
		/// numbered by position, so append new kinds last.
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

    internal enum RecoveryAction
	{
		ResetPassword,

		RecoverDomainUsername,

		ResetTwoFactor
	}

    internal enum ReleaseChannel
	{
		/// <summary>
		/// Stable is 0 because it is the first member with no value. Beta and Certified are pinned
		/// at 2 and 3, which leaves 1 unassigned.
		/// </summary>
		Stable,

		Beta = 2,

		Certified = 3
	}

    internal enum DataPortMode
	{
		/// <summary>
		/// Normal. Transfer data to/from only.
		/// </summary>
		DataOnly = 0,

		/// <summary>
		/// Transfer data and specified pin status pack to/from.
		/// </summary>
		DataPortConfigCtrlSignals = 1,

		/// <summary>
		/// Transfer data and set baud etc.., to/from.
		/// </summary>
		DataPortConfig = 2
	}

    internal enum ActivationState
	{
		/// <summary>
		/// Implicit values 0 to 2, so the default of a field is Deactivated.
		/// </summary>
		Deactivated,

		ToBeActivated,

		Activated
	}
}

/*
 * Gives each administrative action a fixed integer code, from 1 to 54, alongside two special
 * values, -1 and 0, that name no single action.
 */
namespace AdminAudit
{
	/// <summary>
	/// Every code is written out, so reordering members leaves the numbers unchanged; casting an
	/// unlisted integer still succeeds but yields an unnamed value.
	/// </summary>
	internal enum AuditAction
	{
		/// <summary>
		/// -1 lies below every action code.
		/// </summary>
		NoValue = -1,
		/// <summary>
		/// 0 is default(AuditAction), so an unset field or array element reads as All.
		/// </summary>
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
		/// <summary>
		/// This is the highest code.
		/// </summary>
		EditUserMustChangePasswordNextLogin = 54
	}
}

/*
 * Numeric codes for the kinds of operation that can be audited, covering adds, edits, renames,
 * moves, removals, license registration, update scheduling and routing rules.
 */
namespace App.ServerMessages {
 internal enum AuditAction {
  /// <summary>
  /// NoValue is -1, below every other member, so it never collides with a real action code.
  /// </summary>
  NoValue = -1,
  /// <summary>
  /// After All at 0x00, each action takes the next consecutive code, ending with RemoveRoutingRule
  /// at 0x33.
  /// </summary>
  All = 0x00,
  Login = 0x01,
  Logout = 0x02,
  AddPermission = 0x03,
  AddDevice = 0x04,
  AddGroup = 0x05,
  AddFolder = 0x06,
  AddUser = 0x07,
  AddUserToGroup = 0x08,
  AddFirewallPolicy = 0x09,
  AddFirewallPolicyAssociation = 0x0A,
  AddFirewallRule = 0x0B,
  EditPermission = 0x0C,
  EditDomain = 0x0D,
  EditUserPassword = 0x0E,
  EditUserExpirationDate = 0x0F,
  EditFirewallRule = 0x10,
  EditFirewallPolicyAssociation = 0x11,
  EditFirewallDefaultAction = 0x12,
  RenameUser = 0x13,
  RenameDevice = 0x14,
  RenameFolder = 0x15,
  RenameGroup = 0x16,
  RenameFirewallPolicy = 0x17,
  MoveDevice = 0x18,
  MoveUser = 0x19,
  MoveGroup = 0x1A,
  MoveFolder = 0x1B,
  MoveFirewallPolicy = 0x1C,
  RemovePermission = 0x1D,
  RemoveDevice = 0x1E,
  RemoveUser = 0x1F,
  RemoveUserFromGroup = 0x20,
  RemoveGroup = 0x21,
  RemoveFolder = 0x22,
  RemoveFirewallPolicy = 0x23,
  RemoveFirewallRule = 0x24,
  RemoveFirewallPolicyAssociation = 0x25,
  RegisterDomainLicense = 0x26,
  RegisterDeviceLicense = 0x27,
  UnregisterDomainLicense = 0x28,
  UnregisterDeviceLicense = 0x29,
  ImportFirewallPolicy = 0x2A,
  /// <summary>
  /// EditDeviceNotes and the members after it continue from 0x2A instead of sitting beside the
  /// other edits, so numeric order doesn't follow the verb grouping.
  /// </summary>
  EditDeviceNotes = 0x2B,
  EditDomainOptions = 0x2C,
  ScheduleUpdate = 0x2D,
  AbortUpdate = 0x2E,
  EditDeviceGeolocation = 0x2F,
  ResetDeviceGeolocation = 0x30,
  AddRoutingRule = 0x31,
  EditRoutingRule = 0x32,
  RemoveRoutingRule = 0x33
 }
}

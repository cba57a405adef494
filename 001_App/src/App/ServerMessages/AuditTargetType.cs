/*
 * Audit target kinds: NoValue -1, All 0x00, object types numbered 0x01 to 0x08.
 */
namespace App.ServerMessages {
 internal enum AuditTargetType {
  NoValue = -1,
  All = 0x00,
  FirewallRule = 0x01,
  FirewallPolicy = 0x02,
  Folder = 0x03,
  Group = 0x04,
  Machine = 0x05,
  User = 0x06,
  Domain = 0x07,
  RoutingRule = 0x08
 }
}

/*
 * Firewall verdict: Deny is 0x00, so a default-initialized value means Deny.
 */
namespace App.ServerMessages {
 internal enum FirewallAction {
  Deny = 0x00,
  Allow = 0x01
 }
}

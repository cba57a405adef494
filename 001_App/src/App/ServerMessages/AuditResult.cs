/*
 * Audit outcome codes: NoValue -1, All 0x00, then Failure, Success and Unauthorized as 1 to 3.
 */
namespace App.ServerMessages {
 internal enum AuditResult {
  NoValue = -1,
  All = 0x00,
  Failure = 0x01,
  Success = 0x02,
  Unauthorized = 0x03
 }
}

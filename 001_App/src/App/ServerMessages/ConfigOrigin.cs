/*
 * Whether a configuration value has Runtime (0) or User (1) as its origin.
 */
namespace App.ServerMessages {
 internal enum ConfigOrigin {
  Runtime = 0x00,
  User = 0x01
 }
}

/*
 * Separates runtime settings from user settings; default(SettingsScope) is Runtime, value zero.
 */
namespace App
{
  internal enum SettingsScope
  {
    Runtime = 0,
    User = 1,
  }
}

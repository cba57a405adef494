/*
 * Two-valued access setting; Deny is first, so it is the default zero value.
 */
namespace App.Services {
    internal enum AccessMode {
        Deny,
        Allow
    }
}

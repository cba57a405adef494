/*
 * Two install scopes; Runtime is first, so it is the default zero value.
 */
namespace App.Services {
    internal enum InstallScope {
        Runtime,
        User
    }
}

/*
 * Three recovery actions: password reset, domain username recovery and two-factor reset.
 */
namespace App.Services {
    internal enum RecoveryAction {
        ResetPassword,
        RecoverDomainUsername,
        ResetTwoFactor
    }
}

/*
 * Three actions numbered zero to two; ResetPassword is the default.
 */
namespace Accounts.Passwords
{
    enum RecoveryAction
    {
        ResetPassword,
        RecoverDomainUsername,
        ResetTwoFactor
    }
}

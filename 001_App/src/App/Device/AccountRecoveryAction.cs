/*
 * Three account recovery operations, numbered 0 to 2 in declaration order.
 */
namespace App.Device
{
    internal enum AccountRecoveryAction
    {
        ResetPassword = 0,
        RecoverDomainUsername = 1,
        ResetTwoFactor = 2,
    }
}

namespace App.Management
{
    /// <summary>
    /// Defines the type of an account self service action.
    /// </summary>
    internal enum AccountRecoveryAction : int
    {
        /// <summary>
        /// Resets the password.
        /// </summary>
        ResetPassword = 0,
        
        /// <summary>
        /// Recovers the domain user name.
        /// </summary>
        RecoverDomainUsername = 1,

        /// <summary>
        /// Resets the two factor authentication.
        /// </summary>
        ResetTwoFactor = 2,
    }
}

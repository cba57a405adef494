namespace App.Management
{
    /// <summary>
    /// Defines the account activation state
    /// </summary>
    internal enum ActivationState : int
    {
        /// <summary>
        /// The account is deactivated.
        /// </summary>
        Deactivated = 0,

        /// <summary>
        /// The account is not approved yet and must be activated.
        /// </summary>
        ToBeActivated = 1,

        /// <summary>
        /// The account is approved and activated.
        /// </summary>
        Activated = 2,
    }
}

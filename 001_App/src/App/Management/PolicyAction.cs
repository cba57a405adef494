namespace App.Management
{
    // Describes the type of applying a policy.
    internal enum PolicyAction : int
    {
        /// <summary>
        /// Deny.
        /// </summary>
        Deny = 0,

        /// <summary>
        /// Allow.
        /// </summary>
        Allow = 1,
    }
}

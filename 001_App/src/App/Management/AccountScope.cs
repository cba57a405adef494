namespace App.Management
{
    // Describes the type of an account.
    internal enum AccountScope : int
    {
        /// <summary>
        /// The runtime.
        /// </summary>
        Runtime = 0,

        /// <summary>
        /// The user.
        /// </summary>
        User = 1,
    }
}

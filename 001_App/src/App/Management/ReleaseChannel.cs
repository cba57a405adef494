namespace App.Management
{
    /// <summary>
    /// Defines the update channel.
    /// </summary>
    internal enum ReleaseChannel : int
    {
        /// <summary>
        /// The stable channel.
        /// </summary>
        Stable = 0,

        /// <summary>
        /// The beta channel.
        /// </summary>
        Beta = 2,

        /// <summary>
        /// The certified channel.
        /// </summary>
        Certified = 3,
    }
}

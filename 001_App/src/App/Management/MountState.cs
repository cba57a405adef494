namespace App.Management
{
    /// <summary>
    /// Describes a disk state.
    /// </summary>
    internal enum MountState : int
    {
        /// <summary>
        /// Not available.
        /// </summary>
        NotAvailable = 0,

        /// <summary>
        /// Mounted and ready.
        /// </summary>
        Mounted = 1,

        /// <summary>
        /// Unmounting.
        /// </summary>
        Unmounting = 2,

        /// <summary>
        /// Unmounted.
        /// </summary>
        Unmounted = 3,

        /// <summary>
        /// Mounting.
        /// </summary>
        Mounting = 4,
    }
}

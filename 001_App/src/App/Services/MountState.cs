/*
 * Mount states, with Mounting and Unmounting in between Mounted and Unmounted, plus NotAvailable.
 */
namespace App.Services {
    internal enum MountState {
        NotAvailable,
        Mounted,
        Unmounting,
        Unmounted,
        Mounting
    }
}

/*
 * Five states numbered zero to four; NotAvailable is the default zero.
 */
namespace Accounts.Passwords
{
    enum MountState
    {
        NotAvailable,
        Mounted,
        Unmounting,
        Unmounted,
        Mounting
    }
}

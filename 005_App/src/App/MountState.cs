/*
 * Names mount states; values are fixed, so Mounting is 4, not 1.
 */
namespace App
{
  internal enum MountState
  {
    NotAvailable = 0,
    Mounted = 1,
    Unmounting = 2,
    Unmounted = 3,
    Mounting = 4,
  }
}

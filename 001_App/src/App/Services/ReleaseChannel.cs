/*
 * Release channels with explicit values; 1 has no named member, so Beta is 2.
 */
namespace App.Services {
    internal enum ReleaseChannel {
        Stable = 0,
        Beta = 2,
        Certified = 3
    }
}

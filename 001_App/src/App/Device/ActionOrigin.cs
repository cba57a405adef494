/*
 * Action source: Runtime, which is the zero default, or User.
 */
namespace App.Device
{
    internal enum ActionOrigin
    {
        Runtime = 0,
        User = 1,
    }
}

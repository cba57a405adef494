/*
 * Names two search modes: Instant is zero and Delayed is one.
 */
namespace ControlCenter
{
    internal enum SearchMode
    {
        Instant,
        Delayed
    }
}

using System.Collections.Generic;

/// <summary>
/// Tells whether a list has entries: the routing rules a VPN client applies, the updates the USB driver
/// still needs.
/// </summary>
internal static class ArrayHelper
{
    public static bool HasItems<T>(ICollection<T> items)
    {
        return items != null && items.Count > 0;
    }

    public static bool biz<T>(ICollection<T> items) => HasItems(items);
}

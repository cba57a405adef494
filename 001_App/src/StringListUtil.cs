using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Edits a list kept as one ';'-separated string (the VPN adapter's user addresses and masks).
/// </summary>
internal static class StringListUtil
{
    /// <summary>
    /// Appends an entry; an empty list becomes the entry alone.
    /// </summary>
    public static string jis(string list, string entry)
    {
        return string.IsNullOrEmpty(list) ? entry : list + ";" + entry;
    }

    /// <summary>
    /// Removes the entry at the given position.
    /// </summary>
    public static string jir(string list, int index)
    {
        List<string> entries = list.Split(';').ToList();
        entries.RemoveAt(index);
        return string.Join(";", entries);
    }
}

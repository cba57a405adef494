using System.Collections;

namespace App.Firewall
{
    /// <summary>
    /// The order of a folder's or device's permission list (PermissionsView): the entries' own order
    /// (AccessEntry.CompareTo: explicit before inherited, groups before users, then by name).
    /// </summary>
    internal sealed class PermissionsComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            return ((PermissionEntry)x).CompareTo((PermissionEntry)y);
        }
    }
}

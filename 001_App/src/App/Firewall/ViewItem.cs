namespace App.Firewall
{
    /// <summary>
    /// One entry of the picker MainView shows to add a permission to a folder or a device: a group
    /// (GroupID set, UserID 0) or a user (UserID set, GroupID 0). The folder's and the device's
    /// AddPermissionCommand take the picked entry.
    /// </summary>
    internal sealed class ViewItem
    {
        public string Name { get; set; }

        public int UserID { get; set; }

        public int GroupID { get; set; }
    }
}

namespace App.Firewall
{
    /// <summary>
    /// The five categories a folder node (App.Views.FirewallFolder) holds its children in, each a
    /// DeviceNode: subfolders, devices, firewall policies, users and groups. The number is also where
    /// the category goes among the folder's shown categories, so the order is the folder's.
    /// </summary>
    internal enum LogCategory
    {
        Servers = 0,
        Computers = 1,
        Policies = 2,
        Users = 3,
        Groups = 4
    }
}

namespace App.Views
{
    /// <summary>
    /// One firewall policy in the list the folder's import picker shows (FirewallFolder.ShowPermissionPicker
    /// fills it from the server's reply, ordered by name; ImportFirewallPolicy sends the picked one's ID).
    /// </summary>
    internal sealed class SessionInfo
    {
        public int ID { get; set; }

        public string Name { get; set; }
    }
}

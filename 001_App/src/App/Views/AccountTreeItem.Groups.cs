using System.Collections.Generic;
using System.Windows;
using App.Firewall;

namespace App.Views
{
    /// <summary>
    /// The user node's edits from the hub and its domain preview: the hub rebuilds the user's groups
    /// with SetGroups and reverts an edit with RevertChanges; the domain preview opens the tree picker
    /// and shows the picked node.
    /// </summary>
    sealed partial class AccountTreeItem
    {
        public void RevertChanges() => RevertToCurrent();

        /// <summary>
        /// Rebuilds Groups from the server list. A group already in the tree is reused and
        /// re-initialised; a missing one is created under its folder. Nothing happens when this
        /// item is not in a folder tree. When a group's folder is not in the tree either, session
        /// state 0 is sent and the loop stops, so Groups keeps the groups added before it.
        /// </summary>
        public void SetGroups(List<GroupAssignment> groups)
        {
            DeviceLeaf group;
            Groups.Clear();
            FirewallFolder root = Root() as FirewallFolder;
            if (root == null)
                return;

            foreach (GroupAssignment assignment in groups)
            {
                group = root.FindDescendant<DeviceLeaf>(assignment.dqz);
                if (group == null)
                {
                    FirewallFolder folder = root.FindDescendant<FirewallFolder>(assignment.FolderId);
                    if (folder == null)
                    {
                        ShellApplication.Manager.SendSessionState(0);
                        return;
                    }
                    group = new DeviceLeaf(assignment, folder.AssociationCategory);
                    folder.AddChildNode(group);
                }
                else
                {
                    group.Apply(assignment);
                }
                Groups.Add(group);
                // A repeated SetGroups for the same group does not list this user twice.
                if (group.Users.IndexOf(this) < 0)
                    group.Users.Add(this);
            }
        }

        /// <summary>
        /// The picker is assigned before the request, so the reply that fills it (BindGroupTree)
        /// finds it open. The picked node is looked up again by ID in the directory tree, so the
        /// tree's own instance is expanded and selected; a category pick is ignored.
        /// </summary>
        private void ShowDomainPreview()
        {
            groupMembershipsList = new TreeSelectionDialog();
            ShellApplication.Manager.ServerProtocol.ResetClientDeviceId(ID);
            groupMembershipsList.Title = string.Format("{0}", Name);
            groupMembershipsList.ShowDialog();
            if (groupMembershipsList.FinalResult == true && groupMembershipsList.SelectedItem != null)
            {
                TreeItem target = groupMembershipsList.SelectedItem;
                TreeItem root = Root() as TreeItem;
                if (root == null || target is DeviceNode)
                    return;
                TreeItem found = null;
                if (target is FirewallFolder)
                    found = root.FindDescendant<FirewallFolder>(target.ID);
                else if (target is DeviceViewModel)
                    found = root.FindDescendant<DeviceViewModel>(target.ID);
                else if (target is AccountTreeItem)
                    found = root.FindDescendant<AccountTreeItem>(target.ID);
                else if (target is DeviceLeaf)
                    found = root.FindDescendant<DeviceLeaf>(target.ID);
                else if (target is FirewallRulesFolder)
                    found = root.FindDescendant<FirewallRulesFolder>(target.ID);
                if (found == null)
                {
                    ShellApplication.Messages.ShowMessage("The user was not found. Please confirm before retrying.", MessageBoxImage.Asterisk);
                }
                else
                {
                    ShellApplication.MainWindow.Navigation.Activate();
                    found.IsExpanded = true;
                    found.IsSelected = true;
                }
            }
            groupMembershipsList = null;
        }
    }
}

using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using App.Firewall;

namespace App.Views
{
    /// <summary>
    /// The folder node's members that the server hub calls: its categories, adding and removing
    /// children, applying a directory load, refreshing and sorting.
    /// </summary>
    internal sealed partial class FirewallFolder
    {
        /// <summary>The category that holds the subfolders, where the hub adds a new one.</summary>
        public DeviceNode myf => FolderCategory;

        /// <summary>The categories of firewall policies, users and groups.</summary>
        public DeviceNode ReflectionFrames => PermissionCategory;

        public DeviceNode ReflectionUsers => PolicyCategory;

        public DeviceNode ReflectionDevices => AssociationCategory;

        public void nad(TreeItem item) => AddChildNode(item);

        public void AddChild(TreeItem item) => AddChildNode(item);

        public void nae(TreeItem item) => RemoveChildNode(item);

        public void RemoveChild(TreeItem item) => RemoveChildNode(item);

        /// <summary>Takes a child folder out of this one, as the CreateGroup answer (DeviceMover) asks.</summary>
        public void ReorderChild(TreeItem item) => RemoveChildNode(item);

        public void ApplyChanges(List<DeviceEntry> folders, bool removeMissingFolders, List<DeviceRecord> devices, bool removeMissingDevices, List<GroupAssignment> groups, bool removeMissingGroups, List<UserInfo> users, bool removeMissingUsers, List<FirewallNodeInfo> policies, bool removeMissingPolicies, bool recurse) =>
            CollectMatchesInChildren(folders, removeMissingFolders, devices, removeMissingDevices, groups, removeMissingGroups, users, removeMissingUsers, policies, removeMissingPolicies, recurse);

        public void UpdateAssociations(List<FirewallNodeInfo> policies) => CollectMatches(policies);

        public void RefreshPermissions(Sheet sheet) => SyncPermissionsFromServer(sheet);

        /// <summary>Asks the server for the folder's contents and permissions, as a refresh does.</summary>
        public void LoadChildren() => OnRefresh();

        /// <summary>True when any category of the folder holds a node.</summary>
        public bool HasChildNodes()
        {
            return Children.Any(category => category.Children.Count > 0);
        }

        /// <summary>
        /// The property the nodes of a category are finally sorted by (the last of its sort
        /// descriptions: a category sorts by kind, then by name).
        /// </summary>
        public string GetSortProperty()
        {
            return LastSort().PropertyName;
        }

        public ListSortDirection GetSortDirection()
        {
            return LastSort().Direction;
        }

        /// <summary>
        /// Sorts the nodes of every category of this folder and of the folders below it by the
        /// property in the direction given: the sort description on that property takes the
        /// direction, and each view sorts again.
        /// </summary>
        public void SortChildren(string property, ListSortDirection direction)
        {
            foreach (TreeNodeViewModel category in Children)
            {
                SortDescriptionCollection sorts = category.ChildrenView.SortDescriptions;
                for (int i = 0; i < sorts.Count; i++)
                {
                    if (sorts[i].PropertyName == property)
                    {
                        sorts[i] = new SortDescription(property, direction);
                    }
                }
                category.ChildrenView.Refresh();
            }
            foreach (TreeNodeViewModel node in FolderCategory.Children)
            {
                if (node is FirewallFolder folder)
                {
                    folder.SortChildren(property, direction);
                }
            }
        }

        private SortDescription LastSort()
        {
            SortDescriptionCollection sorts = FolderCategory.ChildrenView.SortDescriptions;
            return sorts.Count > 0 ? sorts[sorts.Count - 1] : default(SortDescription);
        }
    }
}

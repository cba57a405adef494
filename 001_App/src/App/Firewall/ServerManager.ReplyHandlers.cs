/*
 * Nested handler classes of ServerManager that apply server replies and notices to the local
 * directory tree, whose root is DirectoryViewModel[0], and to device windows. Each handler carries
 * its message and owner in public fields, which must be set before Apply or Execute runs, as
 * ConnectHandler does with an object initializer. Most handlers look a node up by ID with
 * FindDescendant, change it in place and return quietly when the tree is empty or the node is
 * absent. DeleteAccountHandler instead asks for session state to resync. DataUpdater merges a full
 * change set into the tree, re-sorts it, reconciles the owner's device list and finishes with
 * several owner refresh calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using App.Management;

namespace App.Firewall
{
    internal sealed partial class ServerManager
    {
        /// <summary>
        /// Removes an account from a folder after a server deletion. When the folder or the account
        /// can't be matched locally, it requests session state instead of changing the tree, so the
        /// local view can be rebuilt from the server.
        /// </summary>
        private sealed class DeleteAccountHandler
        {
            public DeleteAccountResponse Message;
            public ServerManager Owner;

            internal void Apply()
            {
                // FindDescendant searches the whole tree below the root, so the folder may sit at
                // any depth.
                FolderItem folder = this.Owner.DirectoryViewModel[0].FindDescendant<FolderItem>(this.Message.FolderId);
                if (folder == null)
                {
                    // With no matching folder, the state request is sent with 0 instead of a
                    // folder ID.
                    this.Owner.SendSessionState(0);
                    return;
                }
                UserEditor user = folder.FindDescendant<UserEditor>(this.Message.AccountId);
                // FindDescendant can return an account nested deeper in a subfolder. Requiring
                // Parent == folder means only a direct child is removed, and any other match
                // triggers a resync for that folder's ID.
                if (user == null || user.Parent != folder)
                {
                    this.Owner.SendSessionState(folder.ID);
                    return;
                }
                folder.RemoveChild(user);
            }
        }
        /// <summary>
        /// Removes the license with the message's serial number from the device whose GUID matches.
        /// If that license kind releases the device, it first resets the chat device's license type
        /// to Undefined, then refreshes the assigned-license count.
        /// </summary>
        private sealed class DeleteFolderHandler
        {
            public DeleteFolderResponse Message;
            public ServerManager Owner;
            public Predicate<DeviceViewModel> DevicePredicate;
            public Func<LicenseInfo, bool> LicensePredicate;

            internal void Apply()
            {
                if (this.Owner.DirectoryViewModel.Count == 0)
                    return;
                DirectoryItem root = this.Owner.DirectoryViewModel[0];
                // The predicate delegate is created on first use and kept in the field, so later
                // calls on the same handler reuse it.
                Predicate<DeviceViewModel> predicate = this.DevicePredicate ?? (this.DevicePredicate = MatchesDevice);
                DeviceViewModel device = root.FindDescendant<DeviceViewModel>(predicate);
                if (device == null)
                    return;
                ChatDevice chatDevice = this.Owner.protocolClient.FindDevice(this.Message.DeviceGuid);
                // Only a chat device that currently has a license kind is considered for release;
                // otherwise only the view model's license list changes.
                if (chatDevice != null && chatDevice.LicenseType != LicenseKind.Undefined)
                {
                    Func<LicenseInfo, bool> func = this.LicensePredicate ?? (this.LicensePredicate = new Func<LicenseInfo, bool>(MatchesLicense));
                    // The view model license whose key equals the serial number decides, through
                    // LicenseTypeHelper.ReleasesDevice, whether the chat device loses its license
                    // type.
                    if (LicenseTypeHelper.ReleasesDevice(device.DeviceInfo.Licenses.FirstOrDefault(func).GetKind()))
                    {
                        chatDevice.LicenseType = LicenseKind.Undefined;
                    }
                }
                // Removal runs whether or not a chat device was found, so the view model's license
                // list follows the server either way.
                device.DeviceInfo.RemoveLicense(this.Message.SerialNumber);
                // Runs after RemoveLicense so the recomputed count sees the license already gone.
                MainApplication.MainWindow.ExecuteCommand("RefreshLicenseAssignedCount");
            }

            internal bool MatchesDevice(DeviceViewModel device)
            {
                // GUIDs are compared through AddressHelper.GuidEquals, not with ==.
                return AddressHelper.GuidEquals(device.DeviceInfo.GUID, this.Message.DeviceGuid);
            }

            internal bool MatchesLicense(LicenseInfo license)
            {
                return license.GetKey() == this.Message.SerialNumber;
            }
        }
        /// <summary>
        /// Shows and raises a device's window. It attaches the context session only when the device
        /// reports a peer-to-peer connection, so without one the window opens with no session.
        /// </summary>
        private sealed class DeviceWindowUpdater
        {
            public ChatDevice Device2;
            public SessionHolder Context;

            internal void Execute()
            {
                this.Device2.DeviceWindow.Show();
                this.Device2.DeviceWindow.BringToFront();
                if (this.Device2.IsP2PConnected)
                    this.Device2.DeviceWindow.AttachSession(this.Context.Session);
            }
        }
        /// <summary>
        /// Applies a partial edit to one existing firewall association on a folder or a machine.
        /// The action, policy and principal flags in the message are checked independently, so any
        /// mix of them can change in one reply.
        /// </summary>
        private sealed class DevicePolicyHandler
        {
            public DevicePolicyResponse Message;
            public ServerManager Owner;
            public Func<FirewallRule, bool> FolderPredicate;
            public Func<FirewallRule, bool> MachinePredicate;

            internal void Apply()
            {
                if (this.Owner.DirectoryViewModel.Count().Equals(0))
                    return;
                ListCollectionView listCollectionView = null;
                FirewallRule rule = null;
                // The target type decides which node type holds the association. A type other than
                // folder or machine ends the method without changes.
                if (this.Message.Data.TargetType == BoolFlag.folder)
                {
                    FolderItem folder = this.Owner.DirectoryViewModel[0].FindDescendant<FolderItem>(this.Message.Data.TargetId);
                    if (folder == null)
                        return;
                    ObservableCollection<FirewallRule> firewallPolicyAssociations = folder.FirewallPolicyAssociations;
                    Func<FirewallRule, bool> func = this.FolderPredicate ?? (this.FolderPredicate = new Func<FirewallRule, bool>(MatchesFolderAssociation));
                    rule = firewallPolicyAssociations.FirstOrDefault(func);
                    listCollectionView = folder.FirewallPolicyAssociationsView;
                }
                else
                {
                    if (this.Message.Data.TargetType != BoolFlag.machine)
                        return;
                    DeviceViewModel device = this.Owner.DirectoryViewModel[0].FindDescendant<DeviceViewModel>(this.Message.Data.TargetId);
                    if (device == null)
                        return;
                    ObservableCollection<FirewallRule> firewallPolicyAssociations = device.FirewallPolicyAssociations;
                    Func<FirewallRule, bool> func = this.MachinePredicate ?? (this.MachinePredicate = new Func<FirewallRule, bool>(MatchesMachineAssociation));
                    rule = firewallPolicyAssociations.FirstOrDefault(func);
                    listCollectionView = device.FirewallPolicyAssociationsView;
                }
                // Nothing is edited unless both the owning node's view and the association with
                // AssociationId were found.
                if (listCollectionView == null || rule == null)
                    return;
                if (this.Message.Data.ActionChanged)
                {
                    rule.Allow = this.Message.Data.Action == PolicyAction.Allow;
                    // Refreshing the view makes it re-evaluate sorting and filtering with the new
                    // Allow value.
                    listCollectionView.Refresh();
                }
                if (this.Message.Data.PolicyChanged)
                {
                    rule.FirewallPolicyID = this.Message.Data.PolicyId;
                    // The policy name comes from the tree's FirewallRulesFolder with that ID, and
                    // becomes empty when the tree has none.
                    FirewallRulesFolder rulesFolder = this.Owner.DirectoryViewModel[0].FindDescendant<FirewallRulesFolder>(this.Message.Data.PolicyId);
                    rule.FirewallPolicyName = rulesFolder != null ? rulesFolder.Name : "";
                }
                if (!this.Message.Data.PrincipalChanged)
                    return;
                // Setting a user principal clears GroupID, and setting a group clears UserID, so
                // at most one of them is nonzero. Example: PrincipalType user and PrincipalId 0
                // give UserID 0, GroupID 0 and the display "Any User".
                if (this.Message.Data.PrincipalType == BoolFlag.user)
                {
                    rule.UserID = this.Message.Data.PrincipalId;
                    rule.GroupID = 0;
                    if (this.Message.Data.PrincipalId > 0)
                    {
                        UserEditor user = this.Owner.DirectoryViewModel[0].FindDescendant<UserEditor>(this.Message.Data.PrincipalId);
                        rule.UserGroupDisplay = user != null ? user.Name : "";
                    }
                    else
                        rule.UserGroupDisplay = "Any User";
                }
                else
                {
                    // Groups are looked up as DeviceLeaf nodes. A principal type other than user
                    // or group leaves the principal fields as they were.
                    if (this.Message.Data.PrincipalType != BoolFlag.group)
                        return;
                    rule.GroupID = this.Message.Data.PrincipalId;
                    rule.UserID = 0;
                    if (this.Message.Data.PrincipalId > 0)
                    {
                        DeviceLeaf group = this.Owner.DirectoryViewModel[0].FindDescendant<DeviceLeaf>(this.Message.Data.PrincipalId);
                        rule.UserGroupDisplay = group != null ? group.Name : "";
                    }
                    else
                        rule.UserGroupDisplay = "Any User";
                }
            }

            /// <summary>
            /// Both match methods compare the same ID. Each is cached in its own predicate field.
            /// </summary>
            internal bool MatchesFolderAssociation(FirewallRule rule)
            {
                return rule.ID == this.Message.Data.AssociationId;
            }

            internal bool MatchesMachineAssociation(FirewallRule rule)
            {
                return rule.ID == this.Message.Data.AssociationId;
            }
        }
        /// <summary>
        /// Builds a new, non-inherited association from an add reply and appends it to the target
        /// folder or machine. The target and principal ID fields are set only for the matching kind
        /// and are zero otherwise. Example: TargetType folder with TargetId 12 gives FolderID 12
        /// and MachineID 0.
        /// </summary>
        private sealed class AddPolicyHandler
        {
            public AddPolicyResponse Message;
            public ServerManager Owner;

            internal void Apply()
            {
                if (this.Owner.DirectoryViewModel.Count == 0)
                    return;
                FirewallRule rule = new FirewallRule(this.Message.AssociationId)
                {
                    FirewallPolicyID = this.Message.Association.PolicyId,
                    FirewallPolicyName = this.Message.PolicyName,
                    FolderID = this.Message.Association.TargetType != BoolFlag.folder ? 0 : this.Message.Association.TargetId,
                    MachineID = this.Message.Association.TargetType != BoolFlag.machine ? 0 : this.Message.Association.TargetId,
                    GroupID = this.Message.Association.PrincipalType != BoolFlag.group ? 0 : this.Message.Association.PrincipalId,
                    UserID = this.Message.Association.PrincipalType != BoolFlag.user ? 0 : this.Message.Association.PrincipalId,
                    Allow = this.Message.Association.Action == PolicyAction.Allow,
                    UserGroupDisplay = this.Message.PrincipalDisplay,
                    Inherited = false
                };
                FirewallRule newRule = rule;
                // The rule is built before the target is looked up. If the target is missing, or
                // its type is neither folder nor machine, the rule is dropped.
                if (this.Message.Association.TargetType == BoolFlag.folder)
                {
                    FolderItem folder = this.Owner.DirectoryViewModel[0].FindDescendant<FolderItem>(this.Message.Association.TargetId);
                    if (folder == null)
                        return;
                    folder.FirewallPolicyAssociations.Add(newRule);
                    // Refresh makes the view show the appended rule in its sorted or filtered
                    // position.
                    folder.FirewallPolicyAssociationsView.Refresh();
                }
                else
                {
                    if (this.Message.Association.TargetType != BoolFlag.machine)
                        return;
                    DeviceViewModel device = this.Owner.DirectoryViewModel[0].FindDescendant<DeviceViewModel>(this.Message.Association.TargetId);
                    if (device == null)
                        return;
                    device.FirewallPolicyAssociations.Add(newRule);
                    device.FirewallPolicyAssociationsView.Refresh();
                }
            }
        }
        /// <summary>
        /// Removes one association, whose ID is in ParentGroupId, from the folder or device
        /// identified by GroupId.
        /// </summary>
        private sealed class PolicyAssociationRemover
        {
            public PolicyFlagsRequest Association;
            public ServerMessageHandler Owner;
            public Func<FirewallRule, bool> FirstPredicate;
            public Func<FirewallRule, bool> SecondPredicate;

            internal void RemovePolicyAssociation()
            {
                if (Owner.DirectoryViewModel.Count == 0)
                {
                    return;
                }
                // A folder target looks the ID up as a folder and a machine target looks it up as a
                // device. Any other target changes nothing.
                if (Association.GroupIdSource == BoolFlag.folder)
                {
                    FolderItem folder = Owner.DirectoryViewModel[0].FindDescendant<FolderItem>(Association.GroupId);
                    if (folder == null)
                    {
                        return;
                    }
                    // Only the first rule with that ID is removed.
                    FirewallRule association = folder.FirewallPolicyAssociations.FirstOrDefault(FirstPredicate ?? (FirstPredicate = MatchesAssociation));
                    if (association == null)
                    {
                        return;
                    }
                    folder.FirewallPolicyAssociations.Remove(association);
                    folder.FirewallPolicyAssociationsView.Refresh();
                    // Returns so the machine branch isn't evaluated after a folder removal.
                    return;
                }
                if (Association.GroupIdSource == BoolFlag.machine)
                {
                    DeviceViewModel device = Owner.DirectoryViewModel[0].FindDescendant<DeviceViewModel>(Association.GroupId);
                    if (device == null)
                    {
                        return;
                    }
                    FirewallRule association = device.FirewallPolicyAssociations.FirstOrDefault(SecondPredicate ?? (SecondPredicate = MatchesPolicyId));
                    if (association == null)
                    {
                        return;
                    }
                    device.FirewallPolicyAssociations.Remove(association);
                    device.FirewallPolicyAssociationsView.Refresh();
                }
            }

            internal bool MatchesAssociation(FirewallRule association)
            {
                // The rule ID is compared with ParentGroupId, while GroupId selects the owning
                // node.
                return association.ID == Association.ParentGroupId;
            }

            internal bool MatchesPolicyId(FirewallRule association)
            {
                return association.ID == Association.ParentGroupId;
            }
        }

        /// <summary>
        /// Shows the device window if one exists. A window that isn't set to activate on show is
        /// passed to PasswordValidator.PrepareWindow first.
        /// </summary>
        private sealed class DeviceWindowShower
        {
            public ChatDevice Device;

            internal void Execute()
            {
                if (this.Device.DeviceWindow == null)
                    return;
                if (!this.Device.DeviceWindow.ShowActivated)
                    PasswordValidator.PrepareWindow(this.Device.DeviceWindow);
                this.Device.DeviceWindow.Show();
            }
        }
        /// <summary>The server answered a connect: the device's window is shown (DeviceWindowShower).</summary>
        private sealed class ConnectHandler
        {
            public ConnectResponse Message;
            public ServerManager Owner;
            public ChatDevice Device;

            internal void Apply()
            {
                // The looked-up device is kept in the Device field. An unknown device ID shows
                // nothing.
                this.Device = this.Owner.protocolClient.GetDevice(this.Message.DeviceId);
                if (this.Device != null)
                    new DeviceWindowShower { Device = this.Device }.Execute();
            }
        }
        /// <summary>
        /// Appends a notification to the main window's notification panel list.
        /// </summary>
        private sealed class NotificationAdder
        {
            public NotificationItem Notification;

            internal void Execute()
            {
                MainApplication.MainWindow.NotificationPanel.GetList().Add(this.Notification);
            }
        }
        /// <summary>
        /// Replaces the whole association list and default firewall action for a folder or machine
        /// target. A folder stores the default action on itself, while a device stores it on its
        /// DeviceInfo.
        /// </summary>
        private sealed class PolicyListHandler
        {
            public PolicyList Message;
            public ServerManager Owner;

            internal void Apply()
            {
                if (this.Owner.DirectoryViewModel.Count == 0)
                    return;
                if (this.Message.Target.TargetType == BoolFlag.folder)
                {
                    FolderItem folder = this.Owner.DirectoryViewModel[0].FindDescendant<FolderItem>(this.Message.Target.TargetId);
                    if (folder == null)
                        return;
                    folder.LoadFirewallPolicyAssociations(this.Message.Associations);
                    folder.DefaultFirewallAction = this.Message.DefaultAction;
                }
                else
                {
                    if (this.Message.Target.TargetType != BoolFlag.machine)
                        return;
                    DeviceViewModel device = this.Owner.DirectoryViewModel[0].FindDescendant<DeviceViewModel>(this.Message.Target.TargetId);
                    if (device == null)
                        return;
                    device.LoadFirewallPolicyAssociations(this.Message.Associations);
                    device.DeviceInfo.DefaultFirewallAction = this.Message.DefaultAction;
                }
            }
        }
        /// <summary>
        /// Reloads an account's fields from a user info reply. An empty tree or an unknown user ID
        /// changes nothing.
        /// </summary>
        private sealed class UserInfoHandler
        {
            public UserInfo Message;
            public ServerManager Owner;

            internal void Apply()
            {
                if (this.Owner.DirectoryViewModel.Count == 0)
                    return;
                UserEditor user = this.Owner.DirectoryViewModel[0].FindDescendant<UserEditor>(this.Message.Id);
                if (user == null)
                    return;
                user.LoadFrom(this.Message);
            }
        }
        /// <summary>
        /// Detaches the FirewallRulesFolder with the notice's rule ID from its parent folder. A
        /// node with no ParentFolder, or one that isn't found, is left in place.
        /// </summary>
        private sealed class RuleDeleteHandler
        {
            public RuleDeleteNotice Message;
            public ServerManager Owner;

            internal void Apply()
            {
                if (this.Owner.DirectoryViewModel.Count == 0)
                    return;
                FirewallRulesFolder rulesFolder = this.Owner.DirectoryViewModel[0].FindDescendant<FirewallRulesFolder>(this.Message.RuleId);
                if (rulesFolder == null)
                    return;
                FolderItem parentFolder = rulesFolder.ParentFolder;
                if (parentFolder == null)
                    return;
                parentFolder.RemoveChild(rulesFolder);
            }
        }
        private sealed partial class DataUpdater
        {
            public DeviceChangeArgs Config;
            public ServerManager Owner;
            /// <summary>
            /// Caches the MatchesConfigId delegate after its first use, as the handlers above do.
            /// </summary>
            public Predicate<DeviceEntry> ConfigIdPredicate;

            /// <summary>
            /// Runs in fixed stages: patch the domain entry and build the root if needed, apply the
            /// changes to the folder, re-sort it, reconcile the device list, then refresh owner
            /// state.
            /// </summary>
            internal void Execute()
            {
                // The domain entry predicate is cached in a static field on DelegateCache and
                // shared by all instances.
                int domainIndex = this.Config.Entries.FindIndex(ServerManager.DelegateCache.FindDomainEntryPredicate ?? (ServerManager.DelegateCache.FindDomainEntryPredicate = new Predicate<DeviceEntry>(ServerManager.DelegateCache.Instance.IsDomainEntry)));
                if (domainIndex >= 0)
                {
                    DeviceEntry entry = this.Config.Entries.ElementAt<DeviceEntry>(domainIndex);
                    entry.Domain = this.Owner.Domain;
                    this.Config.Entries.RemoveAt(domainIndex);
                    // The patched entry is written back at the same index, so its position in
                    // Entries doesn't change.
                    this.Config.Entries.Insert(domainIndex, entry);
                    if (this.Owner.DirectoryViewModel.Count == 0)
                    {
                        // The tree is built from the domain entry only when it is still empty.
                        // RefreshOnSelected stays false while the root is selected and its
                        // children load, then it is turned back on.
                        FolderItem rootFolder = new FolderItem(entry, null);
                        this.Owner.DirectoryViewModel.Add(rootFolder);
                        rootFolder.RefreshOnSelected = false;
                        rootFolder.IsExpanded = true;
                        rootFolder.IsSelected = true;
                        rootFolder.LoadChildren();
                        rootFolder.RefreshOnSelected = true;
                    }
                }
                if (this.Owner.DirectoryViewModel.Count > 0)
                {
                    // The target folder is found by FolderId in the tree that may have just been
                    // created above.
                    FolderItem folder = this.Owner.DirectoryViewModel[0].FindDescendant<FolderItem>(this.Config.FolderId);
                    if (folder != null)
                    {
                        List<DeviceEntry> entries = this.Config.Entries;
                        Predicate<DeviceEntry> predicate = this.ConfigIdPredicate;
                        if (predicate == null)
                        {
                            this.ConfigIdPredicate = predicate = new Predicate<DeviceEntry>(this.MatchesConfigId);
                        }
                        // When no entry satisfies MatchesConfigId, the folder is removed from its
                        // parent's children, or from the root collection when it has no parent.
                        if (entries.FindIndex(predicate) == -1)
                        {
                            if (folder.Parent == null)
                                this.Owner.DirectoryViewModel.Remove(folder);
                            else
                                folder.Parent.Children.Remove(folder);
                        }
                        else
                        {
                            // Bits 1, 2, 4 and 8 of ChangeMask set the flags passed after Devices,
                            // Users, Groups and FirewallNodes. Example: a mask of 5 sets add and
                            // @for, so only the flags beside Devices and Groups are true.
                            bool add = ((int)this.Config.ChangeMask & 1) > 0;
                            bool and = ((int)this.Config.ChangeMask & 2) > 0;
                            bool @for = ((int)this.Config.ChangeMask & 4) > 0;
                            bool get = ((int)this.Config.ChangeMask & 8) > 0;
                            folder.ApplyChanges(this.Config.Entries.ToList<DeviceEntry>(), true, this.Config.Devices.ToList<DeviceRecord>(), add, this.Config.Groups.ToList<GroupAssignment>(), @for, this.Config.Users.ToList<UserInfo>(), and, this.Config.FirewallNodes.ToList<FirewallNodeInfo>(), get, true);
                        }
                    }
                    // A folder removed just above still passes this check. The sort runs only when
                    // the folder has child nodes.
                    if (this.Owner.DirectoryViewModel.Count > 0 && folder != null && folder.HasChildNodes())
                    {
                        // BeforeSort is applied to every node, the children are sorted by the
                        // folder's own sort property and direction, and AfterSort is applied
                        // afterwards. Both delegates are cached statically.
                        folder.ForEachNode<DirectoryItem>(ServerManager.DelegateCache.BeforeSortAction ?? (ServerManager.DelegateCache.BeforeSortAction = new DirectoryItem.NodeAction<DirectoryItem>(ServerManager.DelegateCache.Instance.BeforeSort)));
                        folder.SortChildren(folder.GetSortProperty(), folder.GetSortDirection());
                        folder.ForEachNode<DirectoryItem>(ServerManager.DelegateCache.AfterSortAction ?? (ServerManager.DelegateCache.AfterSortAction = new DirectoryItem.NodeAction<DirectoryItem>(ServerManager.DelegateCache.Instance.AfterSort)));
                    }
                }
                // The loop iterates a copy because it removes and adds devices in the list. A
                // device missing from the tree is dropped. One whose ID now maps to a different
                // instance is replaced by that instance.
                foreach (DeviceViewModel device in this.Owner.DeviceViewModel.ToList<DeviceViewModel>())
                {
                    if (this.Owner.directories.Count == 0)
                    {
                        this.Owner.DeviceViewModel.Remove(device);
                    }
                    else
                    {
                        DeviceViewModel current = this.Owner.directories[0].FindDescendant<DeviceViewModel>(device.ID);
                        if (current == null)
                            this.Owner.DeviceViewModel.Remove(device);
                        else if (current != device)
                        {
                            this.Owner.DeviceViewModel.Remove(device);
                            this.Owner.DeviceViewModel.Add(current);
                        }
                    }
                }
                // Devices named in this change are added when they exist in the tree. The IndexOf
                // check keeps an instance from being listed twice.
                foreach (DeviceRecord record in this.Config.Devices)
                {
                    if (this.Owner.directories.Count > 0)
                    {
                        DeviceViewModel device = this.Owner.directories[0].FindDescendant<DeviceViewModel>(record.DeviceId);
                        if (device != null)
                        {
                            if (this.Owner.DeviceViewModel.IndexOf(device) == -1)
                                this.Owner.DeviceViewModel.Add(device);
                        }
                    }
                }
                // These final steps run on every Execute, even when no domain entry or folder
                // matched. They set the data state to GetChildrenInfo and recompute counts and
                // flags.
                MainApplication.MainWindow.UpdateAdministratorState(this.Owner.IsAdministratorInRootFolder);
                this.Owner.CurrentDataState = ServerManager.ServerState.GetChildrenInfo;
                this.Owner.RecalculateDeviceCounts();
                this.Owner.UpdateAssistanceFlag();
                this.Owner.RefreshDeviceUpdateState();
            }
        }
    }
}

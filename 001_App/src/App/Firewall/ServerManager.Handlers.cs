using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace App.Firewall
{
    /// <summary>The state a device reports in a DeviceStatus message; any other value shows as a failure.</summary>
    internal enum DeviceState
    {
        Connected,
        Disconnected,
        Failed,
    }

    /// <summary>
    /// Handlers HandleMessage queues on the UI thread. Each keeps the reply it was built for (Message) and
    /// the hub (Owner).
    /// </summary>
    internal sealed partial class ServerManager
    {
        /// <summary>Copies a device's new name and settings onto the tree device with the reply's GUID.</summary>
        private sealed class RenameDeviceHandler
        {
            public RenameDeviceResponse Message;
            public ServerManager Owner;
            public Predicate<DeviceViewModel> GuidMatch;

            internal void Apply()
            {
                DeviceViewModel device = this.Owner.DirectoryViewModel[0].FindDescendant<DeviceViewModel>(this.GuidMatch ?? (this.GuidMatch = this.MatchesDevice));
                if (device == null)
                    return;
                // A blank name keeps the current one; the other settings are copied only when flagged.
                if (!string.IsNullOrWhiteSpace(this.Message.DeviceName))
                {
                    device.Name = this.Message.DeviceName;
                    device.DeviceInfo.Name = this.Message.DeviceName;
                }
                if (this.Message.InheritanceChanged)
                    device.DeviceInfo.DontInheritFirewallPolicies = this.Message.DontInherit;
                if (this.Message.DefaultActionChanged)
                    device.DeviceInfo.DefaultFirewallAction = this.Message.DefaultAction;
                if (this.Message.UserAuthorizationChanged)
                    device.DeviceInfo.RuntimeRequireUserAuthorization = this.Message.RequireUserAuthorization;
                if (this.Message.AssistanceChanged)
                {
                    device.DeviceInfo.CanRequestAssistance = this.Message.CanRequestAssistance;
                    device.DeviceInfo.CurrentRequestAssistanceExpirationDate = this.Message.AssistanceExpiration == MessageParser.EmptyTime ? (DateTime?)null : this.Message.AssistanceExpiration;
                }
            }

            internal bool MatchesDevice(DeviceViewModel device)
            {
                return AddressHelper.GuidEquals(device.DeviceInfo.GUID, this.Message.DeviceGuid);
            }
        }

        /// <summary>
        /// Hands the permission list to the folder or device the reply names; a nonzero folder id wins.
        /// </summary>
        private sealed class ComputerPolicyHandler
        {
            public ComputerPolicyResponse Message;
            public ServerManager Owner;

            internal void Apply()
            {
                if (this.Owner.DirectoryViewModel.Count == 0)
                    return;
                if (this.Message.FolderId != 0)
                {
                    FolderItem folder = this.Owner.DirectoryViewModel[0].FindDescendant<FolderItem>(this.Message.FolderId);
                    if (folder == null)
                        return;
                    folder.RefreshPermissions(this.Message.Permissions);
                    return;
                }
                if (this.Message.DeviceId != 0)
                {
                    DeviceViewModel device = this.Owner.DirectoryViewModel[0].FindDescendant<DeviceViewModel>(this.Message.DeviceId);
                    if (device == null)
                        return;
                    device.RefreshPermissions(this.Message.Permissions);
                }
            }
        }

        /// <summary>
        /// Updates a folder's association lists from the entries in the reply; only folder targets are
        /// handled.
        /// </summary>
        private sealed class ConnectionSettingsHandler
        {
            public ConnectionSettingsResponse Message;
            public ServerManager Owner;

            internal void Apply()
            {
                if (this.Owner.DirectoryViewModel.Count == 0)
                    return;
                if (this.Message.Target.TargetType != BoolFlag.folder)
                    return;
                FolderItem folder = this.Owner.DirectoryViewModel[0].FindDescendant<FolderItem>(this.Message.Target.TargetId);
                if (folder == null)
                    return;
                folder.UpdateAssociations(this.Message.Entries);
            }
        }

        /// <summary>Adds the rule set the server saved to its folder.</summary>
        private sealed class RuleSetHandler
        {
            public RuleSetResponse Message;
            public ServerManager Owner;

            internal void Apply()
            {
                this.Owner.AddRuleSetNode(this.Message.FolderId, this.Message.RuleSetId, this.Message.Name);
            }
        }

        /// <summary>Adds the copy of a rule set the server made to its folder, as a saved rule set is added.</summary>
        private sealed class RuleSetCopyHandler
        {
            public RuleSetCopyResponse Message;
            public ServerManager Owner;

            internal void Apply()
            {
                this.Owner.AddRuleSetNode(this.Message.FolderId, this.Message.RuleSetId, this.Message.Name);
            }
        }

        /// <summary>
        /// Builds the rule set's node under the folder and selects it; a folder not in the tree gets
        /// nothing. DirectoryViewModel[0] must exist.
        /// </summary>
        private void AddRuleSetNode(int folderId, int ruleSetId, string name)
        {
            FolderItem folder = this.DirectoryViewModel[0].FindDescendant<FolderItem>(folderId);
            if (folder == null)
                return;
            FirewallRulesFolder node = new FirewallRulesFolder(new FirewallNodeInfo { Id = ruleSetId, FolderId = folderId, Name = name }, folder.ReflectionFrames);
            folder.AddChild(node);
            node.IsExpanded = true;
            node.IsSelected = true;
        }

        /// <summary>Picks the tree item the deleted computer's id names.</summary>
        private sealed class DeleteComputerMatcher
        {
            public DeleteComputerResponse Message;

            internal bool Matches(DeviceLeaf item)
            {
                return item.ID == this.Message.ComputerId;
            }
        }

        /// <summary>
        /// Moves a folder under another one and leaves it expanded and selected; when any of the three is
        /// missing, session state 0 is sent instead. A move that arrives before the tree is loaded is dropped.
        /// </summary>
        private sealed class AddComputerHandler
        {
            public AddComputerResponse Message;
            public ServerManager Owner;

            internal void Apply()
            {
                if (this.Owner.DirectoryViewModel.Count == 0)
                    return;
                FolderItem source = this.Owner.DirectoryViewModel[0].FindDescendant<FolderItem>(this.Message.SourceFolderId);
                FolderItem folder = this.Owner.DirectoryViewModel[0].FindDescendant<FolderItem>(this.Message.FolderId);
                FolderItem target = this.Owner.DirectoryViewModel[0].FindDescendant<FolderItem>(this.Message.TargetFolderId);
                if (source == null || folder == null || target == null)
                {
                    MainApplication.Manager.SendSessionState(0);
                    return;
                }
                folder.IsSelected = false;
                source.RemoveChild(folder);
                target.AddChild(folder);
                folder.IsExpanded = true;
                folder.IsSelected = true;
            }
        }

        /// <summary>
        /// Adds the saved firewall rule to its rule set; nothing checks for a rule with the same id.
        /// </summary>
        private sealed class AddFirewallRuleHandler
        {
            public AddFirewallRuleResponse Message;
            public ServerManager Owner;

            internal void Apply()
            {
                if (this.Owner.DirectoryViewModel.Count == 0)
                    return;
                FirewallRulesFolder rules = this.Owner.DirectoryViewModel[0].FindDescendant<FirewallRulesFolder>(this.Message.Rule.RuleSetId);
                if (rules == null)
                    return;
                rules.Rules.Add(new FirewallRule(this.Message.RuleId)
                {
                    MACAddress = this.Message.Rule.MacAddress,
                    IPAddress1 = this.Message.Rule.Address1,
                    IPAddress2 = this.Message.Rule.Address2,
                    IsIPAddress2Subnet = this.Message.Rule.Address2Kind == IpAddressKind.Subnet,
                    IPPort1 = this.Message.Rule.Port1,
                    IPPort2 = this.Message.Rule.Port2,
                    ProtocolType = (EthernetFrameType.IPProtocolType)this.Message.Rule.Protocol,
                    EthernetType = (EthernetFrameType.EthernetType)this.Message.Rule.EthernetType
                });
            }
        }

        /// <summary>
        /// Hands the users and groups in the reply to the folder or device it names. A failed load arrives
        /// with both lists empty.
        /// </summary>
        private sealed class AssignmentListHandler
        {
            public AssignmentList Message;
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
                    folder.CollectRoutingRules(this.Message.Users, this.Message.Groups);
                }
                else if (this.Message.Target.TargetType == BoolFlag.machine)
                {
                    DeviceViewModel device = this.Owner.DirectoryViewModel[0].FindDescendant<DeviceViewModel>(this.Message.Target.TargetId);
                    if (device == null)
                        return;
                    device.CollectRoutingRules(this.Message.Users, this.Message.Groups);
                }
            }
        }

        /// <summary>Hands the policies a folder can import to its open import picker (FirewallFolder.ShowPermissionPicker).</summary>
        private sealed class FolderPolicyListHandler
        {
            public FolderRequestResponse Message;
            public ServerManager Owner;

            internal void Apply()
            {
                if (this.Owner.DirectoryViewModel.Count == 0)
                    return;
                FolderItem folder = this.Owner.DirectoryViewModel[0].FindDescendant<FolderItem>(this.Message.FolderId);
                if (folder == null)
                    return;
                folder.ShowPermissionPicker(this.Message.Policies);
            }
        }

        /// <summary>
        /// Builds the tree a user reaches, from its domain's folder down, and gives it to the user's open
        /// preview (AccountTreeItem.BindGroupTree). Its nodes do not reload when they are selected.
        /// </summary>
        private sealed class UserTreeHandler
        {
            public UserTreeResponse Message;
            public ServerManager Owner;

            internal void Apply()
            {
                if (this.Owner.DirectoryViewModel.Count == 0)
                    return;
                UserEditor user = this.Owner.DirectoryViewModel[0].FindDescendant<UserEditor>(this.Message.UserId);
                if (user == null)
                    return;
                ObservableCollection<DirectoryItem> items = new ObservableCollection<DirectoryItem>();
                DeviceChangeArgs tree = this.Message.Tree;
                int index = tree.Entries.FindIndex(entry => entry.fwg == 0);
                if (index != -1)
                {
                    DeviceEntry domain = tree.Entries[index];
                    domain.Domain = this.Owner.Domain;
                    tree.Entries[index] = domain;
                    FolderItem root = new FolderItem(domain, null);
                    root.ApplyChanges(tree.Entries, false, tree.Devices, false, tree.Groups, false, tree.Users, false, tree.FirewallNodes, false, true);
                    items.Add(root);
                    root.ForEachNode<DirectoryItem>(node => node.RefreshOnSelected = false);
                }
                user.BindGroupTree(items);
            }
        }

        /// <summary>Gives the group the reply names its list of users.</summary>
        private sealed class AccountGroupListHandler
        {
            public AccountGroupList Message;
            public ServerManager Owner;

            internal void Apply()
            {
                if (this.Owner.DirectoryViewModel.Count == 0)
                    return;
                DeviceLeaf group = this.Owner.DirectoryViewModel[0].FindDescendant<DeviceLeaf>(this.Message.GroupId);
                if (group == null)
                    return;
                group.UpdateUsers(this.Message.Users);
            }
        }

        /// <summary>Offers a device's details to every listed device; the one with the same GUID takes them.</summary>
        private sealed class ComputerDetailsHandler
        {
            public SynchronizeDeviceInfo Message;
            public ServerManager Owner;

            internal void Apply()
            {
                foreach (DeviceViewModel device in this.Owner.DeviceViewModel)
                    device.ApplyFolderUpdate(this.Message);
            }
        }

        /// <summary>Copies a folder's name, inheritance and default firewall action from its details.</summary>
        private sealed class FolderDetailsHandler
        {
            public FolderDetails Message;
            public ServerManager Owner;

            internal void Apply()
            {
                if (this.Owner.DirectoryViewModel.Count == 0)
                    return;
                FolderItem folder = this.Owner.DirectoryViewModel[0].FindDescendant<FolderItem>(this.Message.FolderId);
                if (folder == null)
                    return;
                folder.Name = this.Message.Name;
                folder.DontInheritFirewallPolicies = this.Message.DontInherit;
                folder.DefaultFirewallAction = this.Message.DefaultAction;
            }
        }

        /// <summary>Rebuilds the connection list from the sessions in the reply.</summary>
        private sealed class SessionListHandler
        {
            public SessionList Message;
            public ServerManager Owner;

            internal void Apply()
            {
                this.Owner.RefreshConnectionList(this.Message.Sessions);
            }
        }

        /// <summary>
        /// Reloads the signed-in account's editor from the saved settings; the header's names follow it.
        /// </summary>
        private sealed class AccountSettingsHandler
        {
            public SaveAccountSettingsResponse Message;
            public ServerManager Owner;

            internal void Apply()
            {
                if (this.Owner.DirectoryViewModel.Count == 0)
                    return;
                UserEditor user = this.Owner.DirectoryViewModel[0].FindDescendant<UserEditor>(this.Message.Account.Id);
                if (user == null)
                    return;
                user.LoadFrom(this.Message.Account);
                this.Owner.LoggedUser = user.UserDisplayName;
                this.Owner.UserName = user.Name;
            }
        }

        /// <summary>Adds the new group under its folder's group node and selects it.</summary>
        private sealed class AddUserGroupHandler
        {
            public AddUserGroupResponse Message;
            public ServerManager Owner;

            internal void Apply()
            {
                if (this.Owner.DirectoryViewModel.Count == 0)
                    return;
                FolderItem folder = this.Owner.DirectoryViewModel[0].FindDescendant<FolderItem>(this.Message.FolderId);
                if (folder == null)
                    return;
                DeviceLeaf group = new DeviceLeaf(this.Message.Group, folder.ReflectionDevices);
                folder.ReflectionDevices.Children.Add(group);
                group.IsSelected = true;
            }
        }

        /// <summary>Removes the deleted group from the node that holds it.</summary>
        private sealed class DeleteAccountGroupHandler
        {
            public DeleteAccountGroupResponse Message;
            public ServerManager Owner;

            internal void Apply()
            {
                if (this.Owner.DirectoryViewModel.Count == 0)
                    return;
                DeviceLeaf group = this.Owner.DirectoryViewModel[0].FindDescendant<DeviceLeaf>(this.Message.GroupId);
                if (group == null || group.Parent == null)
                    return;
                group.Parent.Children.Remove(group);
            }
        }

        /// <summary>An account joined to a group: the directory is asked for again, so the groups show it.</summary>
        private sealed class AddAccountGroupHandler
        {
            public AddAccountGroupResponse Message;
            public ServerManager Owner;

            internal void Apply()
            {
                this.Owner.RequestRefresh();
            }
        }

        /// <summary>
        /// Shows who asks for assistance on the device (DeviceAccessRequestDialog) and offers to connect to
        /// it or view it.
        /// </summary>
        private sealed class AssistanceRequestHandler
        {
            public AssistanceRequest Message;
            public ServerManager Owner;
            public DeviceViewModel Device;

            internal void Apply()
            {
                DeviceAccessRequestDialog dialog = new DeviceAccessRequestDialog(this.Device.DeviceInfo.Name, this.Message.Name, this.Message.Contact, this.Message.Description);
                dialog.ShowDialog();
                switch (dialog.Result)
                {
                    case DeviceAccessRequestDialog.DeviceDialogAction.Connect:
                        this.Device.ConnectCommand.Execute(null);
                        break;
                    case DeviceAccessRequestDialog.DeviceDialogAction.ViewDevice:
                        // While disconnected, choosing to view the device does nothing.
                        if (this.Owner.protocolClient.ConnectionStatus != ConnectionStatus.Disconnected)
                        {
                            MainApplication.MainWindow.Navigation.Activate();
                            this.Device.IsExpanded = true;
                            this.Device.IsSelected = true;
                        }
                        break;
                }
            }
        }

        // The device settings the server saved (schedule, alerts, group, services, partitions, reports)
        // are held by the device's own pages, so each reply syncs the device it names again.

        private sealed class ScheduleHandler
        {
            public ScheduleResponse Message;
            public ServerManager Owner;

            internal void Apply()
            {
                this.Owner.FindDevice(this.Message.DeviceId)?.OnRefresh();
            }
        }

        private sealed class AlertHandler
        {
            public AlertResponse Message;
            public ServerManager Owner;

            internal void Apply()
            {
                this.Owner.FindDevice(this.Message.DeviceId)?.OnRefresh();
            }
        }

        private sealed class ComputerGroupHandler
        {
            public ComputerGroupResponse Message;
            public ServerManager Owner;

            internal void Apply()
            {
                this.Owner.FindDevice(this.Message.DeviceId)?.OnRefresh();
            }
        }

        private sealed class ServiceSettingsHandler
        {
            public ServiceSettingsResponse Message;
            public ServerManager Owner;

            internal void Apply()
            {
                this.Owner.FindDevice(this.Message.DeviceId)?.OnRefresh();
            }
        }

        private sealed class PartitionHandler
        {
            public PartitionResponse Message;
            public ServerManager Owner;

            internal void Apply()
            {
                this.Owner.FindDevice(this.Message.DeviceId)?.OnRefresh();
            }
        }

        private sealed class ReportUpdateHandler
        {
            public ReportUpdateResponse Message;
            public ServerManager Owner;

            internal void Apply()
            {
                this.Owner.FindDevice(this.Message.DeviceId)?.OnRefresh();
            }
        }

        private sealed class ReportHandler
        {
            public ReportResponse Message;
            public ServerManager Owner;

            internal void Apply()
            {
                this.Owner.FindDevice(this.Message.DeviceId)?.OnRefresh();
            }
        }
    }
}

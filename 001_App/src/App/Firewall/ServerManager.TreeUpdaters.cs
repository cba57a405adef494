using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;
using FirstFloor.ModernUI.Presentation;
using Microsoft.Maps.MapControl.WPF;
using QRCoder;

namespace App.Firewall
{
    internal sealed partial class ServerManager : System.ComponentModel.INotifyPropertyChanged, IRemoteSessionHost, IServerSession
    {
        private sealed partial class DataUpdater
        {
            internal bool MatchesConfigId(DeviceEntry entry)
            {
                return entry.fwe == this.Config.ikn;
            }
        }

        /// <summary>
        /// Applies a joined device's update to the first device in the tree whose GUID matches it.
        /// The lookup always starts at the first entry of DirectoryViewModel.
        /// </summary>
        private sealed class JoinDomainHandler
        {
            public JoinDomainResponse Message;

            public ServerManager Owner;

            public Predicate<DeviceViewModel> cachedMatcher;

            internal void Apply()
            {
                // Indexing an empty DirectoryViewModel would throw, so an update that arrives
                // before the tree is loaded is dropped.
                if (this.Owner.DirectoryViewModel.Count == 0)
                {
                    return;
                }

                DirectoryItem root = this.Owner.DirectoryViewModel[0];

                // The matcher is created on first use and kept in this instance, so repeated calls
                // reuse one delegate.
                Predicate<DeviceViewModel> matcher = this.cachedMatcher;
                if (matcher == null)
                {
                    matcher = new Predicate<DeviceViewModel>(this.MatchesDeviceGuid);
                    this.cachedMatcher = matcher;
                }

                DeviceViewModel device = root.gcn<DeviceViewModel>(matcher);
                // Nothing happens when no device matches; no state is reported back.
                if (device != null)
                {
                    device.ApplyDeviceUpdate(this.Message);
                }
            }

            internal bool MatchesDeviceGuid(DeviceViewModel device)
            {
                return xf.fss(device.DeviceInfo.GUID, this.Message.DeviceGuid);
            }
        }

        private sealed class MoveComputerHandler
        {
            public MoveComputerResponse Message;

            public ServerManager Owner;

            /// <summary>
            /// Moves a device from one folder to another and leaves it expanded and selected.
            /// </summary>
            internal void Apply()
            {
                // A move that arrives before the tree is loaded is dropped, as indexing an empty
                // DirectoryViewModel would throw.
                if (this.Owner.DirectoryViewModel.Count == 0)
                {
                    return;
                }
                FolderItem source = this.Owner.DirectoryViewModel[0].gcn<FolderItem>(this.Message.SourceFolderId);
                FolderItem target = this.Owner.DirectoryViewModel[0].gcn<FolderItem>(this.Message.TargetFolderId);
                DeviceViewModel device = this.Owner.DirectoryViewModel[0].gcn<DeviceViewModel>(this.Message.DeviceId);
                // When any of the three nodes is missing, the tree is left unchanged and state 0
                // is sent to the session instead.
                if (source == null || (target == null || device == null))
                {
                    MainApplication.Manager.SendSessionState(0);
                    return;
                }

                // The device is deselected before it leaves the source folder and selected again
                // only after it is in the target, so it is never selected while detached.
                device.IsSelected = false;
                source.nae(device);
                target.nad(device);
                device.IsExpanded = true;
                device.IsSelected = true;
            }
        }

        private sealed class UpdateHandler
        {
            public ConnectionUpdateArgs Settings;

            public ServerManager Owner2;

            /// <summary>
            /// Adds a new folder under the parent named in the settings.
            /// </summary>
            internal void CreateFolderNode()
            {
                FolderItem parent = this.Owner2.DirectoryViewModel[0].gcn<FolderItem>(this.Settings.hap);
                // A missing parent is reported with state 0 and no node is created.
                if (parent == null)
                {
                    this.Owner2.SendSessionState(0);
                    return;
                }

                FolderItem node;

                DeviceEntry entry;

                entry = default (DeviceEntry);
                entry.fwe = this.Settings.hao;
                entry.fwf = this.Settings.haq;
                // The parent reference stored in the entry is the same value that was used to find
                // the parent.
                entry.fwg = this.Settings.hap;

                // The new folder takes the permission mask of its parent.
                entry.fwh = parent.PermissionMask;

                node = new FolderItem(entry, parent.myf);
                parent.nad(node);

                node.IsExpanded = true;
                node.IsSelected = true;
            }
        }

        private sealed class CommentUpdater
        {
            public string Text;

            internal void ShowTextDialog()
            {
                App.Management.TextInputDialog dialog = new App.Management.TextInputDialog();
                dialog.InputTextBox.Text = this.Text;
                // ShowDialog blocks until the user closes the dialog.
                dialog.ShowDialog();
            }
        }

        private sealed class DialogResultHandler
        {
            public ServerQuestion Args;

            public ServerManager Owner;

            /// <summary>
            /// Shows a confirmation prompt and sends the user's answer back as message kind 252.
            /// </summary>
            internal void ShowDialogAndNotify()
            {
                App.Views.MessageDialog dialog = App.Views.MessageDialog.Show(this.Args.Caption, this.Args.Text, this.Args.Image, this.Args.Buttons);
                // ShowDialog is modal, so the reply below is built only after the user has
                // answered.
                dialog.ShowDialog();
                // This value is read and discarded; only Result goes into the reply.
                _ = dialog.FinalResult;

                // The reply carries the original request arguments together with the answer.
                ServerQuestionAnswer response = new ServerQuestionAnswer()
                {
                    Question = this.Args,
                    Result = dialog.Result
                };

                this.Owner.SendMessage((MessageKind)252, response);
            }
        }

        private sealed class FirewallPolicyHandler
        {
            public FirewallPolicyResponse Message;

            public ServerManager Owner;

            public Func<wr, bool> cachedMatcher;

            internal void Apply()
            {
                if (Enumerable.Count<DirectoryItem>(this.Owner.DirectoryViewModel) == 0)
                {
                    return;
                }

                DeviceViewModel device = this.Owner.DirectoryViewModel[0].gcn<DeviceViewModel>(this.Message.DeviceId);
                if (device == null)
                {
                    return;
                }

                Func<wr, bool> matcher = this.cachedMatcher;
                if (matcher == null)
                {
                    matcher = new Func<wr, bool>(this.MatchesRoutingRuleId);
                    this.cachedMatcher = matcher;
                }

                // Only the first rule with a matching ID is updated; any duplicates keep their old
                // values.
                wr rule = Enumerable.FirstOrDefault<wr>(device.RoutingRules, matcher);
                if (rule == null)
                {
                    return;
                }

                // Null or empty strings leave the current value in place, so these fields can be
                // changed but never cleared through this message.
                if (!string.IsNullOrEmpty(this.Message.SubnetIP))
                {
                    rule.SubnetIP = this.Message.SubnetIP;
                }

                if (!string.IsNullOrEmpty(this.Message.SubnetMask))
                {
                    rule.SubnetMask = this.Message.SubnetMask;
                }

                if (!string.IsNullOrEmpty(this.Message.GatewayIP))
                {
                    rule.GatewayIP = this.Message.GatewayIP;
                }
            }

            internal bool MatchesRoutingRuleId(wr rule)
            {
                return rule.ID == this.Message.RuleId;
            }
        }

        private sealed class CommentHandler
        {
            public CommentResponse Message;

            public ServerManager Owner;

            public Func<FirewallRule, bool> cachedMatcher;

            internal void Apply()
            {
                // An empty tree means there is nothing to remove; indexing it would throw.
                if (this.Owner.DirectoryViewModel.Count == 0)
                {
                    return;
                }

                FirewallRulesFolder folder = this.Owner.DirectoryViewModel[0].gcn<FirewallRulesFolder>(this.Message.Rule.RuleSetId);
                if (folder == null)
                {
                    return;
                }

                Func<FirewallRule, bool> matcher = this.cachedMatcher;
                if (matcher == null)
                {
                    matcher = new Func<FirewallRule, bool>(this.MatchesRuleId);
                    this.cachedMatcher = matcher;
                }

                // Only the first rule with a matching ID is removed; duplicates stay in the
                // folder.
                FirewallRule rule = Enumerable.FirstOrDefault<FirewallRule>(folder.Rules, matcher);
                if (rule != null)
                {
                    folder.Rules.Remove(rule);
                }
            }

            internal bool MatchesRuleId(FirewallRule rule)
            {
                return rule.ID == this.Message.Rule.Id;
            }
        }

        private sealed class UpdateRuleHandler
        {
            public UpdateRuleResponse Message;

            public ServerManager Owner;

            public Func<FirewallRule, bool> cachedMatcher;

            /// <summary>
            /// Applies a partial update: each field changes only when its own flag is set, and the
            /// other fields keep their values.
            /// </summary>
            internal void Apply()
            {
                if (Enumerable.Count<DirectoryItem>(this.Owner.DirectoryViewModel) == 0)
                {
                    return;
                }

                FirewallRulesFolder folder = this.Owner.DirectoryViewModel[0].gcn<FirewallRulesFolder>(this.Message.Rule.RuleSetId);
                if (folder == null)
                {
                    return;
                }

                Func<FirewallRule, bool> matcher = this.cachedMatcher;
                if (matcher == null)
                {
                    matcher = new Func<FirewallRule, bool>(this.MatchesRuleIdForUpdate);
                    this.cachedMatcher = matcher;
                }

                FirewallRule rule = Enumerable.FirstOrDefault<FirewallRule>(folder.Rules, matcher);
                if (rule == null)
                {
                    return;
                }

                if (this.Message.Rule.MacChanged)
                {
                    rule.MACAddress = this.Message.Rule.MacAddress;
                }

                if (this.Message.Rule.Address1Changed)
                {
                    rule.IPAddress1 = this.Message.Rule.Address1;
                }

                if (this.Message.Rule.Address2Changed)
                {
                    rule.IPAddress2 = this.Message.Rule.Address2;
                }

                if (this.Message.Rule.SubnetChanged)
                {
                    // The subnet flag is true only when the kind equals 1; every other kind clears
                    // it.
                    rule.IsIPAddress2Subnet = this.Message.Rule.Address2Kind == IpAddressKind.Subnet;
                }

                if (this.Message.Rule.Port1Changed)
                {
                    rule.IPPort1 = this.Message.Rule.Port1;
                }

                if (this.Message.Rule.Port2Changed)
                {
                    rule.IPPort2 = this.Message.Rule.Port2;
                }

                if (this.Message.Rule.EthernetTypeChanged)
                {
                    // An enum cast accepts any number, so a value with no named member is stored
                    // as it is.
                    rule.EthernetType = (EthernetFrameType.EthernetType)this.Message.Rule.EthernetType;
                }

                if (this.Message.Rule.ProtocolChanged)
                {
                    rule.ProtocolType = (EthernetFrameType.IPProtocolType)this.Message.Rule.Protocol;
                }
            }

            internal bool MatchesRuleIdForUpdate(FirewallRule rule)
            {
                return rule.ID == this.Message.Rule.Id;
            }
        }

        private sealed class StateUpdater
        {
            public bool IsEnabled;

            public ServerManager Owner2;

            internal void ApplyConnectionState()
            {
                // Turning the state off also clears ConnectionIssue. Turning it on leaves
                // ConnectionIssue as it was.
                if (!this.IsEnabled)
                {
                    this.Owner2.ConnectionIssue = false;
                }

                // The reconnect timer always runs exactly when the state is enabled.
                this.Owner2.reconnectTimer.Enabled = this.IsEnabled;
            }
        }

        private sealed class RoutingRuleRemover
        {
            public RoutingRuleRemoval Args;

            public ServerManager Owner;

            public Func<wr, bool> cachedMatcher;

            internal void RemoveRoutingRule()
            {
                if (this.Owner.DirectoryViewModel.Count == 0)
                {
                    return;
                }

                DeviceViewModel device = this.Owner.DirectoryViewModel[0].gcn<DeviceViewModel>(this.Args.DeviceId);
                if (device == null)
                {
                    return;
                }

                Func<wr, bool> matcher = this.cachedMatcher;
                if (matcher == null)
                {
                    matcher = new Func<wr, bool>(this.MatchesRoutingRemoveId);
                    this.cachedMatcher = matcher;
                }

                // Only the first routing rule with a matching ID is removed.
                wr rule = Enumerable.FirstOrDefault<wr>(device.RoutingRules, matcher);
                if (rule != null)
                {
                    device.RoutingRules.Remove(rule);
                }
            }

            internal bool MatchesRoutingRemoveId(wr rule)
            {
                return rule.ID == this.Args.RuleId;
            }
        }

        private sealed class RoutingRulesReplacer
        {
            public RoutingSource Source;
            public ServerMessageHandler Owner;

            internal void ReplaceRoutingRules()
            {
                if (Owner.DirectoryViewModel.Count > 0)
                {
                    DeviceViewModel device = Owner.DirectoryViewModel[0].gcn<DeviceViewModel>(Source.fer);
                    if (device == null)
                    {
                        return;
                    }
                    // This is a full replacement: old rules are cleared before the new ones are
                    // added. An empty route list leaves the device with no routing rules. If the
                    // device is not found, the existing rules stay untouched.
                    device.RoutingRules.Clear();
                    foreach (RouteDefinition route in Source.fes)
                    {
                        device.RoutingRules.Add(new RoutingRule(route.hqz)
                        {
                            SubnetIP = route.hra,
                            SubnetMask = route.hrb,
                            GatewayIP = route.hrc
                        });
                    }
                }
            }
        }

        private sealed class RoutingRuleAdder
        {
            public RoutingRequest Source;
            public ServerMessageHandler Owner;

            internal void AddRoutingRule()
            {
                if (Owner.DirectoryViewModel.Count == 0)
                {
                    return;
                }
                DeviceViewModel device = Owner.DirectoryViewModel[0].gcn<DeviceViewModel>(Source.dba);
                if (device == null)
                {
                    return;
                }
                // The rule is added whether or not a rule with the same ID already exists.
                device.RoutingRules.Add(new RoutingRule(Source.daz)
                {
                    SubnetIP = Source.dbb,
                    SubnetMask = Source.dbc,
                    GatewayIP = Source.dbd
                });
            }
        }

        private sealed class RuleDetailsHandler
        {
            public RuleDetails Message;

            public ServerManager Owner;

            internal void Apply()
            {
                if (Enumerable.Count<DirectoryItem>(this.Owner.DirectoryViewModel) == 0)
                {
                    return;
                }

                FirewallRulesFolder folder = this.Owner.DirectoryViewModel[0].gcn<FirewallRulesFolder>(this.Message.RuleSetId);
                if (folder == null)
                {
                    return;
                }

                // The name is replaced only when the flag is set. An empty string is accepted
                // here, unlike in the routing rule update.
                if (this.Message.NameChanged)
                {
                    folder.Name = this.Message.Name;
                }
            }
        }

        private sealed class AssignComputersHandler
        {
            public AssignComputersResponse Message;

            public ServerManager Owner;

            internal void Apply()
            {
                if (this.Owner.DirectoryViewModel.Count == 0)
                {
                    return;
                }

                UserEditor user = this.Owner.DirectoryViewModel[0].gcn<UserEditor>(this.Message.AccountId);
                // An unknown user is ignored silently. A failed move, by contrast, reports state
                // 0.
                if (user != null)
                {
                    user.SetGroups(this.Message.Groups);
                }
            }
        }

        private sealed class GroupAssignmentHandler
        {
            public GroupAssignment Message;

            public ServerManager Owner;

            internal void Apply()
            {
                if (this.Owner.DirectoryViewModel.Count == 0)
                {
                    return;
                }

                DeviceLeaf leaf = this.Owner.DirectoryViewModel[0].gcn<DeviceLeaf>(this.Message.dqz);
                // A missing leaf is ignored silently and nothing is sent back.
                if (leaf != null)
                {
                    leaf.mfx(this.Message);
                }
            }
        }

        private sealed class AddAccountHandler
        {
            public AddAccountResponse Message;

            public ServerManager Owner;

            /// <summary>
            /// Moves a user between folders, using the same deselect, move and reselect order as
            /// LinkNodes.
            /// </summary>
            internal void Apply()
            {
                // A move that arrives before the tree is loaded is dropped, as indexing an empty
                // DirectoryViewModel would throw.
                if (this.Owner.DirectoryViewModel.Count == 0)
                {
                    return;
                }
                FolderItem source = this.Owner.DirectoryViewModel[0].gcn<FolderItem>(this.Message.SourceFolderId);
                FolderItem target = this.Owner.DirectoryViewModel[0].gcn<FolderItem>(this.Message.TargetFolderId);
                UserEditor user = this.Owner.DirectoryViewModel[0].gcn<UserEditor>(this.Message.AccountId);
                // When any of the three nodes is missing, the tree is left unchanged and state 0
                // is sent to the session.
                if (source == null || (target == null || user == null))
                {
                    MainApplication.Manager.SendSessionState(0);
                    return;
                }

                user.IsSelected = false;
                source.nae(user);
                target.nad(user);
                user.IsExpanded = true;
                user.IsSelected = true;
            }
        }

        private sealed class RuleListHandler
        {
            public RuleList Message;

            public ServerManager Owner;

            /// <summary>
            /// Replaces the whole rule list of a folder with the rules in the message, keeping
            /// their order.
            /// </summary>
            internal void Apply()
            {
                if (this.Owner.DirectoryViewModel.Count > 0)
                {
                    FirewallRulesFolder folder = this.Owner.DirectoryViewModel[0].gcn<FirewallRulesFolder>(this.Message.RuleSetId);
                    // The old rules are cleared only after the folder is found, so an unknown
                    // folder keeps its existing list.
                    if (folder == null)
                    {
                        return;
                    }

                    // Clearing first means the result holds only the incoming rules. Two incoming
                    // rules with the same ID both end up in the list.
                    folder.Rules.Clear();

                    foreach (RuleListEntry rule in this.Message.Rules)
                    {
                        folder.Rules.Add(new FirewallRule(rule.Id)
                        {
                            EthernetType = (EthernetFrameType.EthernetType)rule.EthernetType,

                            IPAddress1 = rule.IpAddress1,

                            IPAddress2 = rule.IpAddress2,

                            IsIPAddress2Subnet = rule.AddressKind == IpAddressKind.Subnet,

                            IPPort1 = rule.Port1,

                            IPPort2 = rule.Port2,

                            MACAddress = rule.MacAddress,

                            ProtocolType = (EthernetFrameType.IPProtocolType)rule.Protocol
                        }
                        );
                    }
                }
            }
        }

        [Serializable]
        private sealed partial class DelegateCache
        {
            /// <summary>
            /// Static delegate slots shared by all ServerManager instances; each stays null until
            /// something assigns it.
            /// </summary>
            public static Predicate<object> CanExecute1;

            public static Predicate<DeviceEntry> EntryMatcher1;

            public static DirectoryItem.NodeAction<DirectoryItem> ItemHandler1;

            public static DirectoryItem.NodeAction<DirectoryItem> ItemHandler2;

            public static Action Callback1;

            public static Predicate<object> CanExecute2;

            public static Action<object> Execute1;

            public static Predicate<object> CanExecute3;

            public static Action<object> Execute2;

            public static Predicate<object> CanExecute4;

            public static Predicate<object> CanExecute5;

            public static Predicate<object> CanExecute6;

            public static Action<object> Execute3;

            public static Predicate<object> CanExecute7;

            public static Predicate<object> CanExecute8;

            public static Action Callback2;

            public static Action Callback3;

            public static Predicate<DeviceEntry> EntryMatcher2;

            public static DirectoryItem.NodeAction<DirectoryItem> ItemHandler3;

            /// <summary>
            /// Created once when the type is initialized.
            /// </summary>
            public static readonly ServerManager.DelegateCache Instance = new ServerManager.DelegateCache();
        }
    }
}

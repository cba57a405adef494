/*
 * Holds small helper classes whose single methods apply device, routing-rule, filter-rule and
 * policy data to the management tree and open the dialogs and device windows that go with them.
 * Most of them carry their inputs in public fields set before the method runs, plus an Owner
 * reference back to ServerMessageHandler for shared state such as DirectoryViewModel, isBusy and
 * lly. Every method that reads DirectoryViewModel starts from its first root, returns at once when
 * the collection is empty, and looks nodes up by ID through hcj. Where a match predicate is
 * needed, it is built on first use and kept in a field for later calls. CommandDelegates holds
 * static delegate slots and a shared Instance whose methods serve as command handlers and item
 * setters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using App.Management;

namespace App
{
    #region ServerMessageHandler
    internal sealed partial class ServerMessageHandler : INotifyPropertyChanged, IServerEventSink, IEventSource
    {
        private sealed partial class FilterCapture
        {
            /// <summary>
            /// Removes from the device found under Context.ghr the first routing rule whose ID
            /// equals Context.ghq. Nothing changes when the tree is empty, hcj finds no device, or
            /// no rule matches; only the first match goes, so other rules with the same ID stay.
            /// </summary>
            internal void RemoveMatchingRule()
            {
                // Indexing DirectoryViewModel[0] on an empty collection would throw, so this guard
                // must come first.
                if (Owner.DirectoryViewModel.Count == 0)
                {
                    return;
                }
                dje_qXP29ET4FUXSEN8R97XVY2ZTRY656A9UHKP9CNLYUHEFLA2A9J8Q4Y6PZHDBJB9RDS7GDQXSW3HLE5_ejd device = Owner.DirectoryViewModel[0].hcj<dje_qXP29ET4FUXSEN8R97XVY2ZTRY656A9UHKP9CNLYUHEFLA2A9J8Q4Y6PZHDBJB9RDS7GDQXSW3HLE5_ejd>(Context.ghr);
                if (device == null)
                {
                    return;
                }
                // The ?? assignment builds the MatchesRuleId delegate only while Matcher is null
                // and reuses it afterwards. If Matcher was already set from outside, that
                // predicate is used instead of MatchesRuleId.
                RoutingRule rule = device.RoutingRules.FirstOrDefault(Matcher ?? (Matcher = MatchesRuleId));
                if (rule != null)
                {
                    device.RoutingRules.Remove(rule);
                }
            }

            internal bool MatchesRuleId(RoutingRule rule)
            {
                // Context.ghq is read at each call, so a change to Context between calls changes
                // which rule matches.
                return rule.ID == Context.ghq;
            }
        }

        private sealed class DeviceEditHandler
        {
            public string DeviceName;
            public string DeviceDescription;
            public ServerMessageHandler Owner;

            /// <summary>
            /// Shows a modal ConfirmDialog over a SettingsViewModel built from the captured name
            /// and description. Only FinalResult equal to true runs igh on the view model; false or
            /// null, such as a dialog closed without a choice, runs Owner.lps instead.
            /// </summary>
            internal void EditDevice()
            {
                SettingsViewModel viewModel = new SettingsViewModel(DeviceName, DeviceDescription);
                ConfirmDialog dialog = new ConfirmDialog(viewModel);
                dialog.ShowDialog();
                if (dialog.FinalResult == true)
                {
                    viewModel.igh();
                    return;
                }
                Owner.lps();
            }
        }

        private sealed class TextDialogOpener
        {
            public string TextValue;

            internal void ShowTextDialog()
            {
                TextInputDialog dialog = new TextInputDialog();
                // Filling the text box before ShowDialog makes the modal dialog open with
                // TextValue already shown.
                dialog.InputTextBox.Text = TextValue;
                dialog.ShowDialog();
            }
        }

        private sealed class FirewallRuleAdder
        {
            public SourceRecord Source;
            public ServerMessageHandler Owner;

            /// <summary>
            /// Adds a FilterRule built from Source.dmi to the DeviceNode found under
            /// Source.dmg.cfc, copying MAC, both addresses, both ports, protocol and Ethernet type
            /// from Source.dmg. IsIPAddress2Subnet is true only when cfh equals AddressType.Subnet;
            /// any other value gives false. The enum casts accept any integral value, even one with
            /// no named member, without throwing.
            /// </summary>
            internal void AddFirewallRule()
            {
                if (Owner.DirectoryViewModel.Count == 0)
                {
                    return;
                }
                DeviceNode node = Owner.DirectoryViewModel[0].hcj<DeviceNode>(Source.dmg.cfc);
                if (node == null)
                {
                    return;
                }
                node.Rules.Add(new FilterRule(Source.dmi)
                {
                    MACAddress = Source.dmg.cfd,
                    IPAddress1 = Source.dmg.cff,
                    IPAddress2 = Source.dmg.cfg,
                    IsIPAddress2Subnet = Source.dmg.cfh == AddressType.Subnet,
                    IPPort1 = Source.dmg.cfj,
                    IPPort2 = Source.dmg.cfk,
                    ProtocolType = (EthernetTypes.IPProtocolType)Source.dmg.cfi,
                    EthernetType = (EthernetTypes.EthernetType)Source.dmg.cfe
                });
            }
        }

        private sealed class DeviceWindowOpener2
        {
            public RequestInfo Request;
            public DeviceInfo DeviceEntry;
            public ServerMessageHandler Owner;

            internal void OpenDeviceWindow()
            {
                // Nothing happens when lqj finds no device for Request.hup.
                dje_qXP29ET4FUXSEN8R97XVY2ZTRY656A9UHKP9CNLYUHEFLA2A9J8Q4Y6PZHDBJB9RDS7GDQXSW3HLE5_ejd device = Owner.lqj(Request.hup);
                if (device != null)
                {
                    // The request is applied before reading device.DeviceInfo, so the new
                    // DeviceInfo is built from the updated details; a previous DeviceEntry is
                    // replaced.
                    device.ApplyDeviceUpdate(Request);
                    DeviceDetails details = device.DeviceInfo;
                    DeviceEntry = new DeviceInfo(details, Owner.protocol, new ViewModelProvider(Owner), Request.hve);
                    DeviceShell.PageKind page;
                    // When lly has no entry for the device ID, TryGetValue leaves page at the
                    // default PageKind value, and the shell opens with that.
                    Owner.lly.TryGetValue(DeviceEntry.DeviceID, out page);
                    DeviceEntry.DeviceWindow = new DeviceShell(Owner, DeviceEntry, page);
                }
            }
        }

        private sealed class TreeNodeSelector
        {
            public NodeLocatorInfo NodeLocator;
            public ServerMessageHandler Owner;

            /// <summary>
            /// Looks up a source folder (gpe), a target folder (gpf) and a device (gpd), calls mlj
            /// on the source and mli on the target with the device, then expands and reselects it.
            /// The device is unselected before both calls and selected only after IsExpanded is
            /// set, so selection is the last change made to the node.
            /// </summary>
            internal void SelectTreeNode()
            {
                if (Owner.DirectoryViewModel.Count == 0)
                {
                    return;
                }
                dje_qX5MYQGD7VP588UNZ7LFXLK9H674BPPL4YCWPS2YWD2WFCL5ENMMPY9GFZ3CT4GWZDEACBH9HD3N72_ejd sourceFolder = Owner.DirectoryViewModel[0].hcj<dje_qX5MYQGD7VP588UNZ7LFXLK9H674BPPL4YCWPS2YWD2WFCL5ENMMPY9GFZ3CT4GWZDEACBH9HD3N72_ejd>(NodeLocator.gpe);
                dje_qX5MYQGD7VP588UNZ7LFXLK9H674BPPL4YCWPS2YWD2WFCL5ENMMPY9GFZ3CT4GWZDEACBH9HD3N72_ejd targetFolder = Owner.DirectoryViewModel[0].hcj<dje_qX5MYQGD7VP588UNZ7LFXLK9H674BPPL4YCWPS2YWD2WFCL5ENMMPY9GFZ3CT4GWZDEACBH9HD3N72_ejd>(NodeLocator.gpf);
                dje_qXP29ET4FUXSEN8R97XVY2ZTRY656A9UHKP9CNLYUHEFLA2A9J8Q4Y6PZHDBJB9RDS7GDQXSW3HLE5_ejd device = Owner.DirectoryViewModel[0].hcj<dje_qXP29ET4FUXSEN8R97XVY2ZTRY656A9UHKP9CNLYUHEFLA2A9J8Q4Y6PZHDBJB9RDS7GDQXSW3HLE5_ejd>(NodeLocator.gpd);
                // If any one of the three lookups fails, Manager.lop(0) runs and the tree is left
                // unchanged.
                if (sourceFolder == null || targetFolder == null || device == null)
                {
                    ControlCenterApp.Manager.lop(0);
                    return;
                }
                device.IsSelected = false;
                sourceFolder.mlj(device);
                targetFolder.mli(device);
                device.IsExpanded = true;
                device.IsSelected = true;
            }
        }

        private sealed class PolicyApplier
        {
            public DeviceStateInfo Policy;

            internal void ApplyPolicy()
            {
                // ActiveMainView and the model from mja are not null-checked, so both must exist
                // when ApplyPolicy runs.
                ShopModel model = ControlCenterApp.ActiveMainView.lev.mja();
                model.idn(Policy);
            }
        }

        private sealed class ConnectionContext
        {
            public ErrorKind Severity;
            public ServerMessageHandler Owner;

            /// <summary>
            /// Chooses a title and message by Severity. Expired inserts the current local time,
            /// formatted by DateTime.ToString, between two resource strings. Disconnected,
            /// ConnectionRefused and Timeout share one pair. Those cases go on to lgz; all other
            /// kinds take the default branch.
            /// </summary>
            internal void ShowError()
            {
                string title = string.Empty;
                string message = string.Empty;
                ErrorKind kind = Severity;
                switch (kind)
                {
                    case ErrorKind.Expired:
                        title = StringResources.inz(-2001875728);
                        message = StringResources.inz(-2001875946) + DateTime.Now.ToString() + StringResources.inz(-2001876127);
                        break;
                    case ErrorKind.Disconnected:
                    case ErrorKind.ConnectionRefused:
                    case ErrorKind.Timeout:
                        title = StringResources.inz(-2001876463);
                        message = StringResources.inz(-2001876425);
                        break;
                    default:
                        title = StringResources.inz(-2001876783);
                        // The numeric value of the kind is appended, so a kind with value 12 gives
                        // a message ending in "12". This branch shows lgy with the Asterisk image
                        // and returns without touching Owner.isBusy.
                        message = StringResources.inz(-2001876746) + (int)kind;
                        MessageBoxes.lgy(title + StringResources.inz(-2001926943) + message, MessageBoxImage.Asterisk);
                        return;
                }
                // The lgz result overwrites Owner.isBusy even when false; lpr(true) runs only when
                // it is true.
                Owner.isBusy = MessageBoxes.lgz(title, message, MessageBoxImage.Exclamation);
                if (Owner.isBusy)
                {
                    Owner.lpr(true);
                }
            }
        }

        private sealed class IdMatcher
        {
            public MatchTarget Target;

            internal bool MatchesTarget(dje_q86MKG7R8YS7C3XCS25SREMQA7AGDYVRLK2PA4Y847P7XGU9SUTA5KV7A8LMGUYEMYAZESKDEZZBRA_ejd item)
            {
                // Target.hvi is read at each call, so the match follows the current Target.
                return item.ID == Target.hvi;
            }
        }

        private sealed class RuleRemover
        {
            public RuleRequest Source;
            public ServerMessageHandler Owner;
            public Func<FilterRule, bool> RulePredicate;

            /// <summary>
            /// Removes the first FilterRule whose ID equals Source.jao.bap from the DeviceNode
            /// found under Source.jao.baq, with the same empty-tree and not-found early returns. A
            /// RulePredicate set from outside is used instead of MatchesRule; otherwise MatchesRule
            /// is cached there on first use.
            /// </summary>
            internal void RemoveRule()
            {
                if (Owner.DirectoryViewModel.Count == 0)
                {
                    return;
                }
                DeviceNode node = Owner.DirectoryViewModel[0].hcj<DeviceNode>(Source.jao.baq);
                if (node == null)
                {
                    return;
                }
                FilterRule rule = node.Rules.FirstOrDefault(RulePredicate ?? (RulePredicate = MatchesRule));
                if (rule != null)
                {
                    node.Rules.Remove(rule);
                }
            }

            internal bool MatchesRule(FilterRule rule)
            {
                return rule.ID == Source.jao.bap;
            }
        }

        private sealed class CommandDelegates
        {
            public static Predicate<object> AnyObjectPredicate;
            public static Predicate<DeviceRecord> ZeroFlagPredicate;
            public static ManagedItemBase.ael<ManagedItemBase> SelectAllItems;
            public static ManagedItemBase.ael<ManagedItemBase> SelectAllRules;
            public static Action ClearSelection;
            public static Predicate<object> AnyObjectCheck;
            public static Action<object> ApplyObjectAction;
            public static Predicate<object> ObjectCheck;
            public static Action<object> ObjectAction;
            public static Predicate<object> ObjectCheckAlt;
            public static Predicate<object> ObjectCheckAltTwo;
            public static Predicate<object> ObjectCheckAltThree;
            public static Action<object> ObjectActionAlt;
            public static Predicate<object> ObjectCheckAltFour;
            public static Predicate<object> ObjectCheckAltFive;
            public static Action RefreshAll;
            public static Action ReloadAll;
            public static Predicate<DeviceRecord> RuleCheck;
            public static ManagedItemBase.ael<ManagedItemBase> ListSelector;
            /// <summary>
            /// All static delegate fields start null; Instance gives one shared target for the
            /// instance methods below.
            /// </summary>
            public static readonly CommandDelegates Instance = new CommandDelegates();

            internal bool HasZeroFlag(DeviceRecord record)
            {
                // HasZeroFlag and IsFlagZero apply the same test, bcp equal to zero.
                return record.bcp == 0;
            }

            internal void DisableRefreshOnSelect(ManagedItemBase item)
            {
                item.RefreshOnSelected = false;
            }

            internal void EnableRefreshOnSelect(ManagedItemBase item)
            {
                item.RefreshOnSelected = true;
            }

            /// <summary>
            /// Writes the current sort of DeviceCollectionView as text, adding for each description
            /// its PropertyName, a separator, the numeric Direction and another separator.
            /// ListSortDirection gives Ascending 0 and Descending 1, so Name ascending then Status
            /// descending becomes Name, 0, Status, 1, each followed by the separator. An empty sort
            /// list stores an empty string.
            /// </summary>
            internal void SaveSortDescriptions()
            {
                if (ControlCenterApp.Manager.DeviceCollectionView != null)
                {
                    string sortText = string.Empty;
                    foreach (SortDescription description in ControlCenterApp.Manager.DeviceCollectionView.SortDescriptions)
                    {
                        sortText = sortText + description.PropertyName + StringResources.inz(-2001924695) + Convert.ToString((int)description.Direction) + StringResources.inz(-2001924695);
                    }
                    AppSettings.biu().bjf(StringResources.inz(-2001875752), sortText);
                }
                // bjh runs even when DeviceCollectionView is null, in which case no sort key is
                // written first.
                AppSettings.biu().bjh();
            }

            /// <summary>
            /// AllowAnyA through AllowAnyE return true for every parameter, including null.
            /// </summary>
            internal bool AllowAnyA(object parameter)
            {
                return true;
            }

            internal bool AllowAnyB(object parameter)
            {
                return true;
            }

            internal bool AllowAnyC(object parameter)
            {
                return true;
            }

            internal bool AllowAnyD(object parameter)
            {
                return true;
            }

            internal bool AllowAnyE(object parameter)
            {
                return true;
            }

            internal void ShowAdminPanel()
            {
                ControlCenterApp.ActiveMainView.NavigateTo(MainWindow.NavigationTarget.Admin);
            }

            internal bool IsFlagZero(DeviceRecord record)
            {
                return record.bcp == 0;
            }

            internal void DisableRefreshOnSelectAlt(ManagedItemBase item)
            {
                item.RefreshOnSelected = false;
            }
        }

        private sealed class DeviceWindowCloser
        {
            public string ConfigValue;
            public DeviceInfo Owner;

            internal void CloseDeviceWindow()
            {
                // The message is shown before the window closes; the ?. skips Close when no
                // DeviceWindow was created.
                MessageBoxes.lgx(ConfigValue);
                Owner.DeviceWindow?.Close();
            }
        }

        private sealed partial class PolicyAssociationUpdater
        {
            public PolicyRequest Form;
            public ServerMessageHandler Owner;
            /// <summary>
            /// Two separate predicate slots, both null at first, let two PolicyAssociation matches
            /// be cached independently of each other.
            /// </summary>
            public Func<PolicyAssociation, bool> FirstMatchPredicate;
            public Func<PolicyAssociation, bool> FirstMatchPredicateById;
        }
    }
    #endregion
}

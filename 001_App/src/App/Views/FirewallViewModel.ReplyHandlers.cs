/*
 * Holds small handler classes nested in FirewallViewModel, each carrying public fields that the
 * caller fills in before calling a parameterless Run. Most Run methods apply one reply to the tree
 * whose root is DirectoryViewModel[0]: they find a node by id or by predicate through bzo, treat a
 * null result as not found, and otherwise change that node in place. When a node needed for a
 * removal or a move is missing, kzx is called with 0 or with the parent id instead of changing the
 * tree. Lambda predicates are cached in fields, so repeated Run calls on one instance reuse the
 * same delegate.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace App.Views
{
    internal sealed partial class FirewallViewModel : INotifyPropertyChanged, adt, akf
    {
        private sealed partial class DeviceRemovedHandler
        {
            /// <summary>
            /// Finds the folder by ldd.imo under the root, then the device by ldd.imn inside that
            /// folder, and removes the device only when both lookups succeed.
            /// </summary>
            internal void Run()
            {
                DirectoryItem folder = this.lde
                    .DirectoryViewModel[0]
                    .bzo<DirectoryItem>(this.ldd.imo);
                if (folder == null)
                {
                    // With no folder found, kzx gets 0 rather than a folder id.
                    this.lde.kzx(0);
                    return;
                }

                OrganizationItem device = folder.bzo<OrganizationItem>(this.ldd.imn);
                // The Parent test refuses a device that bzo returned but that is not a direct
                // child of folder, so kcb only ever receives a direct child. In that case kzx is
                // called with the folder id.
                if (device == null || device.Parent != folder)
                {
                    this.lde.kzx(this.ldd.imo);
                    return;
                }

                // The device leaves the folder first, then DeviceViewModel, and kxz runs last,
                // after both collections have changed.
                folder.kcb(device);
                this.lde.DeviceViewModel.Remove(device);
                this.lde.kxz();
            }
        }

        /// <summary>
        /// Stores the lookup result in Device; when DirectoryViewModel is empty, Device keeps
        /// whatever value it had before Run.
        /// </summary>
        private sealed class DeviceLookup
        {
            public OrganizationItem Device;

            public byte[] DeviceGuid;

            public FirewallViewModel Owner;

            public Predicate<OrganizationItem> GuidMatch;

            internal void Run()
            {
                if (this.Owner.DirectoryViewModel.Count > 0)
                {
                    var item = this.Owner.DirectoryViewModel[0];
                    // The lambda closes over this and reads DeviceGuid each time it is called, so
                    // a cached GuidMatch still uses the current DeviceGuid if that field is
                    // changed between runs.
                    var matchesGuid = this.GuidMatch ?? (this.GuidMatch = device =>
                    {
                        var matches = GuidComparer.gjz(device.DeviceInfo.GUID, this.DeviceGuid);
                        return matches;
                    });

                    this.Device = item.bzo<OrganizationItem>(matchesGuid);
                }
            }
        }

        private sealed class PolicyApplier
        {
            public ajo Policy;

            /// <summary>
            /// Gets the PolicyManager from AppHost.lru.mry.kre() on every run and hands it Policy
            /// through bbm.
            /// </summary>
            internal void Run()
            {
                PolicyManager policyManager = AppHost.lru.mry.kre();
                policyManager.bbm(this.Policy);
            }
        }

        private sealed class RuleRemovedHandler
        {
            public ConfigSource Source;
            public FirewallViewModel Owner;
            public Func<FirewallRule, bool> RuleMatch;

            /// <summary>
            /// Finds the policy node by Source.ecq.eer and removes the first rule whose ID equals
            /// Source.ecq.eeq; if several rules share that ID, only one is removed per run.
            /// </summary>
            internal void Run()
            {
                if (this.Owner.DirectoryViewModel.Count != 0)
                {
                    var policyNode =
                        this.Owner.DirectoryViewModel[0]
                            .bzo<dje_q3F27ZQFGBTN6EWF6P4B8R39UXTT76AMC789ZWXA79RWJSCG9JG2JK8ZRNBSWJ8NHM2BDQTANA7SZ2_ejd>(
                                this.Source.ecq.eer);
                    if (policyNode == null)
                    {
                        // A missing policy node ends the run with no change and no kzx call.
                        return;
                    }

                    var rules = policyNode.Rules;
                    var matchesRule = this.RuleMatch ?? (this.RuleMatch = candidate =>
                    {
                        var matches = candidate.ID == this.Source.ecq.eeq;
                        return matches;
                    });
                    var rule = rules.FirstOrDefault(matchesRule);
                    if (rule != null)
                    {
                        // rules and policyNode.Rules are the same collection, so the rule found
                        // above is removed from it here.
                        policyNode.Rules.Remove(rule);
                    }
                }
            }
        }

        private sealed class ConnectionChangedHandler
        {
            public ConnectionSettings Settings;
            public FirewallViewModel Owner;

            /// <summary>
            /// ght takes precedence over ghu: for example, with ght = 5 and ghu = 9, only folder 5
            /// gets kcc(ghs) and the device lookup is skipped. ghu is used only when ght is 0, and
            /// when both are 0 nothing happens.
            /// </summary>
            internal void Run()
            {
                if (this.Owner.DirectoryViewModel.Count > 0)
                {
                    if (this.Settings.ght != 0)
                    {
                        var folder =
                            this.Owner.DirectoryViewModel[0]
                                .bzo<DirectoryItem>(this.Settings.ght);
                        if (folder == null)
                        {
                            return;
                        }

                        folder.kcc(this.Settings.ghs);
                        return;
                    }

                    if (this.Settings.ghu != 0)
                    {
                        var device =
                            this.Owner.DirectoryViewModel[0]
                                .bzo<OrganizationItem>(this.Settings.ghu);
                        if (device == null)
                        {
                            return;
                        }

                        device.jqv(this.Settings.ghs);
                        return;
                    }
                }
            }
        }

        private sealed class StatusChangedHandler
        {
            public StatusSource Status;
            public FirewallViewModel Owner;

            internal void Run()
            {
                if (this.Owner.DirectoryViewModel.Count != 0)
                {
                    // Only a value equal to an.none leads to the folder lookup by fgy.eoo; any
                    // other value leaves the tree untouched.
                    if (this.Status.fgy.eop == an.none)
                    {
                        var folder =
                            this.Owner.DirectoryViewModel[0]
                                .bzo<DirectoryItem>(this.Status.fgy.eoo);
                        if (folder == null)
                        {
                            return;
                        }

                        folder.kbz(this.Status.fha);
                    }
                }
            }
        }

        private sealed class ConnectionStateHandler
        {
            public bool IsConnected;
            public FirewallViewModel Owner;

            /// <summary>
            /// ConnectionIssue is cleared only when the connection is down; when IsConnected is
            /// true it keeps its current value, while kvf.Enabled always follows IsConnected.
            /// </summary>
            internal void Run()
            {
                if (!this.IsConnected)
                {
                    this.Owner.ConnectionIssue = false;
                }

                this.Owner.kvf.Enabled = this.IsConnected;
            }
        }

        private sealed class MachineInfoHandler
        {
            public MachineInfo Info;
            public FirewallViewModel Owner;

            internal void Run()
            {
                if (this.Owner.DirectoryViewModel.Count != 0)
                {
                    // The same id jjn names a folder when jjo is none and a device when jjo is
                    // machine; folders get kbv(ejz), devices get jqx(ejz), and any other kind is
                    // ignored.
                    if (this.Info.ejx.jjo == MachineKind.none)
                    {
                        var folder =
                            this.Owner.DirectoryViewModel[0]
                                .bzo<DirectoryItem>(this.Info.ejx.jjn);
                        if (folder == null)
                        {
                            return;
                        }

                        folder.kbv(this.Info.ejz);
                        return;
                    }

                    if (this.Info.ejx.jjo == MachineKind.machine)
                    {
                        var device =
                            this.Owner.DirectoryViewModel[0]
                                .bzo<OrganizationItem>(this.Info.ejx.jjn);
                        if (device == null)
                        {
                            return;
                        }

                        device.jqx(this.Info.ejz);
                    }
                }
            }
        }

        private sealed class DeviceMovedHandler
        {
            public NodeIds Ids;
            public FirewallViewModel Owner;

            /// <summary>
            /// Looks up the source folder by fqu, the target folder by fqv and the device by fqt,
            /// all from the root, and moves the device only when all three exist.
            /// </summary>
            internal void Run()
            {
                if (this.Owner.DirectoryViewModel.Count == 0)
                {
                    return;
                }
                var sourceFolder =
                    this.Owner.DirectoryViewModel[0]
                        .bzo<DirectoryItem>(this.Ids.fqu);
                var targetFolder =
                    this.Owner.DirectoryViewModel[0]
                        .bzo<DirectoryItem>(this.Ids.fqv);
                var device =
                    this.Owner.DirectoryViewModel[0]
                        .bzo<OrganizationItem>(this.Ids.fqt);
                if (sourceFolder == null || targetFolder == null ||
                    device == null)
                {
                    // Any missing node sends 0 to AppHost.Manager.kzx; this goes through
                    // AppHost.Manager, not through Owner.
                    AppHost.Manager.kzx(0);
                    return;
                }

                // The device is deselected before kcb detaches it and kca attaches it to the
                // target, then expanded and selected again, so the selection ends on the device at
                // its new position.
                device.IsSelected = false;
                sourceFolder.kcb(device);
                targetFolder.kca(device);
                device.IsExpanded = true;
                device.IsSelected = true;
            }
        }

        private sealed class GroupReferenceHandler
        {
            public GroupReference Reference;
            public FirewallViewModel Owner;

            /// <summary>
            /// Finds the node by Reference.dni and passes the whole Reference to kmc; a missing
            /// node is ignored.
            /// </summary>
            internal void Run()
            {
                if (this.Owner.DirectoryViewModel.Count != 0)
                {
                    var node =
                        this.Owner.DirectoryViewModel[0]
                            .bzo<dje_q86MKG7R8YS7C3XCS25SREMQA7AGDYVRLK2PA4Y847P7XGU9SUTA5KV7A8LMGUYEMYAZESKDEZZBRA_ejd>(
                                this.Reference.dni);
                    if (node != null)
                    {
                        node.kmc(this.Reference);
                    }
                }
            }
        }

        private sealed class DeviceRegisteredHandler
        {
            public DeviceRegistry Registry;
            public FirewallViewModel Owner;
            public Predicate<OrganizationItem> GuidMatch;

            /// <summary>
            /// Matches devices with DeviceGuidMatcher.dxp against Registry.dpm, caching the
            /// predicate as DeviceLookup does, and passes Registry to jqw on the matching device.
            /// </summary>
            internal void Run()
            {
                if (this.Owner.DirectoryViewModel.Count != 0)
                {
                    var item = this.Owner.DirectoryViewModel[0];
                    var matchesGuid = this.GuidMatch ?? (this.GuidMatch = candidate =>
                    {
                        var matches = DeviceGuidMatcher.dxp(candidate.DeviceInfo.GUID, this.Registry.dpm);
                        return matches;
                    });
                    var device = item.bzo<OrganizationItem>(matchesGuid);
                    if (device != null)
                    {
                        device.jqw(this.Registry);
                    }
                }
            }
        }

        private sealed class ServiceRegistration
        {
            public ServiceRegistry Registry;

            /// <summary>
            /// Gets the ServiceHost from AppHost.lru.mrw.mbt() on each run and hands it Registry
            /// through gvu.
            /// </summary>
            internal void Run()
            {
                ServiceHost serviceHost = AppHost.lru.mrw.mbt();
                serviceHost.gvu(this.Registry);
            }
        }

        private sealed class UserMovedHandler
        {
            public NodeIdSet Ids;
            public FirewallViewModel Owner;

            /// <summary>
            /// Follows the same steps as the device move, with a UserItem found by dyu and folders
            /// found by dyv and dyw; any missing node also sends 0 to AppHost.Manager.kzx.
            /// </summary>
            internal void Run()
            {
                if (this.Owner.DirectoryViewModel.Count == 0)
                {
                    return;
                }
                var sourceFolder =
                    this.Owner.DirectoryViewModel[0]
                        .bzo<DirectoryItem>(this.Ids.dyv);
                var targetFolder =
                    this.Owner.DirectoryViewModel[0]
                        .bzo<DirectoryItem>(this.Ids.dyw);
                var user =
                    this.Owner.DirectoryViewModel[0]
                        .bzo<UserItem>(this.Ids.dyu);
                if (sourceFolder == null || targetFolder == null ||
                    user == null)
                {
                    AppHost.Manager.kzx(0);
                    return;
                }

                user.IsSelected = false;
                sourceFolder.kcb(user);
                targetFolder.kca(user);
                user.IsExpanded = true;
                user.IsSelected = true;
            }
        }

        private sealed class DeviceSettingsHandler
        {
            public DeviceSettings Settings;
            public FirewallViewModel Owner;
            public Predicate<OrganizationItem> GuidMatch;

            /// <summary>
            /// Matches the device by csc with GuidComparer.gjz, then applies settings in pairs: csf
            /// gates csg, csh gates csi, csj gates csk, and csl gates csm and csn. A clear flag
            /// leaves its field unchanged; for example, csf = false with csg = true keeps the
            /// current DontInheritFirewallPolicies.
            /// </summary>
            internal void Run()
            {
                var item = this.Owner.DirectoryViewModel[0];
                var matchesGuid = this.GuidMatch ?? (this.GuidMatch = candidate =>
                {
                    var matches = GuidComparer.gjz(candidate.DeviceInfo.GUID, this.Settings.csc);
                    return matches;
                });
                var device = item.bzo<OrganizationItem>(matchesGuid);
                if (device != null)
                {
                    // A null, empty or whitespace-only cse keeps the current name; otherwise the
                    // tree item and DeviceInfo get the same new name.
                    if (!string.IsNullOrWhiteSpace(this.Settings.cse))
                    {
                        device.Name = this.Settings.cse;
                        device.DeviceInfo.Name = this.Settings.cse;
                    }

                    if (this.Settings.csf)
                    {
                        device.DeviceInfo.DontInheritFirewallPolicies = this.Settings.csg;
                    }

                    if (this.Settings.csh)
                    {
                        device.DeviceInfo.DefaultFirewallAction = this.Settings.csi;
                    }

                    if (this.Settings.csj)
                    {
                        device.DeviceInfo.RuntimeRequireUserAuthorization = this.Settings.csk;
                    }

                    if (this.Settings.csl)
                    {
                        device.DeviceInfo.CanRequestAssistance = this.Settings.csm;
                        // A csn equal to MessageHelper.ihx clears the expiration date to null
                        // instead of storing it. This is the last step, so the return skips
                        // nothing.
                        if (this.Settings.csn == MessageHelper.ihx)
                        {
                            device.DeviceInfo.CurrentRequestAssistanceExpirationDate = null;
                            return;
                        }

                        device.DeviceInfo.CurrentRequestAssistanceExpirationDate =
                            this.Settings.csn;
                    }
                }
            }
        }

        private sealed class MessagePresenter
        {
            public string Message;
            public MessageBoxImage Icon;

            /// <summary>
            /// Passes Message and Icon unchanged to AppHost.lru.mub.
            /// </summary>
            internal void Run()
            {
                var notifications = AppHost.lru;
                notifications.mub(this.Message, this.Icon);
            }
        }

        private sealed class FolderRemovedHandler
        {
            public NodeLocation Location;
            public FirewallViewModel Owner;

            /// <summary>
            /// Works like the device removal one level up: the parent folder is found by ejf, the
            /// folder by eje inside it, and it is removed only when its Parent is that parent
            /// folder.
            /// </summary>
            internal void Run()
            {
                var parentFolder =
                    this.Owner.DirectoryViewModel[0]
                        .bzo<DirectoryItem>(this.Location.ejf);
                if (parentFolder == null)
                {
                    // A missing parent folder sends 0 to Owner.kzx.
                    this.Owner.kzx(0);
                    return;
                }

                var folder =
                    parentFolder
                        .bzo<DirectoryItem>(this.Location.eje);
                if (folder == null ||
                    folder.Parent != parentFolder)
                {
                    // A missing folder, or one that is not a direct child, sends the parent id ejf
                    // to kzx instead.
                    this.Owner.kzx(this.Location.ejf);
                    return;
                }

                parentFolder.kcb(folder);
            }
        }

        private sealed partial class ContextHandler
        {
            public Context Context;
            public FirewallViewModel Owner;
        }
    }
}

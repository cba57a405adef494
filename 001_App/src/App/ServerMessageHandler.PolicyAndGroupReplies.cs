/*
 * Carries server replies into the directory tree that the UI shows. Each nested helper holds a
 * reply payload (Source or Form) and usually the Owner handler, and has one method that finds
 * nodes under the first tree root, DirectoryViewModel[0], through hcj and changes them. Most of
 * these methods return without changing anything when the tree is empty or a target node is not
 * found, while the move and device-removal helpers call lop instead. Device additions and removals
 * update both the tree and Owner.DeviceViewModel, then call Owner.lmr. Predicate delegates are
 * created on first use and kept in fields, so repeated calls reuse them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;

namespace App
{
    internal sealed partial class ServerMessageHandler : INotifyPropertyChanged, IServerEventSink, IEventSource
    {
        private sealed partial class PolicyAssociationUpdater
        {
            /// <summary>
            /// Three independent edits, each guarded by its own flag (gwy, gwt, gwv), are applied
            /// to one association, so a single reply can change any combination of the allow flag,
            /// the policy and the user or group.
            /// </summary>
            internal void ApplyPolicyChanges()
            {
                // Every lookup below indexes root 0, so an empty tree ends the method with nothing
                // changed.
                if (Owner.DirectoryViewModel.Count() == 0) return;

                ListCollectionView collectionView = null;
                PolicyAssociation associationPolicy = null;

                // The scope in gws decides which node type owns the association list, and gwr is
                // that node's ID; any other scope, such as user or group, leaves nothing to
                // update.
                if (Form.ihi.gws == AccountScope.domain)
                {
                    DomainNode domain = Owner.DirectoryViewModel[0].hcj<DomainNode>(Form.ihi.gwr);

                    if (domain == null) return;

                    // The association is matched by its ID against gwq; the predicate is stored in
                    // FirstMatchPredicate on first use.
                    associationPolicy = domain.FirewallPolicyAssociations.FirstOrDefault(FirstMatchPredicate ?? (FirstMatchPredicate = MatchesPolicyId));
                    collectionView = domain.FirewallPolicyAssociationsView;
                }
                else if (Form.ihi.gws == AccountScope.machine)
                {
                    ManagedDevice device = Owner.DirectoryViewModel[0].hcj<ManagedDevice>(Form.ihi.gwr);

                    if (device == null) return;

                    // This is the same ID match as the domain branch, but it is cached in its own
                    // field.
                    associationPolicy = device.FirewallPolicyAssociations.FirstOrDefault(FirstMatchPredicateById ?? (FirstMatchPredicateById = MatchesPolicyIdAlternate));
                    collectionView = device.FirewallPolicyAssociationsView;
                }
                else
                {
                    return;
                }

                // If the node has no view or no association with the requested ID, the method
                // stops before any flag is looked at.
                if (collectionView == null || associationPolicy == null) return;

                if (Form.ihi.gwy)
                {
                    // Allow becomes true only when gwz is PolicyDecision.Allow, and any other
                    // decision stores false; the view is then refreshed so it sorts and filters
                    // again using the new value.
                    associationPolicy.Allow = Form.ihi.gwz == PolicyDecision.Allow;
                    collectionView.Refresh();
                }

                if (Form.ihi.gwt)
                {
                    // The display name follows the new ID; if no policy node with that ID is in
                    // the tree, a fallback resource string is stored instead of a name.
                    associationPolicy.FirewallPolicyID = Form.ihi.gwu;
                    DeviceNode policy = Owner.DirectoryViewModel[0].hcj<DeviceNode>(Form.ihi.gwu);
                    associationPolicy.FirewallPolicyName = policy != null ? policy.Name : StringResources.inz(-2001924412);
                }

                if (Form.ihi.gwv)
                {
                    // User and group IDs exclude each other. Setting one zeroes the other, so
                    // after this block at most one of them is nonzero.
                    if (Form.ihi.gwx == AccountScope.user)
                    {
                        associationPolicy.UserID = Form.ihi.gww;
                        associationPolicy.GroupID = 0;

                        // An ID of 0 or less is never looked up and gets its own resource string.
                        // For example, gww = 0 shows that string, while gww = 17 with no user 17
                        // in the tree shows the same fallback used for a missing policy.
                        if (Form.ihi.gww > 0)
                        {
                            UserNode user = Owner.DirectoryViewModel[0].hcj<UserNode>(Form.ihi.gww);
                            associationPolicy.UserGroupDisplay = user != null ? user.Name : StringResources.inz(-2001924412);
                        }
                        else
                        {
                            associationPolicy.UserGroupDisplay = StringResources.inz(-2001886152);
                        }
                    }
                    else if (Form.ihi.gwx == AccountScope.group)
                    {
                        // This mirrors the user branch, using GroupNode lookups and zeroing
                        // UserID.
                        associationPolicy.GroupID = Form.ihi.gww;
                        associationPolicy.UserID = 0;

                        if (Form.ihi.gww > 0)
                        {
                            GroupNode group = Owner.DirectoryViewModel[0].hcj<GroupNode>(Form.ihi.gww);
                            associationPolicy.UserGroupDisplay = group != null ? group.Name : StringResources.inz(-2001924412);
                        }
                        else
                        {
                            associationPolicy.UserGroupDisplay = StringResources.inz(-2001886152);
                        }
                    }
                }
            }

            /// <summary>
            /// This is the predicate used by the domain branch: an association matches when its ID
            /// equals gwq from the current Form.
            /// </summary>
            internal bool MatchesPolicyId(PolicyAssociation association)
            {
                return association.ID == Form.ihi.gwq;
            }

            internal bool MatchesPolicyIdAlternate(PolicyAssociation association)
            {
                return association.ID == Form.ihi.gwq;
            }
        }

        private sealed class GroupRemovalAction
        {
            public MembershipLink Target;
            public ServerMessageHandler Owner;

            /// <summary>
            /// The group with ID Target.dxk is re-initialised from the link; if the group is not in
            /// the tree, the reply is ignored.
            /// </summary>
            internal void RemoveGroupMember()
            {
                if (Owner.DirectoryViewModel.Count == 0) return;

                GroupNode group = Owner.DirectoryViewModel[0].hcj<GroupNode>(Target.dxk);
                if (group != null)
                {
                    group.InitializeFrom(Target);
                }
            }
        }

        private sealed class ConnectionIdMatcher
        {
            public int ConnectionId;

            /// <summary>
            /// The captured ConnectionId turns this method into a one-argument predicate for
            /// searching ConnectionRecord collections.
            /// </summary>
            internal bool MatchesConnection(ConnectionRecord record)
            {
                return record.ConnectionID == ConnectionId;
            }
        }

        private sealed class PermissionAdder
        {
            public PermissionData Source;
            public ServerMessageHandler Owner;

            /// <summary>
            /// Builds a FirewallPermission from the reply and attaches it to a domain when hlz is
            /// nonzero, otherwise to a device when hma is nonzero; when both are zero, the entry is
            /// built but attached nowhere.
            /// </summary>
            internal void AddPermission()
            {
                if (Owner.DirectoryViewModel.Count > 0)
                {
                    bool isDomainRoot = false;
                    DomainNode parentDomain = null;

                    // The domain is resolved before the entry is built because its IsDomainRoot
                    // value goes into the constructor; a missing domain aborts before anything is
                    // created.
                    if (Source.hlz != 0)
                    {
                        parentDomain = Owner.DirectoryViewModel[0].hcj<DomainNode>(Source.hlz);
                        if (parentDomain == null) return;
                        isDomainRoot = parentDomain.IsDomainRoot;
                    }

                    // The second constructor argument is true exactly when the permission belongs
                    // to a domain, that is, when hlz is nonzero.
                    FirewallPermission baseEntryModel = new FirewallPermission(isDomainRoot, Source.hlz != 0);

                    baseEntryModel.fcw = Source.hmh;
                    baseEntryModel.fdg = Source.hmb;
                    baseEntryModel.fdh = Source.hmc;
                    baseEntryModel.fcy = Source.hma;
                    baseEntryModel.fcx = Source.hlz;
                    baseEntryModel.AllowMask = Source.hmd;
                    baseEntryModel.DenyMask = Source.hme;
                    baseEntryModel.LockedMask = Source.hmg;
                    baseEntryModel.Name = Source.hmi;
                    // Entries from this reply belong to the node itself, so they are marked as not
                    // inherited.
                    baseEntryModel.Inherited = false;

                    FirewallPermission basePolicyEntry = baseEntryModel;

                    // hlz is tested first, so a reply with both hlz and hma set goes to the domain
                    // only.
                    if (Source.hlz != 0)
                    {
                        parentDomain.Permissions.Add(basePolicyEntry);
                        // The new entry is selected right after it is added, so it becomes the
                        // current permission of that node.
                        parentDomain.SelectedPermission = basePolicyEntry;
                    }
                    else if (Source.hma != 0)
                    {
                        ManagedDevice device = Owner.DirectoryViewModel[0].hcj<ManagedDevice>(Source.hma);
                        if (device == null) return;

                        device.Permissions.Add(basePolicyEntry);
                        device.SelectedPermission = basePolicyEntry;
                    }
                }
            }
        }

        private sealed class FirewallRuleReplacer
        {
            public FirewallRuleList Source;
            public ServerMessageHandler Owner;

            /// <summary>
            /// The rule list of the policy node with ID hkq.fvl is rebuilt from hks. Clearing first
            /// means the node ends up with exactly the reply's rules, in reply order; an empty hks
            /// leaves it with no rules.
            /// </summary>
            internal void ReplaceRules()
            {
                if (Owner.DirectoryViewModel.Count > 0)
                {
                    DeviceNode policy = Owner.DirectoryViewModel[0].hcj<DeviceNode>(Source.hkq.fvl);

                    if (policy != null)
                    {
                        policy.Rules.Clear();

                        foreach (FirewallRuleData record in Source.hks)
                        {
                            FilterRule newRule = new FilterRule(record.gtn);
                            // The raw numeric fields gtv and gtw are cast directly to the
                            // EthernetTypes enums.
                            newRule.EthernetType = (EthernetTypes.EthernetType)record.gtv;
                            newRule.IPAddress1 = record.gtq;
                            newRule.IPAddress2 = record.gtr;
                            // The second address is treated as a subnet only when gts is
                            // AddressType.Subnet; every other address type maps to false.
                            newRule.IsIPAddress2Subnet = record.gts == AddressType.Subnet;
                            newRule.IPPort1 = record.gtt;
                            newRule.IPPort2 = record.gtu;
                            newRule.MACAddress = record.gtp;
                            newRule.ProtocolType = (EthernetTypes.IPProtocolType)record.gtw;

                            policy.Rules.Add(newRule);
                        }
                    }
                }
            }
        }

        private sealed class TreeNodeMover
        {
            public TreeNodeData Source;
            public ServerMessageHandler Owner;

            /// <summary>
            /// Domain dm (fwq) is passed to mlj on the source domain (fwr) and then to mli on the
            /// destination (fws). It is deselected before these calls and expanded and selected
            /// after them, so selection lands on the moved node in its new place.
            /// </summary>
            internal void MoveNode()
            {
                if (Owner.DirectoryViewModel.Count == 0) return;
                DomainNode sourceDomain = Owner.DirectoryViewModel[0].hcj<DomainNode>(Source.fwr);
                DomainNode dm = Owner.DirectoryViewModel[0].hcj<DomainNode>(Source.fwq);
                DomainNode dm2 = Owner.DirectoryViewModel[0].hcj<DomainNode>(Source.fws);

                // If any of the three domains is missing, the tree is left as it is and
                // ControlCenterApp.Manager.lop is called with 0.
                if (sourceDomain == null || dm2 == null || dm == null)
                {
                    ControlCenterApp.Manager.lop(0);
                    return;
                }
                dm.IsSelected = false;
                sourceDomain.mlj(dm);
                dm2.mli(dm);
                dm.IsExpanded = true;
                dm.IsSelected = true;
            }
        }

        private sealed class InformationDialogOpener
        {
            public string InformationMessage;

            internal void ShowInformation()
            {
                // The message is placed on the dialog's view model before ShowDialog, which blocks
                // until the dialog closes.
                PasswordDialog info = new PasswordDialog();
                DialogViewModel viewModel = info.PasswordInput;
                viewModel.InformationMessage = InformationMessage;
                info.ShowDialog();
            }
        }

        private sealed class DefaultActionUpdater
        {
            public DefaultActionData Source;
            public ServerMessageHandler Owner;

            internal void UpdateDefaultAction()
            {
                if (Owner.DirectoryViewModel.Count == 0) return;

                // For domain scope, itg goes to mlf and ith becomes the domain's
                // DefaultFirewallAction. For machine scope, itg refreshes the device's
                // associations and ith is stored on its DeviceInfo. Other scopes do nothing.
                if (Source.ite.cod == AccountScope.domain)
                {
                    DomainNode dm = Owner.DirectoryViewModel[0].hcj<DomainNode>(Source.ite.coc);

                    if (dm == null) return;

                    dm.mlf(Source.itg);
                    dm.DefaultFirewallAction = Source.ith;
                }
                else if (Source.ite.cod == AccountScope.machine)
                {
                    ManagedDevice device = Owner.DirectoryViewModel[0].hcj<ManagedDevice>(Source.ite.coc);

                    if (device == null) return;

                    device.RefreshFirewallAssociations(Source.itg);
                    device.DeviceInfo.DefaultFirewallAction = Source.ith;
                }
            }
        }

        private sealed class DeviceNodeRemover
        {
            public DeviceRemovalData Source;
            public ServerMessageHandler Owner;

            internal void RemoveDevice()
            {
                // The device bhv is removed only if it is found under domain bhw and its Parent is
                // that same domain. Otherwise lop is called with the domain ID, or with 0 when the
                // domain itself is missing, and nothing changes.
                DomainNode dm = Owner.DirectoryViewModel[0].hcj<DomainNode>(Source.bhw);

                if (dm == null)
                {
                    Owner.lop(0);
                    return;
                }

                ManagedDevice device = dm.hcj<ManagedDevice>(Source.bhv);

                // This reference comparison means a device found through dm but parented to
                // another node is not detached here.
                if (device == null || (object)device.Parent != dm)
                {
                    Owner.lop(Source.bhw);
                    return;
                }

                dm.mlj(device);
                // remove it from the master list
                Owner.DeviceViewModel.Remove(device);
                // lmr runs only after both the tree and the master list have dropped the device.
                Owner.lmr();
            }
        }

        private sealed class FirewallNameUpdater
        {
            public FirewallNameData Source;
            public ServerMessageHandler Owner;

            internal void UpdateName()
            {
                if (Owner.DirectoryViewModel.Count() == 0) return;

                // The policy node with ID ile is renamed to ilg only when ilf is set; otherwise
                // the reply changes nothing.
                DeviceNode policy = Owner.DirectoryViewModel[0].hcj<DeviceNode>(Source.eau.ile);

                if (policy == null) return;

                if (Source.eau.ilf)
                {
                    policy.Name = Source.eau.ilg;
                }
            }
        }

        private sealed class DeviceNodeCreator
        {
            public DeviceNodeData Source;
            public ServerMessageHandler Owner;

            internal void AddDevice()
            {
                if (Owner.DirectoryViewModel.Count == 0) return;

                // The device info is filled from the reply and given an empty policy list before
                // it is wrapped in a new ManagedDevice with no second argument.
                DeviceUpdate info = default(DeviceUpdate);
                info.byy = Source.gxf;
                info.bzc = Source.gxa;
                info.bza = Source.gxg;
                info.byz = Source.gxe;
                info.cab = Source.gxh;
                info.can = new List<PolicyEntry>();

                ManagedDevice device = new ManagedDevice(info, null);

                // The parent domain ID gxg is the same value stored in bza. If that domain is not
                // found, the device built above is dropped without being added to the tree or the
                // master list.
                DomainNode parent = Owner.lku[0].hcj<DomainNode>(Source.gxg);

                if (parent == null) return;

                // The order is tree first, then selection, then the master list, then
                // RefreshDeviceState, and lmr last.
                parent.mli(device);
                device.IsExpanded = true;
                device.IsSelected = true;
                // add it to the master list
                Owner.DeviceViewModel.Add(device);

                device.RefreshDeviceState();
                Owner.lmr();
            }
        }

        private sealed class DeviceEntryUpdater
        {
            public EntryData Source;
            public ServerMessageHandler Owner;

            internal void UpdateEntry()
            {
                if (Owner.DirectoryViewModel.Count == 0) return;

                // fop and foq are passed on by scope: to mle on a domain, or to
                // CollectRoutingNodes on a device. Other scopes are ignored.
                if (Source.fon.cpx == AccountScope.domain)
                {
                    DomainNode dm = Owner.DirectoryViewModel[0].hcj<DomainNode>(Source.fon.cpw);
                    if (dm == null) return;
                    dm.mle(Source.fop, Source.foq);
                }
                else if (Source.fon.cpx == AccountScope.machine)
                {
                    ManagedDevice dev = Owner.DirectoryViewModel[0].hcj<ManagedDevice>(Source.fon.cpw);
                    if (dev == null) return;
                    dev.CollectRoutingNodes(Source.fop, Source.foq);
                }
            }
        }

        private sealed class LicenseClearer
        {
            public LicenseData Source;
            public ServerMessageHandler Owner;
            public Predicate<ManagedDevice> CachedDevicePredicate;
            public Func<LicenseInfo2, bool> CachedLicensePredicate;

            internal void ClearLicense()
            {
                if (Owner.DirectoryViewModel.Count == 0) return;

                // The device is found by a byte-wise comparison of its GUID with dca.
                ManagedDevice device = Owner.DirectoryViewModel[0].hcj<ManagedDevice>(CachedDevicePredicate ?? (CachedDevicePredicate = IsSameDevice));

                if (device == null) return;

                // fin's DeviceInfo for dca is reset to Undefined only when its type is defined and
                // eyh accepts the type of the tree device's license with serial number dcc.
                DeviceInfo deviceInfo = Owner.protocol.fin(Source.dca);

                if (deviceInfo != null && deviceInfo.LicenseType != LicenseEdition.Undefined)
                {
                    if (LicenseChecker.eyh(device.DeviceInfo.Licenses.FirstOrDefault(CachedLicensePredicate ?? (CachedLicensePredicate = IsSameSerialNumber)).Type))
                    {
                        deviceInfo.LicenseType = LicenseEdition.Undefined;
                    }
                }

                // The serial dcc is then passed to gfd on the tree device's info, and a message
                // box is shown, whether or not the license type was reset.
                device.DeviceInfo.gfd(Source.dcc);
                MessageBoxes.lgx(StringResources.inz(-2001876947));
            }

            internal bool IsSameDevice(ManagedDevice device)
            {
                return ByteArrayComparer.fqt(device.DeviceInfo.GUID, Source.dca);
            }

            internal bool IsSameSerialNumber(LicenseInfo2 license)
            {
                return license.SerialNumber == Source.dcc;
            }
        }

        private sealed class HostNodeCreator
        {
            public ItemIdReply Source;
            public ServerMessageHandler Owner;

            internal void AddHost()
            {
                // A new DeviceNode is built from the reply's hwb, fet and feu, together with the
                // domain's mjm, then added under domain fet and selected. If the domain is not
                // found, nothing is created.
                DomainNode domain = Owner.DirectoryViewModel[0].hcj<DomainNode>(Source.hvz.fet);

                if (domain != null)
                {
                    PermissionSettings settings = default(PermissionSettings);
                    settings.ftk = Source.hwb;
                    settings.ftl = Source.hvz.fet;
                    settings.ftm = Source.hvz.feu;

                    DeviceNode node = new DeviceNode(settings, domain.mjm);
                    domain.mli(node);
                    node.IsExpanded = true;
                    node.IsSelected = true;
                }
            }
        }

        private sealed partial class ContextHolder
        {
            /// <summary>
            /// These fields hold a device selection reply and its handler for use by members
            /// declared elsewhere in this class.
            /// </summary>
            public DeviceSelection Source;
            public ServerMessageHandler Owner;
        }
    }
}

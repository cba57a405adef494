using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using App.Firewall;
namespace App.Views
{
    internal sealed partial class FirewallFolder : TreeItem
    {
        /// <summary>
        /// Categories currently shown as grouped entries rather than as flat child lists;
        /// UpdateCategoryPlacement moves categories in and out, and GetGroupedInsertIndex picks
        /// where each one goes.
        /// </summary>
        private ObservableCollection<DeviceNode> groupedCategories;
        /// <summary>
        /// Filtered view over groupedCategories; it is wrapped in the last container of
        /// compositeCollection, and OnContentChanged and OnCleared set its filter.
        /// </summary>
        private ListCollectionView groupedCategoriesView;
        /// <summary>
        /// The five category nodes are created once in the constructor and never replaced;
        /// CollectMatchesInChildren, AddChildNode and TryGetCategory all assume each kind of child
        /// lives in one fixed category.
        /// </summary>
        public DeviceNode FolderCategory;
        public DeviceNode DeviceCategory;
        public DeviceNode PermissionCategory;
        public DeviceNode PolicyCategory;
        public DeviceNode AssociationCategory;
        /// <summary>
        /// Each container wraps one category's ChildrenView. folderContainer stays in
        /// compositeCollection for good, while the other four are inserted or removed by
        /// UpdateCategoryPlacement.
        /// </summary>
        private CollectionContainer folderContainer;
        private CollectionContainer deviceContainer;
        private CollectionContainer permissionContainer;
        private CollectionContainer policyContainer;
        private CollectionContainer associationContainer;
        /// <summary>
        /// Items source for the tree: the flat containers plus one container over
        /// groupedCategoriesView, which stays last because inserts never go past Count - 1.
        /// </summary>
        private CompositeCollection compositeCollection;
        /// <summary>
        /// Non-null only while the association dialog is open; CollectFirewallPolicies and
        /// CollectRoutingRules check it for null before filling it.
        /// </summary>
        private FirewallPolicyAssociationWindow policyDialog;
        /// <summary>
        /// Non-null only while ImportFirewallPolicy's modal picker is open; ShowPermissionPicker
        /// fills the list only when it is set.
        /// </summary>
        private FolderPickerDialog folderPicker;
        private bool dontInheritFirewallPolicies;
        private readonly Dictionary<AccessDecision, string> defaultFirewallActionOptions;
        private bool isDomainRoot;
        /// <summary>
        /// Bit set from the folder record. Each Is... flag property below tests one bit, and the
        /// private setter is the only place that raises their change notifications.
        /// </summary>
        private int permissionMask;
        private RelayCommand registerAnonymousDeviceCommand;
        private RelayCommand createFolderCommand;
        private RelayCommand createUserCommand;
        private RelayCommand createGroupCommand;
        private RelayCommand createFirewallPolicyCommand;
        private RelayCommand pasteCommand;
        private RelayCommand deleteCommand;
        private RelayCommand renameCommand;
        private RelayCommand importFirewallPolicyCommand;
        private RelayCommand createAssociationCommand;
        private RelayCommand editAssociationCommand;
        private RelayCommand deleteAssociationCommand;
        private RelayCommand addPermissionCommand;
        private RelayCommand removePermissionCommand;
        private RelayCommand collapseAllCommand;
        private RelayCommand expandAllCommand;
        private ObservableCollection<PermissionEntry> permissions;
        private PermissionEntry selectedPermission;
        private ListCollectionView permissionsView;
        private readonly ObservableCollection<FirewallRule> firewallPolicyAssociations;
        private readonly ListCollectionView firewallPolicyAssociationsView;
        /// <summary>
        /// Holds Allow only until LoadFromRecord, called in the constructor, overwrites it from
        /// record.fwj.
        /// </summary>
        private AccessDecision defaultFirewallAction = AccessDecision.Allow;
        /// <summary>
        /// The base takes record.fwe as the node ID. The sort views must exist before
        /// LoadFromRecord runs, because its setters raise change notifications.
        /// </summary>
        public FirewallFolder(DeviceEntry record, DeviceNode parent) : base(record.fwe, parent) {
            // Pairs each AccessDecision with a resource string for display; only Allow and Deny
            // are offered.
            defaultFirewallActionOptions = new Dictionary<AccessDecision, string>();
            defaultFirewallActionOptions.Add(AccessDecision.Allow, ResourceStrings.blv(739776991));
            defaultFirewallActionOptions.Add(AccessDecision.Deny, ResourceStrings.blv(739776971));
            permissions = new ObservableCollection<PermissionEntry>();
            permissionsView = new ListCollectionView(permissions);
            // Both lists are sorted through CustomSort on their views, so bindings that want the
            // ordered list must use the views rather than the raw collections.
            permissionsView.CustomSort = new PermissionsComparer();
            firewallPolicyAssociations = new ObservableCollection<FirewallRule>();
            firewallPolicyAssociationsView = new ListCollectionView(firewallPolicyAssociations);
            firewallPolicyAssociationsView.CustomSort = new FirewallPolicyAssociation_ByInheritedAndUsername_Comparer();
            LoadFromRecord(record);
            groupedCategories = new ObservableCollection<DeviceNode>();
            groupedCategoriesView = new ListCollectionView(groupedCategories);
            // Each category is a DeviceNode built with a LogCategory value and this folder as
            // parent. Because of this, a subfolder's Parent is a category and ParentFolder must
            // step up two levels.
            FolderCategory = new DeviceNode(LogCategory.Servers, this);
            DeviceCategory = new DeviceNode(LogCategory.Computers, this);
            PermissionCategory = new DeviceNode(LogCategory.Policies, this);
            PolicyCategory = new DeviceNode(LogCategory.Users, this);
            AssociationCategory = new DeviceNode(LogCategory.Groups, this);
            Children.Add(FolderCategory);
            Children.Add(DeviceCategory);
            Children.Add(PermissionCategory);
            Children.Add(PolicyCategory);
            Children.Add(AssociationCategory);
            // Containers wrap ChildrenView rather than Children, so whatever view a category
            // exposes is what appears in the composite list.
            folderContainer = new CollectionContainer(){Collection = FolderCategory.ChildrenView};
            deviceContainer = new CollectionContainer(){Collection = DeviceCategory.ChildrenView};
            permissionContainer = new CollectionContainer(){Collection = PermissionCategory.ChildrenView};
            policyContainer = new CollectionContainer(){Collection = PolicyCategory.ChildrenView};
            associationContainer = new CollectionContainer(){Collection = AssociationCategory.ChildrenView};
            // Only the subfolder container and the grouped view are added here. The other four
            // containers enter compositeCollection the first time UpdateCategoryGrouping runs,
            // from CollectMatchesInChildren, AddChildNode or RemoveChildNode; even empty
            // categories get a flat container then.
            compositeCollection = new CompositeCollection();
            compositeCollection.Add(folderContainer);
            compositeCollection.Add(new CollectionContainer(){Collection = groupedCategoriesView});
        }
        /// <summary>
        /// Read from the application-wide manager, not from this folder's PermissionMask.
        /// </summary>
        public bool IsAdministratorViewDomainOperationLogs {
            get {
                return ShellApplication.Manager.IsAdministratorViewDomainOperationLogs;
            }
        }
        public System.Collections.IList CompositeCollection {
            get {
                return compositeCollection;
            }
        }
        /// <summary>
        /// Written only through LoadFromRecord. It raises its two notifications only when the value
        /// actually changes, so reloading an unchanged record does not refresh bindings.
        /// </summary>
        public bool DontInheritFirewallPolicies {
            get {
                return dontInheritFirewallPolicies;
            }
            set {
                if (dontInheritFirewallPolicies != value) {
                    dontInheritFirewallPolicies = value;
                    OnPropertyChanged(ResourceStrings.blv(739776941));
                    OnPropertyChanged(ResourceStrings.blv(739776883));
                }
            }
        }
        /// <summary>
        /// Bound for editing: the getter reads the stored flag, but the setter leaves it untouched
        /// and only sends the new value through SendAccessRights. The bound value changes only when
        /// a later record passes through LoadFromRecord. For a folder with the network security
        /// bit, the group device permissions are requested again as well.
        /// </summary>
        public bool EditDontInheritFirewallPolicies {
            get {
                return dontInheritFirewallPolicies;
            }
            set {
                ShellApplication.Manager.SendAccessRights(ID, Name, true, value, false, AccessDecision.Allow);
                if (IsNetworkSecurity) {
                    ShellApplication.Manager.ServerProtocol.SharedResources_DevicePermissions_Group(ID, 0);
                }
            }
        }
        public Dictionary<AccessDecision, string> DefaultFirewallActionOptions {
            get {
                return defaultFirewallActionOptions;
            }
        }
        /// <summary>
        /// Written only through LoadFromRecord; like the other stored flags, it raises
        /// notifications only on a real change.
        /// </summary>
        public AccessDecision DefaultFirewallAction {
            get {
                return defaultFirewallAction;
            }
            set {
                if (defaultFirewallAction != value) {
                    defaultFirewallAction = value;
                    OnPropertyChanged(ResourceStrings.blv(739776913));
                    OnPropertyChanged(ResourceStrings.blv(739776909));
                }
            }
        }
        /// <summary>
        /// Same pattern as EditDontInheritFirewallPolicies: the setter sends the chosen action
        /// through SendAccessRights with a different set of flag arguments and leaves
        /// defaultFirewallAction as it is.
        /// </summary>
        public AccessDecision EditDefaultFirewallAction {
            get {
                return defaultFirewallAction;
            }
            set {
                ShellApplication.Manager.SendAccessRights(ID, Name, false, false, true, value);
            }
        }
        /// <summary>
        /// Set from the record in LoadFromRecord, where a folder whose fwg is zero counts as the
        /// domain root.
        /// </summary>
        public bool IsDomainRoot {
            get {
                return isDomainRoot;
            }
            set {
                if (value != isDomainRoot) {
                    isDomainRoot = value;
                    OnPropertyChanged(ResourceStrings.blv(739784854));
                    OnPropertyChanged(ResourceStrings.blv(739784837));
                }
            }
        }
        /// <summary>
        /// Read-only inverse with no setter; it raises no notification of its own.
        /// </summary>
        public bool IsNotDomainRoot {
            get {
                return !isDomainRoot;
            }
        }
        /// <summary>
        /// The setter is private, so only LoadFromRecord changes the mask; one change raises nine
        /// notifications for the properties that depend on it.
        /// </summary>
        public int PermissionMask {
            get {
                return permissionMask;
            }
            private set {
                if (value != permissionMask) {
                    permissionMask = value;
                    OnPropertyChanged(ResourceStrings.blv(739784895));
                    OnPropertyChanged(ResourceStrings.blv(739776696));
                    OnPropertyChanged(ResourceStrings.blv(739777447));
                    OnPropertyChanged(ResourceStrings.blv(739776822));
                    OnPropertyChanged(ResourceStrings.blv(739776726));
                    OnPropertyChanged(ResourceStrings.blv(739776753));
                    OnPropertyChanged(ResourceStrings.blv(739776660));
                    OnPropertyChanged(ResourceStrings.blv(739785047));
                    OnPropertyChanged(ResourceStrings.blv(739784784));
                }
            }
        }
        /// <summary>
        /// Turns the mask into text by casting it to AccessPermissions and passing it to
        /// RemoteDevice.DescribePermissions.
        /// </summary>
        public string PermissionMaskDisplay {
            get {
                return RemoteDevice.DescribePermissions((AccessPermissions)PermissionMask);
            }
        }
        /// <summary>
        /// Each flag is a single-bit test. Example: a mask of 8200 is 8192 + 8, so
        /// IsAdministratorWriteUsers and IsNetworkSecurity are true and the other five mask flags
        /// are false.
        /// </summary>
        public bool IsAdministratorWriteUsers {
            get {
                return (PermissionMask & 8192) == 8192;
            }
        }
        public bool IsAdministratorReadUsers {
            get {
                return (PermissionMask & 4096) == 4096;
            }
        }
        public bool IsAdministratorManageFolders {
            get {
                return (PermissionMask & 16384) == 16384;
            }
        }
        public bool IsAdministratorViewStatistics {
            get {
                return (PermissionMask & 32768) == 32768;
            }
        }
        public bool IsInstaller {
            get {
                return (PermissionMask & 2) == 2;
            }
        }
        public bool IsNetworkSecurity {
            get {
                return (PermissionMask & 8) == 8;
            }
        }
        public bool IsAdministratorViewDomainLogs {
            get {
                return (PermissionMask & 65536) == 65536;
            }
        }
        /// <summary>
        /// The root folder (no Parent) always gets its own image, whatever its mask. Otherwise a
        /// folder with the write-users or network-security bit gets the second image and any other
        /// folder the third; with mask 8, a non-root folder takes the second branch.
        /// </summary>
        public string ImagePath {
            get {
                if (Parent == null) {
                    return ResourceStrings.blv(739784780);
                }
                if (IsAdministratorWriteUsers || IsNetworkSecurity) {
                    return ResourceStrings.blv(739773647);
                }
                return ResourceStrings.blv(739784807);
            }
        }
        /// <summary>
        /// Called by the constructor and again whenever CollectMatchesInChildren finds this
        /// folder's record. fwg is compared against parent folder ids in CollectMatchesInChildren,
        /// so zero here marks a folder with no parent folder.
        /// </summary>
        public void LoadFromRecord(DeviceEntry record) {
            Name = record.fwf;
            PermissionMask = record.fwh;
            DontInheritFirewallPolicies = record.fwi;
            IsDomainRoot = record.fwg == 0;
            DefaultFirewallAction = record.fwj;
        }
        /// <summary>
        /// Each command is built on first read and cached in its field, so every binding gets the
        /// same instance.
        /// </summary>
        public ICommand RegisterAnonymousDevice {
            get {
                if (registerAnonymousDeviceCommand == null) {
                    registerAnonymousDeviceCommand = new RelayCommand(delegate (object parameter) {
                        AnonymousDeviceDialog dialog = new AnonymousDeviceDialog();
                        dialog.ShowDialog();
                        // FinalResult is nullable; a null result counts as cancel, and nothing is
                        // sent.
                        if (dialog.FinalResult.GetValueOrDefault(false)) {
                            // Both text box values go out with this folder's ID.
                            ShellApplication.Manager.SendEndpoint(dialog.FirstTextBox.Text, dialog.SecondTextBox.Text, ID);
                        }
                    } , (object parameter) => true);
                }
                return registerAnonymousDeviceCommand;
            }
        }
        public ICommand CreateFolderCommand {
            get {
                if (createFolderCommand == null) {
                    createFolderCommand = new RelayCommand(delegate (object parameter) {
                        // The command is always enabled; a folder without the manage-folders bit
                        // (16384) silently ignores it.
                        if (IsAdministratorManageFolders) {
                            ShellApplication.Manager.SendDeviceSelection(ID);
                        }
                    } , (object parameter) => true);
                }
                return createFolderCommand;
            }
        }
        public ICommand CreateUserCommand {
            get {
                if (createUserCommand == null) {
                    // Create user, group and policy are always enabled and make no mask check on
                    // the client.
                    createUserCommand = new RelayCommand(CreateUserExecute, (object parameter) => true);
                }
                return createUserCommand;
            }
        }
        public ICommand CreateGroupCommand {
            get {
                if (createGroupCommand == null) {
                    createGroupCommand = new RelayCommand(CreateGroupExecute, (object parameter) => true);
                }
                return createGroupCommand;
            }
        }
        public ICommand CreateFirewallPolicyCommand {
            get {
                if (createFirewallPolicyCommand == null) {
                    createFirewallPolicyCommand = new RelayCommand(CreateFirewallPolicyExecute, (object parameter) => true);
                }
                return createFirewallPolicyCommand;
            }
        }
        public override ICommand PasteCommand {
            get {
                if (pasteCommand == null) {
                    pasteCommand = new RelayCommand(delegate (object parameter) {
                        // Whatever the clipboard view model holds is applied with this folder's ID
                        // as the target.
                        ClipboardItemViewModel.Instance.ApplyRules(ID);
                    } , (object parameter) => true);
                }
                return pasteCommand;
            }
        }
        public override ICommand DeleteCommand {
            get {
                if (deleteCommand == null) {
                    // CanDelete and CanRename both require a Parent, so the root folder can never
                    // be deleted or renamed through these commands.
                    deleteCommand = new RelayCommand(DeleteExecute, CanDelete);
                }
                return deleteCommand;
            }
        }
        public override ICommand RenameCommand {
            get {
                if (renameCommand == null) {
                    renameCommand = new RelayCommand(delegate (object parameter) {
                        if (!IsAdministratorManageFolders) {
                            return;
                        }
                        // The current name seeds the prompt, with 90 as PromptText's second
                        // argument. The rename is sent only when the result's IsEnabled returns
                        // true.
                        FlagLabel result = InputDialogs.PromptText(Name, 90);
                        if (result.IsEnabled()) {
                            // The new label goes out through SendAccessRights with all three flags
                            // false and Allow as the action. This is the same call the edit
                            // properties use, with other flag values.
                            ShellApplication.Manager.SendAccessRights(ID, result.GetLabel(), false, false, false, AccessDecision.Allow);
                        }
                    } , CanRename);
                    return renameCommand;
                }
                return renameCommand;
            }
        }
        public ICommand ImportFirewallPolicyCommand {
            get {
                if (importFirewallPolicyCommand == null) {
                    importFirewallPolicyCommand = new RelayCommand(ImportFirewallPolicyExecute, (object parameter) => true);
                }
                return importFirewallPolicyCommand;
            }
        }
        private void ImportFirewallPolicy() {
            // A new picker is stored in folderPicker before the request goes out, so
            // ShowPermissionPicker can fill it when the reply arrives during ShowDialog.
            folderPicker = new FolderPickerDialog();
            folderPicker.MaxHeight = 300d;
            folderPicker.MinWidth = 400d;
            folderPicker.Title = ResourceStrings.blv(739784707);
            // The list starts marked not ready; ShowPermissionPicker marks it ready after loading
            // the items.
            folderPicker.SetListReady(false);
            ShellApplication.Manager.SendFolderRequest(ID);
            folderPicker.ShowDialog();
            if (folderPicker.FinalResult.GetValueOrDefault(false)) {
                // The selected item is one of the SessionInfo objects built by
                // ShowPermissionPicker. Its ID is sent first, this folder's ID second, and
                // BoolFlag.folder third.
                SessionInfo selected = (SessionInfo)folderPicker.GetItemList().SelectedValue;
                ShellApplication.Manager.SendTimeRange(selected.ID, ID, BoolFlag.folder);
            }
            // Clearing the field turns a reply that arrives after the dialog closes into a no-op
            // in ShowPermissionPicker.
            folderPicker = null;
        }
        /// <summary>
        /// True when a direct (not inherited) entry already carries this id in UserAssignmentCount,
        /// so inherited entries never block a new grant. The group check below works the same way
        /// on GroupAssignmentCount.
        /// </summary>
        private bool HasOwnUserPermission(int userId) {
            return System.Linq.Enumerable.Count(System.Linq.Enumerable.Where(permissions, entry => entry.UserAssignmentCount == userId && !entry.Inherited)) > 0;
        }
        private bool HasOwnGroupPermission(int groupId) {
            return System.Linq.Enumerable.Count(System.Linq.Enumerable.Where(permissions, entry => entry.GroupAssignmentCount == groupId && !entry.Inherited)) > 0;
        }
        /// <summary>
        /// A null association means create. Otherwise it edits, and only the changed parts are
        /// flagged to the server. The dialog is held in policyDialog so CollectFirewallPolicies and
        /// CollectRoutingRules can fill it with the server replies that the two requests below
        /// trigger.
        /// </summary>
        private void EditFirewallPolicyAssociation(FirewallRule association) {
            policyDialog = new FirewallPolicyAssociationWindow(association);
            ShellApplication.Manager.SendCapacityRequest(ID, 0);
            ShellApplication.Manager.SendWriteRequest(ID, 0);
            policyDialog.ShowDialog();
            if (policyDialog.FinalResult.GetValueOrDefault(false)) {
                int policyId = policyDialog.GetSelectedFirewallPolicyId();
                int userId = policyDialog.GetSelectedUserId();
                int groupId = policyDialog.GetSelectedGroupId();
                // Any SelectedAction other than PolicyAction.Allow is sent as false.
                bool allow = policyDialog.SelectedAction == FirewallPolicyAssociationWindow.PolicyAction.Allow;
                if (association == null) {
                    ShellApplication.Manager.SendRemoteOptions(policyId, ID, 0, userId, groupId, allow);
                } else {
                    // Each flag compares the old association with the dialog's choice, and the new
                    // values are sent for all parts. Example: an association for user 5 and group
                    // 0 edited to user 0 and group 7 sets userGroupChanged, while an unchanged
                    // policy id and action leave the other two flags false.
                    bool policyChanged = !(association.FirewallPolicyID == policyId);
                    bool userGroupChanged = association.UserID != userId || !(association.GroupID == groupId);
                    bool actionChanged = !(association.Allow == allow);
                    ShellApplication.Manager.SendDisplayOptions(association.ID, ID, 0, policyChanged, policyId, userGroupChanged, userId, groupId, actionChanged, allow);
                }
            }
            // Cleared after the dialog closes, so later replies no longer push data into a closed
            // window.
            policyDialog = null;
        }
        public ICommand CreateFirewallPolicyAssociationCommand {
            get {
                if (createAssociationCommand == null) {
                    createAssociationCommand = new RelayCommand(CreateFirewallPolicyAssociationExecute, (object parameter) => true);
                }
                return createAssociationCommand;
            }
        }
        public ICommand EditFirewallPolicyAssociationCommand {
            get {
                if (editAssociationCommand == null) {
                    editAssociationCommand = new RelayCommand(EditFirewallPolicyAssociationExecute, (object parameter) => true);
                }
                return editAssociationCommand;
            }
        }
        public ICommand DeleteFirewallPolicyAssociationCommand {
            get {
                if (deleteAssociationCommand == null) {
                    deleteAssociationCommand = new RelayCommand(delegate (object parameter) {
                        // A parameter that is not a FirewallRule, including null, is ignored;
                        // otherwise the association's ID is sent with this folder's ID.
                        if (parameter is FirewallRule) {
                            FirewallRule association = parameter as FirewallRule;
                            ShellApplication.Manager.SendPolicyFlags(association.ID, ID, 0);
                        }
                    } , (object parameter) => true);
                }
                return deleteAssociationCommand;
            }
        }
        public ICommand AddPermissionCommand {
            get {
                if (addPermissionCommand == null) {
                    addPermissionCommand = new RelayCommand(AddPermissionExecute, (object parameter) => true);
                }
                return addPermissionCommand;
            }
        }
        public ICommand RemovePermissionCommand {
            get {
                if (removePermissionCommand == null) {
                    removePermissionCommand = new RelayCommand(delegate (object parameter) {
                        // This is a hard cast. A non-PermissionEntry parameter throws, while null is
                        // skipped.
                        PermissionEntry entry = (PermissionEntry)parameter;
                        if (entry != null) {
                            // Removal is requested by the entry's ObjectId; the command does not
                            // change the local permissions list itself.
                            ShellApplication.Manager.SendHostCode(entry.ObjectId);
                        }
                    } , (object parameter) => true);
                }
                return removePermissionCommand;
            }
        }
        public ICommand CollapseAllCommand {
            get {
                if (collapseAllCommand == null) {
                    // Collapse and expand delegate to CollapseAll and ExpandDescendants for this
                    // folder's subtree.
                    collapseAllCommand = new RelayCommand(CollapseAllExecute, (object parameter) => true);
                }
                return collapseAllCommand;
            }
        }
        public ICommand ExpandAllCommand {
            get {
                if (expandAllCommand == null) {
                    expandAllCommand = new RelayCommand(ExpandAllExecute, (object parameter) => true);
                }
                return expandAllCommand;
            }
        }
        public ObservableCollection<PermissionEntry> Permissions {
            get {
                return permissions;
            }
        }
        public PermissionEntry SelectedPermission {
            get {
                return selectedPermission;
            }
            set {
                // Raises its single notification only when a different entry is selected.
                if (selectedPermission != value) {
                    selectedPermission = value;
                    OnPropertyChanged(ResourceStrings.blv(739783670));
                }
            }
        }
        public ListCollectionView PermissionsView {
            get {
                return permissionsView;
            }
        }
        public ObservableCollection<FirewallRule> FirewallPolicyAssociations {
            get {
                return firewallPolicyAssociations;
            }
        }
        public ListCollectionView FirewallPolicyAssociationsView {
            get {
                return firewallPolicyAssociationsView;
            }
        }
        public override void OnRefresh() {
            // A refresh first sends SendSessionState for this folder, then re-requests whatever
            // permission data the mask allows.
            ShellApplication.Manager.SendSessionState(ID);
            SyncPermissions();
        }
        public void SyncPermissions() {
            // Each request depends on one mask bit: write-users (8192) triggers SendPairValue, and
            // network security (8) requests the group device permissions. With neither bit set,
            // nothing is sent.
            if (IsAdministratorWriteUsers) {
                ShellApplication.Manager.SendPairValue(ID, 0);
            }
            if (IsNetworkSecurity) {
                ShellApplication.Manager.ServerProtocol.SharedResources_DevicePermissions_Group(ID, 0);
            }
        }
        public override bool HasAssistanceRequest() {
            // A folder reports an assistance request when any of its five category nodes does; it
            // has no flag of its own.
            foreach (TreeNodeViewModel child in Children) {
                if (child.HasAssistanceRequest()) {
                    return true;
                }
            }
            return false;
        }
        protected override void OnContentChanged(string filter, TreeItem.DeviceFilterFlags flags) {
            // When this folder's own name matches, the filter is cleared for everything below, so
            // all descendants stay visible. Example: filter "lab" on a folder named "lab A" passes
            // an empty filter to each category.
            if (TreeItem.ContainsIgnoreCase(Name, filter)) {
                filter = string.Empty;
            }
            foreach (TreeNodeViewModel child in Children) {
                child.SetContent(filter, flags);
            }
            // The grouped view uses the same filter and flags the children received, including the
            // cleared filter when the folder name matched.
            groupedCategoriesView.Filter = TreeItem.CreateFilter(filter, flags);
        }
        protected override void OnCleared() {
            foreach (TreeNodeViewModel child in Children) {
                child.Clear();
            }
            // Expansion goes back to the state saved before filtering began, and the grouped view
            // drops its filter.
            IsExpanded = WasExpandedBeforeFiltered;
            groupedCategoriesView.Filter = null;
        }
        public string Path {
            // The root folder yields an empty path, and its name never appears; a separator is
            // added only between non-empty parts. Example: for root, then A, then B, A's path is
            // "A" and B's is "A" + separator + "B".
            get {
                FirewallFolder parentFolder = ParentFolder;
                if (parentFolder == null) {
                    return string.Empty;
                }
                return parentFolder.Path + (parentFolder.Path != string.Empty ? ResourceStrings.blv(739815401) : string.Empty) + Name;
            }
        }
        /// <summary>
        /// A folder's Parent is a category DeviceNode, so the owning folder is two levels up.
        /// Returns null at the root.
        /// </summary>
        public FirewallFolder ParentFolder {
            get {
                if (Parent is DeviceNode) {
                    return ((DeviceNode)Parent).Parent as FirewallFolder;
                }
                return null;
            }
        }
        public void CollectFirewallPolicies(List<FirewallNodeInfo> groups) {
            // Walks from this folder up to the root. At each level CollectMatches is called with
            // the groups list, and the FirewallRulesFolder nodes under that level's
            // PermissionCategory are gathered, this folder's first and the root's last.
            List<FirewallRulesFolder> candidates = new List<FirewallRulesFolder>();
            for (FirewallFolder folder = this; folder != null; folder = folder.ParentFolder) {
                folder.CollectMatches(groups);
                ObservableCollection<TreeNodeViewModel> children = folder.PermissionCategory.Children;
                candidates.AddRange(System.Linq.Enumerable.Select(System.Linq.Enumerable.Where(children, node => node is FirewallRulesFolder), node => node as FirewallRulesFolder));
            }
            // The walk runs even when no dialog is open; only the hand-off to the dialog is
            // skipped.
            if (policyDialog != null) {
                policyDialog.SetFirewallPolicies(candidates);
            }
        }
        public void CollectRoutingRules(List<UserInfo> policies, List<GroupAssignment> links) {
            List<UserEditor> policyNodes = new List<UserEditor>();
            List<DeviceLeaf> groupNodes = new List<DeviceLeaf>();
            for (FirewallFolder folder = this; folder != null; folder = folder.ParentFolder) {
                // Each level reconciles only its links and policies. Folders, devices and groups
                // get fresh empty lists with removal off, recurse is false, and nodes missing from
                // links or policies are removed. The empty folders list also skips reloading the
                // folder's own record.
                folder.CollectMatchesInChildren(new List<DeviceEntry>(), false, new List<DeviceRecord>(), false, links, true, policies, true, new List<FirewallNodeInfo>(), false, false);
                // After each level is reconciled, its user editors and leaf groups are gathered,
                // nearest level first, for the dialog.
                policyNodes.AddRange(System.Linq.Enumerable.Select(System.Linq.Enumerable.Where(folder.PolicyCategory.Children, node => node is UserEditor), node => node as UserEditor));
                groupNodes.AddRange(System.Linq.Enumerable.Select(System.Linq.Enumerable.Where(folder.AssociationCategory.Children, node => node is DeviceLeaf), node => node as DeviceLeaf));
            }
            if (policyDialog != null) {
                policyDialog.SetUserGroups(policyNodes, groupNodes);
            }
        }
        public void LoadFirewallPolicyAssociations(List<FirewallPolicyAssociationInfo> rows) {
            // Rebuilds the list from scratch on every call, so no FirewallRule object is kept
            // between loads.
            firewallPolicyAssociations.Clear();
            foreach (FirewallPolicyAssociationInfo row in rows) {
                // Each id lands in UserID or GroupID by UOwner, and in FolderID or MachineID by
                // TargetType, leaving the other field at 0. Inherited is false only for a folder
                // target equal to this folder. Example: a row targeting folder 12 is direct in
                // folder 12 and inherited everywhere else, as is any machine target.
                firewallPolicyAssociations.Add(new FirewallRule(row.ID){UserID = row.UOwner == BoolFlag.user ? row.OwnerID : 0, GroupID = row.UOwner == BoolFlag.group ? row.OwnerID : 0, FolderID = row.TargetType == BoolFlag.folder ? row.TargetID : 0, MachineID = row.TargetType == BoolFlag.machine ? row.TargetID : 0, FirewallPolicyID = row.FirewallPolicyID, FirewallPolicyName = row.FirewallPolicyName, UserGroupDisplay = row.UsernameDomain, Inherited = !(row.TargetType == BoolFlag.folder && row.TargetID == ID), Allow = row.Allow == PolicyAction.Allow});
            }
            // Refresh re-applies the view's custom sort to the rebuilt list.
            firewallPolicyAssociationsView.Refresh();
        }
        public void SyncPermissionsFromServer(Sheet sheet) {
            // Reconciles by id with set differences. Example: server ids {1, 2, 3} and local ids
            // {2, 4} give added {1, 3}, removed {4} and updated {2}.
            HashSet<int> serverIds = new HashSet<int>(System.Linq.Enumerable.Select(sheet.Items, item => item.HDomainObjectID));
            HashSet<int> localIds = new HashSet<int>(System.Linq.Enumerable.Select(Permissions, entry => entry.ObjectId));
            // The Except results are lazy, but they read localIds, a separate set built before the
            // loop, so adding to permissions below does not change them.
            IEnumerable<int> addedIds = System.Linq.Enumerable.Except(serverIds, localIds);
            IEnumerable<int> removedIds = System.Linq.Enumerable.Except(localIds, serverIds);
            // Server ids that are not new are exactly those already present locally, and entries
            // are only added before the removal pass, so First below always finds a match.
            IEnumerable<int> updatedIds = System.Linq.Enumerable.Except(serverIds, addedIds);
            foreach (AccessEntryData item in sheet.Items) {
                if (System.Linq.Enumerable.Contains(addedIds, item.HDomainObjectID)) {
                    // New entries are built with the sheet's Row and Column, this folder's
                    // IsDomainRoot and true. Existing entries are reloaded in place, so the same
                    // objects stay in the list.
                    permissions.Add(new PermissionEntry(item, sheet.Row, sheet.Column, IsDomainRoot, true));
                } else if (System.Linq.Enumerable.Contains(updatedIds, item.HDomainObjectID)) {
                    System.Linq.Enumerable.First(permissions, entry => entry.ObjectId == item.HDomainObjectID).LoadFromData(item);
                }
            }
            // Iterates a copy from ToList, because removing from an ObservableCollection while
            // enumerating it throws.
            foreach (PermissionEntry entry in System.Linq.Enumerable.ToList(permissions)) {
                if (System.Linq.Enumerable.Contains(removedIds, entry.ObjectId)) {
                    permissions.Remove(entry);
                }
            }
        }
        public void ShowPermissionPicker(List<FirewallNodeInfo> groups) {
            // The field is copied to a local before the null check; when no picker is open, the
            // reply is dropped.
            FolderPickerDialog picker = folderPicker;
            if (picker == null) {
                return;
            }
            ListBox list = picker.GetItemList();
            // Items are sorted by name and wrapped as SessionInfo objects whose ID
            // ImportFirewallPolicy reads back after the dialog closes.
            IOrderedEnumerable<FirewallNodeInfo> ordered = System.Linq.Enumerable.OrderBy(groups, group => group.Name);
            list.ItemsSource = System.Linq.Enumerable.Select(ordered, group => new SessionInfo { ID = group.Id, Name = group.Name });
            picker.GetItemList().DisplayMemberPath = ResourceStrings.blv(739809185);
            picker.GetItemList().SelectedValue = ResourceStrings.blv(739784764);
            // The list is marked ready only after its items and display settings are in place.
            picker.SetListReady(true);
        }
        public override void CollectMatchesInChildren(List<DeviceEntry> folders, bool removeMissingFolders, List<DeviceRecord> devices, bool removeMissingDevices, List<GroupAssignment> links, bool removeMissingLinks, List<UserInfo> policies, bool removeMissingPolicies, List<FirewallNodeInfo> groups, bool removeMissingGroups, bool recurse = true) {
            // The lists passed in are shared work lists: every record this folder uses is removed
            // from them, and what remains is left for other folders and for the recursive call at
            // the end. The folder's own record, if present, is loaded and consumed first.
            if (System.Linq.Enumerable.Count(folders, IsOwnRecord) > 0) {
                DeviceEntry ownRecord = System.Linq.Enumerable.First(folders, IsOwnRecordMatch);
                LoadFromRecord(ownRecord);
                folders.Remove(ownRecord);
            }
            // Each category is reconciled the same way. A node whose record names another folder
            // is dropped and the record stays for its new owner; a node whose record names this
            // folder is updated and its record consumed; a node with no record is dropped only
            // when its removeMissing flag is set. Removals are collected first and applied after
            // the loop, because Children cannot change while it is being enumerated.
            List<TreeNodeViewModel> staleDevices = new List<TreeNodeViewModel>();
            foreach (TreeNodeViewModel node in DeviceCategory.Children) {
                if (node is DeviceViewModel) {
                    DeviceViewModel device = node as DeviceViewModel;
                    // Devices match DeviceInfo.ID against DeviceId, and TryApplyRename updates the
                    // existing node instead of replacing it.
                    int index = devices.FindIndex(candidate => candidate.DeviceId == device.DeviceInfo.ID);
                    if (index >= 0) {
                        DeviceRecord deviceEntry = System.Linq.Enumerable.ElementAt(devices, index);
                        if (deviceEntry.FolderId != ID) {
                            staleDevices.Add(device);
                        } else {
                            device.TryApplyRename(deviceEntry);
                            devices.RemoveAt(index);
                        }
                    } else if (removeMissingDevices) {
                        staleDevices.Add(device);
                    }
                }
            }
            foreach (TreeNodeViewModel stale in staleDevices) {
                DeviceCategory.Children.Remove(stale);
            }
            List<TreeNodeViewModel> staleLogicalGroups = new List<TreeNodeViewModel>();
            foreach (TreeNodeViewModel node in AssociationCategory.Children) {
                if (node is DeviceLeaf) {
                    DeviceLeaf logicalGroup = node as DeviceLeaf;
                    // Leaf groups match the link's dqz against the node ID and are updated with
                    // Apply.
                    int index = links.FindIndex(candidate => candidate.dqz == logicalGroup.ID);
                    if (index >= 0) {
                        GroupAssignment link = System.Linq.Enumerable.ElementAt(links, index);
                        if (link.FolderId != ID) {
                            staleLogicalGroups.Add(logicalGroup);
                        } else {
                            logicalGroup.Apply(link);
                            links.RemoveAt(index);
                        }
                    } else if (removeMissingLinks) {
                        staleLogicalGroups.Add(logicalGroup);
                    }
                }
            }
            foreach (TreeNodeViewModel stale in staleLogicalGroups) {
                AssociationCategory.Children.Remove(stale);
            }
            List<TreeNodeViewModel> stalePolicies = new List<TreeNodeViewModel>();
            foreach (TreeNodeViewModel node in PolicyCategory.Children) {
                if (node is UserEditor) {
                    UserEditor policy = node as UserEditor;
                    // Policy editors match on Id and reload from the record with LoadFrom.
                    int index = policies.FindIndex(candidate => candidate.Id == policy.ID);
                    if (index >= 0) {
                        UserInfo policyItem = System.Linq.Enumerable.ElementAt(policies, index);
                        if (policyItem.FolderId != ID) {
                            stalePolicies.Add(policy);
                        } else {
                            policy.LoadFrom(policyItem);
                            policies.RemoveAt(index);
                        }
                    } else if (removeMissingPolicies) {
                        stalePolicies.Add(policy);
                    }
                }
            }
            foreach (TreeNodeViewModel stale in stalePolicies) {
                PolicyCategory.Children.Remove(stale);
            }
            List<TreeNodeViewModel> staleGroups = new List<TreeNodeViewModel>();
            foreach (TreeNodeViewModel node in PermissionCategory.Children) {
                if (node is FirewallRulesFolder) {
                    FirewallRulesFolder group = node as FirewallRulesFolder;
                    // Rule folders match on Id and are refreshed with Initialize.
                    int index = groups.FindIndex(candidate => candidate.Id == group.ID);
                    if (index >= 0) {
                        FirewallNodeInfo groupEntry = System.Linq.Enumerable.ElementAt(groups, index);
                        if (groupEntry.FolderId != ID) {
                            staleGroups.Add(group);
                        } else {
                            group.Initialize(groupEntry);
                            groups.RemoveAt(index);
                        }
                    } else if (removeMissingGroups) {
                        staleGroups.Add(group);
                    }
                }
            }
            foreach (TreeNodeViewModel stale in staleGroups) {
                PermissionCategory.Children.Remove(stale);
            }
            List<TreeNodeViewModel> staleFolders = new List<TreeNodeViewModel>();
            foreach (TreeNodeViewModel node in FolderCategory.Children) {
                if (node is FirewallFolder) {
                    FirewallFolder folder = node as FirewallFolder;
                    // Subfolders match on fwe and belong here when fwg equals this folder's ID. A
                    // match reloads the existing child through LoadFromRecord, so its subtree is
                    // kept.
                    int index = folders.FindIndex(candidate => candidate.fwe == folder.ID);
                    if (index >= 0) {
                        DeviceEntry folderRecord = System.Linq.Enumerable.ElementAt(folders, index);
                        if (folderRecord.fwg != ID) {
                            staleFolders.Add(folder);
                        } else {
                            folder.LoadFromRecord(folderRecord);
                            folders.RemoveAt(index);
                        }
                    } else if (removeMissingFolders) {
                        staleFolders.Add(folder);
                    }
                }
            }
            foreach (TreeNodeViewModel stale in staleFolders) {
                FolderCategory.Children.Remove(stale);
            }
            // Second pass: each record still left that names this folder gets a new node in the
            // matching category and is then consumed. Consumed records are removed after the loop
            // because the list is being enumerated.
            List<DeviceRecord> addedDevices = new List<DeviceRecord>();
            foreach (DeviceRecord deviceEntry in devices) {
                if (deviceEntry.FolderId == ID) {
                    DeviceViewModel device = new DeviceViewModel(deviceEntry, DeviceCategory);
                    DeviceCategory.Children.Add(device);
                    addedDevices.Add(deviceEntry);
                }
            }
            foreach (DeviceRecord added in addedDevices) {
                devices.Remove(added);
            }
            List<GroupAssignment> addedLinks = new List<GroupAssignment>();
            foreach (GroupAssignment link in links) {
                if (link.FolderId == ID) {
                    DeviceLeaf logicalGroup = new DeviceLeaf(link, AssociationCategory);
                    AssociationCategory.Children.Add(logicalGroup);
                    addedLinks.Add(link);
                }
            }
            foreach (GroupAssignment added in addedLinks) {
                links.Remove(added);
            }
            List<UserInfo> addedPolicies = new List<UserInfo>();
            foreach (UserInfo policyItem in policies) {
                if (policyItem.FolderId == ID) {
                    UserEditor policy = new UserEditor(policyItem, PolicyCategory);
                    PolicyCategory.Children.Add(policy);
                    addedPolicies.Add(policyItem);
                }
            }
            foreach (UserInfo added in addedPolicies) {
                policies.Remove(added);
            }
            List<FirewallNodeInfo> addedGroups = new List<FirewallNodeInfo>();
            foreach (FirewallNodeInfo groupEntry in groups) {
                if (groupEntry.FolderId == ID) {
                    FirewallRulesFolder group = new FirewallRulesFolder(groupEntry, PermissionCategory);
                    PermissionCategory.Children.Add(group);
                    addedGroups.Add(groupEntry);
                }
            }
            foreach (FirewallNodeInfo added in addedGroups) {
                groups.Remove(added);
            }
            List<DeviceEntry> addedFolders = new List<DeviceEntry>();
            foreach (DeviceEntry folderRecord in folders) {
                if (folderRecord.fwg == ID) {
                    // New subfolders get FolderCategory as parent, which ParentFolder relies on.
                    FirewallFolder folder = new FirewallFolder(folderRecord, FolderCategory);
                    FolderCategory.Children.Add(folder);
                    addedFolders.Add(folderRecord);
                }
            }
            foreach (DeviceEntry added in addedFolders) {
                folders.Remove(added);
            }
            // Placement is recomputed once, after all five categories have changed.
            UpdateCategoryGrouping();
            if (recurse) {
                // Recursion goes through FolderCategory with the reduced lists and recurse true;
                // CollectRoutingRules passes false to stay on one level.
                FolderCategory.CollectMatchesInChildren(folders, removeMissingFolders, devices, removeMissingDevices, links, removeMissingLinks, policies, removeMissingPolicies, groups, removeMissingGroups, true);
            }
        }
        public void AddChildNode(TreeItem item) {
            DeviceNode category = null;
            CollectionContainer container = null;
            // Items whose kind maps to no category are not added, but grouping is still
            // recomputed. Example: a Device item is reparented to DeviceCategory before it is
            // added.
            if (TryGetCategory(item.ItemType, out category, out container)) {
                if (item.Parent != category) {
                    item.Parent = category;
                }
                category.Children.Add(item);
            }
            UpdateCategoryGrouping();
        }
        public void RemoveChildNode(TreeItem item) {
            DeviceNode category = null;
            CollectionContainer container = null;
            if (TryGetCategory(item.ItemType, out category, out container)) {
                // The item is deselected before removal and its Parent cleared after, so it no
                // longer points into this folder.
                item.IsSelected = false;
                category.Children.Remove(item);
                item.Parent = null;
            }
            UpdateCategoryGrouping();
        }
        public void RemovePermissionById(int permissionId) {
            // Linear search for the first entry with this id; when none matches, index ends at
            // Count and nothing is removed.
            int index = 0;
            for (index = 0; index < System.Linq.Enumerable.Count(permissions); index++) {
                if (permissions[index].ObjectId == permissionId) {
                    break;
                }
            }
            if (index < permissions.Count) {
                permissions.RemoveAt(index);
            }
        }
        private int GetGroupedInsertIndex(DeviceNode category) {
            // Clamps the category's ContainedType value to at most Count - 1 and at least 0.
            // Example: with one grouped category the index is 0, so the new category goes in front
            // of it; a new entry is never placed after the last one.
            int index = groupedCategories.Count - 1;
            index = index < 0 ? 0 : index;
            return System.Math.Min((int)category.ContainedType, index);
        }
        private int GetCompositeInsertIndex(DeviceNode category) {
            // Same clamp for compositeCollection. Since the grouped view's container is added last
            // in the constructor and inserts never exceed Count - 1, it stays the final item.
            int index = compositeCollection.Count - 1;
            index = index < 0 ? 0 : index;
            return System.Math.Min((int)category.ContainedType, index);
        }
        private void UpdateCategoryGrouping() {
            // The non-short-circuit | makes all four placements run; with || the rest would be
            // skipped once one reported a change. A single notification is raised if any category
            // moved.
            if (UpdateCategoryPlacement(DeviceCategory, deviceContainer) | UpdateCategoryPlacement(PolicyCategory, policyContainer) | UpdateCategoryPlacement(AssociationCategory, associationContainer) | UpdateCategoryPlacement(PermissionCategory, permissionContainer)) {
                OnPropertyChanged(ResourceStrings.blv(739784741));
            }
        }
        private bool UpdateCategoryPlacement(DeviceNode category, CollectionContainer container) {
            // The subfolder container is never moved, so FolderCategory always reports no change.
            if (category == FolderCategory) {
                return false;
            }
            bool changed = false;
            int populatedCount = 0;
            // Counts non-folder categories holding at least one child. Example: 3 devices and 1
            // policy give a count of 2. Devices (3 children) move to the grouped view, while the
            // policy category (1 child) and the empty ones stay as flat containers.
            foreach (TreeNodeViewModel child in Children) {
                if (child != FolderCategory && child.Children.Count >= 1) {
                    populatedCount++;
                }
            }
            if (populatedCount >= 2 && category.Children.Count > 1) {
                // Each branch checks membership before moving, so a repeat call with nothing
                // changed leaves both collections untouched and returns false.
                if (compositeCollection.Contains(container)) {
                    compositeCollection.Remove(container);
                    changed = true;
                }
                if (!groupedCategories.Contains(category)) {
                    groupedCategories.Insert(GetGroupedInsertIndex(category), category);
                    changed = true;
                }
            } else {
                if (groupedCategories.Contains(category)) {
                    groupedCategories.Remove(category);
                    changed = true;
                }
                if (!compositeCollection.Contains(container)) {
                    compositeCollection.Insert(GetCompositeInsertIndex(category), container);
                    changed = true;
                }
            }
            return changed;
        }
        /// <summary>
        /// Maps an item kind to its category and container, with Root items treated as subfolders.
        /// Any other kind returns false with both outputs null.
        /// </summary>
        private bool TryGetCategory(TreeItem.ItemKind kind, out DeviceNode category, out CollectionContainer container) {
            category = null;
            container = null;
            switch (kind) {
            case TreeItem.ItemKind.Device:
                category = DeviceCategory;
                container = deviceContainer;
                return true;
            case TreeItem.ItemKind.Root:
                category = FolderCategory;
                container = folderContainer;
                return true;
            case TreeItem.ItemKind.Group:
                category = AssociationCategory;
                container = associationContainer;
                return true;
            case TreeItem.ItemKind.User:
                category = PolicyCategory;
                container = policyContainer;
                return true;
            case TreeItem.ItemKind.Script:
                category = PermissionCategory;
                container = permissionContainer;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Create user, group and policy each send one request carrying this folder's ID.
        /// </summary>
        private void CreateUserExecute(object parameter) {
            ShellApplication.Manager.PromptAndSendCredentials(ID);
        }
        private void CreateGroupExecute(object parameter) {
            ShellApplication.Manager.SendDeviceOwner(ID);
        }
        private void CreateFirewallPolicyExecute(object parameter) {
            ShellApplication.Manager.SendDeviceGroup(ID);
        }
        private void DeleteExecute(object parameter) {
            // Without the manage-folders bit the delete is ignored. Otherwise confirmation is
            // queued on the dispatcher from AppDispatcher.bnk, so the question appears after the
            // command handler returns.
            if (!IsAdministratorManageFolders) {
                return;
            }
            System.Windows.Threading.Dispatcher dispatcher = AppDispatcher.bnk();
            dispatcher.BeginInvoke(new Action(ConfirmDelete));
        }
        private void ConfirmDelete() {
            // The delete request is sent only when ShellApplication.Messages.nci returns true for
            // the question.
            if (ShellApplication.Messages.nci(ResourceStrings.blv(739785667), ResourceStrings.blv(739785719), MessageBoxImage.Question)) {
                ShellApplication.Manager.SendSessionTimeout(ID);
            }
        }
        private bool CanDelete(object parameter) {
            // Only the root has no Parent.
            return Parent != null;
        }
        private bool CanRename(object parameter) {
            return Parent != null;
        }
        private void ImportFirewallPolicyExecute(object parameter) {
            // Like delete, the import is queued on the dispatcher, so its modal picker opens
            // outside the command's execution.
            System.Windows.Threading.Dispatcher dispatcher = AppDispatcher.bnk();
            dispatcher.BeginInvoke(new Action(RunImportFirewallPolicy));
        }
        private void RunImportFirewallPolicy() {
            ImportFirewallPolicy();
        }
        private void CreateFirewallPolicyAssociationExecute(object parameter) {
            // Creation reuses the edit dialog with a null association.
            EditFirewallPolicyAssociation(null);
        }
        private void EditFirewallPolicyAssociationExecute(object parameter) {
            // Parameters that are not a FirewallRule are ignored.
            if (parameter is FirewallRule) {
                FirewallRule association = parameter as FirewallRule;
                EditFirewallPolicyAssociation(association);
            }
        }
        /// <summary>
        /// Duplicate direct grants are refused on the client with a message. A UserID or GroupID value of
        /// 0 means that side is unset, and it is not checked.
        /// </summary>
        private void AddPermissionExecute(object parameter) {
            ViewItem entry = parameter as ViewItem;
            // The user is checked before the group, so an entry with both ids already granted
            // shows only the user message.
            if (entry.UserID != 0 && HasOwnUserPermission(entry.UserID)) {
                ShellApplication.Messages.nch(ResourceStrings.blv(739783776), MessageBoxImage.Asterisk);
                return;
            }
            if (entry.GroupID != 0 && HasOwnGroupPermission(entry.GroupID)) {
                ShellApplication.Messages.nch(ResourceStrings.blv(739783738), MessageBoxImage.Asterisk);
                return;
            }
            // Both ids are sent as they are, including 0 for the unset side.
            ShellApplication.Manager.SendDisplayRectangle(ID, 0, entry.UserID, entry.GroupID, 0, 0);
        }
        private void CollapseAllExecute(object parameter) {
            CollapseAll();
        }
        private void ExpandAllExecute(object parameter) {
            ExpandDescendants();
        }
        private bool IsOwnRecord(DeviceEntry record) {
            // fwe is the id the constructor passes to the base as the node ID.
            // CollectMatchesInChildren uses this predicate to test for the record and the
            // identical IsOwnRecordMatch to fetch it.
            return record.fwe == ID;
        }
        private bool IsOwnRecordMatch(DeviceEntry record) {
            return record.fwe == ID;
        }
    }
}

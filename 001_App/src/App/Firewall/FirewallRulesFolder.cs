/*
 * Presents a device's firewall rule folder as a bindable tree item. It keeps the folder's rules in
 * an observable collection with a list view over it, and exposes commands to delete, rename and
 * copy the folder and to add, edit or delete rules. Two permission flags are copied from the
 * parent device's folder at construction and on each refresh. Their setters raise change
 * notifications, and the image path and ViewFirewallPolicyRules depend on them. Each command
 * handler returns at once unless IsNetworkSecurity is true; otherwise it queues a dialog or action
 * on the dispatcher, and confirmed changes go to the manager keyed by the folder ID and, for
 * rules, the rule ID.
 */
namespace App.Firewall
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Input;

    internal sealed class FirewallRulesFolder : ClipboardItem
    {
        /// <summary>
        /// Cached copies of the parent folder's flags, refreshed by Initialize and OnRefresh; the
        /// public setters notify only when the value actually changes.
        /// </summary>
        private bool isNetworkSecurity;
        private bool isAdministratorViewDomainLogs;
        /// <summary>
        /// Backing store for Rules; rulesView wraps this same instance, so additions and removals
        /// appear in the view without rebuilding it.
        /// </summary>
        private readonly ObservableCollection<FirewallRule> rules;
        private readonly ListCollectionView rulesView;
        /// <summary>
        /// Each command is created on the first read of its property and then reused, so bindings
        /// always receive the same instance.
        /// </summary>
        private RelayCommand deleteCommand;
        private RelayCommand renameCommand;
        private RelayCommand copyCommand;
        private RelayCommand addRuleCommand;
        private RelayCommand deleteRuleCommand;
        private RelayCommand editRuleCommand;

        /// <summary>
        /// Initialize reads ParentFolder, which goes through the parent handed to the base
        /// constructor, so the flags reflect that device's folder at creation.
        /// </summary>
        public FirewallRulesFolder(FirewallNodeInfo info, DeviceNode parent) : base(info.Id, parent)
        {
            this.rules = new ObservableCollection<FirewallRule>();
            this.rulesView = new ListCollectionView(this.rules);
            this.Initialize(info);
        }

        /// <summary>
        /// Reads the manager's current value on every get and is independent of the
        /// isAdministratorViewDomainLogs field, which only OnRefresh and Initialize update from the
        /// parent folder.
        /// </summary>
        public bool IsAdministratorViewDomainOperationLogs
        {
            get
            {
                return MainApplication.Manager.IsAdministratorViewDomainOperationLogs;
            }
        }

        public bool IsNetworkSecurity
        {
            get
            {
                return this.isNetworkSecurity;
            }
            set
            {
                // The equality check avoids redundant notifications; ImagePath and
                // ViewFirewallPolicyRules are computed from this flag and have no setters, so
                // their bindings are told here to re-read.
                if (value != this.isNetworkSecurity)
                {
                    this.isNetworkSecurity = value;
                    this.OnPropertyChanged("IsNetworkSecurity");
                    this.OnPropertyChanged("ImagePath");
                    this.OnPropertyChanged("ViewFirewallPolicyRules");
                }
            }
        }

        public bool IsAdministratorViewDomainLogs
        {
            get
            {
                return this.isAdministratorViewDomainLogs;
            }
            set
            {
                // Only ViewFirewallPolicyRules is derived from this flag, so only it is
                // re-notified besides the flag itself.
                if (value != this.isAdministratorViewDomainLogs)
                {
                    this.isAdministratorViewDomainLogs = value;
                    this.OnPropertyChanged("IsAdministratorViewDomainLogs");
                    this.OnPropertyChanged("ViewFirewallPolicyRules");
                }
            }
        }

        /// <summary>
        /// True when either flag is set: IsAdministratorViewDomainLogs true with IsNetworkSecurity
        /// false gives true, and both false gives false.
        /// </summary>
        public bool ViewFirewallPolicyRules
        {
            get
            {
                if (this.IsAdministratorViewDomainLogs)
                {
                    return true;
                }
                return this.IsNetworkSecurity;
            }
        }

        public ObservableCollection<FirewallRule> Rules
        {
            get
            {
                return this.rules;
            }
        }

        public ListCollectionView RulesView
        {
            get
            {
                return this.rulesView;
            }
        }

        /// <summary>
        /// Chooses the enabled or disabled policy icon from IsNetworkSecurity on each read; the
        /// IsNetworkSecurity setter raises this property's notification.
        /// </summary>
        public string ImagePath
        {
            get
            {
                if (this.IsNetworkSecurity)
                {
                    return "pack://application:,,,/ControlCenterResources;component/Images/NetworkSecurity/DomainFirewallPolicy.png";
                }
                return "pack://application:,,,/ControlCenterResources;component/Images/NetworkSecurity/DomainFirewallPolicyDisabled.png";
            }
        }

        /// <summary>
        /// The can-execute predicate is always true, so the command stays enabled in the UI and the
        /// IsNetworkSecurity check happens inside Delete instead; the other commands below follow
        /// the same pattern.
        /// </summary>
        public override ICommand DeleteCommand
        {
            get
            {
                if (this.deleteCommand == null)
                {
                    this.deleteCommand = new RelayCommand((Action<object>)this.Delete, (Predicate<object>)((parameter) => true));
                }
                return this.deleteCommand;
            }
        }

        public override ICommand RenameCommand
        {
            get
            {
                if (this.renameCommand == null)
                {
                    this.renameCommand = new RelayCommand((Action<object>)this.Rename, (Predicate<object>)((parameter) => true));
                }
                return this.renameCommand;
            }
        }

        public override ICommand CopyCommand
        {
            get
            {
                if (this.copyCommand == null)
                {
                    this.copyCommand = new RelayCommand((Action<object>)this.Copy, (Predicate<object>)((parameter) => true));
                }
                return this.copyCommand;
            }
        }

        public ICommand AddRuleCommand
        {
            get
            {
                if (this.addRuleCommand == null)
                {
                    this.addRuleCommand = new RelayCommand((Action<object>)this.AddRule, (Predicate<object>)((parameter) => true));
                }
                return this.addRuleCommand;
            }
        }

        public ICommand DeleteRuleCommand
        {
            get
            {
                if (this.deleteRuleCommand == null)
                {
                    // The clicked rule arrives as the command parameter and is stored in a closure
                    // object, so the deferred ConfirmDeleteRule call still has it after this
                    // handler returns.
                    this.deleteRuleCommand = new RelayCommand((Action<object>)delegate(object parameter)
                    {
                        FirewallRulesFolder.DeleteRuleClosure closure = new FirewallRulesFolder.DeleteRuleClosure();
                        closure.owner = this;
                        closure.rule = parameter;
                        if (!this.IsNetworkSecurity)
                        {
                            return;
                        }
                        // BeginInvoke queues the confirmation on the dispatcher instead of running
                        // it inside the command invocation.
                        Dispatcher2.GetDispatcher().BeginInvoke(new Action(closure.ConfirmDeleteRule), new object[0]);
                    }, (Predicate<object>)((parameter) => true));
                }
                return this.deleteRuleCommand;
            }
        }

        public ICommand EditRuleCommand
        {
            get
            {
                if (this.editRuleCommand == null)
                {
                    // Same shape as the delete-rule command: capture the parameter, check the
                    // flag, then queue the edit dialog.
                    this.editRuleCommand = new RelayCommand((Action<object>)delegate(object parameter)
                    {
                        FirewallRulesFolder.EditRuleClosure closure = new FirewallRulesFolder.EditRuleClosure();
                        closure.owner = this;
                        closure.rule = parameter;
                        if (!this.IsNetworkSecurity)
                        {
                            return;
                        }
                        Dispatcher2.GetDispatcher().BeginInvoke(new Action(closure.ShowEditRuleDialog), new object[0]);
                    }, (Predicate<object>)((parameter) => true));
                }
                return this.editRuleCommand;
            }
        }

        /// <summary>
        /// Returns false when there is no parent folder, so a folder not under a DeviceNode reads
        /// as lacking permission.
        /// </summary>
        private bool GetParentNetworkSecurity()
        {
            FolderItem folder = this.ParentFolder;
            return (folder != null) && folder.IsNetworkSecurity;
        }

        private bool GetParentAdministratorViewDomainLogs()
        {
            FolderItem folder = this.ParentFolder;
            return (folder != null) && folder.IsAdministratorViewDomainLogs;
        }

        /// <summary>
        /// Only a DeviceNode parent leads to a folder; any other parent type yields null.
        /// </summary>
        public FolderItem ParentFolder
        {
            get
            {
                if (this.Parent is DeviceNode)
                {
                    return (this.Parent as DeviceNode).ParentFolder;
                }
                return null;
            }
        }

        /// <summary>
        /// Re-reads both flags first so the command checks match the parent's current state, then
        /// calls RequestFirewallRules with this folder's ID; Rules itself is not modified here.
        /// </summary>
        public override void OnRefresh()
        {
            this.IsNetworkSecurity = this.GetParentNetworkSecurity();
            this.IsAdministratorViewDomainLogs = this.GetParentAdministratorViewDomainLogs();
            MainApplication.Manager.RequestFirewallRules(this.ID);
        }

        /// <summary>
        /// Only Name comes from info; both flags are taken from the parent folder, through the
        /// setters so bindings are notified.
        /// </summary>
        public void Initialize(FirewallNodeInfo info)
        {
            this.Name = info.Name;
            this.IsNetworkSecurity = this.GetParentNetworkSecurity();
            this.IsAdministratorViewDomainLogs = this.GetParentAdministratorViewDomainLogs();
        }

        private void Delete(object parameter)
        {
            if (!this.IsNetworkSecurity)
            {
                return;
            }
            Dispatcher2.GetDispatcher().BeginInvoke(new Action(this.ConfirmDelete), new object[0]);
        }

        /// <summary>
        /// Runs on the dispatcher after Delete; SendConnectionLimit is called with the folder ID
        /// only when the user answers Yes.
        /// </summary>
        private void ConfirmDelete()
        {
            if (MainApplication.MainWindow.ConfirmYesNo("Delete Granular Policy", "Do you really want to delete selected granular policy?", MessageBoxImage.Question))
            {
                MainApplication.Manager.SendConnectionLimit(this.ID);
            }
        }

        private void Rename(object parameter)
        {
            if (!this.IsNetworkSecurity)
            {
                return;
            }
            Dispatcher2.GetDispatcher().BeginInvoke(new Action(this.ShowRenameDialog), new object[0]);
        }

        private void ShowRenameDialog()
        {
            // PromptText starts from the current name; the label is sent only when the result
            // IsEnabled, and Name is not assigned here.
            FlagLabel selection = InputDialogs.PromptText(this.Name, 0x5a);
            if (selection.IsEnabled())
            {
                MainApplication.Manager.SendGroupFlag(this.ID, selection.GetLabel(), true);
            }
        }

        private void Copy(object parameter)
        {
            if (!this.IsNetworkSecurity)
            {
                return;
            }
            Dispatcher2.GetDispatcher().BeginInvoke(new Action(this.CopyToClipboard), new object[0]);
        }

        private void CopyToClipboard()
        {
            // Hands this folder to the shared ClipboardItemViewModel instance; no copy of the
            // folder is made in this method.
            ClipboardItemViewModel.Instance.ApplyItem(this);
        }

        private void AddRule(object parameter)
        {
            if (!this.IsNetworkSecurity)
            {
                return;
            }
            Dispatcher2.GetDispatcher().BeginInvoke(new Action(this.ShowAddRuleDialog), new object[0]);
        }

        /// <summary>
        /// Requires both an affirmative result and IsValid; a null FinalResult counts as cancel
        /// through GetValueOrDefault. Empty optional addresses and ports are replaced by the
        /// matching DefaultValues, and the dialog's type values are cast to EthernetProtocol and
        /// ProtocolKind before the call.
        /// </summary>
        private void ShowAddRuleDialog()
        {
            FirewallRuleDialog dialog = new FirewallRuleDialog();
            dialog.ShowDialog();
            if (dialog.FinalResult.GetValueOrDefault())
            {
                if (dialog.IsValid)
                {
                    MainApplication.Manager.ServerProtocol.dmc(this.ID, dialog.MACAddress, (EthernetProtocol) dialog.EthernetType, dialog.IPAddress1.GetValueOrDefault(DefaultValues.IPAddress1), dialog.IPAddress2.GetValueOrDefault(DefaultValues.IPAddress2), dialog.IPAddress2Type, (ProtocolKind) dialog.ProtocolType, dialog.IPPort1.GetValueOrDefault(DefaultValues.IPPort1), dialog.IPPort2.GetValueOrDefault(DefaultValues.IPPort2));
                }
            }
        }

        /// <summary>
        /// Carries the command parameter and owning folder into the deferred call, because
        /// BeginInvoke is given a parameterless Action.
        /// </summary>
        private sealed class DeleteRuleClosure
        {
            public object rule;
            public FirewallRulesFolder owner;

            internal void ConfirmDeleteRule()
            {
                FirewallRule firewallRule = this.rule as FirewallRule;
                if (this.rule != null)
                {
                    if (MainApplication.MainWindow.ConfirmYesNo("Delete Domain Operation", "Do you really want to delete selected domain operation?", MessageBoxImage.Question))
                    {
                        // The rule ID is sent before the folder ID; nothing is sent when the user
                        // answers No.
                        MainApplication.Manager.SendRange(firewallRule.ID, this.owner.ID);
                    }
                }
            }
        }

        /// <summary>
        /// Carries the rule and owning folder into the deferred edit dialog, like
        /// DeleteRuleClosure.
        /// </summary>
        private sealed class EditRuleClosure
        {
            public object rule;
            public FirewallRulesFolder owner;

            internal void ShowEditRuleDialog()
            {
                FirewallRule firewallRule = this.rule as FirewallRule;
                if (this.rule != null)
                {
                    // The dialog is seeded with the existing rule so its fields start at the
                    // current values; a cancelled dialog sends nothing.
                    FirewallRuleDialog dialog = new FirewallRuleDialog(firewallRule);
                    dialog.ShowDialog();
                    if (dialog.FinalResult.GetValueOrDefault())
                    {
                        // The flag for each field means "this field changed" and tells the server
                        // which values to apply; the byte comparison (AddressHelper.GuidEquals) is
                        // negated so equal MAC addresses count as unchanged.
                        bool flag = !AddressHelper.GuidEquals(firewallRule.MACAddress, dialog.MACAddress);
                        // An empty dialog field always counts as changed and is later sent as 0.
                        // Example: stored IPAddress1 5 with dialog 5 gives false; with the dialog
                        // left empty, GetValueOrDefault yields 0 and the HasValue check forces
                        // true even if the stored value is 0.
                        uint? iPAddress1 = dialog.IPAddress1;
                        uint iPAddress = firewallRule.IPAddress1;
                        bool flag2 = iPAddress1.GetValueOrDefault() != iPAddress;
                        if (!iPAddress1.HasValue)
                        {
                            flag2 = true;
                        }
                        uint? iPAddress2 = dialog.IPAddress2;
                        iPAddress = firewallRule.IPAddress2;
                        bool flag3 = iPAddress2.GetValueOrDefault() != iPAddress;
                        if (!iPAddress2.HasValue)
                        {
                            flag3 = true;
                        }
                        // Exclusive-or of the two subnet states: true only when the stored rule
                        // and the dialog disagree on whether IPAddress2 is a subnet.
                        bool flag4 = (firewallRule.IsIPAddress2Subnet && (dialog.IPAddress2Type != IpAddressKind.Subnet)) || (!firewallRule.IsIPAddress2Subnet && (dialog.IPAddress2Type == IpAddressKind.Subnet));
                        ushort? iPPort1 = dialog.IPPort1;
                        bool flag5 = iPPort1.GetValueOrDefault() != firewallRule.IPPort1;
                        if (!iPPort1.HasValue)
                        {
                            flag5 = true;
                        }
                        ushort? iPPort2 = dialog.IPPort2;
                        bool flag6 = iPPort2.GetValueOrDefault() != firewallRule.IPPort2;
                        if (!iPPort2.HasValue)
                        {
                            flag6 = true;
                        }
                        // Ethernet and protocol types are compared directly, with no separate
                        // empty case.
                        bool flag7 = dialog.EthernetType != firewallRule.EthernetType;
                        bool flag8 = dialog.ProtocolType != firewallRule.ProtocolType;
                        // Each new value is followed by its changed flag, with the rule ID before
                        // the folder ID; empty fields go out as 0 alongside a true flag.
                        MainApplication.Manager.SendEthernetFrame(firewallRule.ID, this.owner.ID, dialog.MACAddress, flag, dialog.IPAddress1.GetValueOrDefault(0), flag2, dialog.IPAddress2.GetValueOrDefault(0), flag3, dialog.IPAddress2Type, flag4, dialog.IPPort1.GetValueOrDefault(0), flag5, dialog.IPPort2.GetValueOrDefault(0), flag6, dialog.EthernetType, flag7, dialog.ProtocolType, flag8);
                    }
                }
            }
        }
    }
}

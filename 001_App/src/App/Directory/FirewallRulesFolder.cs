/*
 * Represents a folder of firewall policy rules in the directory tree, sitting under a
 * DomainFolder. Its IsNetworkSecurity and IsAdministratorViewDomainLogs flags are copied from the
 * PolicyFolder reached through that DomainFolder, both at construction and on RefreshState. Each
 * command action returns early unless IsNetworkSecurity is true. Otherwise it queues the work on
 * the UI dispatcher, and the queued work shows a dialog or confirmation and passes the outcome to
 * ServiceHost.Manager, keyed by this folder's ID. Rules and RulesView expose one collection, so
 * items in Rules appear in the view.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;

namespace App.Directory
{
    sealed class FirewallRulesFolder : TreeItem
    {
        /// <summary>
        /// Mirrors the parent PolicyFolder's flag. Every command action here checks it, and
        /// ImagePath uses it to pick the icon.
        /// </summary>
        private bool __isNetworkSecurity;
        /// <summary>
        /// Mirrors the parent PolicyFolder's flag; its only use here is in ViewFirewallPolicyRules.
        /// </summary>
        private bool __isAdministratorViewDomainLogs;
        private readonly ObservableCollection<FirewallRule> __rules;
        /// <summary>
        /// Built over __rules, so the view shows whatever the collection holds.
        /// </summary>
        private readonly ListCollectionView __rulesView;
        private RelayCommand __deleteCommand;
        private RelayCommand __renameCommand;
        private RelayCommand __addRuleCommand;
        private RelayCommand __deleteRuleCommand;
        private RelayCommand __editRuleCommand;

        public FirewallRulesFolder(NodeInfo directoryStruct, DomainFolder parent)
            : base(directoryStruct.DirectoryID, parent)
        {
            __rules = new ObservableCollection<FirewallRule>();
            __rulesView = new ListCollectionView(__rules);

            Initialize(directoryStruct);
        }

        #region Properties

        /// <summary>
        /// Read from the manager on every access rather than cached, so no change notification is
        /// raised for it.
        /// </summary>
        public bool IsAdministratorViewDomainOperationLogs
        {
            get => ServiceHost.Manager.IsAdministratorViewDomainOperationLogs;
        }

        public bool IsNetworkSecurity
        {
            get { return __isNetworkSecurity; }
            set
            {
                // The equality check stops Initialize and RefreshState from raising notifications
                // when they assign the value already held.
                if (value != __isNetworkSecurity)
                {
                    __isNetworkSecurity = value;

                    NotifyPropertyChanged("IsNetworkSecurity");
                    // ImagePath and ViewFirewallPolicyRules are computed from this flag, so their
                    // bindings must be told to re-read as well.
                    NotifyPropertyChanged("ImagePath");
                    NotifyPropertyChanged("ViewFirewallPolicyRules");
                }
            }
        }

        public bool IsAdministratorViewDomainLogs
        {
            get { return __isAdministratorViewDomainLogs; }
            set
            {
                if (value != __isAdministratorViewDomainLogs)
                {
                    __isAdministratorViewDomainLogs = value;

                    NotifyPropertyChanged("IsAdministratorViewDomainLogs");
                    NotifyPropertyChanged("ViewFirewallPolicyRules");
                }
            }
        }

        public bool ViewFirewallPolicyRules
        {
            // True when either flag is set. For example, logs false and security true gives true,
            // and both false gives false.
            get => (IsAdministratorViewDomainLogs ? true : IsNetworkSecurity);
        }

        public ObservableCollection<FirewallRule> Rules
        {
            get => __rules;
        }

        public ListCollectionView RulesView
        {
            get => __rulesView;
        }

        public string ImagePath
        {
            // The closed icon is used when network security is on, and the open icon otherwise.
            get => (IsNetworkSecurity ? "pack://application:,,,/" + Utilities.StaticResourceDllName + ";component/Resources/VPNIconClosed.png" : "pack://application:,,,/" + Utilities.StaticResourceDllName + ";component/Resources/VPNIconOpen.png");
        }

        #endregion

        /// <summary>
        /// The command is created on first access and cached. Its action reads IsNetworkSecurity
        /// when it runs, not when it is created, so later flag changes still apply. The predicate
        /// returns true, so the gating happens inside the action.
        /// </summary>
        public override ICommand DeleteCommand
        {
            get
            {
                if (__deleteCommand == null)
                {
                    Action<Object?> execute = _ => {
                        if (IsNetworkSecurity == false)
                            return;

                        // BeginInvoke queues the call, so execute returns before the confirmation
                        // appears.
                        UiThread.GetDispatcher().BeginInvoke(new Action(DeleteFirewallPolicyRulesItem));
                    };

                    Predicate<Object?> canExecute = _ => {
                        return true;
                    };

                    __deleteCommand = new RelayCommand(execute, canExecute);
                }
                return __deleteCommand;
            }
        }

        public override ICommand RenameCommand
        {
            get
            {
                if (__renameCommand == null)
                {
                    Action<Object?> execute = _ => {
                        if (IsNetworkSecurity == false)
                            return;

                        UiThread.GetDispatcher().BeginInvoke(new Action(RenameFirewallPolicyRulesItem));
                    };

                    Predicate<Object?> canExecute = _ => {
                        return true;
                    };

                    __renameCommand = new RelayCommand(execute, canExecute);
                }
                return __renameCommand;
            }
        }

        /// <summary>
        /// Uses the same create-once pattern as DeleteCommand, but binds a named method that takes
        /// the command parameter.
        /// </summary>
        public ICommand AddRuleCommand
        {
            get
            {
                if (__addRuleCommand == null)
                {
                    Action<Object?> execute = ExecuteAddRule;

                    Predicate<Object?> canExecute = _ => {
                        return true;
                    };

                    __addRuleCommand = new RelayCommand(execute, canExecute);
                }
                return __addRuleCommand;
            }
        }

        /// <summary>
        /// The command parameter is expected to be the FirewallRule to delete; DeleteRule ignores
        /// any other value.
        /// </summary>
        public ICommand DeleteRuleCommand
        {
            get
            {
                if (__deleteRuleCommand == null)
                {
                    Action<Object?> execute = ExecuteDeleteRule;

                    Predicate<Object?> canExecute = _ => {
                        return true;
                    };

                    __deleteRuleCommand = new RelayCommand(execute, canExecute);
                }
                return __deleteRuleCommand;
            }
        }

        public ICommand EditRuleCommand
        {
            get
            {
                if (__editRuleCommand == null)
                {
                    Action<Object?> execute = ExecuteEditRule;

                    Predicate<Object?> canExecute = _ => {
                        return true;
                    };

                    __editRuleCommand = new RelayCommand(execute, canExecute);
                }
                return __editRuleCommand;
            }
        }

        #region Private Functions

        /// <summary>
        /// Gives false when the parent chain does not lead to a PolicyFolder.
        /// </summary>
        private bool GetIsNetworkSecurity()
        {
            PolicyFolder? domainDirectoryItem = ParentFolder;

            return ((domainDirectoryItem == null) ? false : domainDirectoryItem.IsNetworkSecurity);
        }

        private bool GetIsAdministratorViewDomainLogs()
        {
            PolicyFolder? domainDirectoryItem = ParentFolder;

            return ((domainDirectoryItem == null) ? false : domainDirectoryItem.IsAdministratorViewDomainLogs);
        }

        /// <summary>
        /// Goes up two levels: the Parent must be a DomainFolder, and that folder's ParentFolder is
        /// returned. Any other kind of parent yields null.
        /// </summary>
        public PolicyFolder? ParentFolder
        {
            get
            {
                if (Parent is DomainFolder treeViewFolder)
                    return treeViewFolder.ParentFolder;

                return null;
            }
        }

        #endregion

        /// <summary>
        /// Re-reads both flags from the parent, which raises notifications only for values that
        /// changed. It then asks the manager to close the rules item with this ID.
        /// </summary>
        public override void RefreshState()
        {
            IsNetworkSecurity = GetIsNetworkSecurity();
            IsAdministratorViewDomainLogs = GetIsAdministratorViewDomainLogs();

            ServiceHost.Manager.CloseFirewallPolicyRulesItem(ID);
        }

        /// <summary>
        /// Called by the constructor once the collections exist. It sets the display name and takes
        /// the initial flag values from the parent.
        /// </summary>
        public void Initialize(NodeInfo directoryStruct)
        {
            Name = directoryStruct.DirectoryName;
            IsNetworkSecurity = GetIsNetworkSecurity();
            IsAdministratorViewDomainLogs = GetIsAdministratorViewDomainLogs();
        }

        #region Command Functions

        private void DeleteFirewallPolicyRulesItem()
        {
            // Only a true result deletes the item; false or null leaves it in place.
            if (ServiceHost.ViewModel.ShowMessage("RemoveFirewallLogConfigurationQuestion", "RemoveFirewallLogConfigurationTitle", MessageBoxImage.Question) == true)
            {
                ServiceHost.Manager.DeleteFirewallPolicyRulesItem(ID);
            }
        }

        private void RenameFirewallPolicyRulesItem()
        {
            // The current name and 90 go to the name prompt. Only an accepted result is passed on
            // to the manager.
            NameCheckResult result = NameFormatter.RequestName(Name, 90);
            if (result.IsAccepted())
            {
                ServiceHost.Manager.RenameFirewallPolicyRulesItem(ID, result.DirectoryItemName, true);
            }
        }

        private void ExecuteAddRule(Object? obj)
        {
            if (IsNetworkSecurity == false)
                return;

            UiThread.GetDispatcher().BeginInvoke(new Action(AddRule));
        }

        /// <summary>
        /// Runs on the dispatcher after ExecuteAddRule has checked IsNetworkSecurity.
        /// </summary>
        private void AddRule()
        {
            RuleEditDialog window = new RuleEditDialog();
            // ShowDialog blocks until the dialog closes, so FinalResult and IsValid are read after
            // the user has finished.
            window.ShowDialog();
            if (window.FinalResult == true)
            {
                // Both FinalResult and IsValid must be true; otherwise nothing is sent.
                if (window.IsValid == true)
                {
                    // Null IP addresses and ports from the dialog fall back to IpDefaults. The MAC
                    // address and IPAddress2Type are copied unchanged, and the ethernet and
                    // protocol values are cast to their enums.
                    RuleRecord firewallPolicyRule = new RuleRecord {
                        FirewallLogDirectoryID = ID,
                        IPAddress1 = window.IPAddress1 ?? IpDefaults.IPAddress1,
                        IPAddress2 = window.IPAddress2 ?? IpDefaults.IPAddress2,
                        IPAddress2Type = window.IPAddress2Type,
                        IPPort1 = window.IPPort1 ?? IpDefaults.IPPort1,
                        IPPort2 = window.IPPort2 ?? IpDefaults.IPPort2,
                        MACAddress = window.MACAddress,
                        EthernetType = (EthernetType)window.EthernetType,
                        ProtocolType = (ProtocolType)window.ProtocolType
                    };

                    ServiceHost.Manager.AddFirewallPolicyRulesItemOptionItem(ManagerOperation.AddFirewallPolicyRule, firewallPolicyRule);
                }
            }
        }

        private void ExecuteDeleteRule(Object? obj)
        {
            if (IsNetworkSecurity == false)
                return;

            // The lambda captures obj, so the queued DeleteRule receives the same command
            // parameter.
            UiThread.GetDispatcher().BeginInvoke(new Action(() => DeleteRule(obj)));
        }

        private void DeleteRule(Object? obj)
        {
            // The as-cast gives null for anything that is not a FirewallRule, and the method then
            // returns without prompting.
            FirewallRule? firewallPolicyRule = obj as FirewallRule;
            if (firewallPolicyRule == null)
                return;

            if (ServiceHost.ViewModel.ShowMessage("RemoveFirewallLogConfigurationRuleQuestion", "RemoveFirewallLogConfigurationRuleTitle", MessageBoxImage.Question) == true)
            {
                ServiceHost.Manager.DeleteFirewallPolicyRuleItem(firewallPolicyRule.ID, ID);
            }
        }

        private void ExecuteEditRule(Object? obj)
        {
            if (IsNetworkSecurity == false)
                return;

            UiThread.GetDispatcher().BeginInvoke(new Action(() => EditRule(obj)));
        }

        private void EditRule(Object? obj)
        {
            FirewallRule? firewallPolicyRule = obj as FirewallRule;
            if (firewallPolicyRule == null)
                return;

            // The dialog opens with the existing rule.
            RuleEditDialog window = new RuleEditDialog(firewallPolicyRule);
            window.ShowDialog();
            if (window.FinalResult == true)
            {
                // Each flag below compares a dialog value with the stored rule value, so the
                // manager can tell which fields were edited. MAC addresses are compared through
                // MacComparer rather than with !=.
                bool isMACAddressChanged = (MacComparer.AreEqual(firewallPolicyRule.MACAddress, window.MACAddress) == false);
                bool isIPAddress1Changed = (window.IPAddress1 != firewallPolicyRule.IPAddress1);
                bool isIPAddress2Changed = (window.IPAddress2 != firewallPolicyRule.IPAddress2);
                // The flag is true when the stored subnet flag and the dialog's type disagree. For
                // example, a stored true with the dialog type SubnetMask gives false, and a stored
                // false with SubnetMask gives true.
                bool isIPAddress2SubnetChanged = (((firewallPolicyRule.IsIPAddress2Subnet == true) && (window.IPAddress2Type != IpAddressType.SubnetMask))
                    || ((firewallPolicyRule.IsIPAddress2Subnet == false) && (window.IPAddress2Type == IpAddressType.SubnetMask)));
                bool isPort1Changed = (window.IPPort1 != firewallPolicyRule.IPPort1);
                bool isPort2Changed = (window.IPPort2 != firewallPolicyRule.IPPort2);
                bool isEthernetTypeChanged = (window.EthernetType != firewallPolicyRule.EthernetType);
                bool isProtocolTypeChanged = (window.ProtocolType != firewallPolicyRule.ProtocolType);

                // Null IP and port values are sent as 0 here, whereas AddRule uses IpDefaults. The
                // change flags were computed from the nullable dialog values before this
                // substitution.
                ServiceHost.Manager.EditFirewallPolicyRuleItem(firewallPolicyRule.ID, ID, window.MACAddress, isMACAddressChanged, window.IPAddress1 ?? 0, isIPAddress1Changed,
                    window.IPAddress2 ?? 0, isIPAddress2Changed, window.IPAddress2Type, isIPAddress2SubnetChanged, window.IPPort1 ?? 0, isPort1Changed, window.IPPort2 ?? 0,
                    isPort2Changed, window.EthernetType, isEthernetTypeChanged, window.ProtocolType, isProtocolTypeChanged);
            }
        }

        #endregion
    }
}

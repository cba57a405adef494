using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;

namespace App.Views
{
    sealed class FirewallRuleGroupItem : DirectoryItem
    {
        private bool isNetworkSecurity;
        private bool isAdministratorViewDomainLogs;

        private readonly ObservableCollection<FirewallRule> rules;
        private readonly ListCollectionView rulesView;

        public FirewallRuleGroupItem(VersionPair obj, FolderItem parent) : base(obj.Major, parent)
        {
            this.rules = new ObservableCollection<FirewallRule>();
            this.rulesView = new ListCollectionView(this.rules);

            this.LoadFromSource(obj);
        }

        public bool IsAdministratorViewDomainOperationLogs => ShellApplication.Manager.IsAdministratorViewDomainOperationLogs;

        public bool IsNetworkSecurity
        {
            get => this.isNetworkSecurity;

            set
            {
                if (value != this.isNetworkSecurity)
                {
                    this.isNetworkSecurity = value;
                    this.OnPropertyChanged(nameof(IsNetworkSecurity));
                    this.OnPropertyChanged(nameof(ViewFirewallPolicyRules));
                    this.OnPropertyChanged("ViewPortConnectionFirewallRules");
                }
            }
        }

        public bool IsAdministratorViewDomainLogs
        {
            get => this.isAdministratorViewDomainLogs;
            set
            {
                if (value != this.isAdministratorViewDomainLogs)
                {
                    this.isAdministratorViewDomainLogs = value;
                    this.OnPropertyChanged(nameof(IsAdministratorViewDomainLogs));
                    this.OnPropertyChanged(nameof(ViewFirewallPolicyRules));
                    this.OnPropertyChanged("ViewPortConnectionFirewallRules");
                }
            }
        }

        public bool ViewFirewallPolicyRules => IsAdministratorViewDomainLogs || IsNetworkSecurity;

        public ObservableCollection<FirewallRule> Rules => this.rules;

        public ListCollectionView RulesView => this.rulesView;

        public string ImagePath
        {
            get => this.IsNetworkSecurity ? "Images/Network-Security-Big.png" : "Images/Domain-Operation-Logs-Big.png";
        }


        private ICommand deleteCommand;
        public override ICommand DeleteCommand
        {
            get
            {
                if (this.deleteCommand == null)
                    this.deleteCommand = new RelayCommand(param => this.OnDelete(param), param => true);
                return this.deleteCommand;
            }
        }

        private ICommand renameCommand;
        public override ICommand RenameCommand
        {
            get
            {
                if (this.renameCommand == null)
                    this.renameCommand = new RelayCommand(param =>
                    {
                        if (this.IsNetworkSecurity)
                            DispatcherProvider.GetDispatcher().BeginInvoke(new System.Action(() => this.PromptRename()));
                    }, param => true);
                return this.renameCommand;
            }
        }


        private ICommand copyCommand;
        public override ICommand CopyCommand
        {
            get
            {
                if (this.copyCommand == null)
                    this.copyCommand = new RelayCommand(param => this.OnCopy(param), param => true);
                return this.copyCommand;
            }
        }

        private ICommand addRuleCommand;
        public ICommand AddRuleCommand
        {
            get
            {
                if (this.addRuleCommand == null)
                    this.addRuleCommand = new RelayCommand(param => this.OnAddRule(param), param => true);
                return this.addRuleCommand;
            }
        }

        private ICommand deleteRuleCommand;
        public ICommand DeleteRuleCommand
        {
            get
            {
                if (this.deleteRuleCommand == null)
                    this.deleteRuleCommand = new RelayCommand(param =>
                    {
                        if (this.IsNetworkSecurity)
                            DispatcherProvider.GetDispatcher().BeginInvoke(new System.Action(() =>
                            {
                                if (param is not FirewallRule rule)
                                    return;

                                if (ShellApplication.Messages.Confirm("Delete the selected rule", "Are you sure you want to delete the selected rule from this operation?", System.Windows.MessageBoxImage.Question))
                                    ShellApplication.Manager.DeleteFirewallRule(rule.ID, this.ID);
                            }));
                    }, param => true);
                return this.deleteRuleCommand;
            }
        }

        private ICommand editRuleCommand;
        public ICommand EditRuleCommand
        {
            get
            {
                if (this.editRuleCommand == null)
                    this.editRuleCommand = new RelayCommand(param =>
                    {
                        if (this.IsNetworkSecurity)
                            DispatcherProvider.GetDispatcher().BeginInvoke(new System.Action(() =>
                            {
                                if (param is not FirewallRule rule)
                                    return;

                                var window = new FirewallRuleWindow(rule);
                                _ = window.ShowDialog();

                                if (window.FinalResult ?? false)
                                {
                                    bool needsUpdateMACAddress = !FeatureFlags.MacAddressesEqual(rule.MACAddress, window.MACAddress);
                                    bool needsUpdateIPAddress1 = window.IPAddress1 != rule.IPAddress1;
                                    bool needsUpdateIPAddress2 = window.IPAddress2 != rule.IPAddress2;
                                    bool needsUpdateIPAddress2Type = (rule.IsIPAddress2Subnet && window.IPAddress2Type != AnchorRef.IsIPv4Subnet32) ||
                                                                     (!rule.IsIPAddress2Subnet && window.IPAddress2Type == AnchorRef.IsIPv4Subnet32);
                                    bool needsUpdateIPPort1 = window.IPPort1 != rule.IPPort1;
                                    bool needsUpdateIPPort2 = window.IPPort2 != rule.IPPort2;
                                    bool needsUpdateEthernetType = window.EthernetType != rule.EthernetType;
                                    bool needsUpdateProtocolType = window.ProtocolType != rule.ProtocolType;

                                    ShellApplication.Manager.UpdateFirewallRule(rule.ID, this.ID, window.MACAddress,
                                        needsUpdateMACAddress, window.IPAddress1 ?? default, needsUpdateIPAddress1, window.IPAddress2 ?? default, needsUpdateIPAddress2,
                                        window.IPAddress2Type, needsUpdateIPAddress2Type, window.IPPort1 ?? default, needsUpdateIPPort1, window.IPPort2 ?? default, needsUpdateIPPort2,
                                        window.EthernetType, needsUpdateEthernetType, window.ProtocolType, needsUpdateProtocolType);
                                }
                            }));
                    }, param => true);
                return this.editRuleCommand;
            }
        }

        public FirewallFolder ParentFolder
        {
            get
            {
                if (this.Parent is FolderItem inputFolder)
                    return inputFolder.ParentFolder;

                return null;
            }
        }

        private bool IsParentNetworkSecurity() => this.ParentFolder?.IsNetworkSecurity ?? false;
        private bool IsParentAdministratorViewDomainLogs() => this.ParentFolder?.IsAdministratorViewDomainLogs ?? false;

        public override void RefreshPermissions()
        {
            this.IsNetworkSecurity = this.IsParentNetworkSecurity();
            this.IsAdministratorViewDomainLogs = this.IsParentAdministratorViewDomainLogs();

            ShellApplication.Manager.RequestFirewallRules(this.ID);
        }


        public void LoadFromSource(VersionPair obj)
        {
            this.Name = obj.Tag;
            this.IsNetworkSecurity = this.IsParentNetworkSecurity();
            this.IsAdministratorViewDomainLogs = this.IsParentAdministratorViewDomainLogs();
        }

        private void OnDelete(object param)
        {
            if (this.IsNetworkSecurity)
                DispatcherProvider.GetDispatcher().BeginInvoke(new System.Action(() => this.ConfirmDelete()));
        }

        private void ConfirmDelete()
        {
            if (ShellApplication.Messages.Confirm(this.RemovalStringID, this.RemovalConfirmationStringID, System.Windows.MessageBoxImage.Question))
                ShellApplication.Manager.DeleteFirewallRuleGroup(this.ID);
        }

        private void PromptRename()
        {
            var window = InputDialogs.PromptText(this.Name, 90);
            if (window.IsEnabled())
                ShellApplication.Manager.RenameFirewallRuleGroup(this.ID, window.GetLabel(), true);
        }

        private void OnCopy(object param)
        {
            if (this.IsNetworkSecurity)
                DispatcherProvider.GetDispatcher().BeginInvoke(new System.Action(() => this.CopyItem()));
        }

        private void CopyItem() =>
            ItemActions.Instance.UpdateItem(this);

        private void OnAddRule(object param)
        {
            if (this.IsNetworkSecurity)
                DispatcherProvider.GetDispatcher().BeginInvoke(new System.Action(() => this.ShowAddRuleDialog()));
        }

        private void ShowAddRuleDialog()
        {
            var window = new FirewallRuleWindow();
            _ = window.ShowDialog();

            if (window.FinalResult ?? false)
                if (window.IsValid)
                {
                    ShellApplication.Manager.ServerProtocol.AddFirewallRule(this.ID, window.MACAddress,
                                                                       window.EthernetType,
                                                                       window.IPAddress1 ?? RuleDefaults.IPAddress1, window.IPAddress2 ?? RuleDefaults.IPAddress2,
                                                                       window.IPAddress2Type, window.ProtocolType,
                                                                       window.IPPort1 ?? RuleDefaults.IPPort1, window.IPPort2 ?? RuleDefaults.IPPort2);
                }
        }
    }
}

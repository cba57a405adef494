namespace Administration {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using FirstFloor.ModernUI.Windows.Controls;
    using System.ComponentModel;
    using System.Windows.Controls;
    using System.Windows;
    
    
    internal sealed class FirewallPolicyDialog : ModernDialog, INotifyPropertyChanged, System.Windows.Markup.IComponentConnector {
        
        private ajh _options;
        
        private static FirewallPolicyDialog.UserGroupInfo _defaultUserGroup;
        
        private static FirewallPolicyDialog.PolicyInfo _defaultFirewallPolicy;
        
        private FirewallPolicyDialog.FirewallAction _selectedAction;
        
        private List<FirewallPolicyDialog.PolicyInfo> _firewallPolicies;
        
        private FirewallPolicyDialog.PolicyInfo _selectedFirewallPolicy;
        
        private List<FirewallPolicyDialog.UserGroupInfo> _userGroups;
        
        private FirewallPolicyDialog.UserGroupInfo _selectedUserGroup;
        
        private bool _isReady;
        
        internal System.Windows.Controls.ComboBox PolicyComboBox;
        
        internal System.Windows.Controls.ComboBox ActionComboBox;
        
        internal System.Windows.Controls.ProgressBar LoadingProgressBar;
        
        private bool _contentLoaded;
        
        private Dictionary<FirewallPolicyDialog.FirewallAction, string> _actionOptions = new Dictionary<FirewallPolicyDialog.FirewallAction, string>() {
                {
                    FirewallPolicyDialog.FirewallAction.Allow,
                    "Allow"
                },
                {
                    FirewallPolicyDialog.FirewallAction.Deny,
                    "Deny"}};
        
        public FirewallPolicyDialog(ajh options = null) {
            this.DataContext = this;
            this.InitializeComponent();
            List<System.Windows.Controls.Button> buttons = new List<System.Windows.Controls.Button>();
            buttons.Add(this.OkButton);
            buttons.Add(this.CancelButton);
            this.Buttons = buttons;
            this.OkButton.IsEnabled = false;
            this._options = options;
        }
        
        static FirewallPolicyDialog() {
            FirewallPolicyDialog.UserGroupInfo udg = new FirewallPolicyDialog.UserGroupInfo();
            udg.ID = 0;
            udg.Name = "(No user group)";
            udg.IsGroup = false;
            udg.IsUser = false;
            _defaultUserGroup = udg;
            FirewallPolicyDialog.PolicyInfo policy = new FirewallPolicyDialog.PolicyInfo();
            policy.ID = 0;
            policy.Name = "(Inherit firewall policy)";
            policy.Inherited = false;
            _defaultFirewallPolicy = policy;
        }
        
        public Dictionary<FirewallPolicyDialog.FirewallAction, string> ActionOptions {
            get {
                return this._actionOptions;
            }
        }

        public FirewallPolicyDialog.FirewallAction SelectedAction {
            get {
                return this._selectedAction;
            }
            set {
                if ((this._selectedAction != value)) {
                    this._selectedAction = value;
                    this.OnPropertyChanged("SelectedAction");
                }
            }
        }
        
        private bool IsOptionsReady() {
            if ((this._firewallPolicies != null)) {
                return (this._userGroups != null);
            }
            return false;
        }
        
        public List<FirewallPolicyDialog.PolicyInfo> FirewallPolicies {
            get {
                return this._firewallPolicies;
            }
            set {
                this._firewallPolicies = value;
                this.OnPropertyChanged("FirewallPolicies");
                this.IsReady = this.IsOptionsReady();
            }
        }
        
        public FirewallPolicyDialog.PolicyInfo SelectedFirewallPolicy {
            get {
                return this._selectedFirewallPolicy;
            }
            set {
                if ((this._selectedFirewallPolicy != value)) {
                    this._selectedFirewallPolicy = value;
                    this.OnPropertyChanged("SelectedFirewallPolicy");
                    this.OkButton.IsEnabled = (value != _defaultFirewallPolicy);
                }
            }
        }
        
        public int GetSelectedPolicyId() {
            if ((this.SelectedFirewallPolicy == null)) {
                return 0;
            }
            return this.SelectedFirewallPolicy.ID;
        }
        
        public List<FirewallPolicyDialog.UserGroupInfo> UserGroups {
            get {
                return this._userGroups;
            }
            set {
                this._userGroups = value;
                this.OnPropertyChanged("UserGroups");
                this.IsReady = this.IsOptionsReady();
            }
        }
        
        public FirewallPolicyDialog.UserGroupInfo SelectedUserGroup {
            get {
                return this._selectedUserGroup;
            }
            set {
                if ((this._selectedUserGroup != value)) {
                    this._selectedUserGroup = value;
                    this.OnPropertyChanged("SelectedUserGroup");
                }
            }
        }

        public int GetSelectedUserId() {
            if (((this.SelectedUserGroup == null) 
                        || this.SelectedUserGroup.IsGroup)) {
                return 0;
            }
            return this.SelectedUserGroup.ID;
        }
        
        public int GetSelectedGroupId() {
            if (((this.SelectedUserGroup == null) 
                        || !this.SelectedUserGroup.IsGroup)) {
                return 0;
            }
            return this.SelectedUserGroup.ID;
        }
        
        public bool IsReady {
            get {
                return this._isReady;
            }
            set {
                if ((value != this._isReady)) {
                    this._isReady = value;
                    this.OnPropertyChanged("IsReady");
                }
            }
        }
        
        public void LoadFirewallPolicies(List<RoleNode> roles) {
            List<FirewallPolicyDialog.PolicyInfo> firewallPolicies = new List<FirewallPolicyDialog.PolicyInfo>();
            firewallPolicies.AddRange(from role in roles
                                      orderby role.Name
                                      select new FirewallPolicyDialog.PolicyInfo {ID=role.ID, 
                                             Name=role.Name, Inherited=false});
            firewallPolicies.Insert(0, _defaultFirewallPolicy);
            this.FirewallPolicies = firewallPolicies;
            FirewallPolicyDialog.PolicyInfo selectedFirewallPolicy = _defaultFirewallPolicy;
            if ((this._options != null)) {
                int index = this.FirewallPolicies.FindIndex(new Predicate<FirewallPolicyDialog.PolicyInfo>((FirewallPolicyDialog.PolicyInfo policy) => {
                            return (policy.ID == this._options.FirewallPolicyID);
                        }));
                if ((index >= 0)) {
                    selectedFirewallPolicy = this.FirewallPolicies[index];
                }
                this.SelectedAction = (this._options.Allow ? FirewallPolicyDialog.FirewallAction.Allow : FirewallPolicyDialog.FirewallAction.Deny);
            }
            this.SelectedFirewallPolicy = selectedFirewallPolicy;
        }
        
        public void LoadUserGroups(List<UserNode> users, List<UserGroup> groups) {
            List<FirewallPolicyDialog.UserGroupInfo> userGroups = new List<FirewallPolicyDialog.UserGroupInfo>();
            userGroups.Add(_defaultUserGroup);
            userGroups.AddRange(from udg in groups
                                orderby udg.Name
                                select new FirewallPolicyDialog.UserGroupInfo {ID=udg.ID, 
                                       Name=udg.Name, IsGroup=true, IsUser=false});
            userGroups.AddRange(from udg in users
                                orderby udg.Name
                                select new FirewallPolicyDialog.UserGroupInfo {ID=udg.ID, 
                                       Name=udg.Name, IsGroup=false, IsUser=true});
            this.UserGroups = userGroups;
            FirewallPolicyDialog.UserGroupInfo selectedUserGroup = _defaultUserGroup;
            if ((this._options != null)) {
                int index = this.UserGroups.FindIndex(new Predicate<FirewallPolicyDialog.UserGroupInfo>((FirewallPolicyDialog.UserGroupInfo udg) => {
                            if (((this._options.GroupID != 0) && udg.IsGroup && (udg.ID == this._options.GroupID))) {
                                return true;
                            }
                            if (((this._options.UserID != 0) && !udg.IsGroup)) {
                                return (udg.ID == this._options.UserID);
                            }
                            return false;
                        }));
                if ((index >= 0)) {
                    selectedUserGroup = this.UserGroups.ElementAt(index);
                }
                this.SelectedAction = (this._options.Allow ? FirewallPolicyDialog.FirewallAction.Allow : FirewallPolicyDialog.FirewallAction.Deny);
            }
            this.SelectedUserGroup = selectedUserGroup;
        }
        
        public void LoadData(List<RoleNode> roles, List<UserNode> users, List<UserGroup> groups, bool isUnlimited) {
            this.LoadFirewallPolicies(roles);
            this.LoadUserGroups(users, groups);
        }
        
        public event PropertyChangedEventHandler PropertyChanged;
        
        protected void OnPropertyChanged(string propertyName) {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if ((handler != null)) {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (this._contentLoaded) {
                return;
            }
            this._contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/ControlCenter;component/pages/userspage.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
                this.PolicyComboBox = ((System.Windows.Controls.ComboBox)(target));
                return;
            case 2:
                this.ActionComboBox = ((System.Windows.Controls.ComboBox)(target));
                return;
            case 3:
                this.LoadingProgressBar = ((System.Windows.Controls.ProgressBar)(target));
                return;
            default:
                this._contentLoaded = true;
                return;
            }
        }
        
        internal sealed class UserGroupInfo {
            
            public int ID { get; set; }
            
            public string Name { get; set; }
            
            public bool IsGroup { get; set; }
            
            public bool IsUser { get; set; }
        }
        
        internal sealed class PolicyInfo {
            
            public int ID { get; set; }
            
            public string Name { get; set; }
            
            public bool Inherited { get; set; }
        }

        public enum FirewallAction {
            
            Allow = 0,
            
            Deny = 1,
        }
    }
}

#nullable disable
namespace App
{
    using FirstFloor.ModernUI.Windows.Controls;
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows.Markup;

    internal sealed class FirewallPolicyDialog : ModernDialog, INotifyPropertyChanged, IComponentConnector
    {
        public enum FirewallAction
        {
            Allow,
            Deny
        }

        internal sealed class FirewallPolicy
        {
            public int ID { get; set; }
            public string Name { get; set; }
            public bool Inherited { get; set; }
        }

        internal sealed class UserGroup
        {
            public int ID { get; set; }
            public string Name { get; set; }
            public bool IsGroup { get; set; }
            public bool IsUser { get; set; }
        }

        private static readonly UserGroup DefaultUserGroup = new UserGroup
        {
            ID = 0,
            Name = StringResources.Get(-2001886152),
            IsGroup = false,
            IsUser = false
        };

        private static readonly FirewallPolicy DefaultFirewallPolicy = new FirewallPolicy
        {
            ID = 0,
            Name = StringResources.Get(-2001886130),
            Inherited = false
        };

        private bool _IsReady;
        private List<FirewallPolicy> _FirewallPolicies;
        private FirewallPolicy _SelectedFirewallPolicy;
        private List<UserGroup> _UserGroups;
        private UserGroup _SelectedUserGroup;
        private readonly PolicyAssociation _rule;
        private bool _contentLoaded;

        internal System.Windows.Controls.ComboBox ActionBox;
        internal System.Windows.Controls.ComboBox TargetBox;
        internal System.Windows.Controls.ProgressBar LoadProgress;

        private readonly Dictionary<FirewallAction, string> _ActionOptions =
            new Dictionary<FirewallAction, string>
            {
                { FirewallAction.Allow, StringResources.Get(-2001897194) },
                { FirewallAction.Deny, StringResources.Get(-2001897190) }
            };

        public Dictionary<FirewallAction, string> ActionOptions => _ActionOptions;

        private FirewallAction _SelectedAction;
        public FirewallAction SelectedAction
        {
            get => _SelectedAction;
            set
            {
                if (_SelectedAction != value)
                {
                    _SelectedAction = value;
                    OnPropertyChanged(nameof(SelectedAction));
                }
            }
        }

        private bool HasData()
        {
            return FirewallPolicies != null && UserGroups != null;
        }

        public List<FirewallPolicy> FirewallPolicies
        {
            get => _FirewallPolicies;
            set
            {
                _FirewallPolicies = value;
                OnPropertyChanged(nameof(FirewallPolicies));
                IsReady = HasData();
            }
        }

        public FirewallPolicy SelectedFirewallPolicy
        {
            get => _SelectedFirewallPolicy;
            set
            {
                if (value != _SelectedFirewallPolicy)
                {
                    _SelectedFirewallPolicy = value;
                    OnPropertyChanged(nameof(SelectedFirewallPolicy));
                    OkButton.IsEnabled = value != DefaultFirewallPolicy;
                }
            }
        }

        public int GetSelectedPolicyId()
        {
            return SelectedFirewallPolicy != null ? SelectedFirewallPolicy.ID : 0;
        }

        public List<UserGroup> UserGroups
        {
            get => _UserGroups;
            set
            {
                _UserGroups = value;
                OnPropertyChanged(nameof(UserGroups));
                IsReady = HasData();
            }
        }

        public UserGroup SelectedUserGroup
        {
            get => _SelectedUserGroup;
            set
            {
                if (value != _SelectedUserGroup)
                {
                    _SelectedUserGroup = value;
                    OnPropertyChanged(nameof(SelectedUserGroup));
                }
            }
        }

        public int GetSelectedUserId()
        {
            return SelectedUserGroup != null && !SelectedUserGroup.IsGroup ? SelectedUserGroup.ID : 0;
        }

        public int GetSelectedGroupId()
        {
            return SelectedUserGroup != null && SelectedUserGroup.IsGroup ? SelectedUserGroup.ID : 0;
        }

        public bool IsReady
        {
            get => _IsReady;
            set
            {
                if (value != _IsReady)
                {
                    _IsReady = value;
                    OnPropertyChanged(nameof(IsReady));
                }
            }
        }

        public FirewallPolicyDialog(PolicyAssociation rule = null)
        {
            DataContext = this;
            InitializeComponent();
            var list = new List<System.Windows.Controls.Button>();
            list.Add(OkButton);
            list.Add(CancelButton);
            Buttons = list;
            OkButton.IsEnabled = false;
            _rule = rule;
        }

        public void LoadPolicies(List<DeviceNode> fwPolicies)
        {
            var list = new List<FirewallPolicy>();
            list.AddRange(fwPolicies.OrderBy(response => response.Name).Select(response => new FirewallPolicy
            {
                ID = response.ID,
                Name = response.Name,
                Inherited = false
            }));
            list.Insert(0, DefaultFirewallPolicy);
            FirewallPolicies = list;
            var selectedPolicy = DefaultFirewallPolicy;

            if (_rule != null)
            {
                var num = FirewallPolicies.FindIndex(policy => policy.ID == _rule.FirewallPolicyID);
                if (num >= 0)
                {
                    selectedPolicy = FirewallPolicies[num];
                }

                SelectedAction = _rule.Allow ? FirewallAction.Allow : FirewallAction.Deny;
            }

            SelectedFirewallPolicy = selectedPolicy;
        }

        public void LoadUserGroups(List<ListUsersResponse> users, List<GroupInfoResponse> groups)
        {
            var list = new List<UserGroup>();
            list.Add(DefaultUserGroup);
            list.AddRange(groups.OrderBy(response => response.Name).Select(response => new UserGroup
            {
                ID = response.ID,
                Name = response.Name,
                IsGroup = true,
                IsUser = false
            }));
            list.AddRange(users.OrderBy(response => response.Name).Select(response => new UserGroup
            {
                ID = response.ID,
                Name = response.Name,
                IsGroup = false,
                IsUser = true
            }));

            UserGroups = list;
            var selectedUserGroup = DefaultUserGroup;
            if (_rule != null)
            {
                var num = UserGroups.FindIndex(info =>
                {
                    if (_rule.GroupID != 0 && info.IsGroup)
                    {
                        return info.ID == _rule.GroupID;
                    }

                    return _rule.UserID != 0 && !info.IsGroup && info.ID == _rule.UserID;
                });
                
                if (num >= 0)
                {
                    selectedUserGroup = UserGroups.ElementAt(num);
                }

                SelectedAction = _rule.Allow ? FirewallAction.Allow : FirewallAction.Deny;
            }

            SelectedUserGroup = selectedUserGroup;
        }

        public void LoadData(List<DeviceNode> fwPolicies,
            List<ListUsersResponse> users, List<GroupInfoResponse> groups,
            bool viaRemote)
        {
            LoadPolicies(fwPolicies);
            LoadUserGroups(users, groups);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            var propertyChangedEventHandler = this.PropertyChanged;
            if (propertyChangedEventHandler != null)
            {
                propertyChangedEventHandler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }

            _contentLoaded = true;
            var resourceLocator =
                new Uri(
                    "/ControlCenter;component/app/firewallmanagement/newfirewallrule.xaml",
                    UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocator);
        }
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerNonUserCode]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    ActionBox = (System.Windows.Controls.ComboBox)target;
                    return;
                case 2:
                    TargetBox = (System.Windows.Controls.ComboBox)target;
                    return;
                case 3:
                    LoadProgress = (System.Windows.Controls.ProgressBar)target;
                    return;
            }

            _contentLoaded = true;
        }
    }
}

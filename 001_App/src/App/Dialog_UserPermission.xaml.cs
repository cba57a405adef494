/*
 * Provides a modal dialog where the user picks a firewall policy, a user or group, and an
 * allow-or-deny action, all data-bound to the dialog itself. Callers fill the choice lists with
 * LoadSelections, or with LoadPolicies and LoadUserGroups. Each list starts with a shared "none"
 * entry. If a FirewallSettings was passed to the constructor, its policy, user or group, and
 * action are preselected. IsReady becomes true once both lists are set, and OK is enabled only
 * while a real policy is selected. The Get…Id methods read the choice back and return 0 for none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;
using System.Windows;
using System.Windows.Controls;
using FirstFloor.ModernUI.Windows.Controls;
using System.ComponentModel;

namespace App
{
    sealed class FirewallPolicyDialog : ModernDialog, INotifyPropertyChanged
    {
        bool isReady;
        bool _contentLoaded;
        FirewallSettings permission;
        /// <summary>
        /// Shared by every dialog instance. The policy setter compares entries by reference, so the
        /// none entries must be these exact objects.
        /// </summary>
        static UserGroup NONE_GROUP = new UserGroup
        {
            ID = 0,
            Name = ResourceStrings.hqf(-2062165546),
            IsGroup = false,
            IsUser = false,
        };
        static FirewallPolicy NONE_POLICY = new FirewallPolicy
        {
            ID = 0,
            Name = ResourceStrings.hqf(-2062165560),
            Inherited = false,
        };

        /// <summary>
        /// Passing null opens the dialog blank. Otherwise the settings are kept only so the later
        /// Load calls can preselect matching entries.
        /// </summary>
        public FirewallPolicyDialog(FirewallSettings permission = null)
        {
            // The dialog is its own binding source, so the XAML binds directly to the properties
            // below.
            DataContext = this;
            InitializeComponent();

            var buttons = new List<Button>();
            buttons.Add(OkButton);
            buttons.Add(CancelButton);
            Buttons = buttons;
            // OK stays disabled until SelectedFirewallPolicy is set to something other than
            // NONE_POLICY.
            OkButton.IsEnabled = false;

            this.permission = permission;
        }

        public Dictionary<PolicyAction, String> ActionOptions
        {
            get
            {
                return actionOptions;
            }
        }

        /// <summary>
        /// Backs the action choice. It holds one display string per PolicyAction value.
        /// </summary>
        Dictionary<PolicyAction, String> actionOptions = new Dictionary<PolicyAction, string>()
        {
            { PolicyAction.Allow, ResourceStrings.hqf(-2062220077) },
            { PolicyAction.Deny, ResourceStrings.hqf(-2062220089) },
        };

        public enum PolicyAction
        {
            Allow,
            Deny,
        }

        internal sealed class UserGroup
        {
            public int ID { get; set; }
            public string Name { get; set; }
            public bool IsGroup { get; set; }
            public bool IsUser { get; set; }
        }

        internal sealed class FirewallPolicy
        {
            public int ID { get; set; }
            public string Name { get; set; }
            public bool Inherited { get; set; }
        }

        PolicyAction selectedAction;
        public PolicyAction SelectedAction 
        {
            get
            {
                return selectedAction;
            }
            set 
            {
                if (selectedAction != value)
                {
                    selectedAction = value;
                    OnPropertyChanged(ResourceStrings.hqf(-2062165530));
                }
            }
        }


        List<FirewallPolicy> firewallPolicies;
        public List<FirewallPolicy> FirewallPolicies
        {
            get
            {
                return firewallPolicies;
            }
            set
            {
                firewallPolicies = value;
                OnPropertyChanged(ResourceStrings.hqf(-2062165613));
                // Readiness is rechecked on every assignment, so whichever list arrives second
                // flips IsReady to true.
                IsReady = checkIsReady();
            }
        }

        FirewallPolicy selectedFirewallPolicy;
        public FirewallPolicy SelectedFirewallPolicy
        {
            get
            {
                return selectedFirewallPolicy;
            }
            set
            {
                if (selectedFirewallPolicy != value)
                {
                    selectedFirewallPolicy = value;
                    OnPropertyChanged(ResourceStrings.hqf(-2062165574));
                    // Enabling is tied to this setter, so LoadPolicies must end by assigning a
                    // selection even when none matches.
                    OkButton.IsEnabled = value != NONE_POLICY;
                }
            }
        }


        public int GetSelectedPolicyId()
        {
            // NONE_POLICY has ID 0, so picking none and picking nothing both yield 0.
            return SelectedFirewallPolicy != null ? SelectedFirewallPolicy.ID : 0;
        }

        bool checkIsReady()
        {
            return FirewallPolicies != null && UserGroups != null;
        }

        List<UserGroup> userGroups;
        public List<UserGroup> UserGroups
        {
            get
            {
                return userGroups;
            }
            set
            {
                userGroups = value;
                OnPropertyChanged(ResourceStrings.hqf(-2062165665));
                IsReady = checkIsReady();
            }
        }

        UserGroup selectedUserGroup;
        public UserGroup SelectedUserGroup 
        {
            get
            {
                return selectedUserGroup;
            }
            set
            {
                if (selectedUserGroup != value)
                {
                    selectedUserGroup = value;
                    OnPropertyChanged(ResourceStrings.hqf(-2062165688));
                }
            }
        }

        public int GetSelectedUserId()
        {
            // NONE_GROUP is not a group and has ID 0, so for none this returns 0, as does
            // GetSelectedGroupId.
            return SelectedUserGroup != null && !SelectedUserGroup.IsGroup ? SelectedUserGroup.ID : 0;
        }

        public int GetSelectedGroupId()
        {
            return SelectedUserGroup != null && SelectedUserGroup.IsGroup ? SelectedUserGroup.ID : 0;
        }

        public bool IsReady
        {
            get
            {
                return isReady;
            }
            set
            {
                // Raises the notification only on an actual change, so repeated checkIsReady
                // results stay silent.
                if (value != isReady)
                {
                    isReady = value;
                    OnPropertyChanged(ResourceStrings.hqf(-2062165648));
                }
            }
        }

        public void LoadPolicies(List<ServerItem> value)
        {
            var policies = new List<FirewallPolicy>();

            policies.AddRange(value.OrderBy(x => x.Name).Select(x => new FirewallPolicy
            {
                ID = x.ID,
                Name = x.Name,
                Inherited = false,
            }));

            // The none entry goes in before the sorted list is assigned, so it sits at index 0
            // and the setter's notification covers it.
            policies.Insert(0, NONE_POLICY);
            // Assigning through the property notifies bindings and updates IsReady before the
            // selection is made.
            FirewallPolicies = policies;

            FirewallPolicy selectedPolicy = NONE_POLICY;
            if (permission != null)
            {
                // A FirewallPolicyID of 0 matches NONE_POLICY at index 0. An ID missing from the
                // list leaves none selected.
                var selectedPolicyIndex = FirewallPolicies.FindIndex(x => x.ID == permission.FirewallPolicyID);

                if (selectedPolicyIndex >= 0)
                {
                    selectedPolicy = FirewallPolicies[selectedPolicyIndex];
                }

                // Both loaders set the action from the same settings. The second assignment
                // changes nothing, so no extra notification fires.
                SelectedAction = permission.Allow ? PolicyAction.Allow : PolicyAction.Deny;
            }

            SelectedFirewallPolicy = selectedPolicy;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(String name)
        {
            // Copying the handler to a local means a subscriber that detaches between the check
            // and the call cannot cause a null invocation.
            PropertyChangedEventHandler h = PropertyChanged;
            if (h != null)
                h(this, new PropertyChangedEventArgs(name));
        }

        public void LoadUserGroups(List<UserItem> users, List<GroupItem> groups)
        {
            // The order is none, then groups by name, then users by name. FindIndex below depends
            // on this order.
            var userGroups = new List<UserGroup>();
            userGroups.Add(NONE_GROUP);

            userGroups.AddRange(groups.OrderBy(x => x.Name).Select(x => new UserGroup
            {
                ID = x.ID,
                Name = x.Name,
                IsGroup = true,
                IsUser = false,
            }));

            userGroups.AddRange(users.OrderBy(x => x.Name).Select(x => new UserGroup
            {
                ID = x.ID,
                Name = x.Name,
                IsGroup = false,
                IsUser = true,
            }));

            UserGroups = userGroups;

            UserGroup selectedUserGroup = NONE_GROUP;
            if (permission != null)
            {
                // The nonzero checks stop a zero ID from matching NONE_GROUP. With GroupID 5 and
                // UserID 0, only a group with ID 5 matches. If both IDs are set, the group wins
                // because groups come first.
                var selectedUserGroupIndex = UserGroups.FindIndex(x => (permission.GroupID != 0 && x.IsGroup && x.ID == permission.GroupID)
                    || (permission.UserID != 0 && !x.IsGroup && x.ID == permission.UserID));

                if (selectedUserGroupIndex >= 0)
                {
                    selectedUserGroup = UserGroups.ElementAt(selectedUserGroupIndex);
                }

                SelectedAction = permission.Allow ? PolicyAction.Allow : PolicyAction.Deny;
            }

            SelectedUserGroup = selectedUserGroup;
        }

        public void LoadSelections(List<ServerItem> policies, List<UserItem> users, List<GroupItem> groups,
            bool isNewPermission)
        {
            // Policies load first, so IsReady turns true only when the user and group list is
            // assigned.
            LoadPolicies(policies);
            LoadUserGroups(users, groups);
        }

        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            Uri resourceLocater = new Uri(ResourceStrings.hqf(-2062165658), UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }
    }
}

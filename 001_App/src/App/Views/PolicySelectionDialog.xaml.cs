/*
 * Backs a modal dialog where the user picks a firewall policy, a user or group, and an allow or
 * deny action, optionally prefilled from an existing rule. The caller builds the dialog, then
 * passes policy records and directory users and groups through LoadAll or the two loaders. These
 * build sorted display lists headed by shared Any entries, select the entries matching the
 * existing rule, and set IsReady once both lists exist. The dialog is its own binding source and
 * raises PropertyChanged from its setters. Callers read the result through the GetChosen methods,
 * where 0 means none.
 */
namespace App.Views
{
    using FirstFloor.ModernUI.Windows.Controls;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    internal sealed partial class PolicySelectionDialog : ModernDialog, INotifyPropertyChanged
    {
        /// <summary>
        /// Rule being edited, or null for a new one; only the two loaders read it, so it must reach
        /// the constructor before they run.
        /// </summary>
        private RuleRequest existingRule;

        /// <summary>
        /// Shared entry heading every user/group list; with ID 0 and both flags false it makes
        /// GetChosenUserId and GetChosenGroupId return 0.
        /// </summary>
        private static UserGroup anyUserGroup;

        /// <summary>
        /// Shared entry heading every policy list; the selection setter compares against this exact
        /// instance to disable OK, so this same object must be the one placed in the list.
        /// </summary>
        private static FirewallPolicy anyPolicy;

        /// <summary>
        /// Action-to-label pairs exposed through ActionOptions for binding the action choice.
        /// </summary>
        private Dictionary<FirewallAction, string> actionOptions = new Dictionary<FirewallAction, string>
        {
            { FirewallAction.Allow, "lblAllow" },
            { FirewallAction.Deny, "lblDeny" },
        };
        private FirewallAction selectedAction;
        private List<FirewallPolicy> firewallPolicies;
        private FirewallPolicy selectedFirewallPolicy;
        private List<UserGroup> userGroups;
        private UserGroup selectedUserGroup;
        private bool isReady;
        /// <summary>
        /// OK starts disabled and stays so until a policy other than the Any entry is selected.
        /// </summary>
        public PolicySelectionDialog(RuleRequest rule = null)
        {
            // Set before InitializeComponent so bindings created from the markup resolve against
            // this instance.
            this.DataContext = this;
            this.InitializeComponent();
            base.Buttons = new List<Button> { base.OkButton, base.CancelButton };
            base.OkButton.IsEnabled = false;
            this.existingRule = rule;
        }

        /// <summary>
        /// Runs once per process, so all dialog instances share the same two Any entries.
        /// </summary>
        static PolicySelectionDialog()
        {
            PolicySelectionDialog.anyUserGroup = new UserGroup() { ID = 0, Name = "lblAnyUserGroup", IsGroup = false, IsUser = false };
            PolicySelectionDialog.anyPolicy = new FirewallPolicy() { ID = 0, Name = "lblAnyUserGroup", Inherited = false };
        }

        public Dictionary<FirewallAction, string> ActionOptions
        {
            get
            {
                return this.actionOptions;
            }
        }

        public FirewallAction SelectedAction
        {
            get
            {
                return this.selectedAction;
            }
            set
            {
                if (this.selectedAction != value)
                {
                    this.selectedAction = value;
                    this.OnPropertyChanged("SelectedAction");
                }
            }
        }

        /// <summary>
        /// Validates whether we pulled Policies and UserGroups successfully.
        /// </summary>
        /// <returns><c>true</c> if good to go.</returns>
        private bool HasLoadedData()
        {
            // Only null counts as not loaded; an empty list still counts as loaded.
            return (this.firewallPolicies != null) && (this.userGroups != null);
        }
        public List<FirewallPolicy> FirewallPolicies
        {
            get
            {
                return this.firewallPolicies;
            }
            set
            {
                this.firewallPolicies = value;
                this.OnPropertyChanged("FirewallPolicies");
                // Either list setter can complete readiness, so the loaders may run in any order.
                this.IsReady = this.HasLoadedData();
            }
        }

        public FirewallPolicy SelectedFirewallPolicy
        {
            get
            {
                return this.selectedFirewallPolicy;
            }
            set
            {
                if (value != this.selectedFirewallPolicy)
                {
                    this.selectedFirewallPolicy = value;
                    this.OnPropertyChanged("SelectedFirewallPolicy");
                    // Reference comparison: OK is disabled while the shared Any entry is selected
                    // and enabled once another entry is chosen.
                    base.OkButton.IsEnabled = value != PolicySelectionDialog.anyPolicy;
                }
            }
        }

        public int GetChosenPolicyId()
        {
            // A null selection maps to 0, and so does the Any entry, since its ID is 0.
            return this.SelectedFirewallPolicy != null ? this.SelectedFirewallPolicy.ID : 0;
        }

        public List<UserGroup> UserGroups
        {
            get
            {
                return this.userGroups;
            }
            set
            {
                this.userGroups = value;
                this.OnPropertyChanged("UserGroups");
                this.IsReady = this.HasLoadedData();
            }
        }

        public UserGroup SelectedUserGroup
        {
            get
            {
                return this.selectedUserGroup;
            }
            set
            {
                if (value != this.selectedUserGroup)
                {
                    this.selectedUserGroup = value;
                    this.OnPropertyChanged("SelectedUserGroup");
                }
            }
        }

        public int GetChosenUserId()
        {
            // Example: a user entry with ID 7 gives 7 here and 0 from GetChosenGroupId; a group
            // entry with ID 3 gives 0 here and 3 there.
            return (SelectedUserGroup == null || SelectedUserGroup.IsGroup) ? 0 : SelectedUserGroup.ID;
        }

        public int GetChosenGroupId()
        {
            return (SelectedUserGroup != null && SelectedUserGroup.IsGroup) ? SelectedUserGroup.ID : 0;
        }

        public bool IsReady
        {
            get
            {
                return this.isReady;
            }
            set
            {
                // Notifies only on a real change, so a second list assignment that keeps IsReady
                // true raises nothing.
                if (value != this.isReady)
                {
                    this.isReady = value;
                    this.OnPropertyChanged("IsReady");
                }
            }
        }

        public void LoadPolicies(List<FirewallPolicyRecord> policies)
        {
            List<FirewallPolicy> items = new List<FirewallPolicy>();
            // Sorted by name, with IDs copied unchanged from the records.
            items.AddRange(from policy in policies
                           orderby policy.Name
                           select new FirewallPolicy()
                           {
                               ID = policy.ID,
                               Name = policy.Name,
                               Inherited = false
                           });
            // Inserted before the FirewallPolicies setter runs, so the PropertyChanged it raises
            // covers this entry; the same list instance is shared with the bound ComboBox.
            items.Insert(0, PolicySelectionDialog.anyPolicy);
            this.FirewallPolicies = items;
            FirewallPolicy Policy = PolicySelectionDialog.anyPolicy;
            if (this.existingRule != null)
            {
                // A rule whose policy ID is 0 matches the Any entry at index 0, leaving OK
                // disabled; an ID not in the list also falls back to Any.
                int idx = this.FirewallPolicies.FindIndex(item => item.ID == this.existingRule.FirewallPolicyID);
                if (idx >= 0)
                {
                    Policy = this.FirewallPolicies[idx];
                }
                // Both loaders set the action from the rule, so either one alone prefills it.
                this.SelectedAction = this.existingRule.Allow ? FirewallAction.Allow : FirewallAction.Deny;
            }
            // Assigned after the list so the selected entry is already among the bound items.
            this.SelectedFirewallPolicy = Policy;
        }

        public void LoadUserGroups(List<ADUser> users, List<ADGroup> groups)
        {
            List<UserGroup> items = new List<UserGroup>();
            // Final order is Any, then groups by name, then users by name.
            items.Add(PolicySelectionDialog.anyUserGroup);
            items.AddRange(from @group in groups
                           orderby @group.Name
                           select new UserGroup()
                           {
                               ID = @group.ID,
                               Name = @group.Name,
                               IsGroup = true,
                               IsUser = false
                           });
            items.AddRange(from user in users
                           orderby user.Name
                           select new UserGroup()
                           {
                               ID = user.ID,
                               Name = user.Name,
                               IsGroup = false,
                               IsUser = true
                           });
            this.UserGroups = items;
            UserGroup Group = PolicySelectionDialog.anyUserGroup;
            if (this.existingRule != null)
            {
                // Groups come before users, so a rule carrying both a GroupID and a UserID finds
                // the group entry first. The nonzero checks keep the Any entry, whose ID is 0 and
                // IsGroup false, from matching a rule that has no user.
                int idx = this.UserGroups.FindIndex(item =>
                        (this.existingRule.GroupID != 0 && item.IsGroup && item.ID == this.existingRule.GroupID)
                        || (this.existingRule.UserID != 0 && !item.IsGroup && item.ID == this.existingRule.UserID));
                if (idx >= 0)
                {
                    Group = this.UserGroups.ElementAt(idx);
                }
                this.SelectedAction = this.existingRule.Allow ? FirewallAction.Allow : FirewallAction.Deny;
            }
            this.SelectedUserGroup = Group;
        }

        /// <summary>
        /// Runs the policy loader, then the user/group loader; IsReady turns true when the second
        /// list is assigned.
        /// </summary>
        public void LoadAll(List<FirewallPolicyRecord> policies, List<ADUser> users, List<ADGroup> groups, bool flag)
        {
            this.LoadPolicies(policies);
            this.LoadUserGroups(users, groups);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string property)
        {
            // Copied to a local so a handler removed on another thread between the null check and
            // the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(property));
            }
        }

        /// <summary>
        /// Display entry for a policy; every entry built in this class has Inherited set to false.
        /// </summary>
        internal sealed class FirewallPolicy
        {
            public int ID { get; set; }

            public string Name { get; set; }

            public bool Inherited { get; set; }
        }

        /// <summary>
        /// Display entry for either a directory user or a group; IsGroup decides which of the
        /// GetChosen methods reports its ID.
        /// </summary>
        internal sealed class UserGroup
        {
            public int ID { get; set; }

            public string Name { get; set; }

            public bool IsGroup { get; set; }

            public bool IsUser { get; set; }
        }

        /// <summary>
        /// Keys of ActionOptions; SelectedAction holds Allow, the first member, until a rule sets
        /// it.
        /// </summary>
        public enum FirewallAction
        {
            Allow,
            Deny
        }
    }
}

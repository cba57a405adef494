/*
 * Dialog for choosing a firewall policy, a user or group, and an allow or deny action, optionally
 * prefilled from an existing FirewallRule. The caller builds it with the rule to preselect from,
 * then calls SetData, which fills the policy list and then the user/group list. Each list starts
 * with a shared static sentinel whose ID is 0, followed by the real entries sorted by name. When a
 * rule is given, each Set method looks up the rule's IDs in its list and selects the match, or the
 * sentinel if none matches. The window is its own DataContext, IsReady turns true once both lists
 * are set, and the Get...Id methods turn the selections into IDs with 0 meaning none.
 */
#pragma warning disable 1591

namespace App.Firewall
{
    using FirstFloor.ModernUI.Windows.Controls;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Controls;

    internal sealed partial class FirewallPolicyAssociationWindow :
        ModernDialog,
        INotifyPropertyChanged
    {
        /// <summary>
        /// Null when the dialog starts empty; otherwise its policy, user/group and Allow values
        /// drive the preselection in the Set methods.
        /// </summary>
        FirewallRule rule;

        /// <summary>
        /// Created once in the static constructor and shared by every instance, so comparing
        /// against them by reference works across dialogs.
        /// </summary>
        static UserGroup allUsersEntry;
        static FirewallPolicy noPolicyEntry;

        PolicyAction selectedAction;

        /// <summary>
        /// Pairs each PolicyAction with a text from StringTable, exposed through ActionOptions.
        /// </summary>
        Dictionary<PolicyAction, string> actionOptions = new Dictionary<PolicyAction, string> {
            {
                PolicyAction.Allow,
                StringTable.ehy(884142944)
            },
            {
                PolicyAction.Deny,
                StringTable.ehy(884142956)
            },
        };

        public FirewallPolicyAssociationWindow(FirewallRule firewallRule = null)
        {
            // DataContext is set before InitializeComponent so bindings created while loading the
            // markup resolve against this window.
            base.DataContext = this;
            InitializeComponent();

            var buttons = new List<Button>();
            buttons.Add(OkButton);
            buttons.Add(CancelButton);
            base.Buttons = buttons;

            // OK stays disabled until SelectedFirewallPolicy is set to something other than
            // noPolicyEntry.
            OkButton.IsEnabled = false;

            rule = firewallRule;
        }

        /// <summary>
        /// Both sentinels use ID 0, so selecting them yields 0 from the Get...Id methods.
        /// </summary>
        static FirewallPolicyAssociationWindow()
        {
            allUsersEntry = new UserGroup
            {
                ID = 0,
                Name = StringTable.ehy(884092494),
                IsGroup = false,
                IsUser = false
            };
            noPolicyEntry = new FirewallPolicy
            {
                ID = 0,
                Name = StringTable.ehy(884092472),
                Inherited = false
            };
        }

        public Dictionary<PolicyAction, string> ActionOptions => actionOptions;

        public PolicyAction SelectedAction
        {
            get => selectedAction;
            set
            {
                if (selectedAction != value)
                {
                    selectedAction = value;
                    OnPropertyChanged(StringTable.ehy(884092446));
                }
            }
        }

        /// <summary>
        /// True only once both FirewallPolicies and UserGroups hold non-null lists, whichever is
        /// assigned first.
        /// </summary>
        bool HasData()
        {
            if (firewallPolicies == null)
                return false;
            return userGroups != null;
        }

        List<FirewallPolicy> firewallPolicies;
        FirewallPolicy selectedFirewallPolicy;
        public List<FirewallPolicy> FirewallPolicies
        {
            get => firewallPolicies;
            // Unlike the selection setters, this always notifies, even when the same list is
            // assigned again.
            set
            {
                firewallPolicies = value;
                OnPropertyChanged(StringTable.ehy(884091381));
                IsReady = HasData();
            }
        }

        public FirewallPolicy SelectedFirewallPolicy
        {
            get => selectedFirewallPolicy;
            set
            {
                if (selectedFirewallPolicy == value)
                    return;
                selectedFirewallPolicy = value;
                OnPropertyChanged(StringTable.ehy(884091370));
                // FirewallPolicy does not override equality, so this is a reference check: a real
                // folder whose ID is 0 still enables OK.
                OkButton.IsEnabled = value != noPolicyEntry;
            }
        }

        /// <summary>
        /// Returns 0 for no selection and also for noPolicyEntry, since its ID is 0.
        /// </summary>
        public int GetSelectedFirewallPolicyId()
        {
            if (SelectedFirewallPolicy == null)
                return 0;
            return SelectedFirewallPolicy.ID;
        }

        List<UserGroup> userGroups;
        UserGroup selectedUserGroup;
        public List<UserGroup> UserGroups
        {
            get => userGroups;
            set
            {
                userGroups = value;
                OnPropertyChanged(StringTable.ehy(884091337));
                IsReady = HasData();
            }
        }

        public UserGroup SelectedUserGroup
        {
            get => selectedUserGroup;
            set
            {
                if (selectedUserGroup == value)
                    return;
                selectedUserGroup = value;
                OnPropertyChanged(StringTable.ehy(884091320));
            }
        }

        /// <summary>
        /// Returns 0 for a group, for no selection and for allUsersEntry (ID 0); only a user entry
        /// yields a non-zero ID.
        /// </summary>
        public int GetSelectedUserId()
        {
            if (SelectedUserGroup == null || SelectedUserGroup.IsGroup)
                return 0;
            return SelectedUserGroup.ID;
        }

        public int GetSelectedGroupId()
        {
            if (SelectedUserGroup == null || !SelectedUserGroup.IsGroup)
                return 0;
            return SelectedUserGroup.ID;
        }

        bool isReady;
        public bool IsReady
        {
            get => isReady;
            set
            {
                if (value == isReady)
                    return;
                isReady = value;
                OnPropertyChanged(StringTable.ehy(884091280));
            }
        }

        /// <summary>
        /// Throws if folders is null; an empty list leaves only the sentinel, which then stays
        /// selected.
        /// </summary>
        public void SetFirewallPolicies(List<FirewallRulesFolder> folders)
        {
            var policies = new List<FirewallPolicy>();
            var sorted = folders.OrderBy(folder => folder.Name).Select(folder => new FirewallPolicy {
                ID = folder.ID,
                Name = folder.Name,
                Inherited = false
            });
            policies.AddRange(sorted);
            // The sentinel is inserted before FirewallPolicies is assigned, so the notification
            // covers it; it goes first, ahead of the sorted folders.
            policies.Insert(0, noPolicyEntry);
            FirewallPolicies = policies;
            var selected = noPolicyEntry;
            if (rule != null)
            {
                // If the rule's FirewallPolicyID is 0, this matches the sentinel at index 0 and OK
                // stays disabled.
                int index = FirewallPolicies.FindIndex(policy => policy.ID == rule.FirewallPolicyID);
                if (index >= 0)
                    selected = FirewallPolicies[index];
                SelectedAction = rule.Allow ? PolicyAction.Allow : PolicyAction.Deny;
            }
            // Assigned last so OkButton.IsEnabled reflects the final choice; the first call always
            // notifies because the field starts null.
            SelectedFirewallPolicy = selected;
        }
        /// <summary>
        /// Entries are ordered as allUsersEntry, then groups by name, then users by name.
        /// </summary>
        public void SetUserGroups(List<UserEditor> users, List<DeviceLeaf> groups)
        {
            var entries = new List<UserGroup> {
                allUsersEntry,
            };
            var groupEntries = groups.OrderBy(group => group.Name).Select(group => new UserGroup {
                ID = group.ID,
                Name = group.Name,
                IsGroup = true,
                IsUser = false
            });
            var userEntries = users.OrderBy(user => user.Name).Select(user => new UserGroup {
                ID = user.ID,
                Name = user.Name,
                IsGroup = false,
                IsUser = true
            });
            entries.AddRange(groupEntries);
            entries.AddRange(userEntries);
            UserGroups = entries;
            var selected = allUsersEntry;
            if (rule != null)
            {
                // A non-zero GroupID matches a group entry with that ID, otherwise a non-zero
                // UserID matches a non-group entry. Since groups come first, a rule with GroupID 5
                // and UserID 7 selects group 5. allUsersEntry is never matched because UserID must
                // be non-zero, but it is still the fallback.
                int index = UserGroups.FindIndex(entry => {
                    if (rule.GroupID == 0 || !entry.IsGroup || entry.ID != rule.GroupID)
                        return rule.UserID != 0 && !entry.IsGroup && entry.ID == rule.UserID;
                    return true;
                });
                if (index >= 0)
                    selected = UserGroups.ElementAt(index);
                // Repeats the assignment from SetFirewallPolicies with the same value, so the
                // equality check in SelectedAction makes it a no-op there.
                SelectedAction = rule.Allow ? PolicyAction.Allow : PolicyAction.Deny;
            }
            SelectedUserGroup = selected;
        }
        /// <summary>
        /// Policies are set before user groups, so IsReady only turns true after the second call.
        /// </summary>
        public void SetData(List<FirewallRulesFolder> folders, List<UserEditor> users, List<DeviceLeaf> groups, bool option)
        {
            SetFirewallPolicies(folders);
            SetUserGroups(users, groups);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate first means a handler removed after the null check cannot make
            // the invocation throw.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public enum PolicyAction
        {
            Allow = 0,
            Deny = 1
        }

        /// <summary>
        /// Plain data holder with no equality override; list lookups and the OK check compare
        /// instances by reference.
        /// </summary>
        internal sealed class FirewallPolicy
        {
            int id;
            string name;
            bool inherited;

            public int ID
            {
                get => id;
                set => id = value;
            }

            public string Name
            {
                get => name;
                set => name = value;
            }

            public bool Inherited
            {
                get => inherited;
                set => inherited = value;
            }
        }

        /// <summary>
        /// allUsersEntry is the only entry built with both IsGroup and IsUser false.
        /// </summary>
        internal sealed class UserGroup
        {
            int id;
            string name;
            bool isGroup;
            bool isUser;

            public int ID
            {
                get => id;
                set => id = value;
            }

            public string Name
            {
                get => name;
                set => name = value;
            }

            public bool IsGroup
            {
                get => isGroup;
                set => isGroup = value;
            }

            public bool IsUser
            {
                get => isUser;
                set => isUser = value;
            }
        }
    }
}

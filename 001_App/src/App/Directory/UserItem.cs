/*
 * Represents one user under a DomainFolder in the directory tree and turns its commands into
 * ServiceHost.Manager requests. ReLoad copies name and expiry from a UserRecord, and ReLoadGroups
 * rebuilds group membership in both directions. Write permission comes from the PolicyFolder above
 * the parent DomainFolder. The preview command sends a preview request and then opens a modal
 * MoveToWindow; UpdateMoveToWindow fills that window while it is open. When the dialog closes, the
 * chosen item is found by type and ID in this tree and then selected.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;


namespace App.Directory
{
    internal sealed class UserItem : TreeItem
    {
        /// <summary>
        /// Each command field is created on the first get and cached, so every binding gets the
        /// same instance.
        /// </summary>
        private ICommand changePasswordCommand;
        private ICommand deleteCommand;
        private bool isReference;
        /// <summary>
        /// Filled only by ReLoadGroups, which clears it first.
        /// </summary>
        private ObservableCollection<UserGroupItem>
            groups;
        /// <summary>
        /// Null means the user has no expiry; ReLoad maps DateConstants.NoExpiration to null.
        /// </summary>
        private DateTime? expirationTime;
        /// <summary>
        /// Set only while StartPreviewDomainDirectory has its dialog open, so UpdateMoveToWindow
        /// can deliver the preview items to it.
        /// </summary>
        private MoveToWindow moveToWindow;
        private ICommand renameCommand;
        private ICommand previewDomainCommand;


        public UserItem(UserRecord treeNode,
                        DomainFolder parent)
            : base(treeNode.ID, parent)
        {
            // Created before ReLoad so that Groups is never null, even before the first
            // ReLoadGroups call.
            groups = new ObservableCollection<UserGroupItem>();
            ReLoad(treeNode);
        }

        public bool IsAdministratorViewDomainOperationLogs
        {
            get { return ServiceHost.Manager.IsAdministratorViewDomainOperationLogs; }
        }


        public override ICommand DeleteCommand
        {
            get
            {
                if (deleteCommand == null)
                {
                    deleteCommand = new RelayCommand(obj =>
                        {
                            // An AccountID of 0 skips this check, so the warning appears only when
                            // a logged-in account tries to delete its own user.
                            if (ServiceHost.Manager.AccountID != 0 && ServiceHost.Manager.AccountID == ID)
                            {
                                ServiceHost.MainWindow.ShowWarning(ResourceStrings.Get(1937131589));
                                return;
                            }

                            // Without write permission the command returns silently. CanExecute is
                            // always true, so the button stays enabled.
                            if (!IsAdministratorWriteUsers)
                            {
                                return;
                            }

                            // The confirmation is queued on the UI dispatcher, so it shows after
                            // this handler returns; DeleteUser runs only if the user confirms.
                            UiThread.GetDispatcher().BeginInvoke(new Action(() => { if (ServiceHost.MainWindow.Confirm(ResourceStrings.Get(1937131618), ResourceStrings.Get(1937160080), MessageBoxImage.Question)) { ServiceHost.Manager.DeleteUser(ID); } }));
                        }, obj => true);
                }

                return deleteCommand;
            }
        }

        public override ICommand RenameCommand
        {
            get
            {
                if (renameCommand == null)
                {
                    renameCommand = new RelayCommand(obj =>
                        {
                            if (!IsAdministratorWriteUsers)
                            {
                                return;
                            }

                            // The prompt starts with the current name and is passed 90 as given;
                            // an invalid result cancels the rename.
                            var result = NameFormatter.Prompt(Name, 90);
                            if (!result.IsValid())
                            {
                                return;
                            }
                            // Null password and DateConstants.Unchanged tell UpdateUser to change
                            // only the name.
                            ServiceHost.Manager.UpdateUser(ID, result.DirectoryItemName, null, DateConstants.Unchanged);
                        }, obj => true);
                }

                return renameCommand;
            }
        }



        public ICommand PreviewDomainCommand
        {
            get
            {
                if (previewDomainCommand == null)
                {
                    previewDomainCommand = new RelayCommand(obj =>
                        {
                            // Queued rather than called directly, because
                            // StartPreviewDomainDirectory blocks inside ShowDialog.
                            UiThread.GetDispatcher().BeginInvoke(new Action(StartPreviewDomainDirectory));
                        }, obj => true);
                }

                return previewDomainCommand;
            }
        }


        public bool IsReference
        {
            get { return isReference; }
            set { isReference = value; }
        }

        public ObservableCollection<UserGroupItem> Groups
        {
            get { return groups; }
        }

        public ICommand ChangePasswordCommand
        {
            get
            {
                if (changePasswordCommand == null)
                {
                    changePasswordCommand = new RelayCommand(obj =>
                        {
                            // Only a string parameter is accepted; null or any other type is
                            // ignored.
                            if (obj == null || !(obj is string))
                            {
                                return;
                            }

                            string str = obj as string;
                            ChangePassword(str);
                        }, obj => true);
                }

                return changePasswordCommand;
            }
        }

        public void ChangePassword(string newPassword)
        {
            // Unlike delete and rename, this makes no permission check; only the password field is
            // sent.
            ServiceHost.Manager.UpdateUser(ID, null, newPassword, DateConstants.Unchanged);
        }

        public void ChangeExpirationTime(DateTime newTime)
        {
            // Null name and password leave those fields unchanged, so only the expiry is sent.
            ServiceHost.Manager.UpdateUser(ID, null, null, newTime);
        }

        public DateTime? ExpirationTime
        {
            get { return expirationTime; }
            set
            {
                expirationTime = value;
                OnPropertyChanged(ResourceStrings.Get(1937131529));
            }
        }

        public override void RefreshState()
        {
            OnPropertyChanged(ResourceStrings.Get(1937134712));

            // Group and info queries are sent only when the user is writable from this node.
            if (IsAdministratorWriteUsers)
            {
                ServiceHost.Manager.QueryUserGroups(ID);
                ServiceHost.Manager.QueryUserInfo(ID);
            }
        }

        public bool IsAdministratorWriteUsers
        {
            get
            {
                // The permission belongs to the grandparent PolicyFolder; with no such folder,
                // write access is denied.
                var folder = ParentFolder;
                if (folder == null)
                {
                    return false;
                }

                return folder.IsAdministratorWriteUsers;
            }
        }

        public PolicyFolder ParentFolder
        {
            get
            {
                // If the parent is anything other than a DomainFolder, there is no PolicyFolder
                // and the result is null.
                if (Parent is DomainFolder)
                {
                    return (Parent as DomainFolder).ParentFolder;
                }

                return null;
            }
        }

        public string ImagePath
        {
            // The icon shows whether the user can be edited.
            get { return IsAdministratorWriteUsers ? ResourceStrings.Get(1937131570) : ResourceStrings.Get(1937131615); }
        }

        public void ReLoad(UserRecord treeNode)
        {
            Name = treeNode.UserName;
            // The sentinel becomes null, so bindings see "no expiry" rather than a placeholder
            // date.
            ExpirationTime = treeNode.ExpirationTime == DateConstants.NoExpiration ? new DateTime?() : treeNode.ExpirationTime;
            OnPropertyChanged(ResourceStrings.Get(1937134712));
        }

        public void ReLoadGroups(List<GroupMembership> groupJoin)
        {
            // Cleared before the root check, so Groups ends up empty when this item has no
            // PolicyFolder root.
            Groups.Clear();

            PolicyFolder rootFolder;
            if ((rootFolder = GetRoot() as PolicyFolder) == null)
            {
                return;
            }

            foreach (var group in groupJoin)
            {
                // An existing group node is reused and refreshed; otherwise a new one is created
                // under the folder that has the membership's FolderID.
                var groupNode = rootFolder.FindItem<UserGroupItem>(group.GroupID);
                if (groupNode == null)
                {
                    var folderNode = rootFolder.FindItem<PolicyFolder>(group.FolderID);
                    // The loop stops here: groups already added stay, and the remaining
                    // memberships are skipped until the tree is rebuilt.
                    if (folderNode == null)
                    {
                        ServiceHost.Manager.RefreshDirectoryTree(0); //强制刷新目录结构树

                        return;
                    }

                    groupNode = new UserGroupItem(group, folderNode.FolderPath);
                    folderNode.AddChild(groupNode);
                }
                else
                {
                    groupNode.ReLoad(group);
                }

                // Links both ways: the group goes into Groups and this user goes into the group's
                // Users list.
                Groups.Add(groupNode);

                // The IndexOf check keeps repeated reloads from adding this user to a group twice.
                if (groupNode.Users.IndexOf(this) < 0)
                {
                    groupNode.Users.Add(this);
                }
            }
        }

        public void UpdateMoveToWindow(ObservableCollection<TreeItem> temp)
        {
            // Preview data that arrives when no dialog is open is dropped.
            if (moveToWindow == null)
            {
                return;
            }

            moveToWindow.ItemsSource = temp;
            moveToWindow.IsReady = true;
        }


        private void StartPreviewDomainDirectory()
        {
            bool tag = true;
            moveToWindow = new MoveToWindow();

            // The request is sent before the modal dialog opens; its items arrive through
            // UpdateMoveToWindow while ShowDialog blocks.
            ServiceHost.Manager.ServerProtocol.RequestPreviewDomain(ID);

            moveToWindow.Title = string.Format(ResourceStrings.Get(1937160144), Name);

            moveToWindow.ShowDialog();

            // tag is true, so this branch runs only when FinalResult is true and an item is
            // selected.
            if (moveToWindow.FinalResult == tag && moveToWindow.SelectedItem != null)
            {
                var target = moveToWindow.SelectedItem;
                TreeItem root = GetRoot() as TreeItem;

                if (root == null)
                {
                    return;
                }

                TreeItem selected = null;

                // A selected DomainFolder is ignored. Other types are mapped to the node in this
                // item's tree that has the same type and ID.
                if (target is DomainFolder)
                {
                    return;
                }
                else if (target is PolicyFolder)
                {
                    selected = root.FindItem<PolicyFolder>(target.ID);
                }
                else if (target is ComputerItem)
                {
                    selected = root.FindItem<ComputerItem>(target.ID);
                }
                else if (target is UserItem)
                {
                    selected = root.FindItem<UserItem>(target.ID);
                }
                else if (target is UserGroupItem)
                {
                    selected = root.FindItem<UserGroupItem>(target.ID);
                }
                else if (target is FirewallRulesFolder)
                {
                    selected = root.FindItem<FirewallRulesFolder>(target.ID);
                }

                // Also reached when the target is none of the listed types, because selected then
                // stays null.
                if (selected == null)
                {
                    ServiceHost.MainWindow.ShowMessage(ResourceStrings.Get(1937160182), MessageBoxImage.Asterisk);
                }
                else
                {
                    // Relocation runs before the found node is expanded and selected.
                    ServiceHost.MainWindow.Explorer.RelocationFromMoveToOperation();

                    selected.IsExpanded = true;
                    selected.IsSelected = true;
                }
            }

            // Cleared so that later UpdateMoveToWindow calls do nothing.
            moveToWindow = null;
        }
    }
}

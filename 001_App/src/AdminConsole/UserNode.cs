/*
 * Represents a user account as a tree node in the admin console. Its commands for delete, rename,
 * password change and domain preview each turn into requests on AppContext.Manager. Node state
 * arrives through LoadFromRecord and RebuildGroups, and RebuildGroups links this user and its
 * group nodes in both directions, creating any missing group node under its domain folder. Write
 * permission comes from the folder reached through a ContainerNode parent; without one, delete and
 * rename do nothing and the read-only icon is shown. The preview dialog is held in selectWindow
 * while it is open, so BindPickerItems can fill it from outside.
 */
namespace AdminConsole {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Input;

    internal sealed class UserNode : TreeItem {
        /// <summary>
        /// Each command field is built on the first read of its property and reused after that.
        /// </summary>
        private RelayCommand deleteCommand;

        private RelayCommand renameCommand;

        /// <summary>
        /// Assigned when showPreviewWindow opens the modal picker; while it is null,
        /// BindPickerItems does nothing.
        /// </summary>
        private UserPickerDialog selectWindow;

        private RelayCommand previewDomainCommand;

        private bool _isReference;

        private ObservableCollection<UserGroupNode> groups;

        private RelayCommand changePasswordCommand;
        private Nullable<DateTime> expirationTime;

        public UserNode(UserRecord res, ContainerNode serverNode)
            : base(res.ParentFolderID, serverNode) {
            // Groups starts empty and stays that way until RebuildGroups supplies relationships.
            this.groups = new ObservableCollection<UserGroupNode>();
            this.LoadFromRecord(res);
        }

        #region Properties
        public bool IsAdministratorViewDomainOperationLogs {
            get {
                return AppContext.Manager.IsAdministratorViewDomainOperationLogs;
            }
        }

        public override ICommand DeleteCommand {
            get {
                if (this.deleteCommand == null) {
                    this.deleteCommand = new RelayCommand((pamarent) => {
                        // An AccountID of 0 skips this check; otherwise deleting the account the
                        // console itself uses is blocked before permissions are even checked.
                        if (AppContext.Manager.AccountID != 0 && AppContext.Manager.AccountID == this.ID) {
                            AppContext.Messenger.ShowErrorMessage("You can't delete a account used by self.");
                            return;
                        }

                        if (!this.IsAdministratorWriteUsers) {
                            return;
                        }

                        // The confirmation is queued on the dispatcher, so the question box opens
                        // after the command handler returns; the delete request goes out only on a
                        // positive answer.
                        AppDispatcher.GetDispatcher().BeginInvoke(new Action(() => {
                            if (AppContext.Messenger.ShowQuestionMessageBox("Info.1", "Info.2", MessageBoxImage.Question)) {
                                AppContext.Manager.ResDeleteUser(this.ID);
                            }
                        }));
                    }, (x) => true);
                }

                return this.deleteCommand;
            }
        }

        public override ICommand RenameCommand {
            get {
                if (this.renameCommand == null) {
                    this.renameCommand = new RelayCommand(rename, (x) => true);
                }

                return this.renameCommand;
            }
        }

        public ICommand PreviewDomainCommand {
            get {
                if (this.previewDomainCommand == null) {
                    this.previewDomainCommand = new RelayCommand(previewDomianClick, (x) => true);
                }

                return this.previewDomainCommand;
            }
        }


        public bool IsReference {
            get => this._isReference;
            set => this._isReference = value;
        }

        public ObservableCollection<UserGroupNode> Groups {
            get => this.groups;
        }

        public ICommand ChangePasswordCommand {
            get {
                if(this.changePasswordCommand == null) {
                    this.changePasswordCommand = new RelayCommand((pwd) => {
                        // Only a string parameter sends a request; null or any other type is
                        // ignored without a message.
                        if(pwd != null && pwd is string) {
                            this.SetPassword((pwd as string));
                        }
                    }, (x) => true);
                }

                return this.changePasswordCommand;
            }
        }

        public void SetPassword(string pwd) {
            // One request carries name, password and expiration; here the name is null and
            // ChangeKind.Unchanged fills the expiration slot, while rename and SetExpirationDate
            // fill the other slots.
            AppContext.Manager.ResSetUserPwd(this.ID, null, pwd, ChangeKind.Unchanged);
        }

        public void SetExpirationDate(DateTime time) {
            AppContext.Manager.ResSetUserPwd(this.ID, null, null, time);
        }

        public Nullable<DateTime> ExpirationTime {
            get {
                return this.expirationTime;
            }
            set {
                // The setter notifies HintMessage rather than ExpirationTime, so bindings on the
                // hint refresh when expiry changes.
                this.expirationTime = value;
                this.OnPropertyChanged("HintMessage");
            }
        }

        public override void RefreshState() {
            this.OnPropertyChanged("HintMessage");
            // HintMessage is always re-raised, but the task and info refresh requests are sent
            // only when the user may be written.
            if (this.IsAdministratorWriteUsers) {
                AppContext.Manager.ResUpateUserTask(this.ID);
                AppContext.Manager.ResUpateUserInfoTask(this.ID);
            }
        }


        public bool IsAdministratorWriteUsers {
            get {
                FolderNode domainFolder = this.ParentFolder;
                if(domainFolder == null) {
                    return false;
                }

                return domainFolder.IsAdministratorWriteUsers;
            }
        }

        public FolderNode ParentFolder {
            get {
                // The folder is found through the parent container; any other parent yields null,
                // which makes IsAdministratorWriteUsers false.
                if(Parent is ContainerNode) {
                    return (Parent as ContainerNode).ParentFolder;
                }

                return null;
            }
        }

        public String ImagePath {
            get {
                if (IsAdministratorWriteUsers) {
                    return "/Resources/Image/usericon.png";
                } else {
                    return "/Resources/Image/user_2.ico";
                }
            }
        } 
        #endregion

        #region Method
        public void LoadFromRecord(UserRecord res) {
            this.Name = res.Name;
            // The NoExpiration sentinel becomes a null ExpirationTime; every other value is kept
            // as is.
            this.ExpirationTime = (res.ExpirationTime != ChangeKind.NoExpiration) ? res.ExpirationTime : new Nullable<DateTime>();
            this.OnPropertyChanged("HintMessage");
        }

        public void RebuildGroups(List<DomainEntry> relationships) {
            // Groups is cleared first, so an early return below leaves it empty or holding only
            // the entries already processed.
            this.Groups.Clear();
            FolderNode folder = this.ServerNode() as FolderNode;
            if (folder == null) {
                return;
            }

            foreach (DomainEntry ship in relationships) {
                UserGroupNode node = folder.GetNode<UserGroupNode>(ship.ResourceID);
                FolderNode domain;
                // A known group node is refreshed in place; an unknown one is created and added
                // under the domain folder found by ship.DomainID.
                if (node == null) {
                    domain = folder.GetNode<FolderNode>(ship.DomainID);
                    if (domain == null) {
                        // When the domain folder is missing, groups are requested again with id 0
                        // and the loop stops at this entry.
                        AppContext.Manager.ResGetGroupsbyUserID(0);
                        return;
                    }

                    node = new UserGroupNode(ship, domain.Server);
                    domain.AddItem(node);
                } else {
                    node.LoadRelationship(ship);
                }

                this.Groups.Add(node);
                // The IndexOf check keeps this user from being listed twice in the same group's
                // Users.
                if (node.Users.IndexOf(this) < 0) {
                    node.Users.Add(this);
                }
            }
        }

        public void BindPickerItems(ObservableCollection<TreeItem> items) {
            // Items that arrive while no preview dialog is open are dropped.
            if (this.selectWindow == null) {
                return;
            }

            this.selectWindow.ItemsSource = items;
            this.selectWindow.IsReady = true;
        }

        private void rename(object obj) {
            if(!this.IsAdministratorWriteUsers) {
                return;
            }

            string name = this.Name;
            // The input window edits name by ref, starting from the current name; a false result
            // sends nothing.
            if (!AppContext.Messenger.ShowInputWindow("RenameUser", "Info.4", ref name)) {
                return;
            }

            AppContext.Manager.ResSetUserPwd(this.ID, name, null, ChangeKind.Unchanged);
        }

        private void previewDomianClick(object para) {
            // The dialog is opened through the dispatcher queue, after the command handler
            // returns.
            AppDispatcher.GetDispatcher().BeginInvoke(new Action(() => {
                this.showPreviewWindow();
            }));
        }

        private void showPreviewWindow() {

            bool dialogResult = true;
            this.selectWindow = new UserPickerDialog();
            // The request goes out before ShowDialog blocks, so items delivered through
            // BindPickerItems can land while the dialog is open.
            AppContext.Manager.ServerProtocol.ResGetReferenceResources(this.ID);
            this.selectWindow.Title = string.Format("{0}'s Preview", this.Name);
            this.selectWindow.ShowDialog();

            // Processing continues only when the dialog returned true and something is selected.
            if(this.selectWindow.FinalResult == dialogResult && this.selectWindow.SelectedItem != null) {
                TreeItem node = this.selectWindow.SelectedItem;
                TreeItem parent = this.ServerNode() as TreeItem;
                if (parent == null) {
                    return;
                }

                TreeItem fine = null;
                // Selecting a container is ignored.
                if (node is ContainerNode) {
                    return;
                }

                // The picked item is matched by type and ID to the node in this server's own tree;
                // for example, a picked UserNode with ID 7 resolves to
                // parent.GetNode<UserNode>(7). A type not listed here leaves fine null, which
                // shows CannotFind.
                if (node is FolderNode) {
                    fine = parent.GetNode<FolderNode>(node.ID);
                } else if (node is DomainNode) {
                    fine = parent.GetNode<DomainNode>(node.ID);
                } else if (node is UserNode) {
                    fine = parent.GetNode<UserNode>(node.ID);
                } else if (node is UserGroupNode) {
                    fine = parent.GetNode<UserGroupNode>(node.ID);
                } else if (node is DeviceNode) {
                    fine = parent.GetNode<DeviceNode>(node.ID);
                }

                if (fine == null) {
                    AppContext.Messenger.ShowMessage("CannotFind", MessageBoxImage.Asterisk);
                } else {
                    // The search is cleared before the found node is expanded and selected in the
                    // tree.
                    AppContext.Messenger.TreeView.ClearSearch();

                    fine.IsExpanded = true;
                    fine.IsSelected = true;
                }
                
            }

            this.selectWindow = null;
        }

        #endregion
    }
}

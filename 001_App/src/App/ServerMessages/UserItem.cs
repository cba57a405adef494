/*
 * Represents one user account as a node in the administration tree. It holds the user's display
 * name, expiration time and group list, and exposes WPF commands that pass rename, password,
 * delete and domain-preview actions to AppContext.Manager. Write actions depend on
 * IsAdministratorWriteUsers, which is read from the folder above the user's parent container.
 * Server data comes in through Initialize and UpdateGroups, and UpdateGroups also links each
 * GroupItem back to this user. The domain preview opens a picker dialog and sends a request to the
 * server; SetPickerItems must be called with the result while that dialog is still open.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace App.ServerMessages
{
    internal sealed class UserItem : TreeItem
    {
        #region Private fields

        private ICommand _deleteCommand;
        private ICommand _renameCommand;
        /// <summary>
        /// Non-null only while the domain preview dialog is being built or shown; SetPickerItems
        /// checks it to decide whether an incoming result has anywhere to go.
        /// </summary>
        private ItemPickerDialog _pickerDialog;
        private ICommand _previewDomainCommand;
        private bool _isReference;
        private ObservableCollection<GroupItem> _groups;
        private ICommand _changePasswordCommand;
        /// <summary>
        /// Null means no expiration; Initialize maps Sentinels.NoExpiration to null.
        /// </summary>
        private DateTime? _expirationTime;

        #endregion

        #region Ctor

        /// <summary>
        /// The base receives info.Name, but Initialize then overwrites Name with info.DisplayName.
        /// </summary>
        public UserItem(UserData info, ContainerItem prjctt)
            : base(info.Name, prjctt)
        {
            _groups = new ObservableCollection<GroupItem>();
            Initialize(info);
        }

        #endregion

        #region Properties


        /// <summary>
        /// Read from the global manager, not from the user's folder like the write rights.
        /// </summary>
        public bool IsAdministratorViewDomainOperationLogs { get { return AppContext.Manager.IsAdministratorViewDomainOperationLogs; } }

        /// <summary>
        /// Gets the DeleteCommand.
        /// </summary>
        public override ICommand DeleteCommand
        {
            get
            {
                // Created on first access and then reused, so bindings always get the same command
                // instance.
                if (_deleteCommand == null)
                    _deleteCommand = new
                        RelayCommand(delegate(object param) { onDelete(); },
                                     delegate(object param) { return true; });

                return _deleteCommand;
            }
        }

        /// <summary>
        /// Gets the RenameCommand.
        /// </summary>
        public override ICommand RenameCommand
        {
            get
            {
                if (_renameCommand == null)
                    _renameCommand = new
                        RelayCommand(delegate(object param){
                            // The rights check runs when the command executes, not in CanExecute,
                            // which always returns true. Without rights the command stays enabled
                            // and does nothing.
                            if(!IsAdministratorWriteUsers)return;
                            DirectoryEntry queryStringDialog = NameValidator.GetQueryStringDialog(Name, 90);
                            // On confirmation only the name is sent; the password argument is null
                            // and expiration is Sentinels.Unchanged.
                            if(queryStringDialog.DialogResult())
                                AppContext.Manager.ChangeUser(ID, queryStringDialog.DirectoryItemName,null, Sentinels.Unchanged);
                        }, delegate(object param) { return true; });

                return _renameCommand;
            }
        }


        public bool IsAdministratorWriteUsers
        {
            get
            {
                // Rights come from two levels up: Parent must be a ContainerItem, and its
                // ParentFolder decides. Any other parent, or no folder, gives false.
                var folder = ParentFolder;
                if (folder == null) return false;
                return folder.IsAdministratorWriteUsers;
            }
        }

        public FolderItem ParentFolder
        {
            get
            {
                return Parent is ContainerItem ? ((ContainerItem)Parent).ParentFolder : null;
            }
        }

        public string ImagePath
        {
            get
            {
                return IsAdministratorWriteUsers ? "Images/ADUser16.png" : "Images/ADReadOnlyUser16.png";
            }
        }

        public ICommand PreviewDomainCommand
        {
            get
            {
                if (_previewDomainCommand == null)
                    _previewDomainCommand = new
                        RelayCommand(new Action<object>(onPreviewDomain), param => true);

                return _previewDomainCommand;
            }
        }

        public bool IsReference
        {
            get { return _isReference; }
            set
            {
                _isReference = value;
            }
        }

        public ObservableCollection<GroupItem> Groups
        {
            get { return _groups; }
        }

        #region ChangePasswordCommand
        public ICommand ChangePasswordCommand
        {
            get
            {
                if (_changePasswordCommand == null)
                    _changePasswordCommand = new
                        RelayCommand(delegate(object param)
                        {
                            string value;
                            // A null or non-string parameter is ignored, so nothing is sent.
                            if (param == null || !(param is string))
                                return;
                            value = param as string;
                             ChangePassword(value);
                        }, delegate(object param) { return true; });

                return _changePasswordCommand;
            }
        }

        #endregion

        /// <summary>
        /// Sends only the new password, with the name null and expiration Sentinels.Unchanged, as
        /// in the rename path.
        /// </summary>
        public void ChangePassword(string newPwd)
{
    AppContext.Manager.ChangeUser(ID, null, newPwd, Sentinels.Unchanged);
}
		/// <summary>
		/// Sends the new time with null name and password; _expirationTime is not changed here.
		/// </summary>
		public void ChangeExpiration(DateTime time)
{
    AppContext.Manager.ChangeUser(ID, null, null, time);
}

      
        public DateTime? ExpirationTime
        {
            get
            {
                return _expirationTime;
            }
            set 
            { 
                _expirationTime = value;
                // Raises the notification on every set, even when the value is unchanged.
                OnPropertyChanged("ExpirationTime");
            }
        }


        #endregion

        #region Methods

        public override void Remove()
        {
            // The notification is raised before the check so that bindings re-read the rights even
            // if the method returns early.
            OnPropertyChanged("IsAdministratorWriteUsers");
            if (!IsAdministratorWriteUsers)
                return;
            AppContext.Manager.DetachUser(ID);
            AppContext.Manager.RemoveUser(ID);
        }

        public void Initialize(UserData info)
        {
            Name = info.DisplayName;
            // For example, a value equal to Sentinels.NoExpiration becomes null, and any other
            // time is kept as a DateTime?.
            ExpirationTime = info.ExpirationTime == Sentinels.NoExpiration ? null : (DateTime?)info.ExpirationTime;
            OnPropertyChanged("IsAdministratorWriteUsers");
        }

        public void UpdateGroups(List<GroupMembership> groups)
        {
            // Cleared first, so Groups reflects only the given list; an empty list leaves it
            // empty.
            Groups.Clear();
            FolderItem rootFolder = GetTreeRoot() as FolderItem;
            // Without a FolderItem at the tree root no group can be resolved, so Groups stays
            // empty.
            if (rootFolder == null)
                return;
            FolderItem parentFolder;
            GroupItem ugItem;

            foreach (GroupMembership groupRef in groups)
            {
                // An existing group node with the same ID is reused and refreshed instead of being
                // duplicated.
                ugItem = rootFolder.FindItem<GroupItem>(groupRef.ID);
                if (ugItem == null)
                {
                    parentFolder = rootFolder.FindItem<FolderItem>(groupRef.GroupDomainID);
                    if (parentFolder == null)
                    {
                        // If the group's folder is not in the tree, a full reload is requested and
                        // the loop stops. Groups then holds only the groups handled before this
                        // one.
                        AppContext.Manager.GetAllUsers(0);
                        return;
                    }
                    // The new group node is built with the provider GUID of the folder it is added
                    // to.
                    ugItem = new GroupItem(groupRef, parentFolder.GroupDomainProviderGuid);
                    parentFolder.AddGroup(ugItem);
                }
                else
                {
                    ugItem.Update(groupRef);
                }

                Groups.Add(ugItem);
                // The IndexOf check keeps the back-reference unique, so repeated UpdateGroups
                // calls do not add this user to a group's Users twice.
                if (ugItem.Users.IndexOf(this) < 0)
                    ugItem.Users.Add(this);
            }
        }

        public void SetPickerItems(ObservableCollection<TreeItem> items)
        {
            if (_pickerDialog == null)
                return;
            _pickerDialog.ItemsSource = items;
            _pickerDialog.IsReady = true;
        }
        #endregion

       

        #region Commands

        private void onDelete()
        {
            // The self-delete guard applies only when AccountID is non-zero and equal to this
            // user's ID.
            if (AppContext.Manager.AccountID != 0 && AppContext.Manager.AccountID == ID)
            {

                AppContext.DialogService.ShowMessage("无法删除自己");

                return;
            }
            if (!IsAdministratorWriteUsers) return;
            // The confirmation dialog is queued on the dispatcher, so it opens after the command
            // handler returns.
            DispatcherHost.GetDispatcher().BeginInvoke(new Action(showDeleteUserDialog), new object[0]);
        }

        private void showDeleteUserDialog()
        {
            if (AppContext.DialogService.ShowOkCancelDialog(Properties.Resources.DeleteUserPromtTitle,
                Properties.Resources.DeleteUserPromtContent, MessageBoxImage.Question))
            {
                // The delete request is sent only when the user confirms with OK.
                AppContext.Manager.DeleteUser(ID);
            }
        }
        void onPreviewDomain(object param)
        {
            // Queued on the dispatcher like the delete dialog.
            DispatcherHost.GetDispatcher().BeginInvoke(new Action(onPreviewDomainCommand), new object[0]);
        }

        void onPreviewDomainCommand()
        {
            // The dialog is assigned before the request is sent, so SetPickerItems can fill it.
            // ShowDialog then blocks until the dialog closes.
            _pickerDialog = new ItemPickerDialog();
            AppContext.Manager.ServerProtocol.GetUserDomainProjtNames(ID);
            _pickerDialog.Title = string.Format(Properties.Resources.DialogTitle, Name);
            _pickerDialog.ShowDialog();
            bool? val = _pickerDialog.FinalResult;
            // A null FinalResult counts as cancel.
            if ((val ?? false) && _pickerDialog.SelectedItem != null)
            {
                TreeItem si = _pickerDialog.SelectedItem;
                TreeItem item = GetTreeRoot() as TreeItem;
                if (item == null)
                    return;
                TreeItem tv = null;
                if (si is ContainerItem)
                    return;
                // The picked item is matched to the live tree node of the same type and ID. A type
                // not listed here leaves tv null, so the not-found message is shown.
                if (si is FolderItem)
                    tv = item.FindItem<FolderItem>(si.ID);
                else if (si is RoleItem)
                    tv = item.FindItem<RoleItem>(si.ID);
                else if (si is UserItem)
                    tv = item.FindItem<UserItem>(si.ID);
                else if (si is GroupItem)
                    tv = item.FindItem<GroupItem>(si.ID);
                else if (si is ServerItem)
                    tv = item.FindItem<ServerItem>(si.ID);

                if (tv == null)
                {
                    AppContext.DialogService.ShowMessageDialog(Properties.Resources.TreeItemNoExist, MessageBoxImage.Asterisk);
                }
                else
                {
                    // The tree is activated before the node is expanded and selected.
                    AppContext.DialogService.Shell.ActivateTree();
                    tv.IsExpanded = true;
                    tv.IsSelected = true;
                }
            }
            // Cleared so that any later SetPickerItems call is ignored.
            _pickerDialog = null;
        }
        #endregion
    }
}

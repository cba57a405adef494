/*
 * Represents a user group in the directory tree, named from a CatalogLink and placed under a
 * FolderItem. Its commands are created on first access, always report themselves executable, and
 * forward group operations to ShellApplication.Manager using this group's ID. Delete, rename and
 * remove-user first check write permission, which is read through Parent, then its ParentFolder,
 * then that folder's IsAdministratorWriteUsers; any missing link gives false.
 */
namespace App.Views
{
    using System;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Input;

    internal sealed class UserGroupItem : DirectoryItem
    {
        private ObservableCollection<UserItem> users;
        private RelayCommand deleteCommand;
        private RelayCommand renameCommand;
        private RelayCommand removeUserCommand;
        private RelayCommand addUserCommand;

        public UserGroupItem(CatalogLink link, FolderItem parent)
          : base(link.ID, parent)
        {
            // The collection is created before InitializeFrom so that the Users notification it
            // raises refers to an existing collection.
            this.users = new ObservableCollection<UserItem>();
            this.InitializeFrom(link);
        }

        public bool IsAdministratorViewDomainOperationLogs
        {
            get
            {
                return ShellApplication.Manager.IsAdministratorViewDomainOperationLogs;
            }
        }

        public ObservableCollection<UserItem> Users
        {
            get
            {
                return this.users;
            }
        }

        public override ICommand DeleteCommand
        {
            get
            {
                // The can-execute predicate always returns true, so permission is checked inside
                // OnDelete rather than by disabling the command.
                if (this.deleteCommand == null)
                    this.deleteCommand = new RelayCommand(new Action<object>(this.OnDelete), (Predicate<object>)(parameter => true));
                return (ICommand)this.deleteCommand;
            }
        }

        public override ICommand RenameCommand
        {
            get
            {
                if (this.renameCommand == null)
                    this.renameCommand = new RelayCommand(new Action<object>(this.OnRename), (Predicate<object>)(parameter => true));
                return (ICommand)this.renameCommand;
            }
        }

        public ICommand RemoveUserCommand
        {
            get
            {
                if (this.removeUserCommand == null)
                    this.removeUserCommand = new RelayCommand(new Action<object>(this.OnRemoveUser), (Predicate<object>)(parameter => true));
                return (ICommand)this.removeUserCommand;
            }
        }

        public ICommand AddUserCommand
        {
            get
            {
                if (this.addUserCommand == null)
                    this.addUserCommand = new RelayCommand((Action<object>)(parameter =>
                    {
                        // The parameter is unboxed to the user ID, so it must be a boxed int; null
                        // or any other type throws here.
                        int userId = (int)parameter;
                        ShellApplication.Manager.AddUserToGroup(userId, this.ID);
                    }), (Predicate<object>)(parameter => true));
                return (ICommand)this.addUserCommand;
            }
        }

        public bool IsAdministratorWriteUsers
        {
            get
            {
                // If the parent is not a FolderItem, or its folder is null, the null-conditional
                // yields null and the result is false.
                return this.ParentFolder?.IsAdministratorWriteUsers ?? false;
            }
        }

        public string ImagePath
        {
            get
            {
                // The image follows the write permission, so users without it see the lock image.
                if (this.IsAdministratorWriteUsers)
                    return "/dorrero.privador.application;component/Images/user.png";
                else
                    return "/dorrero.privador.application;component/Images/lock.png";
            }
        }

        public override void Delete()
        {
            // Raises the log-visibility notification, then asks the manager to reload this group's
            // users and logs. The group itself is removed only through ConfirmDelete.
            this.OnPropertyChanged("IsAdministratorViewDomainOperationLogs");
            ShellApplication.Manager.RefreshGroupUsers(this.ID);
            ShellApplication.Manager.RefreshGroupLogs(this.ID);
        }

        public FirewallFolder ParentFolder
        {
            get
            {
                if (this.Parent is FolderItem)
                    return (this.Parent as FolderItem).ParentFolder;
                return (FirewallFolder)null;
            }
        }

        internal void InitializeFrom(CatalogLink link)
        {
            this.Name = link.Name;
            this.OnPropertyChanged("Users");
        }

        private void OnDelete(object parameter)
        {
            if (!this.IsAdministratorWriteUsers)
                return;
            // BeginInvoke queues the confirmation on the dispatcher, so the command returns before
            // the prompt appears.
            DispatcherProvider.GetDispatcher().BeginInvoke((Delegate)new Action(this.ConfirmDelete));
        }

        private void ConfirmDelete()
        {
            // Declining the prompt leaves the group untouched.
            if (!ShellApplication.Messages.Confirm("Please confirm.", "All users will be deleted. OK to delete?", MessageBoxImage.Question))
                return;
            ShellApplication.Manager.DeleteGroup(this.ID);
        }

        private void OnRename(object parameter)
        {
            if (!this.IsAdministratorWriteUsers)
                return;
            // The prompt starts from the current name with a 90-character limit. When IsEnabled()
            // on the result is false, the rename is skipped.
            FlagLabel nameDialog = InputDialogs.PromptText(this.Name, 90);
            if (!nameDialog.IsEnabled())
                return;
            ShellApplication.Manager.RenameGroup(this.ID, nameDialog.GetLabel());
        }

        private void OnRemoveUser(object parameter)
        {
            // A non-null parameter of another type throws on this cast; null passes the cast and
            // is rejected by the check below.
            UserItem user = (UserItem)parameter;
            if (user == null || !this.IsAdministratorWriteUsers)
                return;
            ShellApplication.Manager.RemoveUserFromGroup(this.ID, user.ID);
        }
    }
}

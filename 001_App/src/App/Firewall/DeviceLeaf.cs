/*
 * A tree item for one group assignment, placed under a DeviceNode. It keeps the list of users that
 * belong to the group. Its commands hand work to MainApplication.Manager, keyed by this item's ID.
 * Delete, rename and remove-user first check the parent folder's write right, but add-user does
 * not. Replies to those requests come back through Apply, which sets the name, and UpdateUsers,
 * which links each user to the matching UserEditor in the tree and records this leaf in that
 * editor's Groups.
 */
namespace App.Firewall
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows.Input;

    internal sealed class DeviceLeaf : ClipboardItem
    {
        /// <summary>
        /// Rebuilt in place by UpdateUsers, so bindings to Users keep the same collection instance.
        /// </summary>
        private ObservableCollection<UserEditor> users = new ObservableCollection<UserEditor>();
        private RelayCommand deleteCommand;
        private RelayCommand renameCommand;
        private RelayCommand removeUserCommand;
        private RelayCommand addUserCommand;

        /// <summary>
        /// The assignment's dqz value and the owning node go to the base; Apply then copies the
        /// assignment's name.
        /// </summary>
        public DeviceLeaf(GroupAssignment assignment, DeviceNode node) : base(assignment.dqz, node)
        {
            this.Apply(assignment);
        }

        public bool IsAdministratorViewDomainOperationLogs =>
            MainApplication.Manager.IsAdministratorViewDomainOperationLogs;

        public ObservableCollection<UserEditor> Users =>
            this.users;

        /// <summary>
        /// False when the parent is not a DeviceNode or that node has no FolderItem parent, which
        /// blocks delete, rename and remove-user.
        /// </summary>
        public bool IsAdministratorWriteUsers =>
            ((this.ParentFolder != null) && this.ParentFolder.IsAdministratorWriteUsers);

        /// <summary>
        /// Picks one of two image resources, depending on the write right.
        /// </summary>
        public string ImagePath =>
            (this.IsAdministratorWriteUsers ? Resources2.ehy(884085311) : Resources2.ehy(884085269));

        public override ICommand DeleteCommand
        {
            get
            {
                // Each command is created on first access and cached; its can-execute always
                // returns true, so the permission check happens inside the handler.
                if (this.deleteCommand == null)
                {
                    this.deleteCommand = new RelayCommand(new Action<object>(this.Delete), parameter => true);
                }
                return this.deleteCommand;
            }
        }

        public ICommand RemoveUserCommand
        {
            get
            {
                if (this.removeUserCommand == null)
                {
                    this.removeUserCommand = new RelayCommand(new Action<object>(this.RemoveUser), parameter => true);
                }
                return this.removeUserCommand;
            }
        }

        public override ICommand RenameCommand
        {
            get
            {
                if (this.renameCommand == null)
                {
                    this.renameCommand = new RelayCommand(new Action<object>(this.Rename), parameter => true);
                }
                return this.renameCommand;
            }
        }

        public ICommand AddUserCommand
        {
            get
            {
                if (this.addUserCommand == null)
                {
                    // The parameter is unboxed to int, so a null or non-int parameter throws here;
                    // the right is not checked before sending.
                    this.addUserCommand = new RelayCommand(parameter => MainApplication.Manager.SendCoordinatePair((int) parameter, base.ID), parameter => true);
                }
                return this.addUserCommand;
            }
        }

        /// <summary>
        /// Notifies the view of the changed rights first, then asks for this group's users (Flag,
        /// answered to UpdateUsers) and then for its name (BufferSize, answered to Apply).
        /// </summary>
        public override void RefreshAdministratorRights()
        {
            base.OnPropertyChanged(Resources2.ehy(884085262));
            MainApplication.Manager.SendFlagValue(base.ID);
            MainApplication.Manager.SendBufferSize(base.ID);
        }

        public FolderItem ParentFolder
        {
            get
            {
                // Null when the parent is anything other than a DeviceNode.
                if (base.Parent is DeviceNode)
                {
                    return ((DeviceNode) base.Parent).ParentFolder;
                }
                return null;
            }
        }

        internal void mfx(GroupAssignment assignment) => Apply(assignment);

        internal void Apply(GroupAssignment assignment)
        {
            base.Name = assignment.drb;
            // Raised after the name is set so bound views read the new value.
            base.OnPropertyChanged(Resources2.ehy(884142722));
        }

        internal void UpdateUsers(List<UserInfo> userInfos)
        {
            FolderItem parent;
            // Cleared before rebuilding, so an early return below leaves only the users added so
            // far.
            this.users.Clear();
            // If the tree root is not a FolderItem, the list stays empty.
            if ((parent = this.Root() as FolderItem) != null)
            {
                UserEditor item;
                FolderItem folder;
                foreach (UserInfo info in userInfos)
                {
                    // Looking up existing editors by ID under the root keeps one shared UserEditor
                    // per user across all groups; a found one is refreshed with LoadFrom.
                    item = parent.FindDescendant<UserEditor>(info.Id);
                    if (item == null)
                    {
                        folder = parent.FindDescendant<FolderItem>(info.FolderId);
                        if (folder == null)
                        {
                            // A user whose folder is not in the tree stops the rebuild; the
                            // manager is sent 0 and the remaining infos are skipped.
                            MainApplication.Manager.SendSessionState(0);
                            return;
                        }
                        item = new UserEditor(info, folder.PolicyCategory);
                        folder.AddChildNode(item);
                    }
                    else
                    {
                        item.LoadFrom(info);
                    }
                    this.users.Add(item);
                    // The IndexOf check keeps repeated refreshes from adding this leaf to a user's
                    // Groups twice.
                    if (item.Groups.IndexOf(this) < 0)
                    {
                        item.Groups.Add(this);
                    }
                }
            }
        }

        private void Delete(object parameter)
        {
            if (this.IsAdministratorWriteUsers)
            {
                // BeginInvoke queues the confirmation on the dispatcher from hqa, so the command
                // handler returns before the prompt appears.
                Dispatcher2.hqa().BeginInvoke(new Action(this.ConfirmDelete), new object[0]);
            }
        }

        private void ConfirmDelete()
        {
            // The delete request is sent only when the mug call, shown with a question icon,
            // returns true.
            if (MainApplication.MainWindow.mug(Resources2.ehy(884092399), Resources2.ehy(884092352), System.Windows.MessageBoxImage.Question))
            {
                MainApplication.Manager.SendLogLevel(base.ID);
            }
        }

        private void Rename(object parameter)
        {
            if (this.IsAdministratorWriteUsers)
            {
                // The prompt is pre-filled with the current name; nothing is sent unless the
                // returned selection reports IsEnabled.
                FlagLabel selection = InputDialogs.PromptText(base.Name, 90);
                if (selection.IsEnabled())
                {
                    MainApplication.Manager.SendAdminCode(base.ID, selection.GetLabel());
                }
            }
        }

        private void RemoveUser(object parameter)
        {
            // A direct cast: a parameter of another type throws, while null passes the cast and is
            // then ignored.
            UserEditor user = (UserEditor) parameter;
            if (user != null && this.IsAdministratorWriteUsers)
            {
                MainApplication.Manager.SendRangeSetting(base.ID, user.ID);
            }
        }
    }
}

/*
 * Wraps one user record as a node in a tree of domain items. Each editable field is kept twice: a
 * Current value, which is the last one loaded from a UserRecord, and an edit value that the UI
 * binds to. LoadFromRecord sets both copies, and EditUserApplyEnable compares the pairs to decide
 * whether the edits can be applied. ApplyUserChanges then sends a UserUpdate whose Set flags mark
 * only the fields that differ. The delete, rename, edit and preview commands check write
 * permission, which comes from the folder above the parent domain. AssignGroups links the user to
 * group items in the root tree, and the preview dialog is filled by BindParentItems while it is
 * open.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

#endregion

namespace App.Views
{
    internal sealed class UserItem : TreeItem
    {
        /// <summary>
        /// Holds the preview dialog only while ShowPreviewDialog has it open. BindParentItems uses
        /// it to deliver the list that the server returns, and it is reset to null after a normal
        /// close.
        /// </summary>
        private TreeSelectionDialog m_SelectionDialog;

        #region Private Fields

        /// <summary>
        /// Each edit field below pairs with a Current field that holds the loaded baseline; a
        /// difference between a pair counts as a pending change.
        /// </summary>
        private string m_Email = string.Empty;
        private string m_Password = string.Empty;
        private string m_ConfirmPassword = string.Empty;

        private bool m_bMustChangePasswordNextLogin;
        private bool m_bCurrentMustChangePasswordNextLogin;
        private ICommand m_EditUserCommand;
        /// <summary>
        /// Public backing field of CurrentExpirationTime. Writing it directly skips that setter's
        /// DateTime.MinValue-to-null step and raises no notifications.
        /// </summary>
        public DateTime? CurrentExpirationValue;
        private DateTime? m_ExpirationTime;
        private string m_CurrentEmail = string.Empty;
        private string m_CurrentFirstName;
        private string m_CurrentLastName;
        private string m_CurrentPhone = string.Empty;
        private string m_FirstName;
        private string m_LastName;
        private string m_Phone;
        private ObservableCollection<GroupItem> m_Groups = new ObservableCollection<GroupItem>();
        private ICommand m_RenameCommand;
        private ICommand m_DeleteCommand;
        private ICommand m_PreviewDomainCommand;
        private bool m_IsEmailActivated;
        private bool m_bIsReference;

        private bool m_bCurrentForceTwoFactorActivation;
        private bool m_bForceTwoFactorActivation;
        /// <summary>
        /// Backs CurrentCanReceiveAssistanceRequest, the loaded baseline.
        /// </summary>
        private bool m_bEnableAssistance;
        /// <summary>
        /// Backs CanReceiveAssistanceRequest, the edited value.
        /// </summary>
        private bool m_bEnableAssistanceService;
        #endregion // Private Fields

        #region Public Constructors

        /// <summary>
        /// The base is built from ResourceName, but LoadFromRecord then overwrites Name with
        /// UserName, so the record's UserName is the name shown.
        /// </summary>
        public UserItem(UserRecord ui, DomainItem domain) : base(ui.ResourceName, domain)
        {
            LoadFromRecord(ui);
        }

        #endregion // Public Constructors

        #region Public Properties

        public bool IsAdministratorViewDomainOperationLogs
        {
            get
            {
                return AppHost.Manager.IsAdministratorViewDomainOperationLogs;
            }
        }

        /// <summary>
        /// Built lazily and cached, so every binding receives the same command instance. CanExecute
        /// always returns true, so the checks run inside the execute action.
        /// </summary>
        public override ICommand DeleteCommand
        {
            get
            {
                if (m_DeleteCommand == null)
                {
                    m_DeleteCommand = new RelayCommand(
                        param =>
                        {
                            // A user cannot delete the account they are signed in with. An
                            // AccountID of 0 skips this check, so an ID of 0 never matches.
                            if (AppHost.Manager.AccountID != 0 && AppHost.Manager.AccountID == this.ID)
                            {
                                AppHost.Dialogs.ShowInfo(StringTable.Get(-1248984523));
                                return;
                            }

                            if (IsAdministratorWriteUsers == false)
                                return;

                            // The confirmation is queued on the dispatcher rather than called
                            // here, so it runs after the command handler has returned.
                            AppHost2.GetDispatcher().BeginInvoke(new Action(ConfirmDelete), null);
                        },
                        arg => true);
                }

                return m_DeleteCommand;
            }
        }

        /// <summary>
        /// Rename performs its own write-permission check, since CanExecute is always true.
        /// </summary>
        public override ICommand RenameCommand
        {
            get
            {
                if (m_RenameCommand == null)
                {
                    m_RenameCommand = new RelayCommand(
                        Rename,
                        arg => true);
                }

                return m_RenameCommand;
            }
        }

        /// <summary>
        /// Opens the tree-selection dialog through the dispatcher; see ShowPreviewDialog.
        /// </summary>
        public ICommand PreviewDomainCommand
        {
            get
            {
                if (m_PreviewDomainCommand == null)
                    m_PreviewDomainCommand = new RelayCommand(
                        arg => PreviewDomain(),
                        arg => true);

                return m_PreviewDomainCommand;
            }
        }

        public bool IsReference
        {
            get { return m_bIsReference; }
            set { m_bIsReference = value; }
        }

        public ObservableCollection<GroupItem> Groups
        {
            get { return m_Groups; }
        }

        public ICommand EditUserCommand
        {
            get
            {
                if (m_EditUserCommand == null)
                    m_EditUserCommand = new RelayCommand(
                        EditUser,
                        arg => true);

                return m_EditUserCommand;
            }
        }

        /// <summary>
        /// Validates the pending edits and sends them to the manager as one UserUpdate. It returns
        /// without sending if the passwords don't match or a changed email is invalid. The Current
        /// baseline is not updated here; it changes only through LoadFromRecord or the Current
        /// setters.
        /// </summary>
        private void ApplyUserChanges()
        {
            var password = default(string);
            var time = DateTime.MinValue;

            // A password is sent only when both fields are non-empty and match. A password with an
            // empty confirmation is left out of the update, and password stays null, which makes
            // SetPassword false.
            if (string.IsNullOrEmpty(Password) == false)
            {
                if (string.IsNullOrEmpty(ConfirmPassword) == false)
                {
                    if (InputValidator.PasswordsMatch(Password, ConfirmPassword) == false)
                    {
                        AppHost.Dialogs.ShowMessage(StringTable.Get(-1248984126), MessageBoxImage.Hand);
                        return;
                    }
                    else
                        password = Password;
                }
            }

            var setNewExpirationTime = false;

            // Clearing the expiration sends SetExpirationTime true with DateTime.MinValue. For
            // example, a baseline of some date and an edit of null gives time = DateTime.MinValue.
            if (ExpirationTime != CurrentExpirationTime)
            {
                time = ExpirationTime ?? DateTime.MinValue;
                setNewExpirationTime = true;
            }

            // The email is validated only when it differs from the baseline, so an unchanged
            // invalid address is not blocked.
            if (EMail != CurrentEmail && InputValidator.IsValidEmailAddress(EMail) == false)
            {
                AppHost.Dialogs.ShowMessage(StringTable.Get(-1248931021), MessageBoxImage.Hand);
                return;
            }

            // Every Set flag is true only for a field whose edit differs from its Current value,
            // so unchanged fields are marked as not to be set even though their values are filled
            // in.
            var parameter = new UserUpdate
            {
                Id = ID,
                CreateNew = false,
                Name = Name,
                SetPassword = password != null,
                Password = password,
                SetExpirationTime = setNewExpirationTime,
                ExpirationTime = time,
                SetEmail = EMail != CurrentEmail,
                Email = EMail,
                SetFirstName = FirstName != CurrentFirstName,
                FirstName = FirstName,
                SetLastName = LastName != CurrentLastName,
                LastName = LastName,
                SetPhone = Phone != CurrentPhone,
                Phone = Phone,
                SetMustChangePassword = MustChangePasswordNextLogin != CurrentMustChangePasswordNextLogin,
                MustChangePassword = MustChangePasswordNextLogin,
                SetForceTwoFactor = (ForceTwoFactorActivation != CurrentForceTwoFactorActivation),
                ForceTwoFactor = ForceTwoFactorActivation,
                SetCanReceiveAssistance = (CanReceiveAssistanceRequest != CurrentCanReceiveAssistanceRequest),
                CanReceiveAssistance = CanReceiveAssistanceRequest
            };

            AppHost.Manager.OnDomainUpdateUserParam(ResultCode.UpdateUser, parameter);
        }

        /// <summary>
        /// Each editable setter raises its own notification plus one key shared by all of them.
        /// Bindings that depend on every field can therefore re-evaluate after any single edit.
        /// </summary>
        public string Password
        {
            get { return m_Password; }
            set
            {
                if (m_Password != value)
                {
                    m_Password = value;
                    OnPropertyChanged(StringTable.Get(-1248944782));
                    OnPropertyChanged(StringTable.Get(-1248984149));
                }
            }
        }

        public string ConfirmPassword
        {
            get { return m_ConfirmPassword; }
            set
            {
                if (m_ConfirmPassword != value)
                {
                    m_ConfirmPassword = value;
                    OnPropertyChanged(StringTable.Get(-1248984175));
                    OnPropertyChanged(StringTable.Get(-1248984149));
                }
            }
        }

        public bool CurrentMustChangePasswordNextLogin
        {
            get { return m_bCurrentMustChangePasswordNextLogin; }
            set
            {
                if (m_bCurrentMustChangePasswordNextLogin == value)
                    return;

                m_bCurrentMustChangePasswordNextLogin = value;
                OnPropertyChanged(StringTable.Get(-1248984197));
                OnPropertyChanged(StringTable.Get(-1248984149));
            }
        }

        public bool MustChangePasswordNextLogin
        {
            get { return m_bMustChangePasswordNextLogin; }
            set
            {
                if (m_bMustChangePasswordNextLogin == value)
                    return;

                m_bMustChangePasswordNextLogin = value;
                OnPropertyChanged(StringTable.Get(-1248984238));
                OnPropertyChanged(StringTable.Get(-1248984149));
            }
        }

        /// <summary>
        /// The check against the stored value comes before the MinValue step. Setting
        /// DateTime.MinValue stores null, and setting MinValue again passes the check and notifies
        /// again.
        /// </summary>
        public DateTime? CurrentExpirationTime
        {
            get { return CurrentExpirationValue; }
            set
            {
                if (CurrentExpirationValue == value)
                    return;

                CurrentExpirationValue = (value != DateTime.MinValue) ? value : null;

                OnPropertyChanged(StringTable.Get(-1248984272));
                OnPropertyChanged(StringTable.Get(-1248984149));
            }
        }

        /// <summary>
        /// Like CurrentExpirationTime, it turns DateTime.MinValue into null, so "no expiration" is
        /// always stored as null.
        /// </summary>
        public DateTime? ExpirationTime
        {
            get { return m_ExpirationTime; }
            set
            {
                if (m_ExpirationTime == value)
                    return;

                m_ExpirationTime = (value != DateTime.MinValue) ? value : null;

                OnPropertyChanged(StringTable.Get(-1248984292));
                OnPropertyChanged(StringTable.Get(-1248984149));
            }
        }

        public string CurrentEmail
        {
            get { return m_CurrentEmail; }
            set
            {
                if (m_CurrentEmail == value)
                    return;

                m_CurrentEmail = value;
                OnPropertyChanged(StringTable.Get(-1248984313));
                OnPropertyChanged(StringTable.Get(-1248984149));
            }
        }

        /// <summary>
        /// Raises four notifications because the email feeds the change and validity properties
        /// below as well as its own binding.
        /// </summary>
        public string EMail
        {
            get { return m_Email; }
            set
            {
                if (m_Email != value)
                {
                    m_Email = value;
                    OnPropertyChanged(StringTable.Get(-1248944762));
                    OnPropertyChanged(StringTable.Get(-1248932828));
                    OnPropertyChanged(StringTable.Get(-1248984149));
                    OnPropertyChanged(StringTable.Get(-1248932802));
                }
            }
        }

        /// <summary>
        /// Compares against the baseline with ordinal string equality, so a change of case alone
        /// counts as a change.
        /// </summary>
        public bool IsEmailChanged
        {
            get { return EMail != CurrentEmail; }
        }

        public bool IsEmailActivated
        {
            get { return m_IsEmailActivated; }
            set
            {
                if (m_IsEmailActivated != value)
                {
                    m_IsEmailActivated = value;
                    OnPropertyChanged(StringTable.Get(-1248930869));
                }
            }
        }

        /// <summary>
        /// Changing the baseline names also raises a second notification shared with
        /// CurrentLastName, since UserDisplayName is built from both.
        /// </summary>
        public string CurrentFirstName
        {
            get { return m_CurrentFirstName; }
            set
            {
                if (m_CurrentFirstName == value)
                    return;

                m_CurrentFirstName = value;
                OnPropertyChanged(StringTable.Get(-1248930884));
                OnPropertyChanged(StringTable.Get(-1248930907));
                OnPropertyChanged(StringTable.Get(-1248984149));
            }
        }

        public string FirstName
        {
            get { return m_FirstName; }
            set
            {
                if (m_FirstName != value)
                {
                    m_FirstName = value;
                    OnPropertyChanged(StringTable.Get(-1248930929));
                    OnPropertyChanged(StringTable.Get(-1248984149));
                }
            }
        }

        public string CurrentLastName
        {
            get { return m_CurrentLastName; }
            set
            {
                if (m_CurrentLastName == value)
                    return;

                m_CurrentLastName = value;
                OnPropertyChanged(StringTable.Get(-1248930945));
                OnPropertyChanged(StringTable.Get(-1248930907));
                OnPropertyChanged(StringTable.Get(-1248984149));
            }
        }

        public string LastName
        {
            get { return m_LastName; }
            set
            {
                if (m_LastName != value)
                {
                    m_LastName = value;
                    OnPropertyChanged(StringTable.Get(-1248930975));
                    OnPropertyChanged(StringTable.Get(-1248984149));
                }
            }
        }

        /// <summary>
        /// Built from the baseline names, not the edits, so it changes only after a load. If either
        /// name has non-whitespace text, both are joined with a separator string. For example, with
        /// an empty first name and a last name "X", the result is the separator followed by "X". If
        /// both are blank, Name is returned.
        /// </summary>
        public string UserDisplayName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(CurrentFirstName) == false ||
                    string.IsNullOrWhiteSpace(CurrentLastName) == false)
                {
                    return CurrentFirstName + StringTable.Get(-1248943971) + CurrentLastName;
                }

                return Name;
            }
        }

        public string CurrentPhone
        {
            get { return m_CurrentPhone; }
            set
            {
                if (m_CurrentPhone == value)
                    return;

                m_CurrentPhone = value;
                OnPropertyChanged(StringTable.Get(-1248930990));
                OnPropertyChanged(StringTable.Get(-1248984149));
            }
        }

        public string Phone
        {
            get { return m_Phone; }
            set
            {
                if (m_Phone != value)
                {
                    m_Phone = value;
                    OnPropertyChanged(StringTable.Get(-1248931001));
                    OnPropertyChanged(StringTable.Get(-1248984149));
                }
            }
        }

        public bool CurrentForceTwoFactorActivation
        {
            get { return m_bCurrentForceTwoFactorActivation; }
            set
            {
                if (m_bCurrentForceTwoFactorActivation == value)
                    return;

                m_bCurrentForceTwoFactorActivation = value;
                OnPropertyChanged(StringTable.Get(-1248984332));
                OnPropertyChanged(StringTable.Get(-1248984149));
            }
        }

        public bool ForceTwoFactorActivation
        {
            get { return m_bForceTwoFactorActivation; }
            set
            {
                if (m_bForceTwoFactorActivation == value)
                    return;

                m_bForceTwoFactorActivation = value;
                OnPropertyChanged(StringTable.Get(-1248984370));
                OnPropertyChanged(StringTable.Get(-1248984149));
            }
        }

        public bool CurrentCanReceiveAssistanceRequest
        {
            get { return m_bEnableAssistance; }
            set
            {
                if (m_bEnableAssistance == value)
                    return;

                m_bEnableAssistance = value;
                OnPropertyChanged(StringTable.Get(-1248984401));
                OnPropertyChanged(StringTable.Get(-1248984149));
            }
        }

        public bool CanReceiveAssistanceRequest
        {
            get { return m_bEnableAssistanceService; }
            set
            {
                if (m_bEnableAssistanceService == value)
                    return;

                m_bEnableAssistanceService = value;
                OnPropertyChanged(StringTable.Get(-1248984442));
                OnPropertyChanged(StringTable.Get(-1248984149));
            }
        }

        /// <summary>
        /// Checks the edit value on every read; it is not compared with the baseline.
        /// </summary>
        public bool IsValidEmailAddress
        {
            get { return InputValidator.IsValidEmailAddress(EMail); }
        }

        /// <summary>
        /// Three conditions must all hold. The passwords are either both empty or matching. The
        /// email is either unchanged or valid. At least one field differs from its baseline, or a
        /// password field has text. For example, typing only into Password with an empty
        /// ConfirmPassword makes bChanged true but passwordOk false, unless PasswordsMatch accepts
        /// that pair.
        /// </summary>
        public bool EditUserApplyEnable
        {
            get
            {
                var passwordOk = string.IsNullOrEmpty(Password)
                                       && string.IsNullOrEmpty(ConfirmPassword)
                                  || InputValidator.PasswordsMatch(Password, ConfirmPassword);

                var emailOk = (EMail == CurrentEmail) || InputValidator.IsValidEmailAddress(EMail);

                var bChanged = !string.IsNullOrEmpty(Password)
                               || !string.IsNullOrEmpty(ConfirmPassword)
                               || EMail != CurrentEmail
                               || ExpirationTime != CurrentExpirationTime
                               || FirstName != CurrentFirstName
                               || LastName != CurrentLastName
                               || Phone != CurrentPhone
                               || MustChangePasswordNextLogin != CurrentMustChangePasswordNextLogin
                               || ForceTwoFactorActivation != CurrentForceTwoFactorActivation
                               || CanReceiveAssistanceRequest != CurrentCanReceiveAssistanceRequest;

                return passwordOk && emailOk && bChanged;
            }
        }

        /// <summary>
        /// Copies each baseline back into its edit field. Password and ConfirmPassword are not
        /// cleared here, so a typed password still counts as a change in EditUserApplyEnable.
        /// </summary>
        public void ResetChanges()
        {
            EMail = CurrentEmail;
            FirstName = CurrentFirstName;
            LastName = CurrentLastName;
            Phone = CurrentPhone;
            ExpirationTime = CurrentExpirationTime;
            MustChangePasswordNextLogin = CurrentMustChangePasswordNextLogin;
            ForceTwoFactorActivation = CurrentForceTwoFactorActivation;
            CanReceiveAssistanceRequest = CurrentCanReceiveAssistanceRequest;
        }

        #endregion // Public Properties

        #region Public Methods

        /// <summary>
        /// Without write permission, only the notification is raised and nothing is requested from
        /// the server.
        /// </summary>
        public override void Refresh()
        {
            OnPropertyChanged(StringTable.Get(-1248928502));
            if (IsAdministratorWriteUsers)
            {
                AppHost.Manager.RequestUserInfo(ID);
                AppHost.Manager.RequestUserGroups(ID);
            }
        }

        public bool IsAdministratorWriteUsers
        {
            get
            {
                // Permission is taken from the folder above the parent domain. With no such
                // folder, the user is treated as read-only.
                var parent = ParentFolder;
                return parent != null && parent.IsAdministratorWriteUsers;
            }
        }

        public DirectoryItem ParentFolder
        {
            get
            {
                // Only a DomainItem parent yields a folder. Any other parent, or none, gives null.
                if (this.Parent is DomainItem)
                    return (this.Parent as DomainItem).ParentFolder;

                return null;
            }
        }

        /// <summary>
        /// Picks between two image keys based only on write permission.
        /// </summary>
        public string ImagePath
        {
            get
            {
                if (IsAdministratorWriteUsers)
                    return StringTable.Get(-1248984476);

                return StringTable.Get(-1248984497);
            }
        }

        /// <summary>
        /// Loads the baseline and the edit values from one record, which clears any pending edits
        /// except the passwords.
        /// </summary>
        public void LoadFromRecord(UserRecord ui)
        {
            this.Name = ui.UserName;
            // The baseline is set first, so ExpirationTime copies the already-normalized value. A
            // record holding DateTime.MinValue leaves both at null.
            this.CurrentExpirationTime = ui.ExpirationTime;
            this.ExpirationTime = CurrentExpirationTime;

            // In these chained assignments the right-hand property is set first, and the left one
            // gets the same record value, so each pair starts out equal.
            this.EMail = this.CurrentEmail = ui.Email;
            this.IsEmailActivated = ui.IsEmailActivated;
            this.FirstName = this.CurrentFirstName = ui.FirstName;
            this.LastName = this.CurrentLastName = ui.LastName;
            this.Phone = this.CurrentPhone = ui.Phone;
            this.CurrentMustChangePasswordNextLogin = this.MustChangePasswordNextLogin = ui.MustChangePasswordNextLogin;
            this.CurrentForceTwoFactorActivation = this.ForceTwoFactorActivation = ui.ForceTwoFactorActivation;
            this.CurrentCanReceiveAssistanceRequest = this.CanReceiveAssistanceRequest = ui.CanReceiveAssistanceRequest;

            OnPropertyChanged(StringTable.Get(-1248928502));
        }

        /// <summary>
        /// Rebuilds Groups from the reference list. The list is cleared first, so a root that isn't
        /// a DirectoryItem leaves the user with no groups.
        /// </summary>
        public void AssignGroups(List<GroupReference> groupList)
        {
            m_Groups.Clear();
            var treeFile = this.RootOwner() as DirectoryItem;

            if (treeFile == null)
                return;

            foreach (var gl in groupList)
            {
                // An existing group item is looked up by GroupId anywhere under the root and
                // refreshed from the reference. Otherwise a new one is created under the folder
                // found by FolderId.
                GroupItem folder = treeFile.FindDescendant<GroupItem>(gl.GroupId);

                if (folder == null)
                {
                    var group = treeFile.FindDescendant<DirectoryItem>(gl.FolderId);

                    if (group == null)
                    {
                        // A missing folder is reported and the loop stops there, so references
                        // after it are not processed and Groups holds only the earlier ones.
                        AppHost.Manager.ReportMissingItem(0);
                        return;
                    }

                    folder = new GroupItem(gl, group.ParentFolder);
                    group.AddGroup(folder);
                }
                else
                    folder.LoadUserGroup(gl);

                m_Groups.Add(folder);

                // The back-link is added only once, so calling AssignGroups repeatedly does not
                // add this user to a group's Users twice.
                if (folder.Users.IndexOf(this) < 0)
                    folder.Users.Add(this);
            }
        }

        /// <summary>
        /// Has no effect unless a preview dialog is open, so a reply that arrives after the dialog
        /// has closed is dropped. Setting IsReady after ItemsSource lets the dialog know its list
        /// is filled.
        /// </summary>
        public void BindParentItems(ObservableCollection<TreeItem> FolderlogLevels)
        {
            if (m_SelectionDialog == null)
                return;

            m_SelectionDialog.ItemsSource = FolderlogLevels;
            m_SelectionDialog.IsReady = true;
        }

        #endregion // Public Methods

        #region Private Methods

        private void ConfirmDelete()
        {
            // The user is deleted only if the user confirms; declining does nothing.
            if (AppHost.Dialogs.Confirm(StringTable.Get(-1248984556), StringTable.Get(-1248984582), MessageBoxImage.Question))
                AppHost.Manager.DeleteUser(ID);
        }

        private void Rename(object arg)
        {
            if (IsAdministratorWriteUsers == false)
                return;

            // The prompt starts with the current name, and a rename is sent only when the result
            // is accepted.
            HashResult newname = IdentityHelper.PromptForName(Name, 90);
            if (newname.IsAccepted())
                AppHost.Manager.RenameUser(ID, newname.GetText());
        }

        private void PreviewDomain()
        {
            var main = AppHost2.GetDispatcher();

            var t = main.BeginInvoke(new Action(ShowPreviewDialog), null);
        }

        /// <summary>
        /// Stores the dialog in m_SelectionDialog before asking the server for the list, so
        /// BindParentItems has a target when the reply arrives. ShowDialog blocks until the dialog
        /// closes.
        /// </summary>
        private void ShowPreviewDialog()
        {
            bool isOK = true;

            m_SelectionDialog = new TreeSelectionDialog();

            AppHost.Manager.ServerProtocol.RequestListLogLevel(ID);
            m_SelectionDialog.Title = string.Format(StringTable.Get(-1248984646), Name);
            m_SelectionDialog.ShowDialog();

            // Nothing happens unless the dialog returned true with an item selected.
            if (m_SelectionDialog.FinalResult == isOK && m_SelectionDialog.SelectedItem != null)
            {
                var tvee = m_SelectionDialog.SelectedItem;

                var entry = RootOwner() as TreeItem;
                if (entry == null)
                    return;

                TreeItem search = null;

                // The selected item is matched by type and ID against the main tree under this
                // item's root. Picking a DomainItem ends the method without navigating. A type not
                // listed here leaves search null and shows the message below.
                if (tvee is DomainItem)
                {
                    return;
                }
                else if (tvee is DirectoryItem)
                {
                    search = entry.FindDescendant<DirectoryItem>(tvee.ID);
                }
                else if (tvee is OrganizationItem)
                {
                    search = entry.FindDescendant<OrganizationItem>(tvee.ID);
                }
                else if (tvee is UserItem)
                {
                    search = entry.FindDescendant<UserItem>(tvee.ID);
                }
                else if (tvee is GroupItem)
                {
                    search = entry.FindDescendant<GroupItem>(tvee.ID);
                }
                else if (tvee is NetworkItem)
                {
                    search = entry.FindDescendant<NetworkItem>(tvee.ID);
                }

                if (search == null)
                {
                    AppHost.Dialogs.ShowMessage(StringTable.Get(-1248984672), MessageBoxImage.Asterisk);
                    return;
                }

                // The main tree view is shown before the match is expanded and selected, so the
                // selection lands in a visible tree.
                AppHost.Dialogs.MainView.ShowTree();
                search.IsExpanded = true;
                search.IsSelected = true;
            }
            m_SelectionDialog = null;
        }

        /// <summary>
        /// Command entry point for applying edits; the command parameter is not used.
        /// </summary>
        private void EditUser(object obj)
        {
            ApplyUserChanges();
        }

        #endregion // Private Methods

    }

}

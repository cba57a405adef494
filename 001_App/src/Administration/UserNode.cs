/*
 * Models one user account as a node in the administration directory tree and keeps two copies of
 * each editable account field: the value last loaded from a UserInfo and the value being edited.
 * Every setter raises change notifications, usually also for EditUserApplyEnable, so a bound Apply
 * button tracks whether the edits differ and are valid. The edit command checks the password and
 * e-mail, then sends one EditUser request that pairs each value with a flag telling whether it
 * changed. Delete, rename and domain preview commands are created lazily and depend on write
 * rights taken from the parent folder; delete and preview queue their dialogs on the dispatcher.
 * AssignGroups rebuilds group membership and links it in both directions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Windows.Media.Effects;
using System.Windows.Threading;

namespace Administration
{
    /// <summary>
    /// A tree node for a single user. Its name comes from the UserInfo it is built from, and the
    /// constructor fills every Current* and edited field.
    /// </summary>
    internal sealed class UserNode : DirectoryItem
    {
        #region private fields

        /// <summary>
        /// Each command field stays null until its property getter first runs, then that one
        /// instance is reused.
        /// </summary>
        private RelayCommand deleteCommand;

        private RelayCommand renameCommand;

        /// <summary>
        /// Holds the picker dialog only while OnPreviewDomain() runs. PopulateGroupPicker() checks
        /// it for null and ignores the call when no dialog exists.
        /// </summary>
        private GroupPickerDialog groupPickerDialog;

        private RelayCommand previewDomainCommand;

        /// <summary>
        /// Only stored and returned through IsReference. Nothing in this class reads it.
        /// </summary>
        private bool isReference = false;
        /// <summary>
        /// Groups the user belongs to. AssignGroups() clears and refills this collection, so it is
        /// mutated in place and never replaced.
        /// </summary>
        private ObservableCollection<UserGroup> m_Groups = new ObservableCollection<UserGroup>();

        /// <summary>
        /// New password for account
        /// </summary>
        private string m_Password = string.Empty;

        /// <summary>
        /// Confirmed new password
        /// </summary>
        private string m_ConfirmPassword = string.Empty;

        /// <summary>
        /// Current value for must change password on next login flag
        /// </summary>
        private bool m_CurrentMustChangePasswordNextLogin;
        /// <summary>
        /// Must change password on next login flag
        /// </summary>
        private bool m_MustChangePasswordNextLogin;
        /// <summary>
        /// Expiration time as last loaded. Its property setter stores DateTime.MinValue as null, so
        /// null means no expiration date.
        /// </summary>
        public DateTime? m_CurrentExpirationTime;
        private DateTime? m_ExpirationTime;
        /// <summary>
        /// Current value of user e-mail
        /// </summary>
        private string m_CurrentEmail = string.Empty;
        /// <summary>
        /// New value of user e-mail
        /// </summary>
        private string m_EMail = string.Empty;
        /// <summary>
        /// Taken from the loaded UserInfo. It is not part of the edit request or of the Apply
        /// rules.
        /// </summary>
        private bool m_IsEmailActivated = false;
        private string m_CurrentFirstName;
        private string m_FirstName;
        private string m_CurrentLastName;
        private string m_LastName;
        private string m_CurrentPhone = "";
        private string m_Phone;
        /// <summary>
        /// True as value for force two factor authentication activation
        /// </summary>
        private bool m_CurrentForceTwoFactorActivation;
        /// <summary>
        /// True as value for force two factor authentication activation
        /// </summary>
        private bool m_ForceTwoFactorActivation;
        /// <summary>
        /// True as value for can receive assistance request.
        /// </summary>
        private bool m_CurrentCanReceiveAssistanceRequest;
        /// <summary>
        /// True as value for can receive assistance request.
        /// </summary>
        private bool m_CanReceiveAssistanceRequest;

        #endregion
        #region ctor
        /// <summary>
        /// The base class receives container.Name, and LoadUserInfo() then sets Name again from
        /// sClientName.
        /// </summary>
        public UserNode(UserInfo container, FolderNode parent)
            : base(container.Name, parent)
        {
            LoadUserInfo(container);
        }

        #endregion

        /// <summary>
        /// Read straight from the shared manager on each access. It does not depend on this node.
        /// </summary>
        public bool IsAdministratorViewDomainOperationLogs
        {
            get { return MainApplication.Manager.IsAdministratorViewDomainOperationLogs; }
        }

        #region implement abstract class members
        /// <summary>
        /// The delete command can always execute. Permission and own-account checks happen inside
        /// OnDeleteUser() when it runs.
        /// </summary>
        public override ICommand DeleteCommand
        {
            get
            {
                if (deleteCommand == null)
                    deleteCommand = new RelayCommand(OnDeleteUser, parameter => true);

                return deleteCommand;
            }
        }
        /// <summary>
        /// Renaming is allowed only with write rights. It shows a prompt seeded with the current
        /// name and sends RenameUser with this ID and the entered text only when the dialog returns
        /// true.
        /// </summary>
        public override ICommand RenameCommand
        {
            get
            {
                if (renameCommand == null)
                    renameCommand = new RelayCommand((object parameter) =>
                    {
                        // Without write rights the command does nothing and gives no message,
                        // because the can-execute predicate always returns true.
                        if (!IsAdministratorWriteUsers)
                            return;

                        // Builds the prompt from the current name, limited by the 90 passed to the
                        // helper.
                        TruncatedText questionForm = TextUtility.GetLabeledTextBox(Name, 90);

                        // Cancelling or closing the prompt (false or null) sends nothing.
                        if (questionForm.ShowDialogWithOwner() == true)
                            MainApplication.Manager.RenameUser(ID, questionForm.GetResult());
                    }, parameter => true);


                return renameCommand;
            }
        }
        /// <summary>
        /// Opens the domain preview through OnPreviewDomain(object), which defers the real work to
        /// the dispatcher.
        /// </summary>
        public ICommand PreviewDomainCommand
        {
            get
            {
                if (previewDomainCommand == null)
                    previewDomainCommand = new RelayCommand(OnPreviewDomain, parameter => true);

                return previewDomainCommand;
            }
        }

        #endregion

        public bool IsReference
        {
            get { return isReference; }
            set
            {
                isReference = value;
            }
        }
        /// <summary>
        /// Read-only reference to the same collection that AssignGroups() refills.
        /// </summary>
        public ObservableCollection<UserGroup> Groups
        {
            get { return m_Groups; }
        }
        #region EditUser
        #region command

        /// <summary>
        /// Cached edit command. Executing it only calls UpdateExpirationTime(), which sends the
        /// full edit request and not just the expiration time.
        /// </summary>
        private RelayCommand editUserCommand_;
        public ICommand EditUserCommand
        {
            get
            {
                if (editUserCommand_ == null)
                    editUserCommand_ = new RelayCommand(OnEditUserCommand, parameter => true);
                return editUserCommand_;
            }
        }
        /// <summary>
        /// Apply commands changes to object.
        /// </summary>
        private void UpdateExpirationTime()
        {

            // Builds and sends the EditUser request from all edited fields. A new password is sent
            // only when Password and ConfirmPassword are both non-empty and confirmed. If Password
            // is set but ConfirmPassword is empty, PasswordChanged is false and the other changes
            // still go out. Current* values are not updated here, so the Apply state stays as it
            // was until they are set again, for example by LoadUserInfo().
            string newPassword = null;
            DateTime expirationTime = DateTime.MinValue;
            bool expirationTimeIsChanged = false;

            // newPassword stays null unless both password fields are filled and confirmed.
            // PasswordChanged below is derived from that null test.
            if (!string.IsNullOrEmpty(Password))
            {

                // On a confirmation mismatch the method shows an error and returns, so none of the
                // other edits are sent.
                if (!string.IsNullOrEmpty(ConfirmPassword))
                {
                    /// check the password
                    if (!PasswordValidator.IsConfirmed(Password, ConfirmPassword))
                    {
                        MainApplication.ActiveWindow.ShowErrorBox("Confirmation failed!", MessageBoxImage.Hand);
                        return;
                    }
                    // Only at this point is a password staged for the request.
                    newPassword = Password;
                }

            }

            /// Expiration time
            if (ExpirationTime != CurrentExpirationTime)
            {
                // Null is sent as DateTime.MinValue, which mirrors the setters that store MinValue
                // as null. For example, clearing a date of 2030-01-01 sends
                // ExpirationTimeChanged=true with MinValue.
                expirationTime = ExpirationTime == null ? DateTime.MinValue : (DateTime)ExpirationTime;
                expirationTimeIsChanged = true;
            }

            /// E-Mail
            if (EMail != CurrentEmail && !PasswordValidator.IsEMail(EMail))
            {
                // Only a changed e-mail is validated, so an unchanged but malformed address still
                // lets the other edits go out.
                MainApplication.ActiveWindow.ShowErrorBox("Email address format is incorrect!", MessageBoxImage.Hand);
                return;
            }

            // Each field is sent with a Changed flag computed by comparing it to its Current*
            // copy. Unchanged values are still included, and the flags tell which ones apply.
            UserUpdateRequest moUser = new UserUpdateRequest()
            {
                UserId = ID,
                IsNewUser = false,
                UserName = Name,

                // Password
                PasswordChanged = newPassword != null ? true : false,
                Password = newPassword,

                // Expirations time
                ExpirationTimeChanged = expirationTimeIsChanged,
                ExpirationTime = expirationTime,

                // E-Mail
                EmailChanged = (EMail != CurrentEmail),
                Email = EMail,

                // First name
                FirstNameChanged = (FirstName != CurrentFirstName),
                FirstName = FirstName,

                // Last name
                LastNameChanged = (LastName != CurrentLastName),
                LastName = LastName,

                // Phone
                PhoneChanged = (Phone != CurrentPhone),
                Phone = Phone,

                // Must change password
                MustChangePassword = MustChangePasswordNextLogin,
                MustChangePasswordChanged = (MustChangePasswordNextLogin != CurrentMustChangePasswordNextLogin),

                // Force two factor activation
                ForceTwoFactorChanged = (ForceTwoFactorActivation != CurrentForceTwoFactorActivation),
                ForceTwoFactor = ForceTwoFactorActivation,

                // Can receive assistance request
                CanReceiveAssistanceRequestChanged = (CanReceiveAssistanceRequest != CurrentCanReceiveAssistanceRequest),
                CanReceiveAssistanceRequest = CanReceiveAssistanceRequest,
            };

            // Request user updating.
            MainApplication.Manager.SendRequest(MessageCode.EditUser, moUser);
        }

        #endregion

        /// <summary>
        /// New password for account
        /// </summary>
        public string Password
        {
            // The setter also notifies EditUserApplyEnable, because rules 1 and 3 of that property
            // read the password fields.
            get { return m_Password; }
            set
            {
                if (m_Password != value)
                {
                    m_Password = value;
                    OnPropertyChanged("Password");
                    OnPropertyChanged("EditUserApplyEnable");
                }
            }
        }
        /// <summary>
        /// Confirmed new password
        /// </summary>
        public string ConfirmPassword
        {
            get { return m_ConfirmPassword; }
            set
            {
                if (m_ConfirmPassword != value)
                {
                    m_ConfirmPassword = value;
                    OnPropertyChanged("ConfirmPassword");
                    OnPropertyChanged("EditUserApplyEnable");
                }
            }
        }
        /// <summary>
        /// Current value for must change password on next login flag
        /// </summary>
        public bool CurrentMustChangePasswordNextLogin
        {
            get { return m_CurrentMustChangePasswordNextLogin; }
            set
            {
                if (m_CurrentMustChangePasswordNextLogin != value)
                {
                    m_CurrentMustChangePasswordNextLogin = value;
                    OnPropertyChanged("CurrentMustChangePasswordNextLogin");
                    OnPropertyChanged("EditUserApplyEnable");
                }
            }
        }
        /// <summary>
        /// Must chage password on next login flag
        /// </summary>
        public bool MustChangePasswordNextLogin
        {
            get { return m_MustChangePasswordNextLogin; }
            set
            {
                if (m_MustChangePasswordNextLogin != value)
                {
                    m_MustChangePasswordNextLogin = value;
                    OnPropertyChanged("MustChangePasswordNextLogin");
                    OnPropertyChanged("EditUserApplyEnable");
                }
            }
        }
        /// <summary>
        /// Stores DateTime.MinValue as null, so loading a UserInfo with no expiration gives a null
        /// current value.
        /// </summary>
        public DateTime? CurrentExpirationTime
        {
            get { return m_CurrentExpirationTime; }
            set
            {
                // The equality check runs before the MinValue-to-null mapping. A MinValue passed
                // while the field is already null still goes on to assign null and raise
                // notifications.
                if (m_CurrentExpirationTime == value)
                    return;

                m_CurrentExpirationTime = value == DateTime.MinValue ? null : value;
                OnPropertyChanged("CurrentExpirationTime");
                OnPropertyChanged("EditUserApplyEnable");
            }
        }
        /// <summary>
        /// The edited expiration date, with the same MinValue-to-null mapping as
        /// CurrentExpirationTime, so that the comparison in UpdateExpirationTime() sees equal nulls
        /// as no change.
        /// </summary>
        public DateTime? ExpirationTime
        {
            get { return m_ExpirationTime; }
            set
            {
                if (m_ExpirationTime == value)
                    return;

                m_ExpirationTime = value == DateTime.MinValue ? null : value;
                OnPropertyChanged("ExpirationTime");
                OnPropertyChanged("EditUserApplyEnable");
            }

        }
        /// <summary>
        /// Current value of user e-mail
        /// </summary>
        public string CurrentEmail
        {
            // Changing the stored e-mail also refreshes IsEmailChanged, which compares it with
            // EMail.
            get { return m_CurrentEmail; }
            set
            {
                if (m_CurrentEmail != value)
                {
                    m_CurrentEmail = value;
                    OnPropertyChanged("CurrentEmail");
                    OnPropertyChanged("EditUserApplyEnable");
                    OnPropertyChanged("IsEmailChanged");
                }
            }
        }
        /// <summary>
        /// New value of user e-mail
        /// </summary>
        public string EMail
        {
            // The edited e-mail. Its setter notifies every dependent property so validation and
            // Apply state refresh as the user types.
            get { return m_EMail; }
            set
            {
                if (m_EMail != value)
                {
                    m_EMail = value;
                    OnPropertyChanged("EMail");
                    OnPropertyChanged("IsEmailChanged");
                    OnPropertyChanged("EditUserApplyEnable");
                    OnPropertyChanged("IsValidEmail");
                }
            }
        }
        /// <summary>
        /// True if the e-mail differs from the current value
        /// </summary>
        public bool IsEmailChanged
        {
            // Plain string comparison, so null and an empty string count as different.
            get { return EMail != CurrentEmail; }
        }

        /// <summary>
        /// Raises only its own notification, because the Apply rules do not use it.
        /// </summary>
        public bool IsEmailActivated
        {
            get { return m_IsEmailActivated; }
            set
            {
                if (m_IsEmailActivated != value)
                {
                    m_IsEmailActivated = value;
                    OnPropertyChanged("IsEmailActivated");
                }
            }
        }

        /// <summary>
        /// Current user's first name
        /// </summary>
        public string CurrentFirstName
        {
            get { return m_CurrentFirstName; }
            set
            {
                if (m_CurrentFirstName == value)
                    return;

                m_CurrentFirstName = value;
                OnPropertyChanged("CurrentFirstName");
                OnPropertyChanged("UserDisplayName");
                OnPropertyChanged("EditUserApplyEnable");
            }
        }
        /// <summary>
        /// User first name changed for next applying
        /// </summary>
        public string FirstName
        {
            get { return m_FirstName; }
            set
            {
                if (m_FirstName != value)
                {
                    m_FirstName = value;
                    OnPropertyChanged("FirstName");
                    OnPropertyChanged("EditUserApplyEnable");
                }
            }
        }
        /// <summary>
        /// Current user's last name
        /// </summary>
        public string CurrentLastName
        {
            get { return m_CurrentLastName; }
            set
            {
                if (m_CurrentLastName == value)
                    return;

                m_CurrentLastName = value;
                OnPropertyChanged("CurrentLastName");
                OnPropertyChanged("UserDisplayName");
                OnPropertyChanged("EditUserApplyEnable");
            }
        }
        /// <summary>
        /// User last name changed for next applying
        /// </summary>
        public string LastName
        {
            get { return m_LastName; }
            set
            {
                if (m_LastName != value)
                {
                    m_LastName = value;
                    OnPropertyChanged("LastName");
                    OnPropertyChanged("EditUserApplyEnable");
                }
            }
        }
        /// <summary>
        /// Current user's ascii display name
        /// It is 'First name' , 'Last name'
        /// If there isn't last name or first name
        /// It is a maUser name
        /// </summary>
        public string UserDisplayName
        {
            // Gives "First Last" when either name is non-blank, else Name. A null part
            // concatenates as empty, so first=null and last="Smith" gives " Smith". It reads only
            // the Current* names, which is why only their setters notify UserDisplayName.
            get
            {
                if (!string.IsNullOrWhiteSpace(CurrentFirstName))
                    return CurrentFirstName + " " + CurrentLastName;
                if (!string.IsNullOrWhiteSpace(CurrentLastName))
                    return CurrentFirstName + " " + CurrentLastName;
                return Name;
            }
        }
        /// <summary>
        /// Phone number
        /// </summary>
        public string CurrentPhone
        {
            get { return m_CurrentPhone; }
            set
            {
                if (m_CurrentPhone == value)
                    return;

                m_CurrentPhone = value;
                OnPropertyChanged("CurrentPhone");
                OnPropertyChanged("EditUserApplyEnable");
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
                    OnPropertyChanged("Phone");
                    OnPropertyChanged("EditUserApplyEnable");
                }
            }
        }
        /// <summary>
        /// True as value for force two factor authentication activation
        /// </summary>
        public bool CurrentForceTwoFactorActivation
        {
            get { return m_CurrentForceTwoFactorActivation; }
            set
            {
                if (m_CurrentForceTwoFactorActivation == value)
                    return;

                m_CurrentForceTwoFactorActivation = value;
                OnPropertyChanged("CurrentForceTwoFactorActivation");
                OnPropertyChanged("EditUserApplyEnable");
            }
        }
        /// <summary>
        /// True as value for force two factor authentication activation
        /// </summary>
        public bool ForceTwoFactorActivation
        {
            get { return m_ForceTwoFactorActivation; }
            set
            {
                if (m_ForceTwoFactorActivation == value)
                    return;

                m_ForceTwoFactorActivation = value;
                OnPropertyChanged("ForceTwoFactorActivation");
                OnPropertyChanged("EditUserApplyEnable");
            }
        }
        /// <summary>
        /// True as value for can receive assistance request.
        /// </summary>
        public bool CurrentCanReceiveAssistanceRequest
        {
            get { return m_CurrentCanReceiveAssistanceRequest; }
            set
            {
                if (m_CurrentCanReceiveAssistanceRequest == value)
                    return;

                m_CurrentCanReceiveAssistanceRequest = value;
                OnPropertyChanged("CurrentCanReceiveAssistanceRequest");
                OnPropertyChanged("EditUserApplyEnable");
            }
        }
        /// <summary>
        /// True as value for can receive assistance request.
        /// </summary>
        public bool CanReceiveAssistanceRequest
        {
            get { return m_CanReceiveAssistanceRequest; }
            set
            {
                if (m_CanReceiveAssistanceRequest == value)
                    return;

                m_CanReceiveAssistanceRequest = value;
                OnPropertyChanged("CanReceiveAssistanceRequest");
                OnPropertyChanged("EditUserApplyEnable");
            }
        }
        /// <summary>
        /// Validates the edited e-mail on each read. It does not compare it with CurrentEmail.
        /// </summary>
        public bool IsValidEmailAddress
        {
            get { return PasswordValidator.IsEMail(EMail); }
        }
        /// <summary>
        /// Used for enable/disable Edit User Apply button
        /// </summary>
        public bool EditUserApplyEnable
        {
            // Apply is enabled only when all three rules hold. Rule 1: both password fields are
            // empty, or they are confirmed. Rule 2: the e-mail is unchanged or has a valid format.
            // Rule 3: a password is typed, or at least one field differs from its Current* copy.
            // For example, with both password fields empty and only Phone changed, all three hold
            // and Apply is enabled.
            get
            {
                bool rule1 = false, rule2 = false, rule3 = false;

                if (
                     (string.IsNullOrEmpty(Password) && string.IsNullOrEmpty(ConfirmPassword))
                    || PasswordValidator.IsConfirmed(Password, ConfirmPassword)
                )
                    rule1 = true;

                // An unchanged e-mail passes without a format check, so a malformed stored address
                // does not block other edits.
                if (EMail == CurrentEmail || PasswordValidator.IsEMail(EMail))
                    rule2 = true;

                // A non-empty password satisfies rule 3 by itself. With an empty password, text in
                // ConfirmPassword alone also counts as a change, though rule 1 then fails unless
                // IsConfirmed accepts the pair.
                if (string.IsNullOrEmpty(Password))
                {
                    if (!(
                        (string.IsNullOrEmpty(ConfirmPassword) && EMail == CurrentEmail)
                        && (ExpirationTime == CurrentExpirationTime)
                        && (FirstName == CurrentFirstName)
                        && (LastName == CurrentLastName)
                        && (Phone == CurrentPhone)
                        && (MustChangePasswordNextLogin == CurrentMustChangePasswordNextLogin)
                        && (ForceTwoFactorActivation == CurrentForceTwoFactorActivation)
                        && (CanReceiveAssistanceRequest == CurrentCanReceiveAssistanceRequest)
                    ))
                        rule3 = true;
                }
                else
                    rule3 = true;

                // All three rules must hold together.
                return rule1 && rule2 && rule3;

            }
        }
        /// <summary>
        /// Resets each edited field to its Current* copy. Password and ConfirmPassword are left as
        /// typed.
        /// </summary>
        public void DiscardChanges()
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

        #endregion
        /// <summary>
        /// Raises a Name notification. With write rights it also asks the manager to fetch this
        /// user's accounts-in-group and aggregated access parameters by ID. Nothing is deleted
        /// here.
        /// </summary>
        public override void DeleteUserFromServer()
        {
            OnPropertyChanged("Name");

            if (IsAdministratorWriteUsers)
            {
                MainApplication.Manager.GetAccountsInGroup(ID);
                MainApplication.Manager.GetUserAggregatedAccessParameters(ID);
            }
        }
        /// <summary>
        /// Determines whether current user has rights to 
        /// write users (add, modify, delete users)
        /// </summary>
        public bool IsAdministratorWriteUsers
        {
            get
            {
                // No parent folder means no write rights, so the rename and delete commands do
                // nothing.
                return ParentFolder == null ? false : ParentFolder.IsAdministratorWriteUsers;

            }
        }
        /// <summary>
        /// Resolved only when the direct parent is a FolderNode, by delegating to that folder's
        /// ParentFolder. Any other parent gives null.
        /// </summary>
        public AdministratorDirectoryItem ParentFolder
        {
            get
            {
                if (Parent is FolderNode)
                    return (Parent as FolderNode).ParentFolder;
                return null;
            }
        }
        /// <summary>
        /// Chooses the user icon by write rights, so it changes with IsAdministratorWriteUsers.
        /// </summary>
        public string ImagePath
        {
            get
            {
                return IsAdministratorWriteUsers ?
                    "/Images/MUser.bmp" : "/Images/MUserRead.bmp";
            }
        }

        /// <summary>
        /// Copies a UserInfo into both the Current* and edited fields, so edits match and the Apply
        /// rules see no change afterwards. In each chained assignment the right-hand Current*
        /// setter runs first. ExpirationTime copies CurrentExpirationTime after the MinValue
        /// mapping, so both end up equal.
        /// </summary>
        public void LoadUserInfo(UserInfo container)
        {
            Name = container.sClientName;
            CurrentExpirationTime = new DateTime?(container.ExpirationTime);
            ExpirationTime = CurrentExpirationTime;
            EMail = CurrentEmail = container.sEmail;
            IsEmailActivated = container.bActivatedEmail;
            FirstName = CurrentFirstName = container.sFirstName;
            LastName = CurrentLastName = container.sLastName;
            Phone = CurrentPhone = container.sPhone;
            // Here the Current* copy is set from the result of setting the edited field. Both end
            // up with the same container value.
            CurrentMustChangePasswordNextLogin = MustChangePasswordNextLogin = container.mustChangePasswordNextLogin;
            CurrentForceTwoFactorActivation = ForceTwoFactorActivation = container.doubleAuthentificationActivated;
            CurrentCanReceiveAssistanceRequest =
                CanReceiveAssistanceRequest = container.canReceiveAssistanceRequest;
            // Raised at the end because the Name setter's behaviour is not shown here, so bindings
            // refresh after all fields are loaded.
            OnPropertyChanged("Name");
        }

        /// <summary>
        /// Rebuilds Groups from server group records. Existing UserGroup nodes are found by ID and
        /// re-initialised, and missing ones are created under their folder. The user is then added
        /// to each group's Users list if it is not already there.
        /// </summary>
        public void AssignGroups(List<GroupInfo> groups)
        {
            UserGroup group;

            // Cleared before the owner lookup, so with no owner the user ends with no groups.
            Groups.Clear();
            var folder = this.GetOwner() as AdministratorDirectoryItem;
            if (folder == null) return;

            foreach (GroupInfo groupSrv in groups)
            {
                // Looks up an existing group node anywhere under the owner by the group ID from
                // the record.
                group = folder.FindByID<UserGroup>(groupSrv.iExIdGroup);
                if (group == null)
                {
                    // For an unknown group, the folder named by iExIdFolder must exist. Otherwise
                    // the manager shows an error and the loop stops, and Groups keeps only the
                    // groups added so far.
                    AdministratorDirectoryItem gp = folder.FindByID<AdministratorDirectoryItem>(groupSrv.iExIdFolder);
                    if (gp == null)
                    {
                        MainApplication.Manager.ShowErrorMessage(0);
                        return;
                    }
                    // The new group is created under that folder's GroupFolder and registered with
                    // AddGroup, so later lookups find it.
                    group = new UserGroup(groupSrv, gp.GroupFolder);
                    gp.AddGroup(group);
                }
                else
                {
                    group.Init(groupSrv);
                }

                Groups.Add(group);

                // The IndexOf test keeps the back-link unique when AssignGroups() runs repeatedly.
                if (group.Users.IndexOf(this) < 0)
                    group.Users.Add(this);
            }
        }
        /// <summary>
        /// Feeds the items into the picker dialog and marks it ready. Nothing happens when no
        /// dialog currently exists.
        /// </summary>
        public void PopulateGroupPicker(ObservableCollection<DirectoryItem> children)
        {
            if (groupPickerDialog == null)
                return;

            groupPickerDialog.ItemsSource = children;
            groupPickerDialog.IsReady = true;
        }

        #region delete user processing

        /// <summary>
        /// Refuses deletion of the logged-in account, where an AccountID of 0 skips this check. It
        /// also does nothing silently without write rights. Otherwise it queues the confirmation on
        /// the dispatcher.
        /// </summary>
        private void OnDeleteUser(object parameter)
        {
            if (MainApplication.Manager.AccountID != 0 && MainApplication.Manager.AccountID == ID)
            {
                MainApplication.ActiveWindow.ShowInfoBox("You cannot delete your own account!");
                return;
            }

            if (!IsAdministratorWriteUsers)
            {
                return;
            }

            // Queued with BeginInvoke, so the confirmation box appears after the current command
            // handler returns.
            DispatcherHelper.GetDispatcher().BeginInvoke(new Action(Delete), new object[0] { });
        }

        /// <summary>
        /// Sends DeleteUser for this ID only when the confirmation box returns true.
        /// </summary>
        private void Delete()
        {
            if (MainApplication.ActiveWindow.ShowConfirmBox("Delete user?", "Confirm removal...", MessageBoxImage.Question))
            {
                DashboardViewModel manager = MainApplication.Manager;
                manager.DeleteUser(ID);
            }
        }

        #endregion
        #region present/domain preview

        /// <summary>
        /// Command entry point that queues the parameterless overload on the dispatcher.
        /// </summary>
        private void OnPreviewDomain(object parameter)
        {
            var dispatcher = DispatcherHelper.GetDispatcher();
            dispatcher.BeginInvoke(new Action(OnPreviewDomain), new object[0]);
        }
        /// <summary>
        /// Creates the picker dialog, requests the domain assignments for this user, and shows the
        /// dialog. If the user picks an item, the matching node is found under this node's owner,
        /// the tree is refreshed, and that node is expanded and selected.
        /// </summary>
        private void OnPreviewDomain()
        {
            bool? dialogResult = true;

            // The field must be set before the request and ShowDialog(), so PopulateGroupPicker()
            // has a dialog to fill.
            groupPickerDialog = new GroupPickerDialog();
            // Requests the assignments by this user's ID. The dialog gets its items only through
            // PopulateGroupPicker().
            MainApplication.Manager.ServerProtocol.GetAssignmentForDomain(ID);

            groupPickerDialog.Title = string.Format("Domains and Presents administrated by maUser '{0}'", Name);

            groupPickerDialog.ShowDialog();
            dialogResult = groupPickerDialog.FinalResult;

            // Acts only on an explicit true result with a selection. Cancel or an empty selection
            // goes straight to clearing the dialog.
            if (dialogResult == true && groupPickerDialog.SelectedItem != null)
            {
                DirectoryItem selectedObject = groupPickerDialog.SelectedItem;
                /// get selected object
                var ownerItem = GetOwner() as DirectoryItem;
                if (ownerItem == null)
                    return;

                // The picked item is mapped to the live tree node of the same type and ID. The
                // first matching type test wins, and picking a FolderNode ends the method.
                DirectoryItem model = null;
                if (selectedObject is FolderNode)
                    return; // folder;
                else if (selectedObject is AdministratorDirectoryItem)
                    model = ownerItem.FindByID<AdministratorDirectoryItem>(selectedObject.ID);
                else if (selectedObject is AccountNode)
                    model = ownerItem.FindByID<AccountNode>(selectedObject.ID);
                else if (selectedObject is UserNode)
                    model = ownerItem.FindByID<UserNode>(selectedObject.ID);
                else if (selectedObject is UserGroup)
                    model = ownerItem.FindByID<UserGroup>(selectedObject.ID);
                else if (selectedObject is RoleNode)
                    model = ownerItem.FindByID<RoleNode>(selectedObject.ID);

                // Reports an error when no node of that type and ID exists under the owner.
                if (model == null)
                {
                    MainApplication.ActiveWindow.ShowErrorBox("Domain to present is not found in existing list!", MessageBoxImage.Asterisk);
                }
                else
                {
                    // Select needed domain
                    MainApplication.ActiveWindow.MainPageModel.RefreshTree();
                    // Set after RefreshTree(), so the expand and select are applied to the node
                    // once the tree has been refreshed.
                    model.IsExpanded = true;
                    model.IsSelected = true;
                }
            }
            // Clearing the field makes PopulateGroupPicker() ignore any later calls.
            groupPickerDialog = null;
        }

        #endregion

        /// <summary>
        /// Delegates straight to UpdateExpirationTime(), which validates and sends the whole edit
        /// request.
        /// </summary>
        private void OnEditUserCommand(object parameter)
        {
            UpdateExpirationTime();
        }
    }
}

/*
 * Models one user account as a node in the managed tree. It keeps each editable field twice: a
 * Current value holding what LoadUser last received, and a working value bound to the edit form.
 * EditUserApplyEnable compares the pairs to decide whether Apply is allowed. EditUserApply sends
 * every working value, each with a changed flag, in one request, and ResetChanges copies the
 * Current values back. LoadGroups links the user and its groups in both directions.
 * ShowPreviewDomainDialog opens a modal preview, and SetItemsSource fills it only while that
 * dialog is held in m_wndPreview.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using FirstFloor.ModernUI.Windows.Navigation;
using FirstFloor.ModernUI.Presentation;
using System.Windows.Controls;
using FirstFloor.ModernUI.Windows.Controls;
using System.ServiceProcess;

namespace App
{
    internal sealed class UserNode : ManagedItemBase
    {
        /// <summary>
        /// Non-null only while ShowPreviewDomainDialog holds the preview dialog; SetItemsSource
        /// does nothing when this is null.
        /// </summary>
        SelectionDialog2 m_wndPreview;
        bool m_IsReference;
        /// <summary>
        /// Filled by LoadGroups, which clears it first, so it reflects only the last membership
        /// list passed in.
        /// </summary>
        ObservableCollection<UserGroupNode> m_Groups;
        /// <summary>
        /// The fields come in pairs: m_Current* or m_current* holds the loaded value and m_b* or
        /// the plain m_* holds the edited value; EditUserApply turns each difference into a changed
        /// flag.
        /// </summary>
        bool m_CurrentMustChangePasswordNextLogin;
        bool m_bMustChangePasswordNextLogin;
        /// <summary>
        /// A public field, so assigning it directly skips the change notifications and the
        /// DateTime.MinValue-to-null step that the CurrentExpirationTime setter performs.
        /// </summary>
        public DateTime? CurrentExpiration;
        DateTime? m_bindingExpirationTime;
        bool m_IsEmailActivated;
        string m_CurrentFirstName;
        string m_FirstName;
        string m_CurrentLastName;
        string m_LastName;
        string m_Phone;
        bool m_CurrentForceTwoFactorActivation;
        bool m_bForceTwoFactorActivation;
        bool m_currentCanReceiveAssistanceRequest;
        bool m_bCanReceiveAssistanceRequest;
        /// <summary>
        /// These start as empty strings so the string comparisons in EditUserApplyEnable have
        /// values before LoadUser runs; LoadUser then replaces the email and phone pairs with the
        /// loaded data.
        /// </summary>
        string m_Password = string.Empty;
        string m_ConfirmPassword = string.Empty;
        string m_CurrentEmail = string.Empty;
        string m_EMail = string.Empty;
        string m_CurrentPhone = string.Empty;

        /// <summary>
        /// Constructor
        /// </summary>
        public UserNode(UserData uiSerializableInfoElement, UsersContainerNode parent)
            : base(uiSerializableInfoElement.m_ID, parent)
        {
            // Created before LoadUser; LoadUser does not touch memberships, which arrive later
            // through LoadGroups.
            m_Groups = new ObservableCollection<UserGroupNode>();
            // LoadUser sets each Current value and its working value to the same data, so a new
            // node starts with no pending edits and EditUserApplyEnable false unless a password is
            // typed.
            LoadUser(uiSerializableInfoElement);
        }

        /// <summary>
        /// Returns is the user logged in is an administrator.
        /// </summary>
        public bool IsAdministratorViewDomainOperationLogs
        {
			get{ return ControlCenterApp.Manager.IsAdministratorViewDomainOperationLogs; }
        }
        
        #region Commands

        ICommand m_DeleteCommand;
        public override ICommand DeleteCommand
        {
            get
            {
                // Built once and cached; CanExecute always returns true, so the permission and
                // self-delete checks run inside DeleteCommandExecute instead.
                if (m_DeleteCommand == null)
                    m_DeleteCommand = new RelayCommand(x => DeleteCommandExecute(x), x => true);
                return m_DeleteCommand;
            }
        }

        ICommand m_RenameCommand;
        public override ICommand RenameCommand
        {
            get
            {
                if (m_RenameCommand == null)
                    m_RenameCommand = new RelayCommand(x => RenameCommandExecute(x), x => true);
                return m_RenameCommand;
            }
        }

        ICommand m_PreviewDomainCommand;
        public ICommand PreviewDomainCommand
        {
            get
            {
                if (m_PreviewDomainCommand == null)
                    m_PreviewDomainCommand = new RelayCommand(x => AppEnvironment.GetDispatcher().BeginInvoke(new Action(() => { ShowPreviewDomainDialog(); })), x => true);
                return m_PreviewDomainCommand;
            }
        }
        
        /// <summary>
        /// Gets the "IsReference". Indicate that this Domain Element is a Reference from another Domain.
        /// </summary>
        public bool IsReference 
        { 
			get { return m_IsReference; }  
			set { m_IsReference = value;}
        }

        /// <summary>
        /// Returns the same instance each time, so bindings see the Clear and Add calls made by
        /// LoadGroups.
        /// </summary>
        public ObservableCollection<UserGroupNode> Groups
        {
            get { return m_Groups; }
        }

        ICommand m_EditUserCommand;
        public ICommand EditUserCommand
        {
            get
            {
                if (m_EditUserCommand == null)
                    m_EditUserCommand = new RelayCommand(x => EditUserApplyCommandExecute(x), x => true);
                return m_EditUserCommand;
            }
        }

        /// <summary>
        /// The command parameter is ignored; EditUserApply reads everything from the node's own
        /// properties.
        /// </summary>
        private void EditUserApplyCommandExecute(object parameter)
        {
            EditUserApply();
        }

        #endregion Commands

        #region Properties

        /// <summary>
        /// Gets and Sets the "Password".
        /// </summary>
        public string Password
        {
			get { return m_Password; }
            set
            {
                // The equality guard stops redundant notifications; EditUserApplyEnable is also
                // raised because it is computed from this value.
                if (m_Password == value)
                    return;

                m_Password = value;

                NotifyPropertyChanged("Password");
                NotifyPropertyChanged("EditUserApplyEnable");
            }
        }

        /// <summary>
        /// Gets and Sets the "Confirm Password".
        /// </summary>
        public string ConfirmPassword
        {
			get { return m_ConfirmPassword; }
            set
            {
                if (m_ConfirmPassword == value)
                    return;

                m_ConfirmPassword = value;

                NotifyPropertyChanged("ConfirmPassword");
                NotifyPropertyChanged("EditUserApplyEnable");
            }
        }

        /// <summary>
        /// Gets and Sets if the user must "change password" next log-in.
        /// </summary>
        public bool CurrentMustChangePasswordNextLogin
        {
            get { return m_CurrentMustChangePasswordNextLogin; }
            set
            {
                if (m_CurrentMustChangePasswordNextLogin == value)
                    return;

                m_CurrentMustChangePasswordNextLogin = value;

                NotifyPropertyChanged("CurrentMustChangePasswordNextLogin");
                NotifyPropertyChanged("EditUserApplyEnable");
            }
        }

        /// <summary>
        /// Gets and Sets if the user must "change password" next log-in.
        /// </summary>
        public bool MustChangePasswordNextLogin
        {
            get { return m_bMustChangePasswordNextLogin; }
            set
            {
                if (m_bMustChangePasswordNextLogin == value)
                    return;

                m_bMustChangePasswordNextLogin = value;

                NotifyPropertyChanged("MustChangePasswordNextLogin");
                NotifyPropertyChanged("EditUserApplyEnable");
            }
        }

        /// <summary>
        /// Gets and Sets "user expiration time".
        /// </summary>
        public DateTime? CurrentExpirationTime
        {
            get { return CurrentExpiration; }
            set
            {
                // Returns early when both are null, or when both have values that are equal; any
                // other combination falls through and updates the value.
                if ((CurrentExpiration.HasValue == value.HasValue) && (CurrentExpiration.HasValue ? CurrentExpiration.GetValueOrDefault() == value.GetValueOrDefault() : true))
                    return;

                // DateTime.MinValue is stored as null, so "no expiration" has one form; passing
                // MinValue while the value is already null still raises both notifications,
                // because the guard compares before this step.
                CurrentExpiration = (value.HasValue == false || value == DateTime.MinValue) ? null : value;

                NotifyPropertyChanged("CurrentExpirationTime");
                NotifyPropertyChanged("EditUserApplyEnable");
            }
        }

        /// <summary>
        /// Gets and Sets "user expiration time".
        /// </summary>
        public DateTime? ExpirationTime
        {
            get { return m_bindingExpirationTime; }
            set
            {
                // Same guard and MinValue-to-null step as CurrentExpirationTime, applied to the
                // edited value.
                if ((m_bindingExpirationTime.HasValue == value.HasValue) && (m_bindingExpirationTime.HasValue ? m_bindingExpirationTime.GetValueOrDefault() == value.GetValueOrDefault() : true))
                    return;

                m_bindingExpirationTime = (value.HasValue == false || value == DateTime.MinValue) ? null : value;

                NotifyPropertyChanged("ExpirationTime");
                NotifyPropertyChanged("EditUserApplyEnable");
            }
        }

        /// <summary>
        /// Gets the "Current Email". The user persistent Email.
        /// </summary>
        public string CurrentEmail
        {
			get { return m_CurrentEmail; }
            set
            {
                if (m_CurrentEmail == value)
                    return;

                m_CurrentEmail = value;

                NotifyPropertyChanged("CurrentEmail");
                NotifyPropertyChanged("EditUserApplyEnable");
                // IsEmailChanged compares EMail with CurrentEmail, so it must be refreshed when
                // either side changes.
                NotifyPropertyChanged("IsEmailChanged");
            }
        }

        /// <summary>
        /// Gets and Sets the "Email". The user Email to be used in current appliaction.
        /// </summary>
        public string EMail
        {
            get { return m_EMail; }
            set
            {
                if (m_EMail == value)
                    return;

                m_EMail = value;

                NotifyPropertyChanged("EMail");
                // IsValidEmailAddress is computed from EMail, so each edit triggers revalidation
                // in the bound view.
                NotifyPropertyChanged("IsValidEmailAddress");
                NotifyPropertyChanged("EditUserApplyEnable");
                NotifyPropertyChanged("IsEmailChanged");
            }
        }

        public bool IsEmailChanged
        {
            // Uses ordinal string equality, so null and the empty string count as different
            // values.
            get { return EMail != CurrentEmail; }
        }

        public bool IsEmailActivated
        {
            get { return m_IsEmailActivated; }
            set
            {
                if (m_IsEmailActivated == value)
                    return;

                m_IsEmailActivated = value;

                NotifyPropertyChanged("IsEmailActivated");
            }
        }

        /// <summary>
        /// Gets the "Current FirstName". The user persistent FirstName
        /// </summary>
        public string CurrentFirstName
        {
			get { return m_CurrentFirstName; }  
			set
            {
                if (m_CurrentFirstName == value)
					return;

                m_CurrentFirstName = value;

                NotifyPropertyChanged("CurrentFirstName");
                // UserDisplayName reads only the Current names, so edits to FirstName do not
                // change the display name until the Current value is updated.
                NotifyPropertyChanged("UserDisplayName");
				NotifyPropertyChanged("EditUserApplyEnable");
            }
        }

        /// <summary>
        /// Gets the "FirstName". The user FirstName to be used in current appliaction.
        /// </summary>
        public string FirstName
        {
			get { return m_FirstName; }  
			set
            {
                if (m_FirstName == value)
					return;

                m_FirstName = value;

                NotifyPropertyChanged("FirstName");
				NotifyPropertyChanged("EditUserApplyEnable");
            }
        }

        /// <summary>
        /// Gets the "Current LastName". The user persistent LastName
        /// </summary>
        public string CurrentLastName
        {
			get { return m_CurrentLastName; }  
			set
            {
                if (m_CurrentLastName == value)
					return;

                m_CurrentLastName = value;

                NotifyPropertyChanged("CurrentLastName");
                NotifyPropertyChanged("UserDisplayName");
				NotifyPropertyChanged("EditUserApplyEnable");
            }
        }

        /// <summary>
        /// Gets and Sets the "LastName". The user LastName to be used in current appliaction.
        /// </summary>
        public string LastName
        {
			get { return m_LastName; }  
			set
            {
                if (m_LastName == value)
					return;

                m_LastName = value;

                NotifyPropertyChanged("LastName");
				NotifyPropertyChanged("EditUserApplyEnable");
            }
        }

        /// <summary>
        /// Gets the "User Dispaly Name".
        /// </summary>
        public string UserDisplayName
        {
            get
            {
                // If either name is non-blank, both are joined with a space; for example, first
                // name "A" and a null last name give "A " with a trailing space. If both are
                // blank, Name is returned.
                if (!String.IsNullOrWhiteSpace(CurrentFirstName) || !String.IsNullOrWhiteSpace(CurrentLastName))
                    return CurrentFirstName + " " + CurrentLastName;

                return Name;
            }
        }

        /// <summary>
        /// Gets the "Current Phone". The user persistent Phone number
        /// </summary>
        public string CurrentPhone
        {
			get { return m_CurrentPhone; }  
			set
            {
                if (m_CurrentPhone == value)
					return;

                m_CurrentPhone = value;

                NotifyPropertyChanged("CurrentPhone");
				NotifyPropertyChanged("EditUserApplyEnable");
            }
        }

        /// <summary>
        /// Gets and Sets the "Phone". The user Phone number to be used in current appliaction.
        /// </summary>
        public string Phone
        {
			get { return m_Phone; }  
			set
            {
                if (m_Phone == value)
					return;

                m_Phone = value;

                NotifyPropertyChanged("Phone");
				NotifyPropertyChanged("EditUserApplyEnable");
            }
        }

        public bool CurrentForceTwoFactorActivation
        {
            get { return m_CurrentForceTwoFactorActivation; }
            set
            {
                if (m_CurrentForceTwoFactorActivation == value)
                    return;

                m_CurrentForceTwoFactorActivation = value;

                NotifyPropertyChanged("CurrentForceTwoFactorActivation");
                NotifyPropertyChanged("EditUserApplyEnable");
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

                NotifyPropertyChanged("ForceTwoFactorActivation");
                NotifyPropertyChanged("EditUserApplyEnable");
            }
        }

        /// <summary>
        /// Gets and Sets if user can receive assistance requests.
        /// </summary>
        public bool CurrentCanReceiveAssistanceRequest
        {
            get { return m_currentCanReceiveAssistanceRequest; }
            set
            {
                if (m_currentCanReceiveAssistanceRequest == value)
                    return;

                m_currentCanReceiveAssistanceRequest = value;

                NotifyPropertyChanged("CurrentCanReceiveAssistanceRequest");
                NotifyPropertyChanged("EditUserApplyEnable");
            }
        }

        /// <summary>
        /// Gets and Sets if user can receive assistance requests.
        /// </summary>
        public bool CanReceiveAssistanceRequest
        {
            get { return m_bCanReceiveAssistanceRequest; }
            set
            {
                if (m_bCanReceiveAssistanceRequest == value)
                    return;

                m_bCanReceiveAssistanceRequest = value;

                NotifyPropertyChanged("CanReceiveAssistanceRequest");
                NotifyPropertyChanged("EditUserApplyEnable");
            }
        }

        public bool IsValidEmailAddress
        {
            // Recomputed on every read; the EMail setter raises its notification.
            get { return InputValidators.IsValidEmail(EMail); }
        }

        public bool EditUserApplyEnable
        {
            get
            {
                // The password pair is acceptable when both fields are empty, or when
                // InputValidators.PasswordsMatch accepts them.
                bool bValidConfirmPassword = ((String.IsNullOrEmpty(Password) && String.IsNullOrEmpty(ConfirmPassword)) || InputValidators.PasswordsMatch(Password, ConfirmPassword)) ? true : false;
                // An unchanged email passes even if it would fail validation, so loaded addresses
                // never block Apply.
                bool bValidEmailAddress = EMail == CurrentEmail || InputValidators.IsValidEmail(EMail);

                bool bValidPasswordExpiration = false;

                // The third flag is true when a password is typed, or when ConfirmPassword is
                // non-empty, or when the email changed. Otherwise it is true only if some other
                // field differs from its Current value. For example, with no passwords and every
                // field equal to Current, it stays false and Apply is disabled; changing Phone
                // alone makes it true.
                if (String.IsNullOrEmpty(Password) == false)
                {
                    bValidPasswordExpiration = true;
                }
                else
                    if ((String.IsNullOrEmpty(ConfirmPassword) == true) && (EMail == CurrentEmail))
                {
                    // Nullable inequality is true when exactly one side is null, or when both have
                    // different values.
                    bool expirationChanged = (ExpirationTime != CurrentExpirationTime);

                    if ((expirationChanged == true) ||
                        (FirstName != CurrentFirstName) || (LastName != CurrentLastName) ||
                        (Phone != CurrentPhone) || (MustChangePasswordNextLogin != CurrentMustChangePasswordNextLogin) ||
                        (ForceTwoFactorActivation != CurrentForceTwoFactorActivation) ||
                        (CanReceiveAssistanceRequest != CurrentCanReceiveAssistanceRequest)
                        )
                        bValidPasswordExpiration = true;
                }
                else
                    bValidPasswordExpiration = true;

                // All three checks must pass; an invalid new email or a mismatched password
                // disables Apply even when other fields changed.
                return (bValidConfirmPassword && bValidEmailAddress && bValidPasswordExpiration);
            }
        }
        
        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Each setter ignores equal values, so only the fields that actually differ raise
        /// notifications. Password, ConfirmPassword and IsEmailActivated are left as they are.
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
        
        #endregion Public Methods

        #region Public Overrides

        /// <summary>
        /// The Name notification is raised before the permission check, so it fires even when the
        /// caller has no write rights. The user is then unregistered and removed from the
        /// previously approved IDs, in that order.
        /// </summary>
        public override void DeleteFromManager()
        {
            NotifyPropertyChanged("Name");

            if (IsAdministratorWriteUsers == false)
                return;

            ControlCenterApp.Manager.UnregisterUser(ID);
            ControlCenterApp.Manager.RemoveUserIDFromPreviousApprovedUserIDs(ID);
        }

        public bool IsAdministratorWriteUsers
        {
            get
            {
                // A node with no folder above it reports no write rights, which blocks delete and
                // rename.
                if (ParentFolder == null)
                    return false;

                return ParentFolder.IsAdministratorWriteUsers;
            }
        }
        
        public UsersFolderNode ParentFolder
        {
            get
            {
                // Only a UsersContainerNode parent leads to a folder; any other parent type gives
                // null.
                if (Parent is UsersContainerNode)
                    return (Parent as UsersContainerNode).ParentFolder;

                return null;
            }
        }

        public string ImagePath
        {
            get
            {
                // The icon reflects write permission, so it follows whatever ParentFolder reports
                // at the time of the read.
                if (IsAdministratorWriteUsers == true)
                    return Properties.Resources.UserRemoteImageUri;
                else
                    return Properties.Resources.UserImageUri;
            }
        }
        
        #endregion Public Overrides
        
        #region Private Methods 

        /// <summary>
        /// Each Current value is set first, then copied into its working value. The expiration is
        /// wrapped in a nullable that always has a value, and the setters turn DateTime.MinValue
        /// into null. The chained assignments give both sides the same value. Password and
        /// ConfirmPassword are not touched, so typed passwords survive a reload.
        /// </summary>
        public void LoadUser(UserData uiSerializableInfoElement)
        {
            Name = uiSerializableInfoElement.m_UserName;
            CurrentExpirationTime = new DateTime? (uiSerializableInfoElement.m_ExpirationTime);
            ExpirationTime = CurrentExpirationTime;
            EMail = CurrentEmail = uiSerializableInfoElement.m_EMail;
            IsEmailActivated = uiSerializableInfoElement.m_IsEmailActivated;
            FirstName = CurrentFirstName = uiSerializableInfoElement.m_FirstName;
            LastName = CurrentLastName = uiSerializableInfoElement.m_LastName;
            Phone = CurrentPhone = uiSerializableInfoElement.m_Phone;
            CurrentMustChangePasswordNextLogin = MustChangePasswordNextLogin = uiSerializableInfoElement.m_MustChangePasswordNextLogin;
            CurrentForceTwoFactorActivation = ForceTwoFactorActivation = uiSerializableInfoElement.m_ForceTwoFactorActivation;
            CurrentCanReceiveAssistanceRequest = CanReceiveAssistanceRequest = uiSerializableInfoElement.m_CanReceiveAssistanceRequest;

            // Raised explicitly after all fields are set, so views that depend on Name refresh
            // once the node is fully loaded.
            NotifyPropertyChanged("Name");
        }

        /// <summary>
        /// Groups is cleared first, so it stays empty when no UsersFolderNode root is found. Each
        /// link is matched by GroupID under the root. An existing group is refreshed from the link;
        /// a missing one is created under the folder named by ParentID.
        /// </summary>
        public void LoadGroups(List<MembershipLink> uiSerializableMirrorInfoElementList)
        {
            MembershipLink uiSerializableMirrorInfoElement;
            UsersFolderNode parent;

            Groups.Clear();

            parent = GetRootElement() as UsersFolderNode;

            if (parent == null)
                return;

            UserGroupNode userGroup;
            UsersFolderNode groupParent;
            foreach (MembershipLink mirInfoEl in uiSerializableMirrorInfoElementList)
            {
                uiSerializableMirrorInfoElement = mirInfoEl;
                // Lookup is by ID under the root only, so a group elsewhere is treated as missing
                // and recreated.
                userGroup = parent.FindById<UserGroupNode>(uiSerializableMirrorInfoElement.GroupID);

                if (userGroup == null)
                {
                    groupParent = parent.FindById<UsersFolderNode>(uiSerializableMirrorInfoElement.ParentID);

                    // If the folder is missing, processing stops: the manager is told the tree is
                    // outdated, and the groups added so far stay in Groups while the remaining
                    // links are skipped.
                    if (groupParent == null)
                    {
                        ControlCenterApp.Manager.NotifyDomainOutdated(0);
                        return;
                    }

                    userGroup = new UserGroupNode(mirInfoEl, groupParent.ManagerParams);
                    groupParent.AddChild(userGroup);
                }
                else
                    userGroup.InitializeFrom(uiSerializableMirrorInfoElement);

                // Added without a duplicate check, so a GroupID repeated in the input appears
                // twice in Groups; the back-link below is added only once.
                Groups.Add(userGroup);

                // The IndexOf check keeps this user from being listed twice in the group's Users.
                if (userGroup.Users.IndexOf(this) < 0)
                    userGroup.Users.Add(this);
            }
        }

        /// <summary>
        /// Fills the open preview and marks it ready; calls made while no preview is held are
        /// ignored.
        /// </summary>
        public void SetItemsSource(ObservableCollection<ManagedItemBase> groupsList)
        {
            if (m_wndPreview == null)
                return;

            m_wndPreview.ItemsSource = groupsList;
            m_wndPreview.IsReady = true;
        }

        void DeleteCommandExecute(object parameter)
        {
            // A zero AccountID skips this check. Otherwise deleting the logged-in account is
            // refused with a warning, before the permission check runs.
            if (ControlCenterApp.Manager.AccountID != 0)
                if (ID == ControlCenterApp.Manager.AccountID)
                {
                    MessageBoxes.ShowWarning(Properties.Resources.SentenceCannotDeleteCurrentUser);
                    return;
                }
            
            if (IsAdministratorWriteUsers == false)
                return;

            // The confirmation prompt is queued on the dispatcher, so this method returns before
            // the user answers.
            AppEnvironment.GetDispatcher().BeginInvoke(new Action(() => { DeleteCommandExecuteCB(); }));
            
        }

        private void DeleteCommandExecuteCB()
        {
            // The delete request is sent only after confirmation; nothing is removed locally here.
            if (MessageBoxes.Confirm(Properties.Resources.SentenceDeleteUser, Properties.Resources.SentenceRevokeUserConfirmation, MessageBoxImage.Question))
            {
                ControlCenterApp.Manager.DeleteUser(ID);
            }
        }

        void RenameCommandExecute(object parameter)
        {
            if (IsAdministratorWriteUsers == false)
                return;

            // The rename request is sent only when the prompt result reports IsEnabled; otherwise
            // the prompt is treated as abandoned.
            FlagLabel groupNameData = InputDialogs.PromptText(Name, 90);
            if (groupNameData.IsEnabled() == true)
                ControlCenterApp.Manager.RenameUser(ID, groupNameData.GetLabel());
        }

        private void ShowPreviewDomainDialog()
        {
            // FinalResult must equal true for the selection to be used.
            bool bDialogResult = true;

            // Assigned before the snapshot request is sent, so a response can reach the dialog
            // through SetItemsSource while it is open.
            m_wndPreview = new SelectionDialog2();

            ControlCenterApp.Manager.ServerProtocol.SendRequestSnapshotUntrimmedUserTree(ID);

            m_wndPreview.Title = String.Format(Properties.Resources.SentenceDataBasePreviewDialog, Name);
            // Blocks until the dialog closes; the code below runs afterwards.
            m_wndPreview.ShowDialog();

            // The selected item comes from the preview snapshot, not from the live tree, so it is
            // mapped back by ID and by exact type.
            if (m_wndPreview.FinalResult == bDialogResult && m_wndPreview.SelectedItem != null)
            {
                ManagedItemBase selectedItem = m_wndPreview.SelectedItem;
                ManagedItemBase rootDomainItem = GetRootElement() as ManagedItemBase;

                if (rootDomainItem == null)
                    return;

                ManagedItemBase targetItem = null;

                // Container nodes are ignored. Types not listed here leave targetItem null, which
                // shows the not-found message.
                if (selectedItem is UsersContainerNode)
                    return;
                else if (selectedItem is UsersFolderNode)
                    targetItem = rootDomainItem.FindById<UsersFolderNode>(selectedItem.ID);
                else if (selectedItem is DeviceGroupNode)
                    targetItem = rootDomainItem.FindById<DeviceGroupNode>(selectedItem.ID);
                else if (selectedItem is UserNode)
                    targetItem = rootDomainItem.FindById<UserNode>(selectedItem.ID);
                else if (selectedItem is UserGroupNode)
                    targetItem = rootDomainItem.FindById<UserGroupNode>(selectedItem.ID);
                else if (selectedItem is DeviceNode)
                    targetItem = rootDomainItem.FindById<DeviceNode>(selectedItem.ID);
                
                if (targetItem == null)
                    MessageBoxes.ShowMessage(Properties.Resources.SentenceNoTreeElementInCurrentDomainGroup, MessageBoxImage.Information);
                else
                {
                    // The explorer panel is activated before the item is expanded and selected, so
                    // the selection lands in a visible tree.
                    ControlCenterApp.ActiveMainView.ExplorerPanel.Activate();

                    targetItem.IsExpanded = true;
                    targetItem.IsSelected = true;
                }
            }

            m_wndPreview = null;
        }

        /// <summary>
        /// A new password is used only when both password fields are non-empty and PasswordsMatch
        /// accepts them. A password with an empty confirmation is simply not sent, without an
        /// error, while a mismatch shows an error and sends nothing.
        /// </summary>
        private void EditUserApply()
        {
            // First check if we need to change the password.
            string newAccountPassword = null;
            if (String.IsNullOrEmpty(Password) == false)
                if (String.IsNullOrEmpty(ConfirmPassword) == false)
                {
                    if (InputValidators.PasswordsMatch(Password, ConfirmPassword) == false)
                    {
                        MessageBoxes.ShowMessage(Properties.Resources.SentenceConfirmPasswordMismatch, MessageBoxImage.Error);
                        return;
                    }
                    else
                        newAccountPassword = Password;
                }

            System.DateTime expirationTime = System.DateTime.MinValue;
            bool bExpirationTimeChanged = false;
            // When the expiration differs, a null value is sent as DateTime.MinValue. For example,
            // clearing an existing expiration sends MinValue with the changed flag set.
            if ((ExpirationTime != CurrentExpirationTime) || ((CurrentExpirationTime != null) && (ExpirationTime != CurrentExpirationTime)))
            {
                expirationTime = (ExpirationTime.HasValue == false || ExpirationTime == DateTime.MinValue) ? System.DateTime.MinValue : (System.DateTime)ExpirationTime;
                bExpirationTimeChanged = true;
            }


            // The email is validated only when it differs from CurrentEmail, in line with
            // EditUserApplyEnable.
            if (EMail != CurrentEmail)
            {
                if (InputValidators.IsValidEmail(EMail) == false)
                {
                    MessageBoxes.ShowMessage(Properties.Resources.SentenceInvalidEmailAddress, MessageBoxImage.Error);
                    return;
                }
            }
            // Every field is sent with its value, even when unchanged; the changed flags tell the
            // receiver which values to apply. The user name is always marked as unchanged here.
            UserUpdateRequest p = default(UserUpdateRequest);
            p.m_iID = ID;
            p.m_bUserNameChanged = false;
            p.m_UserName = Name;
            p.m_bPasswordChanged = newAccountPassword != null;
            p.m_password = newAccountPassword;
            p.m_bExpirationTimeChanged = bExpirationTimeChanged;
            p.m_expirationTime = expirationTime;
            p.m_bEMailChanged = (EMail != CurrentEmail);
            p.m_EMail = EMail;
            p.m_bFirstNameChanged = (FirstName != CurrentFirstName);
            p.m_FirstName = FirstName;
            p.m_bLastNameChanged = (LastName != CurrentLastName);
            p.m_LastName = LastName;
            p.m_bPhoneChanged = (Phone != CurrentPhone);
            p.m_Phone = Phone;
            p.m_bMustChangePasswordNextLogin = MustChangePasswordNextLogin;
            p.m_bMustChangePasswordNextLoginChanged = (MustChangePasswordNextLogin != CurrentMustChangePasswordNextLogin);
            p.m_bForceTwoFactorActivationChanged = ForceTwoFactorActivation != CurrentForceTwoFactorActivation;
            p.m_bForceTwoFactorActivation = ForceTwoFactorActivation;
            p.m_bCanReceiveAssistanceRequestChanged = CanReceiveAssistanceRequest != CurrentCanReceiveAssistanceRequest;
            p.m_bCanReceiveAssistanceRequest = CanReceiveAssistanceRequest;

            // No Current values and no password fields are updated here, so the form keeps showing
            // pending changes until LoadUser runs again.
            ControlCenterApp.Manager.SendRequest(MessageType.SetUserAccountProperties, p);
        }
        #endregion Private Methods
    }
}

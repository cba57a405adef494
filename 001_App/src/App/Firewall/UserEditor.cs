/*
 * Holds the editable state of one user account shown in a tree of clipboard items and sends the
 * edits to the server. Each editable field has a Current* copy that LoadFrom fills from a
 * UserInfo, and an edited copy that bindings change. Every setter raises change notifications,
 * including EditUserApplyEnable, so the apply button's state is recomputed from the two copies.
 * EditUserExecute compares each pair, builds a LoginRequest with per-field change flags and sends
 * it through MainApplication.Manager. Other commands delete, rename or open a modal
 * GroupPickerWindow, and SetGroups links the user to DeviceLeaf groups found in the tree.
 */
using System;
using System.Collections.Generic;
using System.ServiceProcess;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
namespace App.Firewall
{
    sealed class UserEditor : ClipboardItem
    {
        /// <summary>
        /// Command fields stay null until their property getter first runs; after that they hold
        /// one RelayCommand that every later read returns.
        /// </summary>
        private RelayCommand _DeleteCommand;
        private RelayCommand _RenameCommand;
        /// <summary>
        /// Created by EditUserDevicesExecute and set back to null at that method's last step;
        /// SetItemsSource does nothing while it is null.
        /// </summary>
        private GroupPickerWindow IssueResetDeviceIDView;
        private RelayCommand _PreviewDomainCommand;
        private bool _IsReference;
        private RelayCommand _EditUserCommand;
        /// <summary>
        /// Both password fields start empty, which EditUserApplyEnable and EditUserExecute read as
        /// "no password change".
        /// </summary>
        private string _Password = string.Empty;
        private string _ConfirmPassword = string.Empty;
        /// <summary>
        /// Each Current* field holds the value last loaded by LoadFrom, and its partner without the
        /// prefix holds the edited value; a difference between the two marks that field as changed.
        /// </summary>
        private bool _CurrentMustChangePasswordNextLogin;
        private bool _MustChangePasswordNextLogin;
        /// <summary>
        /// Backing store of CurrentExpirationTime; writing this public field directly skips the
        /// default-date-to-null conversion and the change notifications.
        /// </summary>
        public DateTime? CurrentExpirationValue;
        private DateTime? _ExpirationTime;
        private string _CurrentEmail = string.Empty;
        private string _EMail = string.Empty;
        private bool _IsEmailActivated;
        private string _CurrentFirstName;
        private string _FirstName;
        private string _CurrentLastName;
        private string _LastName;
        private string _CurrentPhone = string.Empty;
        private string _Phone;
        private bool _CurrentForceTwoFactorActivation;
        private bool _ForceTwoFactorActivation;
        private bool _CurrentCanReceiveAssistanceRequest;
        private bool _CanReceiveAssistanceRequest;

        public UserEditor(UserInfo by, DeviceNode GroupModel) :
        base(by.FolderData,GroupModel)
        {
            // Groups must exist before SetGroups runs, because SetGroups clears it and adds to it.
            Groups = new ObservableCollection<DeviceLeaf>();

            // LoadFrom sets the edited and Current* copies to the same values, so a freshly built
            // editor shows no pending changes.
            LoadFrom(by);
        }
        public bool IsAdministratorViewDomainOperationLogs
        {
            get {
                
                return MainApplication.Manager.IsAdministratorViewDomainOperationLogs;
            }
        }
        /// <summary>
        /// The can-execute predicate is always true; the self-deletion and permission checks run
        /// inside DeleteUserExecute.
        /// </summary>
        public override ICommand DeleteCommand
        {
            get
            {
                if (_DeleteCommand == null)
                {
                    _DeleteCommand = new RelayCommand((arg) => DeleteUserExecute(arg),
                        o => true);
                }
                return _DeleteCommand;
            }
        }
        public override ICommand RenameCommand
        {
            get
            {
                if (_RenameCommand == null)
                {
                    _RenameCommand = new RelayCommand((arg) => RenameExecute(arg),
                        o => true);
                }
                return _RenameCommand;
            }
        }

        /// <summary>
        /// EditUserDevicesExecute is posted with BeginInvoke, so the modal dialog opens after the
        /// command handler has returned rather than inside it.
        /// </summary>
        public ICommand PreviewDomainCommand
        {
            get
            {
                if (_PreviewDomainCommand == null)
                {
                    _PreviewDomainCommand = new RelayCommand((arg) =>
                    {
                        Dispatcher2.GetDispatcher().BeginInvoke(new Action(EditUserDevicesExecute));
                    }, i => true);
                }
                return _PreviewDomainCommand;
            }
        }
        public bool IsReference
        {
            get { return _IsReference; }
            set { _IsReference = value; }
        }
        public ObservableCollection<DeviceLeaf> Groups { get; private set; }
        public ICommand EditUserCommand
        {
            get
            {
                if (_EditUserCommand == null)
                {
                    _EditUserCommand = new RelayCommand((arg) => EditUserExecute(),
                        o => true);
                }
                return _EditUserCommand;
            }
        }
        /// <summary>
        /// Password is sent only when both Password and ConfirmPassword are non-empty and
        /// PasswordsMatch accepts them. If ConfirmPassword is empty, the local Password stays null
        /// and ChangePassword goes out as false. A mismatch shows a message and sends nothing.
        /// </summary>
        void EditUserExecute()
        {
            string Password = null;
            // MinValue is the fallback value: it goes out when the expiration is unchanged, and
            // also when the edited expiration was cleared to null, with ChangeExpirationTime set
            // to true.
            DateTime ExpTime = DateTime.MinValue;
            if (!string.IsNullOrEmpty(this.Password))
            {
                if (!string.IsNullOrEmpty(ConfirmPassword))
                {
                    if (!PasswordValidator.PasswordsMatch(this.Password, ConfirmPassword))
                    {
                        MainApplication.MainWindow.ShowMessage("password execute", MessageBoxImage.Hand);
                        return;
                    }
                    Password = this.Password;
                }
            }
            bool bChangeExpirationTime = false;
            // Nullable comparison: two nulls are equal, and null against a date counts as a
            // change.
            if(ExpirationTime!=CurrentExpirationTime)
            {
                ExpTime = ExpirationTime ?? DateTime.MinValue;
                bChangeExpirationTime = true;
            }
            // The address is validated only when it differs from the loaded one, so an unchanged
            // stored address is never rejected here.
            if(EMail!=CurrentEmail)
            {
                if(IsValidEmailAddress==false)
                {
                    MainApplication.MainWindow.ShowMessage("Invalid email address", MessageBoxImage.Hand);
                    return;
                }
            }
            // Each Change* flag compares an edited value with its Current* copy, so the request
            // marks which fields to apply. All values are sent either way, and UserName is always
            // the unchanged Name.
            LoginRequest um = new LoginRequest
            {
                UserId = ID,
                IsCreate = false,
                UserName = Name,
                ChangePassword = Password != null,
                Password = Password,
                ChangeExpirationTime = bChangeExpirationTime,
                ExpirationTime = ExpTime,
                ChangeEmail = EMail != CurrentEmail,
                Email = EMail,
                ChangeFirstName = FirstName != CurrentFirstName,
                FirstName = FirstName,
                ChangeLastName = LastName != CurrentLastName,
                LastName = LastName,
                ChangePhone = Phone != CurrentPhone,
                Phone = Phone,
                ChangeMustChangePassword = MustChangePasswordNextLogin !=CurrentMustChangePasswordNextLogin,
                MustChangePassword = MustChangePasswordNextLogin,
                ChangeForceTwoFactor = ForceTwoFactorActivation != CurrentForceTwoFactorActivation,
                ForceTwoFactor = ForceTwoFactorActivation,
                ChangeCanReceiveAssistance = CanReceiveAssistanceRequest != CurrentCanReceiveAssistanceRequest,
                CanReceiveAssistance = CanReceiveAssistanceRequest
            };
            // Current* values are not updated here; they keep the loaded values until LoadFrom
            // runs again, so EditUserApplyEnable stays true after sending.
            MainApplication.Manager.SendRequest(
                MessageKind.UpdateUser, um);
        }
        /// <summary>
        /// Password and ConfirmPassword both notify EditUserApplyEnable, because that property
        /// compares the two.
        /// </summary>
        public string Password
        {
            get
            {
                return _Password;
            }
            set
            {
                if (_Password != value)
                {
                    _Password = value;
                    NotifyPropertyChanged("Password");
                    NotifyPropertyChanged("EditUserApplyEnable");
                }
            }
        }
        public string ConfirmPassword
        {
            get
            {
                return _ConfirmPassword;
            }
            set
            {
                if (_ConfirmPassword != value)
                {
                    _ConfirmPassword = value;
                    NotifyPropertyChanged("ConfirmPassword");
                    NotifyPropertyChanged("EditUserApplyEnable");
                }
            }
        }
        /// <summary>
        /// This and the other Current* setters notify EditUserApplyEnable as well, since changing
        /// the loaded value can create or remove a difference.
        /// </summary>
        public bool CurrentMustChangePasswordNextLogin
        {
            get
            {
                return _CurrentMustChangePasswordNextLogin;
            }
            set
            {
                if (_CurrentMustChangePasswordNextLogin == value)
                    return;
                _CurrentMustChangePasswordNextLogin = value;
                NotifyPropertyChanged("CurrentMustChangePasswordNextLogin");
                NotifyPropertyChanged("EditUserApplyEnable");
            }
        }
        public bool MustChangePasswordNextLogin
        {
            get
            {
                return _MustChangePasswordNextLogin;
            }
            set
            {
                if (_MustChangePasswordNextLogin == value)
                    return;
                _MustChangePasswordNextLogin = value;
                NotifyPropertyChanged("MustChangePasswordNextLogin");
                NotifyPropertyChanged("EditUserApplyEnable");
            }
        }
        /// <summary>
        /// A default DateTime (year 1, all zero) is stored as null, so "no expiration" always reads
        /// as null. The equality check runs before that conversion, so passing default(DateTime)
        /// while already null still raises the notifications.
        /// </summary>
        public DateTime? CurrentExpirationTime
        {
            get { return CurrentExpirationValue; }
            set
            {
                if (CurrentExpirationValue == value) return;
                CurrentExpirationValue = value == new DateTime() ? null : value;
                NotifyPropertyChanged("CurrentExpirationTime");
                NotifyPropertyChanged("EditUserApplyEnable");
            }
        }
        /// <summary>
        /// Same conversion as CurrentExpirationTime, so LoadFrom copying the normalized value makes
        /// the two compare equal.
        /// </summary>
        public DateTime? ExpirationTime
        {
            get { return _ExpirationTime; }
            set
            {
                if (_ExpirationTime == value) return;
                _ExpirationTime = value == new DateTime() ? null : value;
                NotifyPropertyChanged("ExpirationTime");
                NotifyPropertyChanged("EditUserApplyEnable");
            }
        }
        /// <summary>
        /// Also notifies IsEmailChanged, because that property compares this value with EMail.
        /// </summary>
        public string CurrentEmail
        {
            get
            {
                return _CurrentEmail;
            }
			set
			{
				if (_CurrentEmail == value)
					return;
				_CurrentEmail = value;
				NotifyPropertyChanged("CurrentEmail");
                NotifyPropertyChanged("EditUserApplyEnable");
                NotifyPropertyChanged("IsEmailChanged");
            }
        }
        /// <summary>
        /// Notifies IsValidEmailAddress too, since its result is computed from this value on every
        /// read.
        /// </summary>
        public string EMail
        {
            get
            {
                return _EMail;
            }
            set
            {
                if (_EMail != value)
                {
                    _EMail = value;
                    NotifyPropertyChanged("EMail");
                    NotifyPropertyChanged("IsValidEmailAddress");
                    NotifyPropertyChanged("EditUserApplyEnable");
                    NotifyPropertyChanged("IsEmailChanged");
                }
            }
        }
        /// <summary>
        /// Ordinal string comparison: null and an empty string count as different addresses.
        /// </summary>
        public bool IsEmailChanged
        {
            get { return EMail != CurrentEmail; }
        }
        /// <summary>
        /// No Current* partner and no EditUserApplyEnable notification. It is only loaded by
        /// LoadFrom and is never sent in the update request.
        /// </summary>
        public bool IsEmailActivated
        {
            get { return _IsEmailActivated; }
            set
            {
                if (_IsEmailActivated == value)
                    return;
                _IsEmailActivated = value;
                NotifyPropertyChanged("IsEmailActivated");
            }
        }
        /// <summary>
        /// Notifies UserDisplayName because the display name is built from the Current* names, not
        /// the edited ones.
        /// </summary>
        public string CurrentFirstName
        {
            get
            {
                return _CurrentFirstName;
            }
            set
            {
                if (_CurrentFirstName == value)
                    return;
                _CurrentFirstName = value;
                NotifyPropertyChanged("CurrentFirstName");
                NotifyPropertyChanged("UserDisplayName");
                NotifyPropertyChanged("EditUserApplyEnable");
            }
        }
        public string FirstName
        {
            get
            {
                return _FirstName;
            }
            set
            {
                if (_FirstName != value)
                {
                    _FirstName = value;
                    NotifyPropertyChanged("FirstName");
                    NotifyPropertyChanged("EditUserApplyEnable");
                }
            }
        }
        /// <summary>
        /// Notifies UserDisplayName for the same reason as CurrentFirstName.
        /// </summary>
        public string CurrentLastName
        {
            get
            {
                return _CurrentLastName;
            }
            set
            {
                if (_CurrentLastName == value)
                    return;
                _CurrentLastName = value;
                NotifyPropertyChanged("CurrentLastName");
                NotifyPropertyChanged("UserDisplayName");
                NotifyPropertyChanged("EditUserApplyEnable");
            }
        }
        public string LastName
        {
            get
            {
                return _LastName;
            }
            set
            {
                if (_LastName != value)
                {
                    _LastName = value;
                    NotifyPropertyChanged("LastName");
                    NotifyPropertyChanged("EditUserApplyEnable");
                }
            }
        }
        /// <summary>
        /// Uses the loaded names, so edits show only after a reload. Example: CurrentFirstName
        /// "Ann" and CurrentLastName null gives "Ann " with a trailing space. If both are null or
        /// whitespace, the account Name is returned.
        /// </summary>
        public string UserDisplayName
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(CurrentFirstName) || !string.IsNullOrWhiteSpace(CurrentLastName))
                    return CurrentFirstName + " " + CurrentLastName;
                return Name;
            }
        }
        public string CurrentPhone
        {
            get
            {
                return _CurrentPhone;
            }
            set
            {
                if (_CurrentPhone == value)
                    return;
                _CurrentPhone = value;
                NotifyPropertyChanged("CurrentPhone");
                NotifyPropertyChanged("EditUserApplyEnable");
            }
        }
        /// <summary>
        /// Unlike _CurrentPhone, _Phone starts as null. LoadFrom overwrites both, so they only
        /// differ before loading.
        /// </summary>
        public string Phone
        {
            get
            {
                return _Phone;
            }
            set
            {
                if (_Phone != value)
                {
                    _Phone = value;
                    NotifyPropertyChanged("Phone");
                    NotifyPropertyChanged("EditUserApplyEnable");
                }
            }
        }
        /// <summary>
        /// The two-factor and assistance pairs follow the same loaded-versus-edited pattern and
        /// feed EditUserApplyEnable.
        /// </summary>
        public bool CurrentForceTwoFactorActivation
        {
            get { return _CurrentForceTwoFactorActivation; }
            set
            {
                if (_CurrentForceTwoFactorActivation == value)
                    return;
                _CurrentForceTwoFactorActivation = value;
                NotifyPropertyChanged("CurrentForceTwoFactorActivation");
                NotifyPropertyChanged("EditUserApplyEnable");
            }
        }
        public bool ForceTwoFactorActivation
        {
            get { return _ForceTwoFactorActivation; }
            set
            {
                if (_ForceTwoFactorActivation == value)
                    return;
                _ForceTwoFactorActivation = value;
                NotifyPropertyChanged("ForceTwoFactorActivation");
                NotifyPropertyChanged("EditUserApplyEnable");
            }
        }
        public bool CurrentCanReceiveAssistanceRequest
        {
            get { return _CurrentCanReceiveAssistanceRequest; }
            set
            {
                if (_CurrentCanReceiveAssistanceRequest == value)
                    return;
                _CurrentCanReceiveAssistanceRequest = value;
                NotifyPropertyChanged("CurrentCanReceiveAssistanceRequest");
                NotifyPropertyChanged("EditUserApplyEnable");
            }
        }
        public bool CanReceiveAssistanceRequest
        {
            get { return _CanReceiveAssistanceRequest; }
            set
            {
                if (_CanReceiveAssistanceRequest == value)
                    return;
                _CanReceiveAssistanceRequest = value;
                NotifyPropertyChanged("CanReceiveAssistanceRequest");
                NotifyPropertyChanged("EditUserApplyEnable");
            }
        }
        /// <summary>
        /// Recomputed on every read from the edited EMail; EMail's setter raises its notification.
        /// </summary>
        public bool IsValidEmailAddress { get { return PasswordValidator.IsValidEmail(EMail); } }
        /// <summary>
        /// True only when all three parts hold. First, both passwords are empty or PasswordsMatch
        /// accepts them. Second, the email is unchanged or valid. Third, some password text is
        /// entered or at least one edited field differs from its Current* copy. Example: empty
        /// passwords, unchanged email, Phone edited gives true. With nothing edited it gives false.
        /// </summary>
        public bool EditUserApplyEnable
        {
            get {
                return (((string.IsNullOrEmpty(Password) && string.IsNullOrEmpty(ConfirmPassword)) || PasswordValidator.PasswordsMatch(Password, ConfirmPassword))) &&
                    (EMail == CurrentEmail || IsValidEmailAddress) &&
                    (
                        ((string.IsNullOrEmpty(Password) && string.IsNullOrEmpty(ConfirmPassword)) == false) ||
                        ((string.IsNullOrEmpty(Password) && string.IsNullOrEmpty(ConfirmPassword)) && ((EMail != CurrentEmail)||
                            (ExpirationTime != CurrentExpirationTime) || 
                            (FirstName!=CurrentFirstName)||
                            (LastName!=CurrentLastName)||
                            (Phone!=CurrentPhone)||
                            MustChangePasswordNextLogin!=CurrentMustChangePasswordNextLogin ||
                            ForceTwoFactorActivation!=CurrentForceTwoFactorActivation ||
                            CanReceiveAssistanceRequest!=CurrentCanReceiveAssistanceRequest)
                        )
                    );
            }
        }
        /// <summary>
        /// Copies each Current* value back to its edited partner; Password, ConfirmPassword and
        /// IsEmailActivated are left as they are.
        /// </summary>
        public void RevertChanges()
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
        /// <summary>
        /// The notification comes first so bound views refresh the permission. Deletion and the
        /// settings refresh run only when the parent folder grants write access.
        /// </summary>
        public override void RemoveFromServer()
        {
            NotifyPropertyChanged("IsAdministratorWriteUsers");
            if (IsAdministratorWriteUsers == true)
            {
                MainApplication.Manager.DeleteUser(ID);
                MainApplication.Manager.RefreshAccountSettings(ID);
            }
        }
        /// <summary>
        /// The permission comes from the folder above the parent, not from this user. Without a
        /// parent folder it is false.
        /// </summary>
        public bool IsAdministratorWriteUsers
        {
            get
            {
                var ParentView = ParentFolder;
                if (ParentView == null)
                    return false;
                return ParentView.IsAdministratorWriteUsers;
            }
        }
        /// <summary>
        /// Only a DeviceNode parent leads to a folder; any other parent type, or no parent, yields
        /// null.
        /// </summary>
        public FolderItem ParentFolder
        {
            get
            {
                if (Parent is DeviceNode)
                    return ((DeviceNode)Parent).ParentFolder;
                return null;
            }
        }
        /// <summary>
        /// The icon follows the same parent-folder permission as IsAdministratorWriteUsers.
        /// </summary>
        public string ImagePath
        {
            get
            {
                if (IsAdministratorWriteUsers)
                    return "/Resources/admin.png";
                return "/Resources/user.png";
            }
        }
        /// <summary>
        /// An AccountID of 0 skips the self-deletion check. Otherwise the signed-in account cannot
        /// delete itself. The confirmation dialog is posted to the dispatcher, so it opens after
        /// the command returns.
        /// </summary>
        private void DeleteUserExecute(object obj)
        {
            if (MainApplication.Manager.AccountID != 0)
            {
                if (MainApplication.Manager.AccountID == ID)
                {
                    MainApplication.MainWindow.ShowWarning("Cannot delete your account.");
                    return;
                }
            }
            if (IsAdministratorWriteUsers == false) return;
            Dispatcher2.GetDispatcher().BeginInvoke(new Action(ConfirmDeleteUser));
        }
        private void ConfirmDeleteUser()
        {
            // Confirm returns a nullable result; only an explicit true sends SendIdleTimeout with
            // this user's ID, and anything else does nothing.
            if (MainApplication.MainWindow.Confirm("DeleteUserView content", "DeleteUserView header", MessageBoxImage.Question) == true)
            {
                MainApplication.Manager.SendIdleTimeout(ID);
            }
        }
        /// <summary>
        /// Requires write permission. The prompt starts with the current Name. The entered text is
        /// sent only when the prompt is accepted, and Name is not changed locally here.
        /// </summary>
        private void RenameExecute(object obj)
        {
            if (IsAdministratorWriteUsers == false) return;
            DeviceSelection w = DeviceProvider.PromptText(Name, 90);
            if (w.Accepted())
            {
                MainApplication.Manager.SendNotificationText(ID, w.GetText());
            }
        }
        /// <summary>
        /// CurrentExpirationTime is set before ExpirationTime so the edited copy takes the already
        /// normalized value. The chained assignments give each edited field and its Current* copy
        /// the same value. Password fields are not reset.
        /// </summary>
        public void LoadFrom(UserInfo by)
        {
            Name = by.Name;
            CurrentExpirationTime = by.ExpirationTime;
            ExpirationTime = CurrentExpirationTime;
            EMail = CurrentEmail = by.EMail;
            IsEmailActivated = by.IsEmailActivated;
            FirstName = CurrentFirstName = by.FirstName;
            LastName = CurrentLastName = by.LastName;
            Phone = CurrentPhone = by.Phone;
            CurrentMustChangePasswordNextLogin = MustChangePasswordNextLogin= by.MustChangePasswordNextLogin;
            CurrentForceTwoFactorActivation =ForceTwoFactorActivation = by.ForceTwoFactorActivation;
            CurrentCanReceiveAssistanceRequest =CanReceiveAssistanceRequest= by.CanReceiveAssistanceRequest;

            // Permission depends on the tree position, so bindings are told to re-read it after
            // each load.
            NotifyPropertyChanged("IsAdministratorWriteUsers");
        }
        /// <summary>
        /// Rebuilds Groups from the assignments. An existing DeviceLeaf found by GroupId is
        /// re-initialized. Otherwise a new one is created under the folder found by FolderId. If
        /// this item is not a FolderItem in the tree, Groups stays empty. An empty list also leaves
        /// it empty.
        /// </summary>
        public void SetGroups(List<GroupAssignment> groups)
        {
            DeviceLeaf G;
            Groups.Clear();
            FolderItem folder = ThisToTreeView() as FolderItem;
            if (folder == null)
                return;
            FolderItem pf;

            foreach (var group in groups)
            {
                G = folder.FindById<DeviceLeaf>(group.GroupId);
                if (G == null)
                {
                    pf = folder.FindById<FolderItem>(group.FolderId);
                    // A missing folder calls SendSessionState(0) and stops, leaving Groups with
                    // only the assignments handled so far.
                    if (pf == null)
                    {
                        MainApplication.Manager.SendSessionState(0);
                        return;
                    }
                    else
                    {
                        G = new DeviceLeaf(group, pf.Data);
                        pf.AddFolder(G);
                    }
                }
                else
                {
                    G.Init(group);
                }
                Groups.Add(G);
                // The IndexOf check keeps repeated SetGroups calls from adding this user twice.
                // Groups that are no longer assigned keep their earlier entry.
                if (G.Users.IndexOf(this) < 0)
                    G.Users.Add(this);
            }
        }
        /// <summary>
        /// Fills the picker's items and marks it ready, but only while the dialog from
        /// EditUserDevicesExecute exists.
        /// </summary>
        public void SetItemsSource(ObservableCollection<ClipboardItem> items)
        {
            if (IssueResetDeviceIDView == null)
                return;
            IssueResetDeviceIDView.ItemsSource = items;
			IssueResetDeviceIDView.IsReady = true;
		}

		/// <summary>
		/// ShowDialog blocks until the picker closes. If the picker closes with a true result and a
		/// selection, the item with the same ID and type is looked up in this user's tree and then
		/// expanded and selected in the navigation view.
		/// </summary>
		void EditUserDevicesExecute()
		{
			IssueResetDeviceIDView = new GroupPickerWindow();
			// ResetClientDeviceId is called with this user's ID after the window exists, so
			// SetItemsSource can fill it.
			MainApplication.Manager.ServerProtocol.ResetClientDeviceId(ID);
            IssueResetDeviceIDView.Title = string.Format("{0}", Name);
            IssueResetDeviceIDView.ShowDialog();
            if ((IssueResetDeviceIDView.FinalResult == true) && (IssueResetDeviceIDView.SelectedItem != null))
            {
                ClipboardItem Target = IssueResetDeviceIDView.SelectedItem;
                var F = ThisToTreeView() as ClipboardItem;
                if (F == null)
                    return;
                ClipboardItem Detect = null;
                // Selecting a DeviceNode ends here without navigating anywhere.
                if (Target is DeviceNode)
                {
                    return;
                }
                else if (Target is FolderItem)
                {
                    Detect = F.FindById<FolderItem>(Target.ID);
                }
                else if (Target is DeviceViewModel)
                {
                    Detect = F.FindById<DeviceViewModel>(Target.ID);
                }
                else if (Target is UserEditor)
                {
                    Detect = F.FindById<UserEditor>(Target.ID);
                }
                else if (Target is DeviceLeaf)
                {
                    Detect = F.FindById<DeviceLeaf>(Target.ID);
                }
                else if (Target is FirewallRulesFolder)
                {
                    Detect = F.FindById<FirewallRulesFolder>(Target.ID);
                }
                // Detect stays null when the item is not found in the tree, and also when the
                // selection is none of the listed types; both show the same message.
                if (Detect == null)
                    MainApplication.MainWindow.ShowMessage("The user was not found. Please confirm before retrying.", MessageBoxImage.Asterisk);
                else
                {
                    MainApplication.MainWindow.Navigation.Activate();
                    Detect.IsExpanded = true;
                    Detect.IsSelected = true;
                }
            }
            // Clearing the reference makes later SetItemsSource calls do nothing.
            IssueResetDeviceIDView = null;
        }
    }
}

/*
 * Represents one user account as a tree item and keeps two copies of each editable attribute: a
 * Current* value taken from a UserInfo, and an edited value that the view changes. LoadFrom fills
 * both copies. EditUserApplyEnable compares the two copies to decide whether an edit may be
 * applied. The edit command runs editAccount, which checks the password and email and then has
 * editUserV2 build a UserUpdateRequest whose *PropertyChange flags mark every field that differs,
 * before handing it to ShellApplication.Manager. The delete and rename commands check write rights
 * that come from the parent category's folder before they send their requests.
 */
using FirstFloor.ModernUI.Windows.Controls;
using System;
using System.Windows;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using System.Windows.Input;
using App.Firewall;

namespace App.Views
{
    sealed partial class AccountTreeItem : DirectoryItem
    {
        public AccountTreeItem(UserInfo account, DeviceNode parent)
            : base(account.Id, parent)
        {
            // Created before LoadFrom runs, so Groups is never null once the constructor returns,
            // even if loading raises notifications that a listener answers by reading Groups.
            groups = new ObservableCollection<DeviceLeaf>();

            // Fills both the Current* and the edited copies, so a freshly built item starts with
            // nothing marked as changed.
            LoadFrom(account);
        }

        /// <summary>
        /// Reads the manager's flag on every access and raises no change notification of its own,
        /// so a binding sees a new value only when something else triggers a refresh.
        /// </summary>
        public bool IsAdministratorViewDomainOperationLogs
        {
            get
            {
                return ShellApplication.Manager.IsAdministratorViewDomainOperationLogs;
            }
        }

        /// <summary>
        /// The command is created on first read and then reused. Its can-execute lambda always
        /// returns true, so the self-delete and write-rights rules are enforced only inside
        /// deleteAccount_Execute.
        /// </summary>
        public override ICommand DeleteCommand
        {
            get
            {
                if (deleteAccount == null)
                {
                    deleteAccount = new RelayCommand(deleteAccount_Execute, (object t) => true);
                }

                return deleteAccount;
            }
        }

        /// <summary>
        /// Same lazy pattern as DeleteCommand. The write-rights check lives in
        /// renameAccount_Execute, not in the command's can-execute test.
        /// </summary>
        public override ICommand RenameCommand
        {
            get
            {
                if (renameAccount == null)
                {
                    renameAccount = new RelayCommand(renameAccount_Execute, (object t) => true);
                }

                return renameAccount;
            }
        }


        /// <summary>
        /// Has no rights check. It only queues ShowDomainPreview on the dispatcher.
        /// </summary>
        public ICommand PreviewDomainCommand
        {
            get
            {
                if (previewDomain == null)
                {
                    previewDomain = new RelayCommand(previewDomain_Execute, (object t) => true);
                }

                return previewDomain;
            }
        }

        public bool IsReference
        {
            get
            {
                return isReference;
            }
            set
            {
                isReference = value;
            }
        }

        public ObservableCollection<DeviceLeaf> Groups
        {
            get
            {
                return groups;
            }
        }

        /// <summary>
        /// The command always reports itself executable. EditUserApplyEnable is a separate property
        /// and does not gate this command.
        /// </summary>
        public ICommand EditUserCommand
        {
            get
            {
                if (editUser == null)
                {
                    editUser = new RelayCommand(editUser_Execute, (object t) => true);
                }

                return editUser;
            }
        }

        /// <summary>
        /// Validates the form and sends at most one EditUserRequestV2. A mismatched password pair
        /// shows an error and returns before anything is sent. If Password is filled but
        /// ConfirmPassword is empty, newPassword stays null and the request carries no password
        /// change.
        /// </summary>
        private void editAccount()
        {
            string newPassword = null;
            // DateTime.MinValue is the value passed on when the expiration has been cleared,
            // matching how the expiration setters treat MinValue as no expiration.
            DateTime expirationTime = DateTime.MinValue;

            if (!string.IsNullOrEmpty(Password))
            {
                if (!string.IsNullOrEmpty(ConfirmPassword))
                {
                    if (!Validation.PasswordsMatch(Password, ConfirmPassword))
                    {
                        ShellApplication.Messages.ShowMessage(StringTable.GetString(739785301), MessageBoxImage.Hand);
                        return;
                    }
                    else
                    {
                        newPassword = Password;
                    }
                }
            }

            bool expirationChanged = false;
            // Example: the loaded expiration was set and the user cleared it, so ExpirationTime is
            // null. expirationTime then becomes DateTime.MinValue and expirationChanged becomes
            // true. When both values are equal, MinValue is passed with the flag false.
            if (ExpirationTime != CurrentExpirationTime)
            {
                expirationTime = ExpirationTime ?? DateTime.MinValue;
                expirationChanged = true;
            }


            // The address is validated only when it differs from the loaded one, so an unchanged
            // stored address never blocks the save.
            if (EMail != CurrentEmail)
            {
                if (!Validation.IsValidEmail(EMail))
                {
                    ShellApplication.Messages.ShowMessage(StringTable.GetString(739829607), MessageBoxImage.Hand);
                    return;
                }
            }

            // Builds the request from the edited and Current* copies as they are now. The Current*
            // values are not updated here, so the form keeps showing changes until LoadFrom is
            // called again.
            UserUpdateRequest email = editUserV2(newPassword, expirationTime, expirationChanged);
            ShellApplication.Manager.SendRequest(RequestKind.EditUserRequestV2, email);
        }

        /// <summary>
        /// Every *PropertyChange flag is true only where an edited value differs from its Current*
        /// copy, and the matching *NewValue always carries the edited value. The parameter defaults
        /// mean no expiration change is sent unless editAccount passes one.
        /// </summary>
        private UserUpdateRequest editUserV2(string newPassword, DateTime expirationTime = default(DateTime), bool expirationChanged = false)
        {
            bool externalIdentityProviderChanged = UseExternalIdentityProvider != CurrentUseExternalIdentityProvider;
            // Taken only when the flag goes from off to on. That request carries just the
            // expiration, email, assistance and provider fields; password, names, phone,
            // must-change and two-factor changes are left out. Turning the flag off, or leaving it
            // unchanged, goes to the full request below.
            if (externalIdentityProviderChanged && UseExternalIdentityProvider)
            {
                // User is converted to external provider - do not send any other property changes.
                UserUpdateRequest request = new UserUpdateRequest()
                {
                    AccountId = ID,
                    ExpirationPropertyChange = expirationChanged,
                    ExpirationTime = expirationTime,
                    EmailPropertyChange = EMail != CurrentEmail,
                    EmailPropertyNewValue = EMail,
                    CanReceiveAssistanceRequestPropertyChange = CanReceiveAssistanceRequest != CurrentCanReceiveAssistanceRequest,
                    CanReceiveAssistanceRequestPropertyNewValue = CanReceiveAssistanceRequest,
                    UseExternalIdentityProviderPropertyChange = UseExternalIdentityProvider != CurrentUseExternalIdentityProvider,
                    UseExternalIdentityProviderPropertyNewValue = UseExternalIdentityProvider
                };
                return request;
            }
            else
            {
                // NamePropertyChange is always false, so this request never renames the account;
                // renaming goes through renameAccount_Execute instead.
                UserUpdateRequest request = new UserUpdateRequest()
                {
                    AccountId = ID,
                    NamePropertyChange = false,
                    NamePropertyNewValue = Name,
                    PasswordPropertyChange = (newPassword != null),
                    PasswordPropertyNewValue = newPassword,
                    ExpirationPropertyChange = expirationChanged,
                    ExpirationTime = expirationTime,
                    EmailPropertyChange = EMail != CurrentEmail,
                    EmailPropertyNewValue = EMail,
                    FirstNamePropertyChange = FirstName != CurrentFirstName,
                    FirstNamePropertyNewValue = FirstName,
                    LastNamePropertyChange = LastName != CurrentLastName,
                    LastNamePropertyNewValue = LastName,
                    PhonePropertyChange = Phone != CurrentPhone,
                    PhonePropertyNewValue = Phone,
                    MustChangePasswordNextLoginPropertyNewValue = MustChangePasswordNextLogin,
                    MustChangePasswordNextLoginPropertyChange = MustChangePasswordNextLogin != CurrentMustChangePasswordNextLogin,
                    ForceTwoFactorActivationPropertyChange = ForceTwoFactorActivation != CurrentForceTwoFactorActivation,
                    ForceTwoFactorActivationPropertyNewValue = ForceTwoFactorActivation,
                    CanReceiveAssistanceRequestPropertyChange = CanReceiveAssistanceRequest != CurrentCanReceiveAssistanceRequest,
                    CanReceiveAssistanceRequestPropertyNewValue = CanReceiveAssistanceRequest,
                    UseExternalIdentityProviderPropertyChange = externalIdentityProviderChanged,
                    UseExternalIdentityProviderPropertyNewValue = UseExternalIdentityProvider
                };
                return request;
            }
        }

        /// <summary>
        /// The loaded value is kept in the field useExternalIdentityProvider. The edited value
        /// (UseExternalIdentityProvider) is kept in useExternalIdentityProviderChanged. Keep this
        /// pairing in mind when changing either field.
        /// </summary>
        public bool CurrentUseExternalIdentityProvider
        {
            get
            {
                return useExternalIdentityProvider;
            }
            set
            {
                // Like every setter in this class, it raises notifications only on a real change.
                // The second notification, with id 739785237, is shared by all edited and current
                // fields, so any single edit refreshes whatever depends on the whole form.
                if (CurrentUseExternalIdentityProvider != value)
                {
                    useExternalIdentityProvider = value;
                    OnPropertyChanged(StringTable.GetString(739785292));
                    OnPropertyChanged(StringTable.GetString(739785237));
                }
            }
        }

        public bool UseExternalIdentityProvider
        {
            get
            {
                return useExternalIdentityProviderChanged;
            }
            set
            {
                if (UseExternalIdentityProvider != value)
                {
                    useExternalIdentityProviderChanged = value;
                    OnPropertyChanged(StringTable.GetString(739785267));
                    OnPropertyChanged(StringTable.GetString(739785237));
                }
            }
        }

        /// <summary>
        /// Follows the edited flag, not the loaded one, so it changes as soon as the user toggles
        /// the option, before anything is sent. The domain setting is read again on every access.
        /// </summary>
        public bool IsAuthorizationManagedExternally
        {
            get
            {
                if (UseExternalIdentityProvider)
                {
                    return ShellApplication.Manager.CurrentDomainProperties.IsAuthorizationManagedExternallyForExternalAuthenticatedUsers;
                }
                return false;
            }
        }

        public string Password
        {
            get
            {
                return password;
            }
            set
            {
                // Uses ordinal string comparison, so only a real text change raises the two
                // notifications. LoadFrom and RevertToCurrent never reset this field.
                if (password != value)
                {
                    password = value;
                    OnPropertyChanged(StringTable.GetString(739823643));
                    OnPropertyChanged(StringTable.GetString(739785237));
                }
            }
        }

        public string ConfirmPassword
        {
            get
            {
                return confirmPassword;
            }
            set
            {
                if (confirmPassword != value)
                {
                    confirmPassword = value;
                    OnPropertyChanged(StringTable.GetString(739786193));
                    OnPropertyChanged(StringTable.GetString(739785237));
                }
            }
        }

        public bool CurrentMustChangePasswordNextLogin
        {
            get
            {
                return currentMustChangePasswordNextLogin;
            }
            set
            {
                // The early return skips the notifications when the value is the same. The
                // remaining bool pairs below follow the same pattern.
                if (currentMustChangePasswordNextLogin == value)
                    return;

                currentMustChangePasswordNextLogin = value;
                OnPropertyChanged(StringTable.GetString(739786187));
                OnPropertyChanged(StringTable.GetString(739785237));
            }
        }

        public bool MustChangePasswordNextLogin
        {
            get
            {
                return mustChangePasswordNextLogin;
            }
            set
            {
                if (mustChangePasswordNextLogin == value)
                    return;

                mustChangePasswordNextLogin = value;
                OnPropertyChanged(StringTable.GetString(739832100));
                OnPropertyChanged(StringTable.GetString(739785237));
            }
        }

        public DateTime? CurrentExpirationTime
        {
            get
            {
                return currentExpirationTimeValue;
            }
            set
            {
                // The equality check runs on the raw incoming value, before MinValue is mapped to
                // null.
                if (currentExpirationTimeValue == value)
                    return;

                // Maps DateTime.MinValue to null, so no expiration has a single form. Both copies
                // then compare equal in editAccount and EditUserApplyEnable when neither is set.
                currentExpirationTimeValue = (value != DateTime.MinValue ? value : null);
                OnPropertyChanged(StringTable.GetString(739786128));
                OnPropertyChanged(StringTable.GetString(739785237));
            }
        }


        public DateTime? ExpirationTime
        {
            get
            {
                return expirationTime;
            }
            set
            {
                if (expirationTime == value)
                    return;

                // Uses the same MinValue-to-null mapping as CurrentExpirationTime. Without it, a
                // cleared picker and an unset loaded value would look different and would wrongly
                // count as a change.
                expirationTime = (value != DateTime.MinValue ? value : null);
                OnPropertyChanged(StringTable.GetString(739786124));
                OnPropertyChanged(StringTable.GetString(739785237));
            }
        }

        public string CurrentEmail
        {
            get
            {
                return currentEmail;
            }
            set
            {
                if (currentEmail == value)
                    return;

                currentEmail = value;
                OnPropertyChanged(StringTable.GetString(739786145));
                OnPropertyChanged(StringTable.GetString(739785237));
            }
        }

        public string EMail
        {
            get
            {
                return eMail;
            }
            set
            {
                // Raises four notifications instead of the usual two, so bindings beyond the field
                // itself are refreshed on every keystroke.
                if (eMail != value)
                {
                    eMail = value;
                    OnPropertyChanged(StringTable.GetString(739823727));
                    OnPropertyChanged(StringTable.GetString(739828766));
                    OnPropertyChanged(StringTable.GetString(739785237));
                    OnPropertyChanged(StringTable.GetString(739828832));
                }
            }
        }

        public bool IsEmailChanged
        {
            get
            {
                // Uses C# string inequality, which is ordinal and case-sensitive. A change in
                // letter case only, or null against empty, therefore counts as changed.
                return EMail != CurrentEmail;
            }
        }

        public bool IsEmailActivated
        {
            get
            {
                return isEmailActivated;
            }
            set
            {
                // LoadFrom sets this from the account. It has no edited copy and is placed into no
                // UserUpdateRequest.
                if (isEmailActivated != value)
                {
                    isEmailActivated = value;
                    OnPropertyChanged(StringTable.GetString(739829711));
                }
            }
        }

        public string CurrentFirstName
        {
            get
            {
                return currentFirstName;
            }
            set
            {
                if (currentFirstName == value)
                    return;

                currentFirstName = value;
                // Both CurrentFirstName and CurrentLastName raise this shared notification besides
                // their own, because a derived value depends on both names.
                OnPropertyChanged(StringTable.GetString(739829734));
                OnPropertyChanged(StringTable.GetString(739829657));
                OnPropertyChanged(StringTable.GetString(739785237));
            }
        }

        public string FirstName
        {
            get
            {
                return firstName;
            }
            set
            {
                if (firstName != value)
                {
                    firstName = value;
                    OnPropertyChanged(StringTable.GetString(739829683));
                    OnPropertyChanged(StringTable.GetString(739785237));
                }
            }
        }

        public string CurrentLastName
        {
            get
            {
                return currentLastName;
            }
            set
            {
                if (currentLastName == value)
                    return;

                currentLastName = value;
                OnPropertyChanged(StringTable.GetString(739829667));
                OnPropertyChanged(StringTable.GetString(739829657));
                OnPropertyChanged(StringTable.GetString(739785237));
            }
        }

        public string LastName
        {
            get
            {
                return lastName;
            }
            set
            {
                if (lastName != value)
                {
                    lastName = value;
                    OnPropertyChanged(StringTable.GetString(739829589));
                    OnPropertyChanged(StringTable.GetString(739785237));
                }
            }
        }

        public string UserDisplayName
        {
            get
            {
                // Example: CurrentFirstName "Ann" and CurrentLastName null give "Ann", the
                // separator string, and an empty last part. Only when both names are null, empty
                // or whitespace does it fall back to Name. It reads the Current* copies, so
                // unsaved edits do not show.
                if (!string.IsNullOrWhiteSpace(CurrentFirstName) ||
                    !string.IsNullOrWhiteSpace(CurrentLastName))
                {
                    return CurrentFirstName + StringTable.GetString(739808594) + CurrentLastName;
                }
                else
                {
                    return Name;
                }
            }
        }

        public string CurrentPhone
        {
            get
            {
                return currentPhone;
            }
            set
            {
                if (currentPhone == value)
                    return;

                currentPhone = value;
                OnPropertyChanged(StringTable.GetString(739829572));
                OnPropertyChanged(StringTable.GetString(739785237));
            }
        }

        public string Phone
        {
            get
            {
                return phone;
            }
            set
            {
                if (phone != value)
                {
                    phone = value;
                    OnPropertyChanged(StringTable.GetString(739829627));
                    OnPropertyChanged(StringTable.GetString(739785237));
                }
            }
        }

        public bool CurrentForceTwoFactorActivation
        {
            get
            {
                return currentForceTwoFactorActivation;
            }
            set
            {
                if (currentForceTwoFactorActivation == value)
                    return;

                currentForceTwoFactorActivation = value;
                OnPropertyChanged(StringTable.GetString(739786068));
                OnPropertyChanged(StringTable.GetString(739785237));
            }
        }

        public bool ForceTwoFactorActivation
        {
            get
            {
                return forceTwoFactorActivation;
            }
            set
            {
                if (forceTwoFactorActivation == value)
                    return;

                forceTwoFactorActivation = value;
                OnPropertyChanged(StringTable.GetString(739786110));
                OnPropertyChanged(StringTable.GetString(739785237));
            }
        }

        public bool CurrentCanReceiveAssistanceRequest
        {
            get
            {
                return currentCanReceiveAssistanceRequest;
            }
            set
            {
                if (currentCanReceiveAssistanceRequest == value)
                    return;

                currentCanReceiveAssistanceRequest = value;
                OnPropertyChanged(StringTable.GetString(739786009));
                OnPropertyChanged(StringTable.GetString(739785237));
            }
        }

        public bool CanReceiveAssistanceRequest
        {
            get
            {
                return canReceiveAssistanceRequest;
            }
            set
            {
                if (canReceiveAssistanceRequest == value)
                    return;

                canReceiveAssistanceRequest = value;
                OnPropertyChanged(StringTable.GetString(739786022));
                OnPropertyChanged(StringTable.GetString(739785237));
            }
        }

        public string UseExternalIdentityProviderCheckBoxExplanation
        {
            get
            {
                // The text is looked up again in the string table on every read.
                return StringTable.GetString(739785924);
            }
        }

        public bool IsValidEmailAddress
        {
            get
            {
                // Checks the edited address whether or not it changed, unlike editAccount and
                // EditUserApplyEnable, which skip the check for an unchanged address.
                return Validation.IsValidEmail(EMail);
            }
        }

        public bool EditUserApplyEnable
        {
            get
            {
                // True when both password fields are empty or they match. A half-filled pair
                // depends on how PasswordsMatch treats an empty string.
                var confirmPasswordEqualsPassword = ((String.IsNullOrEmpty(Password) && String.IsNullOrEmpty(ConfirmPassword)) || Validation.PasswordsMatch(Password, ConfirmPassword));
                var mailIsValid = (EMail == CurrentEmail) || Validation.IsValidEmail(EMail);

                bool bothPasswordFieldsAreEmpty = String.IsNullOrEmpty(Password) && String.IsNullOrEmpty(ConfirmPassword);

                bool expirationTimeChanged = ExpirationTime != CurrentExpirationTime;
                bool allOtherPropertiesUnchanged = !expirationTimeChanged &&
                    EMail == CurrentEmail &&
                    FirstName == CurrentFirstName &&
                    LastName == CurrentLastName &&
                    Phone == CurrentPhone &&
                    MustChangePasswordNextLogin == CurrentMustChangePasswordNextLogin &&
                    ForceTwoFactorActivation == CurrentForceTwoFactorActivation &&
                    CanReceiveAssistanceRequest == CurrentCanReceiveAssistanceRequest &&
                    UseExternalIdentityProvider == CurrentUseExternalIdentityProvider;

                // Example: nothing changed and both password fields empty gives false. Typing the
                // same password into both fields gives true even if nothing else changed. Changing
                // only the phone gives true. An invalid changed address gives false whatever else
                // is true.
                return confirmPasswordEqualsPassword && mailIsValid && (!bothPasswordFieldsAreEmpty || !allOtherPropertiesUnchanged);
            }
        }

        /// <summary>
        /// Copies every Current* value back into its edited copy, and each setter raises
        /// notifications only where a value actually differs. Password and ConfirmPassword are left
        /// as they are.
        /// </summary>
        public void RevertToCurrent()
        {
            EMail = CurrentEmail;
            FirstName = CurrentFirstName;
            LastName = CurrentLastName;
            Phone = CurrentPhone;
            ExpirationTime = CurrentExpirationTime;
            MustChangePasswordNextLogin = CurrentMustChangePasswordNextLogin;
            ForceTwoFactorActivation = CurrentForceTwoFactorActivation;
            CanReceiveAssistanceRequest = CurrentCanReceiveAssistanceRequest;
            UseExternalIdentityProvider = CurrentUseExternalIdentityProvider;
        }

        public override void RefreshAdministratorRights()
        {
            // Refreshes a binding with the same notification LoadFrom raises, then sends two
            // requests for this account, but only when the item has write rights.
            OnPropertyChanged(StringTable.GetString(739776822));

            if (IsAdministratorWriteUsers)
            {
                ShellApplication.Manager.SendCounterValue(ID);
                ShellApplication.Manager.SendRetryCount2(ID);
            }
        }

        /// <summary>
        /// The rights come from the folder above the parent category (DeviceNode). Without such a folder, no
        /// write rights are assumed.
        /// </summary>
        public bool IsAdministratorWriteUsers
        {
            get
            {
                // A missing folder means no write rights, which blocks delete and rename and
                // selects the second icon.
                if (ParentFolder == null)
                    return false;

                return ParentFolder.IsAdministratorWriteUsers;
            }
        }


        /// <summary>
        /// Null when the parent is not a category (DeviceNode).
        /// </summary>
        public FirewallFolder ParentFolder
        {
            get
            {
                // Uses a type test and then an as cast. Any other parent type, or a null parent,
                // yields null.
                if (Parent is DeviceNode)
                {
                    return (Parent as DeviceNode).ParentFolder;
                }

                return null;
            }
        }

        public String ImagePath
        {
            get
            {
                // Recomputed on every read from the current rights. Because it raises no
                // notification of its own, the view sees a new icon only when a refresh is
                // triggered elsewhere.
                if (IsAdministratorWriteUsers)
                {
                    return StringTable.GetString(739785877);
                }
                else
                {
                    return StringTable.GetString(739785870);
                }
            }
        }

        /// <summary>
        /// Sets each Current* copy together with its edited copy, so afterwards IsEmailChanged is
        /// false and EditUserApplyEnable depends only on the password fields. It can be called
        /// again to reload the item after a change elsewhere.
        /// </summary>
        public void LoadFrom(UserInfo account)
        {
            Name = account.Name;
            CurrentExpirationTime = account.ExpirationTime;
            // Copies the already-mapped current value, so a MinValue on the account becomes null
            // in both copies.
            ExpirationTime = CurrentExpirationTime;
            // In this chained assignment CurrentEmail is set first and EMail then receives the
            // same value. Where the chain is written the other way round, as in the lines below,
            // the edited copy is set first. Either way both copies end up equal.
            EMail = CurrentEmail = account.EMail;
            IsEmailActivated = account.IsEmailActivated;
            FirstName = CurrentFirstName = account.FirstName;
            LastName = CurrentLastName = account.LastName;
            Phone = CurrentPhone = account.Phone;
            CurrentMustChangePasswordNextLogin = MustChangePasswordNextLogin = account.MustChangePasswordNextLogin;
            CurrentForceTwoFactorActivation = ForceTwoFactorActivation = account.ForceTwoFactorActivation;
            CurrentCanReceiveAssistanceRequest = CanReceiveAssistanceRequest = account.CanReceiveAssistanceRequest;
            CurrentUseExternalIdentityProvider = UseExternalIdentityProvider = account.UseExternalIdentityProvider;

            // The same notification is raised by RefreshAdministratorRights.
            OnPropertyChanged(StringTable.GetString(739776822));
        }

        public void BindGroupTree(ObservableCollection<DirectoryItem> items)
        {
            // Does nothing while groupMembershipsList is null. Otherwise it rebinds the list and
            // marks it ready.
            if (this.groupMembershipsList == null)
            {
                return;
            }
            this.groupMembershipsList.ItemsSource = items;
            groupMembershipsList.IsReady = true;
        }

        private void deleteAccount_Execute(object param)
        {
            // An AccountID of 0 skips the self-check. Otherwise the account that is logged in
            // cannot delete itself; the user gets a message and nothing is sent.
            if (ShellApplication.Manager.AccountID != 0 &&
                ShellApplication.Manager.AccountID == ID)
            {
                ShellApplication.Messages.ShowInformation(StringTable.GetString(739785892));
                return;
            }

            // Returns silently without rights, because the command itself is always enabled.
            if (!IsAdministratorWriteUsers)
                return;

            // The yes/no prompt is queued on the dispatcher, so it appears after the current
            // command handler has returned. The request is sent with ID only when the user answers
            // yes.
            DispatcherProvider.GetDispatcher().BeginInvoke(new Action(() =>
            {
                if (ShellApplication.Messages.AskYesNo(StringTable.GetString(739785797), StringTable.GetString(739785851), MessageBoxImage.Question))
                    ShellApplication.Manager.SendIdleTimeout(ID);
            }));
        }

        private void renameAccount_Execute(object param)
        {
            if (!IsAdministratorWriteUsers)
                return;

            // The prompt starts with the current Name. The label is sent only if the result
            // reports IsEnabled, and it is not compared with Name, so an unchanged name is still
            // sent.
            FlagLabel renameUI = InputDialogs.PromptText(Name, 90);
            if (renameUI.IsEnabled())
                ShellApplication.Manager.SendNotificationText(ID, renameUI.GetLabel());
        }

        private void previewDomain_Execute(object param)
        {
            // Queued rather than called directly, so the preview opens after the current command
            // handler has returned.
            DispatcherProvider.GetDispatcher().BeginInvoke(new Action(ShowDomainPreview));
        }

        private void editUser_Execute(object param)
        {
            editAccount();
        }

        /// <summary>
        /// Filled only by the constructor here. The collection instance is never replaced, so a
        /// binding to Groups stays valid.
        /// </summary>
        ObservableCollection<DeviceLeaf> groups;
        ICommand deleteAccount;
        ICommand renameAccount;
        TreeSelectionDialog groupMembershipsList;
        ICommand previewDomain;
        ICommand editUser;
        bool isReference;
        /// <summary>
        /// Both fields start empty, so at first EditUserApplyEnable treats the password pair as
        /// blank.
        /// </summary>
        string password = string.Empty;
        string confirmPassword = string.Empty;
        bool useExternalIdentityProvider;
        bool useExternalIdentityProviderChanged;
        bool currentMustChangePasswordNextLogin;
        bool mustChangePasswordNextLogin;
        /// <summary>
        /// A public field. Writing it directly skips the MinValue-to-null mapping and the change
        /// notifications that CurrentExpirationTime adds.
        /// </summary>
        public DateTime? currentExpirationTimeValue;
        DateTime? expirationTime;
        string currentEmail = string.Empty;
        string eMail = string.Empty;
        bool isEmailActivated;
        /// <summary>
        /// The name fields start as null, unlike the email fields, until LoadFrom copies the
        /// account's values in.
        /// </summary>
        string currentFirstName;
        string firstName;
        string currentLastName;
        string lastName;
        string currentPhone = string.Empty;
        string phone;
        bool currentForceTwoFactorActivation;
        bool forceTwoFactorActivation;
        bool currentCanReceiveAssistanceRequest;
        bool canReceiveAssistanceRequest;
    }
}

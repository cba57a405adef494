/*
 * Backs the account page through INotifyPropertyChanged. It keeps editable values (EMail,
 * FirstName, LastName, Phone) beside Current* copies of the server's last answer, and the
 * difference between each pair drives IsEmailChanged, ArePersonalInfoChangedAndValidated and the
 * per-field flags of the edit request. Its commands send password changes, personal-info edits and
 * activation-mail requests through the DomainManager given to the constructor. The answers come
 * back through the callback registered there and are applied on the UI thread. A 30 s timer keeps
 * re-requesting the user info until the address is reported activated, the address changes or
 * StopRefreshTimer runs.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using App.Views;

internal sealed partial class AccountViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// Stopped by the EMail setter on any change, by OnAccountRequestResult when the address is
    /// activated, and by StopRefreshTimer.
    /// </summary>
    private System.Timers.Timer TIMER;
    private string user_name;
    private string current_password;
    private string new_password;
    private string confirm_new_password;
    private string e_mail;
    private bool email_activated;
    /// <summary>
    /// Each current_* field holds the value from the last server answer, and the matching field
    /// without the prefix holds what the page shows and the user edits.
    /// </summary>
    private string current_first_name;
    private string first_name;
    private string current_last_name;
    private string last_name;
    private string current_phone;
    private string phone;
    private ICommand change_password_command;
    private ICommand edit_user_info_command;
    private ICommand request_email_activation;
    private ICommand initialize_otp_command;
    private DomainManager _CT_ClientDataManager;
    /// <summary>
    /// A copy of NewPassword taken when the change is sent, so that clearing or retyping the boxes
    /// before the answer arrives does not alter what gets stored.
    /// </summary>
    private string NEW_PASSWORD;
    /// <summary>
    /// Starts as an empty string while e_mail starts null, and string inequality treats the two as
    /// different.
    /// </summary>
    private string current_e_mail = string.Empty;
    /// <summary>
    /// Created with the view model and reset, not replaced, by ClearAccountData.
    /// </summary>
    private TwoFactorViewModel two_factor_authentification = new TwoFactorViewModel();

    public AccountViewModel(DomainManager _CT_ClientDataManager)
    {
        this._CT_ClientDataManager = _CT_ClientDataManager;
        // Every account answer the hub delivers is parsed in HandleAccountRequestResult.
        _CT_ClientDataManager.SetAccountResultCallBack(new ActionHandler(this.HandleAccountRequestResult));

        // Fires every 30000 ms (30 s) on a thread-pool thread rather than the UI thread; the request
        // for the activation mail starts it (Request_Email_Activation).
        TIMER = new System.Timers.Timer(30000);
        // AutoReset keeps the timer firing every interval until Stop, instead of firing once.
        TIMER.AutoReset = true;
        TIMER.Elapsed += (object THIS, System.Timers.ElapsedEventArgs args) =>
        {
            // The reply is not returned here. It reaches OnAccountRequestResult, which stops this
            // timer once the server reports the address activated.
            RefreshSession();
        };
    }

    public void StopRefreshTimer()
    {
        // Only stops the timer and keeps the object, so Request_Email_Activation can start it
        // again.
        TIMER?.Stop();
    }

    public string UserName
    {
        get { return this.user_name; }
        set
        {
            // Like every setter here, it raises notifications only on a real change, so assigning
            // the same value again updates no binding.
            if (this.user_name != value)
            {
                this.user_name = value;
                this.OnPropertyChanged("UserName");
            }
        }
    }

    public string CurrentPassword
    {
        get { return this.current_password; }
        set
        {
            if (this.current_password != value)
            {
                this.current_password = value;
                this.OnPropertyChanged("CurrentPassword");
            }
        }
    }

    public string NewPassword
    {
        get { return this.new_password; }
        set
        {
            if (this.new_password != value)
            {
                this.new_password = value;
                this.OnPropertyChanged("NewPassword");
            }
        }
    }

    public string ConfirmNewPassword
    {
        get { return this.confirm_new_password; }
        set
        {
            if (this.confirm_new_password != value)
            {
                this.confirm_new_password = value;
                this.OnPropertyChanged("ConfirmNewPassword");
            }
        }
    }

    public string EMail
    {
        get { return this.e_mail; }
        set
        {
            if (this.e_mail != value)
            {
                this.e_mail = value;
                this.OnPropertyChanged("EMail");
                // The derived properties have no setters, so the page only re-reads them because
                // they are named here.
                this.OnPropertyChanged("IsEmailChanged");
                this.OnPropertyChanged("IsValidEmailAddress");
                this.OnPropertyChanged("OK_Enabled");
                this.OnPropertyChanged("Can_Request_Email_Activation");
                // Also reached from OnAccountRequestResult when the server's address differs from
                // the shown one, so a refresh that replaces an unsaved edit stops polling as well.
                this.TIMER.Stop();
            }
        }
    }

    public string CurrentEMail
    {
        get { return this.current_e_mail; }
        set
        {
            if (this.current_e_mail != value)
            {
                this.current_e_mail = value;
                // Only the derived flags are notified, and no change is raised under the name
                // CurrentEMail.
                this.OnPropertyChanged("IsEmailChanged");
                this.OnPropertyChanged("OK_Enabled");
            }
        }
    }

    public bool IsEmailChanged { get { return this.EMail != this.CurrentEMail; } }

    /// <summary>
    /// Re-evaluated by the binding each time the EMail setter raises its name.
    /// </summary>
    public bool IsValidEmailAddress { get { return EmailValidator.IsValidEmail(this.EMail); } }

    /// <summary>
    /// True for a null, empty or whitespace-only address.
    /// </summary>
    public bool IsEmailEmpty { get { return string.IsNullOrWhiteSpace(this.EMail); } }

    public bool IsEmailActivated
    {
        get { return this.email_activated; }
        set
        {
            if (this.email_activated != value)
            {
                this.email_activated = value;
                this.OnPropertyChanged("IsEmailActivated");
            }
        }
    }

    public string CurrentFirstName
    {
        get { return this.current_first_name; }
        set
        {
            if (this.current_first_name != value)
            {
                this.current_first_name = value;
                this.OnPropertyChanged("CurrentFirstName");
                // UserDisplayName is built from the current names, so it must be re-read when
                // either one changes.
                this.OnPropertyChanged("UserDisplayName");
                this.OnPropertyChanged("OK_Enabled");
            }
        }
    }

    public string FirstName
    {
        get { return this.first_name; }
        set
        {
            if (this.first_name != value)
            {
                this.first_name = value;
                this.OnPropertyChanged("FirstName");
                this.OnPropertyChanged("OK_Enabled");
            }
        }
    }

    public string CurrentLastName
    {
        get { return this.current_last_name; }
        set
        {
            if (this.current_last_name != value)
            {
                this.current_last_name = value;
                this.OnPropertyChanged("CurrentLastName");
                this.OnPropertyChanged("UserDisplayName");
                this.OnPropertyChanged("OK_Enabled");
            }
        }
    }

    public string LastName
    {
        get { return this.last_name; }
        set
        {
            if (this.last_name != value)
            {
                this.last_name = value;
                this.OnPropertyChanged("LastName");
                this.OnPropertyChanged("OK_Enabled");
            }
        }
    }

    public string CurrentPhone
    {
        get { return this.current_phone; }
        set
        {
            if (this.current_phone != value)
            {
                this.current_phone = value;
                this.OnPropertyChanged("CurrentPhone");
                this.OnPropertyChanged("OK_Enabled");
            }
        }
    }

    public string Phone
    {
        get { return this.phone; }
        set
        {
            if (this.phone != value)
            {
                this.phone = value;
                this.OnPropertyChanged("Phone");
                this.OnPropertyChanged("OK_Enabled");
            }
        }
    }

    /// <summary>
    /// An invalid address alone does not count as a change, but any change to a name or the phone
    /// does. Example: Phone "1"→"2" with EMail "x" gives true, while EMail "x" alone gives false.
    /// </summary>
    public bool ArePersonalInfoChangedAndValidated =>
        (FirstName != CurrentFirstName) ||
        (LastName != CurrentLastName) ||
        (Phone != CurrentPhone) ||
        (IsEmailChanged && IsValidEmailAddress);

    public string UserDisplayName
    {
        get
        {
            // Falls back to the sign-in name only when both names are blank. Otherwise a null part
            // concatenates as empty: "Ann" with no last name gives "Ann ".
            if (string.IsNullOrWhiteSpace(CurrentFirstName) &&
                string.IsNullOrWhiteSpace(CurrentLastName))
            {
                return UserName;
            }
            else
            {
                return CurrentFirstName + " " + CurrentLastName;
            }
        }
    }

    public TwoFactorViewModel TwoFactorViewModel
    {
        get { return two_factor_authentification; }
        private set { two_factor_authentification = value; }
    }

    public ICommand ChangePasswordCommand
    {
        get
        {
            // Created on first read and then reused. CanExecute is always true, so the button
            // stays enabled and the checks happen in Change_Password.
            if (change_password_command == null)
                change_password_command = new RelayCommand(param => this.Change_Password(param), param => true);

            return change_password_command;
        }
    }

    public ICommand EditPersonalInfoCommand
    {
        get
        {
            if (edit_user_info_command == null)
                edit_user_info_command = new RelayCommand(param => this.Edit_Personal_Info(param), param => true);

            return edit_user_info_command;
        }
    }

    public ICommand RequestEmailActivationCommand
    {
        get
        {
            if (request_email_activation == null)
                request_email_activation = new RelayCommand(param => this.Request_Email_Activation(), param => true);

            return request_email_activation;
        }
    }

    public ICommand InitializeOTPCommand
    {
        get
        {
            if (initialize_otp_command == null)
                initialize_otp_command = new RelayCommand(param => this.Initialize_OTP(param), param => true);

            return initialize_otp_command;
        }
    }

    public void RevertPersonalInfo()
    {
        // Discards edits by copying the server's values back. If the address differed, the EMail
        // setter also stops polling.
        this.EMail = this.CurrentEMail;
        this.FirstName = this.CurrentFirstName;
        this.LastName = this.CurrentLastName;
        this.Phone = this.CurrentPhone;
    }

    public void ClearAccountData()
    {
        // Only the editable copies are emptied, while UserName and the Current* values stay. The
        // comparisons therefore report changes until the next answer arrives.
        this.EMail = string.Empty;
        this.FirstName = string.Empty;
        this.LastName = string.Empty;
        this.Phone = string.Empty;
        this.IsEmailActivated = false;
        this.ClearChangePasswordFields();
        this.TwoFactorViewModel.Reset();
    }

    private void ClearChangePasswordFields()
    {
        CurrentPassword = string.Empty;
        NewPassword = string.Empty;
        ConfirmNewPassword = string.Empty;
    }

    public void RefreshSession()
    {
        // Fire-and-forget: the account arrives later through HandleAccountRequestResult. The timer
        // calls this from a thread-pool thread.
        this._CT_ClientDataManager.Request_User_Info();
    }

    private void Change_Password(object anObj)
    {
        // This is the only local check, so two empty boxes that match still go to the server.
        if (this.NewPassword != this.ConfirmNewPassword)
        {
            ShellApplication.shellWindow.ShowMessage(LocalizationLookup.USERFORM_ERROR_NO_MATCH, MessageBoxImage.Exclamation);
            return;
        }
        this._CT_ClientDataManager.Change_Password(this.CurrentPassword, this.NewPassword);
        // Kept until the server answers: on success it becomes the hub's password (OnPasswordChangeResult).
        this.NEW_PASSWORD = this.NewPassword;
    }

    private void Edit_Personal_Info(object parameter)
    {
        // Every field is sent, and each ...Change flag marks the ones that differ from their
        // Current* values. CurrentPassword is filled in only for an address change.
        EditUserRequest _CT_AccountEditionData = new EditUserRequest
        {
            UserName = this.UserName,
            CurrentPassword = null,
            NewEmail = this.EMail,
            NewPhone = this.Phone,
            NewFirstName = this.FirstName,
            NewLastName = this.LastName,
            EMailChange = this.EMail != this.CurrentEMail,
            PhoneChange = this.Phone != this.CurrentPhone,
            FirstNameChange = this.FirstName != this.CurrentFirstName,
            LastNameChange = this.LastName != this.CurrentLastName
        };

        if (this.IsEmailChanged)
        {
            if (!this.IsValidEmailAddress)
            {
                ShellApplication.shellWindow.ShowMessage("Email address is not valid", MessageBoxImage.Exclamation);
                return;
            }

            string currentPassword = string.Empty;
            // The prompt is posted to the dispatcher, so this method returns before the user
            // answers, and the request is sent, or not, from inside the callback.
            AppDispatcher.GetDispatcher().BeginInvoke(new Action(() =>
            {
                if (MainWindow.PromptForPassword(
                    "user_sign_in_prompt_title",
                    "user_sign_in_prompt_message",
                    ShellApplication.shellWindow,
                    ref currentPassword))
                {
                    // The typed password is checked against the hub's stored one before sending. A
                    // mismatch, or a cancelled prompt, sends nothing.
                    if (this._CT_ClientDataManager.UserPassword == currentPassword)
                    {
                        // Cleared before sending because a changed address has not been activated.
                        this.IsEmailActivated = false;
                        _CT_AccountEditionData.CurrentPassword = currentPassword;
                        this._CT_ClientDataManager.AccountRequest(RequestKind.EditUserRequestV2, _CT_AccountEditionData);
                    }
                    else
                    {
                        ShellApplication.shellWindow.ShowMessage("WRONG_PASSWORD", MessageBoxImage.Asterisk);
                    }
                }
            }));
        }
        else
        {
            // Without an address change there is no password prompt, and the request goes out at
            // once.
            _CT_ClientDataManager.AccountRequest(RequestKind.EditUserRequestV2, _CT_AccountEditionData);
        }
    }

    /// <summary>
    /// Asks for the activation mail, then refreshes the account every 30 s until the server reports the
    /// address activated or the user edits it.
    /// </summary>
    private void Request_Email_Activation()
    {
        this._CT_ClientDataManager.Request_Email_Activation();
        this.TIMER.Start();
    }

    private void Initialize_OTP(object parameter)
    {
        // The command parameter is not used. Submission is left to the two-factor view model.
        this.TwoFactorViewModel?.SubmitOtp();
    }

    /// <summary>
    /// The hub calls it with the server's answers to the account's requests (Request_User_Info and
    /// AccountRequest): the answer to the password change (ChangePasswordResult) carries its result, every
    /// other answer the account as the server now holds it. They arrive on the connection's thread, so
    /// the fields the pages bind are set on the UI thread.
    /// </summary>
    private void HandleAccountRequestResult(object sender, MessageReceivedArgs args)
    {
        if (args.Envelope.Header.Kind == MessageKind.ChangePasswordResult)
        {
            // Deserialized on the connection's thread, and only the handling is posted to the
            // dispatcher.
            ResponseMessage response = Serializer.Deserialize<ResponseMessage>(args.Envelope.Body);
            AppDispatcher.GetDispatcher().BeginInvoke(new Action(() => this.OnPasswordChangeResult(response.Result)));
            return;
        }
        UserProfile profile = Serializer.Deserialize<UserProfile>(args.Envelope.Body);
        AppDispatcher.GetDispatcher().BeginInvoke(new Action(() => this.OnAccountRequestResult(profile)));
    }

    /// <summary>
    /// The server changed the password: the hub keeps the new one for the next sign-in and the boxes are
    /// emptied. A refusal or an error keeps the old password and the boxes, and tells the user why.
    /// </summary>
    private void OnPasswordChangeResult(ResponseCode result)
    {
        if (result == ResponseCode.Ok)
        {
            this._CT_ClientDataManager.UserPassword = this.NEW_PASSWORD;
            this.ClearChangePasswordFields();
            return;
        }
        // NEW_PASSWORD stays set after a failure and is overwritten by the next Change_Password.
        App.Firewall.PasswordDialog.ShowFailure(result);
    }

    private void OnAccountRequestResult(UserProfile requestResult)
    {
        // Every answer, the 30 s refreshes included, overwrites both copies of each field, so
        // unsaved edits give way to the server's values.
        this.UserName = this._CT_ClientDataManager.UserName;
        this.EMail = this.CurrentEMail = requestResult.Email;
        this.CurrentFirstName = this.FirstName = requestResult.FirstName;
        this.CurrentLastName = this.LastName = requestResult.LastName;
        this.CurrentPhone = this.Phone = requestResult.Phone;

        this.IsEmailActivated = requestResult.IsEmailActivated;
        // Ends the polling that Request_Email_Activation started.
        if (requestResult.IsEmailActivated) this.TIMER.Stop();

        this._CT_ClientDataManager.CanUserReceiveAssistanceRequest = requestResult.IsTUGAvailable;
        this._CT_ClientDataManager.LoggedWithExternalAuthentication = requestResult.UserLoggedExternally;
        // Read after the names above are set, so the hub gets the new display name.
        this._CT_ClientDataManager.LoggedUser = this.UserDisplayName;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged(string name)
    {
        // Copying the delegate first means a handler removed after the null check cannot lead to a
        // call on null.
        PropertyChangedEventHandler handler = this.PropertyChanged;
        if (handler != null)
        {
            handler(this, new PropertyChangedEventArgs(name));
        }
    }
}

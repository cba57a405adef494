using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

using App.Views;
using ControlCenterResources;

internal sealed partial class DomainSettingsViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// The username starts from a resource default. The optional admin fields start as null until
    /// ClearAdminFields sets them to empty.
    /// </summary>
    private string domainAdminUsername = Strings.DefaultDomainAdminUsername;
    private string domainAdminPassword = string.Empty;
    private string domainAdminPasswordConfirm = string.Empty;
    private string domainAdminEmail;
    private string domainAdminFirstName;
    private string domainAdminLastName;
    private string domainAdminPhone;

    private bool isInEditDomainMode;
    private bool isInCreateDomainMode;

    private bool assistanceRequestNotificationEmailEnabled;
    private bool accountingNotificationEmailEnabled;

    private DomainManager domainManager;
    private LicenseSettings pendingChanges = new LicenseSettings();

    private RelayCommand saveDomainCommand;
    private RelayCommand saveDomainOptionsCommand;
    private RelayCommand createDomainCommand;
    private RelayCommand registerDomainLicenseCommand;
    private RelayCommand unregisterDomainLicenseCommand;
    private RelayCommand renewDomainLicenseCommand;

    private CancellationTokenSource serverRestartCancellationTokenSource;

    /// <summary>
    /// Manager must be set before RestoreFromDomainManager, which reads the manager's protocol
    /// state. The server-message action is added to the manager passed in.
    /// </summary>
    public DomainSettingsViewModel(DomainManager manager)
    {
        Manager = manager;
        Manager.AddAction(new ActionHandler(OnServerMessage));
        RestoreFromDomainManager();
    }

    public event PropertyChangedEventHandler PropertyChanged;

    #region Properties
    public DomainManager Manager
    {
        get
        {
            return domainManager;
        }
        private set
        {
            // The handlers are removed from the old manager before being added to the new one.
            // Otherwise events would be handled twice, and the old manager would keep this view
            // model referenced.
            if (value != domainManager)
            {
                if (domainManager != null)
                {
                    domainManager.ServerProtocol.PropertyChanged -=
                        OnServerProtocolPropertyChanged;
                    domainManager.CurrentDomainProperties.PropertyChanged -=
                        OnCurrentDomainPropertiesPropertyChanged;
                }
                domainManager = value;
                if (domainManager != null)
                {
                    domainManager.ServerProtocol.PropertyChanged +=
                        OnServerProtocolPropertyChanged;
                    domainManager.CurrentDomainProperties.PropertyChanged +=
                        OnCurrentDomainPropertiesPropertyChanged;
                }
                RaisePropertyChanged(nameof(Manager));
            }
        }
    }

    public string AdminUsername
    {
        get
        {
            return domainAdminUsername;
        }
        set
        {
            if (domainAdminUsername != value)
            {
                domainAdminUsername = value;
                RaisePropertyChanged(nameof(AdminUsername));
            }
        }
    }

    public string AdminPassword
    {
        get
        {
            return domainAdminPassword;
        }
        set
        {
            if (domainAdminPassword != value)
            {
                domainAdminPassword = value;
                RaisePropertyChanged(nameof(AdminPassword));
            }
        }
    }

    public string ConfirmAdminPassword
    {
        get
        {
            return domainAdminPasswordConfirm;
        }
        set
        {
            if (domainAdminPasswordConfirm != value)
            {
                domainAdminPasswordConfirm = value;
                RaisePropertyChanged(nameof(ConfirmAdminPassword));
            }
        }
    }

    public string AdminEmail
    {
        get
        {
            return domainAdminEmail;
        }
        set
        {
            if (domainAdminEmail != value)
            {
                domainAdminEmail = value;
                RaisePropertyChanged(nameof(AdminEmail));
            }
        }
    }

    public string AdminFirstName
    {
        get
        {
            return domainAdminFirstName;
        }
        set
        {
            if (domainAdminFirstName != value)
            {
                domainAdminFirstName = value;
                RaisePropertyChanged(nameof(AdminFirstName));
            }
        }
    }

    public string AdminLastName
    {
        get
        {
            return domainAdminLastName;
        }
        set
        {
            if (domainAdminLastName != value)
            {
                domainAdminLastName = value;
                RaisePropertyChanged(nameof(AdminLastName));
            }
        }
    }

    public string AdminPhone
    {
        get
        {
            return domainAdminPhone;
        }
        set
        {
            if (domainAdminPhone != value)
            {
                domainAdminPhone = value;
                RaisePropertyChanged(nameof(AdminPhone));
            }
        }
    }

    public bool IsInEditDomainMode
    {
        get
        {
            return isInEditDomainMode;
        }
        private set
        {
            if (isInEditDomainMode != value)
            {
                isInEditDomainMode = value;
                RaisePropertyChanged(nameof(IsInEditDomainMode));
            }
        }
    }

    public bool IsInCreateDomainMode
    {
        get
        {
            return isInCreateDomainMode;
        }
        private set
        {
            if (isInCreateDomainMode != value)
            {
                isInCreateDomainMode = value;
                RaisePropertyChanged(nameof(IsInCreateDomainMode));
            }
        }
    }

    public bool IsAssistanceRequestNotificationEmailEnabled
    {
        get
        {
            return assistanceRequestNotificationEmailEnabled;
        }
        set
        {
            if (assistanceRequestNotificationEmailEnabled == value)
                return;

            // Turning the option off clears the stored address. The email then differs from
            // pendingChanges, so the options count as changed and can be saved as blank.
            if (!value)
            {
                Manager.CurrentDomainProperties.AssistanceRequestNotificationEmail =
                    string.Empty;
            }

            assistanceRequestNotificationEmailEnabled = value;
            RaisePropertyChanged(nameof(IsAssistanceRequestNotificationEmailEnabled));
            // The validity and save flags depend on this switch, so bindings are told to read them
            // again.
            RaisePropertyChanged(nameof(IsAssistanceRequestNotificationEmailValid));
            RaisePropertyChanged(nameof(CanSaveDomainOptions));
        }
    }

    public bool IsAccountingNotificationEmailEnabled
    {
        get
        {
            return accountingNotificationEmailEnabled;
        }
        set
        {
            if (accountingNotificationEmailEnabled == value)
                return;

            if (!value)
            {
                Manager.CurrentDomainProperties.AccountingNotificationEmail =
                    string.Empty;
            }

            accountingNotificationEmailEnabled = value;
            RaisePropertyChanged(nameof(IsAccountingNotificationEmailEnabled));
            RaisePropertyChanged(nameof(IsAccountingNotificationEmailValid));
            RaisePropertyChanged(nameof(CanSaveDomainOptions));
        }
    }

    public bool IsAssistanceRequestNotificationEmailValid
    {
        get
        {
            // Whitespace-only or empty addresses are rejected here before the validator runs.
            if (string.IsNullOrWhiteSpace(
                Manager.CurrentDomainProperties.AssistanceRequestNotificationEmail)
                )
            {
                return false;
            }

            return
                EmailValidator.IsValidNotificationEmail(
                    Manager.CurrentDomainProperties.AssistanceRequestNotificationEmail);
        }
    }

    public bool IsAccountingNotificationEmailValid
    {
        get
        {
            if (string.IsNullOrWhiteSpace(
                Manager.CurrentDomainProperties.AccountingNotificationEmail)
                )
            {
                return false;
            }

            return
                EmailValidator.IsValidNotificationEmail(
                    Manager.CurrentDomainProperties.AccountingNotificationEmail);
        }
    }

    public bool CanSaveDomain
    {
        get
        {
            return HasDomainMetadataChanges();
        }
    }

    private bool HasDomainMetadataChanges()
    {
        // The != operator compares strings by ordinal value, so a change in case or whitespace
        // alone counts as an unsaved change.
        if (pendingChanges.CompanyName !=
            Manager.CurrentDomainProperties.CompanyName ||
            pendingChanges.Address != Manager.CurrentDomainProperties.Address ||
            pendingChanges.City != Manager.CurrentDomainProperties.City ||
            pendingChanges.State != Manager.CurrentDomainProperties.State ||
            pendingChanges.Zip != Manager.CurrentDomainProperties.Zip ||
            pendingChanges.Country != Manager.CurrentDomainProperties.Country)
        {
            return true;
        }

        return false;
    }

    public bool CanSaveDomainOptions
    {
        get
        {
            // Saving options needs both valid enabled addresses and at least one option that
            // differs from the snapshot.
            if (IsEmailValid() &&
                HasDomainValueChanges())
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Compares every option field against the snapshot in pendingChanges. Any single difference
    /// enables saving.
    /// </summary>
    private bool HasDomainValueChanges()
    {
        if (
            pendingChanges.ConnectionCommentEnabled !=
            Manager.CurrentDomainProperties.ConnectionCommentEnabled ||
            pendingChanges.ConnectionLogEnabled !=
            Manager.CurrentDomainProperties.ConnectionLogEnabled ||
            pendingChanges.StrongPasswordPolicyEnabled !=
            Manager.CurrentDomainProperties.StrongPasswordPolicyEnabled ||
            pendingChanges.MustChangePasswordNextLogin !=
            Manager.CurrentDomainProperties.MustChangePasswordNextLogin ||
            pendingChanges.RequireInfoForAssistanceRequest !=
            Manager.CurrentDomainProperties.RequireInfoForAssistanceRequest ||
            pendingChanges.AccountingNotificationEmail !=
            Manager.CurrentDomainProperties.AccountingNotificationEmail ||
            pendingChanges.AssistanceRequestNotificationEmail !=
            Manager.CurrentDomainProperties.AssistanceRequestNotificationEmail)
        {
            return true;
        }

        return false;
    }

    private bool IsEmailValid()
    {
        // A notification address is checked only while its option is enabled. A disabled option
        // with an empty address still counts as valid.
        if (IsAssistanceRequestNotificationEmailEnabled &&
            !IsAssistanceRequestNotificationEmailValid)
        {
            return false;
        }

        if (IsAccountingNotificationEmailEnabled &&
            !IsAccountingNotificationEmailValid)
        {
            return false;
        }

        return true;
    }

    public void ClearAdminFields()
    {
        // The username goes back to the default rather than empty, matching its initial value. All
        // other admin fields become empty strings, not null.
        AdminPassword = string.Empty;
        ConfirmAdminPassword = string.Empty;
        AdminEmail = string.Empty;
        AdminUsername = Strings.DefaultDomainAdminUsername;
        AdminFirstName = string.Empty;
        AdminLastName = string.Empty;
        AdminPhone = string.Empty;
    }

    public RelayCommand SaveDomainCommand
    {
        get
        {
            // Each command is created once on first access and reused. CanExecute is always true,
            // so validation happens inside the executed method rather than by disabling the
            // button.
            return saveDomainCommand ??
                (saveDomainCommand = new RelayCommand((_) => SaveDomain(), (_) => true) );
        }
    }

    public RelayCommand SaveDomainOptionsCommand
    {
        get
        {
            return saveDomainOptionsCommand ??
                (saveDomainOptionsCommand = new RelayCommand((_) => SaveDomainOptions(),
                                                             (_) => true));
        }
    }

    public RelayCommand CreateDomainCommand
    {
        get
        {
            return createDomainCommand ??
                (createDomainCommand = new RelayCommand((_) => CreateDomain(), (_) => true) );
        }
    }

    public RelayCommand RegisterDomainLicenseCommand
    {
        get
        {
            return registerDomainLicenseCommand ??
                (registerDomainLicenseCommand = new RelayCommand((_) => RegisterDomainLicense(),
                                                                 (_) => true));
        }
    }

    public RelayCommand UnregisterDomainLicenseCommand
    {
        get
        {
            return unregisterDomainLicenseCommand ??
                (unregisterDomainLicenseCommand = new RelayCommand((data) => UnregisterDomainLicense(data),
                                                                   (_) => true));
        }
    }

    public RelayCommand RenewDomainLicenseCommand
    {
        get
        {
            return renewDomainLicenseCommand ??
                (renewDomainLicenseCommand = new RelayCommand((data) => RenewDomainLicense(data),
                                                              (_) => true));
        }
    }
    #endregion //Properties

    protected void RaisePropertyChanged(string propertyName)
    {
        // The handler is copied to a local first, so a subscriber removed between the null check
        // and the call cannot cause a null invocation.
        PropertyChangedEventHandler handler = PropertyChanged;
        if (handler != null)
        {
            handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    #region Private helpers

    private bool CanSendCreateDomainRequest()
    {
        if (!Clock.IsOperatorStringValid(ShellApplication.Manager.DomainEdit))
        {
            ShellApplication.Messages.WarningOutput(Strings.InvalidDomainName);

            return false;
        }

        // The 4-character minimum applies only when the edited name differs from the current
        // Domain. An existing short name such as "abc" can be saved unchanged, but a new name
        // "abd" is rejected.
        if (ShellApplication.Manager.DomainEdit != ShellApplication.Manager.Domain &&
            ShellApplication.Manager.DomainEdit.Length < 4)
        {
            ShellApplication.Messages.WarningOutput(Strings.InvalidDomainMinLength);

            return false;
        }

        // The company name must be at least 2 characters, in both edit and create mode.
        if (ShellApplication.Manager.CurrentDomainProperties.CompanyName.Length < 2)
        {
            ShellApplication.Messages.WarningOutput(Strings.InvalidCompanyNameMinLength);

            return false;
        }

        // The admin account checks apply only when creating a domain. Edit mode skips them because
        // no new administrator is sent.
        if (IsInCreateDomainMode)
        {
            if (string.IsNullOrWhiteSpace(AdminUsername))
            {
                ShellApplication.Messages.WarningOutput(Strings.InvalidAdminUsername);

                return false;
            }

            // The password must be at least 8 characters. A 7-character password is rejected
            // before the confirmation is compared.
            if (AdminPassword.Length < 8)
            {
                ShellApplication.Messages.WarningOutput(Strings.InvalidAdminPasswordMinLength);

                return false;
            }

            if (AdminPassword != ConfirmAdminPassword)
            {
                ShellApplication.Messages.WarningOutput(Strings.InvalidAdminPasswordConfirm);

                return false;
            }

            // Both tests must pass, so an empty or null email is always refused, whatever
            // IsEmailValid returns for it.
            if (!EmailValidator.IsEmailValid(AdminEmail) || string.IsNullOrEmpty(AdminEmail))
            {
                ShellApplication.Messages.WarningOutput(Strings.InvalidAdminEmail);

                return false;
            }
        }

        return true;
    }

    private void CreateDomain()
    {
        // The && short-circuits, so validation and its warnings run only after the user has
        // answered Yes. If the user declines, nothing is checked or sent.
        if (ShellApplication.Messages.ShowYesNoQuestion(
                Strings.MessageBoxCreateDomainTitle,
                Strings.MessageBoxCreateDomainConfirmation + ShellApplication.Manager.DomainEdit +
                Strings.MessageBoxCreateDomainConfirmationEnd,
                MessageBoxImage.Question) &&
            CanSendCreateDomainRequest())
        {
            ShellApplication.Manager.CreateDomain(AdminUsername, AdminPassword, AdminEmail,
                                                  AdminFirstName, AdminLastName, AdminPhone);
            serverRestartCancellationTokenSource = new CancellationTokenSource();
            // The wait runs on a separate task so the 15-second wait does not block the UI thread.
            // The token source is created before the task starts because the task reads it
            // straight away.
            Task waitTask = new Task(WaitForDomainCreationResponse);
            waitTask.Start();
        }
    }

    private void SaveDomain()
    {
        // Saving reuses the create-request checks. In edit mode only the domain name and company
        // name rules apply.
        if (CanSendCreateDomainRequest())
        {
            ShellApplication.Manager.SaveDomain();
        }
    }

    private void SaveDomainOptions()
    {
        ShellApplication.Manager.SaveDomainOptions();
    }

    private void RegisterDomainLicense()
    {
        string urlGenerationMessage = string.Empty;
        // The request is sent only if the dialog is confirmed. The text the user typed, possibly
        // empty, becomes the payload.
        if (ShellApplication.Messages.ShowInputDialog(
            Strings.MessageBoxExternalProcessConfirmationTitle,
            Strings.MessageBoxGenerateDebRequestFileConfirmation,
            ref urlGenerationMessage)
            )
        {
            ManagerRequest request = new ManagerRequest();
            request.Payload = urlGenerationMessage;
            ShellApplication.Manager.SendRequest(RequestKind.DomainLicense, request);
        }
    }

    private void UnregisterDomainLicense(Object data)
    {
        // data must be an object array holding the domain in slot 0 and a DomainAction in slot 1.
        // Any other shape throws on the cast or the index.
        Object[] arguments = (Object[])data;
        Object domain = arguments[0];
        DomainAction action = (DomainAction)arguments[1];

        string caption = Strings.MessageBoxUnregisterLicenseConfirmation;
        // The action is passed as its integer value. A known product gets the product warning,
        // anything else the domain warning.
        if (LicenseRules.IsKnownProduct((int)action))
        {
            caption += Strings.MessageBoxUnregisterProductLicenseWarning;
        }
        else
        {
            caption += Strings.MessageBoxUnregisterDomainLicenseWarning;
        }

        if (ShellApplication.Messages.ShowYesNoQuestion(
                Strings.MessageBoxUnregisterLicenseTitle,
                caption,
                MessageBoxImage.Exclamation)
            )
        {
            // The domain is sent as its ToString() text.
            ShellApplication.Manager.UnregisterLicense(domain.ToString());
        }
    }

    private void RenewDomainLicense(Object data)
    {
        string postData = string.Empty;
        if (ShellApplication.Messages.ShowInputDialog(
            Strings.MessageBoxExternalProcessConfirmationTitle,
            Strings.MessageBoxGetDomainLicenseConfirmation,
            ref postData)
            )
        {
            ManagerRequest request = new ManagerRequest();
            request.Payload = postData;
            // The command parameter becomes the request identifier as text, so a null parameter
            // throws here.
            request.Identifier = data.ToString();
            ShellApplication.Manager.SendRequest(RequestKind.DomainLicense, request);
        }
    }

    private void RestoreFromDomainManager()
    {
        // A disconnected server is treated as create mode, so the screen offers domain creation
        // until a connection reports otherwise.
        if (domainManager.ServerProtocol.IsConnected)
        {
            // While connected, the two modes are always opposite, driven by IsCreatingDomain.
            IsInEditDomainMode = !Manager.ServerProtocol.IsCreatingDomain;
            IsInCreateDomainMode = Manager.ServerProtocol.IsCreatingDomain;
        }
        else
        {
            IsInEditDomainMode = false;
            IsInCreateDomainMode = true;
        }
    }

    /// <summary>
    /// Takes a snapshot of the current properties into pendingChanges. Later differences from this
    /// snapshot are what enable the save commands.
    /// </summary>
    private void CopyCurrentDomainProperties()
    {
        pendingChanges.CompanyName = Manager.CurrentDomainProperties.CompanyName;
        pendingChanges.Address = Manager.CurrentDomainProperties.Address;
        pendingChanges.City = Manager.CurrentDomainProperties.City;
        pendingChanges.State = Manager.CurrentDomainProperties.State;
        pendingChanges.Zip = Manager.CurrentDomainProperties.Zip;
        pendingChanges.Country = Manager.CurrentDomainProperties.Country;
        pendingChanges.ConnectionCommentEnabled = Manager.CurrentDomainProperties.ConnectionCommentEnabled;
        pendingChanges.ConnectionLogEnabled = Manager.CurrentDomainProperties.ConnectionLogEnabled;
        pendingChanges.StrongPasswordPolicyEnabled = Manager.CurrentDomainProperties.StrongPasswordPolicyEnabled;
        pendingChanges.MustChangePasswordNextLogin = Manager.CurrentDomainProperties.MustChangePasswordNextLogin;
        pendingChanges.AssistanceRequestNotificationEmail = Manager.CurrentDomainProperties.AssistanceRequestNotificationEmail;
        pendingChanges.RequireInfoForAssistanceRequest = Manager.CurrentDomainProperties.RequireInfoForAssistanceRequest;
        pendingChanges.AccountingNotificationEmail = Manager.CurrentDomainProperties.AccountingNotificationEmail;
    }

    /// <summary>
    /// Only connection and domain-creation state affect the mode, so other protocol properties are
    /// ignored.
    /// </summary>
    private void OnServerProtocolPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (
            e.PropertyName == nameof(Manager.ServerProtocol.IsConnected) ||
            e.PropertyName == nameof(Manager.ServerProtocol.IsCreatingDomain)
            )
        {
            RestoreFromDomainManager();
        }
    }

    /// <summary>
    /// The server's messages that the hub passes on after handling them. The answer to a domain
    /// creation ends the wait for it. Domain info and options have been copied into
    /// CurrentDomainProperties by the hub, so they become the snapshot edits are compared with, and
    /// a notification switch is on when its address is set.
    /// </summary>
    private void OnServerMessage(object sender, MessageReceivedArgs args)
    {
        switch (args.Envelope.Header.Kind)
        {
            case MessageKind.CreateDomain:
                serverRestartCancellationTokenSource?.Cancel();
                break;
            case MessageKind.DomainOptions:
                IsAssistanceRequestNotificationEmailEnabled =
                    !string.IsNullOrEmpty(Manager.CurrentDomainProperties.AssistanceRequestNotificationEmail);
                IsAccountingNotificationEmailEnabled =
                    !string.IsNullOrEmpty(Manager.CurrentDomainProperties.AccountingNotificationEmail);
                CopyCurrentDomainProperties();
                RaisePropertyChanged(nameof(CanSaveDomain));
                RaisePropertyChanged(nameof(CanSaveDomainOptions));
                break;
            case MessageKind.DomainInfo:
                CopyCurrentDomainProperties();
                RaisePropertyChanged(nameof(CanSaveDomain));
                RaisePropertyChanged(nameof(CanSaveDomainOptions));
                break;
        }
    }

    private void OnCurrentDomainPropertiesPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            case nameof(Manager.CurrentDomainProperties.CompanyName):
            case nameof(Manager.CurrentDomainProperties.Address):
            case nameof(Manager.CurrentDomainProperties.City):
            case nameof(Manager.CurrentDomainProperties.State):
            case nameof(Manager.CurrentDomainProperties.Zip):
            // Each listed property falls through to the two CanSave notifications after the
            // switch. The default case returns, so changes to any other property raise nothing.
            case nameof(Manager.CurrentDomainProperties.Country): break;

            case nameof(Manager.CurrentDomainProperties.ConnectionLogEnabled): break;
            case nameof(Manager.CurrentDomainProperties.StrongPasswordPolicyEnabled): break;
            case nameof(Manager.CurrentDomainProperties.MustChangePasswordNextLogin): break;
            case nameof(Manager.CurrentDomainProperties.RequireInfoForAssistanceRequest): break;

            // An email change also re-evaluates that address's validity before the common
            // notifications.
            case nameof(Manager.CurrentDomainProperties.AccountingNotificationEmail):
                {
                    RaisePropertyChanged(nameof(IsAccountingNotificationEmailValid));
                } break;
            case nameof(Manager.CurrentDomainProperties.AssistanceRequestNotificationEmail):
                {
                    RaisePropertyChanged(nameof(IsAssistanceRequestNotificationEmailValid));
                } break;

            case nameof(Manager.CurrentDomainProperties.ConnectionCommentEnabled): break;
            default: return;
        }

        RaisePropertyChanged(nameof(CanSaveDomain));
        RaisePropertyChanged(nameof(CanSaveDomainOptions));
    }

    private void WaitForDomainCreationResponse()
    {
        // Blocks this worker for up to 15 seconds on the token's wait handle. WaitOne returns true
        // only if the source is cancelled within that time, so the timeout warning appears unless
        // a response cancels it first.
        if (!serverRestartCancellationTokenSource.Token.WaitHandle.WaitOne(TimeSpan.FromSeconds(15d)))
        {
            ShellApplication.Messages.WarningOutput(Strings.DomainCreationTimeout, MessageBoxImage.Hand);
        }
    }
    #endregion //Private helpers
}

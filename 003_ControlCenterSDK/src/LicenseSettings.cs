using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

using LocalizationResources;

/// <summary>
/// Facility for global representation and management of security policies.
/// </summary>
sealed class LicenseSettings : INotifyPropertyChanged
{
    private bool _connectionCommentEnabled = false;
    private bool _connectionLogEnabled = false;
    private bool _strongPasswordPolicyEnabled = false;
    private bool _isExternalIdentityProviderSupported = false;
    private bool _isEmailEditableForExternalAuthenticatedUsers = false;
    private bool _isAuthorizationManagedExternallyForExternalAuthenticatedUsers = false;
    private ExternalAuthenticationMatchingFieldType _externalAuthenticationMatchingField;

    private DateTime _gracePeriodEndTime;

    private bool _mustChangePasswordNextLogin = false;
    private string _assistanceRequestNotificationEmail = String.Empty;
    private string _accountingNotificationEmail = String.Empty;
    private bool _requireInfoForAssistanceRequest = false;

    /// <summary>
    /// Create an instance of LicenseSettings.
    /// </summary>
    public LicenseSettings()
    {
        // Any change reported by the config proxy re-raises "UbiquityLicenseLevel", so bindings to
        // that name refresh even when this object's own fields did not change.
        ConfigProxy.GetInstance().AddChangedHandler(new System.EventHandler(delegate(object s, EventArgs e) 
        {
            RaisePropertyChanged("UbiquityLicenseLevel");
        }));
    }

    /// <summary>
    /// Returns a list of DomainLicenses for this device.
    /// </summary>
    public ObservableCollection<DomainLicense> DomainLicenses
    {
        get
        {
            return _domainLicenses;
        }
        set
        {
            // The new collection is taken as given; no change notice fires when items are added to
            // or removed from it afterwards, only when the whole collection is replaced.
            _domainLicenses = value;
            RaisePropertyChanged("DomainLicenses");
            // The warning text is derived from the licences, so it has to be re-announced whenever
            // the collection is swapped.
            RaisePropertyChanged("DomainLicenseWarningMessage");
        }
    }
    private ObservableCollection<DomainLicense> _domainLicenses = new ObservableCollection<DomainLicense>();

    /// <summary>
    /// Returns the Ubiquity license status for the current session.
    /// </summary>
    public UbiquityLicenseLevel UbiquityLicenseStatus
    {
        get { return _ubiquityLicenseStatus; }
        set
        {
            // Notifications fire only on a real change, so setting the same level twice raises
            // nothing.
            if (_ubiquityLicenseStatus != value)
            {
                _ubiquityLicenseStatus = value;
                // Each derived flag and message reads this value, so each is announced here;
                // "UbiquityLicenseLevel" is raised twice, at the start and near the end.
                RaisePropertyChanged("UbiquityLicenseLevel");
                RaisePropertyChanged("UbiquityDemo");
                RaisePropertyChanged("UbiquityOld");
                RaisePropertyChanged("UbiquityXService");
                RaisePropertyChanged("UbiquityExpired");
                RaisePropertyChanged("UbiquityXLite");
                RaisePropertyChanged("DomainLicenseWarningMessage");
                RaisePropertyChanged("UbiquityLicenseLevel");
                RaisePropertyChanged("HasValidUbiquityDomainLicenseOrDemo");
            }
        }
    }
    /// <summary>
    /// Until a level is set, the device counts as UbiquityOld, and so
    /// HasValidUbiquityDomainLicenseOrDemo is true.
    /// </summary>
    private UbiquityLicenseLevel _ubiquityLicenseStatus = UbiquityLicenseLevel.UbiquityOld;

    /// <summary>
    /// Returns the DateTime for Ubiquity expiration.
    /// </summary>
    public DateTime DomainExpirationTime
    {
        get
        {
            return _domainExpirationTime;
        }
        set
        {
            // DomainExpirationTime feeds the warning message, so a change re-announces that
            // message along with the level.
            if (_domainExpirationTime != value)
            {
                _domainExpirationTime = value;
                RaisePropertyChanged("DomainExpirationTime");
                RaisePropertyChanged("DomainLicenseWarningMessage");
                RaisePropertyChanged("UbiquityLicenseLevel");
            }
        }
    }
    /// <summary>
    /// Codec.NO_LICENSE_EXPIRATION_TIME marks "no expiry"; the warning builder returns an empty
    /// string while it is set.
    /// </summary>
    private DateTime _domainExpirationTime = Codec.NO_LICENSE_EXPIRATION_TIME;


    /// <summary>
    /// Returns a value indicating whether or not this device has old Ubiquity.
    /// </summary>
    public bool UbiquityOld
    {
        get { return UbiquityLicenseStatus == UbiquityLicenseLevel.UbiquityOld; }
    }

    /// <summary>
    /// Returns a value indicating whether or not this device has Ubiquity Essentials.
    /// </summary>
    public bool UbiquityXLite
    {
        get { return UbiquityLicenseStatus == UbiquityLicenseLevel.UbiquityXLite; }
    }

    /// <summary>
    /// Returns a value indicating whether or not this device has Ubiquity Service.
    /// </summary>
    public bool UbiquityXService
    {
        get { return UbiquityLicenseStatus == UbiquityLicenseLevel.UbiquityXService; }
    }

    /// <summary>
    /// Returns a value indicating whether or not this device has expired Ubiquity.
    /// </summary>
    public bool UbiquityExpired
    {
        get { return UbiquityLicenseStatus == UbiquityLicenseLevel.Expired; }
    }

    /// <summary>
    /// Returns a value indicating whether or not this device is running Ubiquity with
    /// a valid domain license or demo.
    /// </summary>
    public bool HasValidUbiquityDomainLicenseOrDemo
    {
        get 
        {
            // The first three terms imply the last one, so this is true for every level except
            // Expired, including UbiquityDemo.
            return UbiquityOld || UbiquityXLite || UbiquityXService || !UbiquityExpired;
        }
    }

    /// <summary>
    /// Returns information about why the Ubiquity domain license is disabled.
    /// </summary>
    public string MissingLicenseMessage
    {
        get
        {
            return AppResources.NoLicenseText;
        }
    }

    /// <summary>
    /// Returns recommended action when the Ubiquity domain license is expired.
    /// </summary>
    public string DomainExpiredMessage
    {
        get
        {
            return AppResources.LicenseExpiredMessagePrefix + AppResources.ProductDisplayName + AppResources.LicenseExpiredMessageSuffix;
        }
    }

    /// <summary>
    /// Has a basic domain concurrent runtime license
    /// </summary>
    public bool HasDomainBasicConcurrentRuntimeAccess
    {
        get
        {
            // True when at least one licence is of a basic concurrent runtime kind; an empty
            // collection gives false.
            return DomainLicenses.Where(x => LicenseValidator.IsBasicConcurrentRuntime(x.GetLicenseKind())).Count() != 0;
        }
    }

    /// <summary>
    /// Has ubiquity unlimited
    /// </summary>
    public bool HasUbiquityXUnlimited
    {
        get
        {
            // Either of the two unlimited kinds counts; each licence's kind is read up to twice.
            return
                DomainLicenses.Where(p => p.GetLicenseKind() == LicenseKind.UbiquityUnlimited || 
                    p.GetLicenseKind() == LicenseKind.InformationManagementUnlimited).Count() != 0;
        }
    }

    /// <summary>
    /// Returns an enum value indicating the specific Ubiquity domain license warning message
    /// The message ID is used to determine if a Ubiquity domain license warning notice can be shown
    /// </summary>
    public ControlCenter.ItemVisibilityId DomainLicenseWarningMessageID
    {
        get
        {
            // The order of these checks mirrors BuildUbiquityDomainLicenseWarningMessage, so the
            // ID matches the message that is shown: expired, then demo, then grace period.
            if (UbiquityLicenseStatus == UbiquityLicenseLevel.Expired)
            {
                return ControlCenter.ItemVisibilityId.DomainLicenseUbiquityExpiredWarning;
            }

            if (UbiquityLicenseStatus == UbiquityLicenseLevel.UbiquityDemo)
            {
                return ControlCenter.ItemVisibilityId.DomainLicenseUbiquityDemoWarning;
            }

            if (IsInGracePeriod())
            {
                return ControlCenter.ItemVisibilityId.DomainLicenseUbiquityGracePeriodWarning;
            }

            // This is also returned when no message is due at all; ShowDomainLicenseWarningMessage
            // checks for an empty message first.
            return ControlCenter.ItemVisibilityId.DomainLicenseUbiquityExpiringWarning;
        }
    }

    /// <summary>
    /// Returns true if Ubiquity Domain License Warning Message is shown
    /// </summary>
    public bool ShowDomainLicenseWarningMessage
    {
        get
        {
            // The message is built first, so the visibility lookup happens only when there is text
            // to show.
            return !string.IsNullOrEmpty(this.DomainLicenseWarningMessage) &&
                ConfigProxy.GetInstance().IsVisible(DomainLicenseWarningMessageID);
        }
    }

    /// <summary>
    /// Returns information about the Ubiquity domain license warning message
    /// </summary>
    public string DomainLicenseWarningMessage
    {
        get
        {
            // The message is rebuilt on every read against the current clock, so day counts change
            // without any property notification.
            return BuildUbiquityDomainLicenseWarningMessage();
        }
    }

    /// <summary>
    /// Returns the name of the company.
    /// </summary>
    public string CompanyName
    {
        get { return _companyName; }
        set
        {
            if (_companyName != value)
            {
                _companyName = value;
                RaisePropertyChanged("CompanyName");
            }
        }
    }
    private string _companyName = String.Empty;

    /// <summary>
    /// Returns the address of the company.
    /// </summary> 
    public string Address
    {
        get { return _address; }
        set
        {
            if (_address != value)
            {
                _address = value;
                RaisePropertyChanged("Address");
            }
        }
    }
    private string _address = String.Empty;

    /// <summary>
    /// Returns the city in which the company resides.
    /// </summary>
    public string City
    {
        get { return _city; }
        set
        {
            if (_city != value)
            {
                _city = value;
                RaisePropertyChanged("City");
            }
        }
    }
    private string _city = String.Empty;

    /// <summary>
    /// Returns the state in which the company resides
    /// </summary>
    public string State
    {
        get { return _state; }
        set
        {
            if (_state != value)
            {
                _state = value;
                RaisePropertyChanged("State");
            }
        }
    }
    private string _state = String.Empty;

    /// <summary>
    /// Returns the zip code of the company.
    /// </summary>
    public string Zip
    {
        get { return _zip; }
        set
        {
            if (_zip != value)
            {
                _zip = value;
                RaisePropertyChanged("Zip");
            }
        }
    }
    private string _zip = String.Empty;

    /// <summary>
    /// Returns the country of the company.
    /// </summary>
    public string Country
    {
        get { return _country; }
        set
        {
            if (_country != value)
            {
                _country = value;
                RaisePropertyChanged("Country");
            }
        }
    }
    private string _country = String.Empty;

    /// <summary>
    /// Connection comments toggle.
    /// </summary>
    /// <value>
    /// Returns true if connection comments are enabled, otherwise returns false.
    /// </value>
    public bool ConnectionCommentEnabled
    {
        get { return _connectionCommentEnabled; }
        set
        {
            if (_connectionCommentEnabled != value)
            {
                _connectionCommentEnabled = value;
                RaisePropertyChanged("ConnectionCommentEnabled");
            }
        }
    }

    /// <summary>
    /// Connection log toggle.
    /// </summary>
    /// <value>
    /// Returns true if connection log is enabled, otherwise returns false.
    /// </value>
    public bool ConnectionLogEnabled
    {
        get { return _connectionLogEnabled; }
        set
        {
            if (_connectionLogEnabled != value)
            {
                _connectionLogEnabled = value;
                RaisePropertyChanged("ConnectionLogEnabled");
            }
        }
    }

    /// <summary>
    /// Strong password policy toggle.
    /// </summary>
    /// <value>
    /// Returns true if strong password policy is enabled, otherwise returns false.
    /// </value>
    public bool StrongPasswordPolicyEnabled
    {
        get { return _strongPasswordPolicyEnabled; }
        set
        {
            if (_strongPasswordPolicyEnabled != value)
            {
                _strongPasswordPolicyEnabled = value;
                RaisePropertyChanged("StrongPasswordPolicyEnabled");
            }
        }
    }

    /// <summary>
    /// Get / set the status of support for External Identity Provider (EIP)
    /// </summary>
    public bool IsExternalIdentityProviderSupported
    {
        get { return _isExternalIdentityProviderSupported; }
        set
        {
            if (value != _isExternalIdentityProviderSupported)
            {
                _isExternalIdentityProviderSupported = value;
                RaisePropertyChanged("IsExternalIdentityProviderSupported");
            }
        }
    }

    /// <summary>
    /// Get / set the status of support for editing of the user email in External Identity Provider (EIP).
    /// </summary>
    public bool IsEmailEditableForExternalAuthenticatedUsers
    {
        get { return _isEmailEditableForExternalAuthenticatedUsers; }
        set
        {
            if (value != _isEmailEditableForExternalAuthenticatedUsers)
            {
                _isEmailEditableForExternalAuthenticatedUsers = value;
                RaisePropertyChanged("IsEmailEditableForExternalAuthenticatedUsers");
            }
        }
    }

    /// <summary>
    /// Get / set the status to manage the authorization with the external IDP for users.
    /// </summary>
    public bool IsAuthorizationManagedExternallyForExternalAuthenticatedUsers
    {
        get { return _isAuthorizationManagedExternallyForExternalAuthenticatedUsers;  }
        // Unlike the other policy toggles, this setter and the next two raise no change
        // notification, so bound views do not refresh on their own.
        set { _isAuthorizationManagedExternallyForExternalAuthenticatedUsers = value; }
    }

    public ExternalAuthenticationMatchingFieldType ExternalAuthenticationMatchingField
    {
        get { return _externalAuthenticationMatchingField; }
        set { _externalAuthenticationMatchingField = value; }
    }

    /// <summary>
    /// Get or set the grace period end time.
    /// </summary>
    public DateTime GracePeriodEndTime
    {
        get { return _gracePeriodEndTime; }
        // No notification is raised here, and the warning message depends on this value; bindings
        // pick up the change only once another property raises DomainLicenseWarningMessage.
        set { _gracePeriodEndTime = value; }
    }

    /// <summary>
    /// A setting that requires a password change at the next login.
    /// </summary>
    /// <value>
    /// Returns true if a password change is required at the next login, otherwise returns false.
    /// </value>
    public bool MustChangePasswordNextLogin
    {
        get { return _mustChangePasswordNextLogin; }
        set
        {
            if (_mustChangePasswordNextLogin != value)
            {
                _mustChangePasswordNextLogin = value;
                RaisePropertyChanged("MustChangePasswordNextLogin");
            }
        }
    }

    /// <summary>
    /// Get or set the assistance request notification email address.
    /// </summary>
    public string AssistanceRequestNotificationEmail
    {
        get { return _assistanceRequestNotificationEmail; }
        set
        {
            if (_assistanceRequestNotificationEmail != value)
            {
                _assistanceRequestNotificationEmail = value;
                RaisePropertyChanged("AssistanceRequestNotificationEmail");
            }
        }
    }

    /// <summary>
    /// Get or set with setting of the value for the E-mail
    /// to be notified when domain accounting events occur.
    /// </summary>
    public string AccountingNotificationEmail
    {
        get
        {
            return _accountingNotificationEmail;
        }
        set
        {
            if (_accountingNotificationEmail != value)
            {
                _accountingNotificationEmail = value;
                RaisePropertyChanged("AccountingNotificationEmail");
            }
        }
    }

    /// <summary>
    /// Get or set whether to require information for submitting assistance request.
    /// </summary>
    public bool RequireInfoForAssistanceRequest
    {
        get { return _requireInfoForAssistanceRequest; }
        set
        {
            if (_requireInfoForAssistanceRequest != value)
            {
                _requireInfoForAssistanceRequest = value;
                RaisePropertyChanged("RequireInfoForAssistanceRequest");
            }
        }
    }

    /// <summary>
    /// Clear the domain license data from security policy.
    /// </summary>
    public void ResetToDefaults()
    {
        // Each assignment goes through its setter, so every changed value raises its
        // notifications. The level becomes Expired, not the field default UbiquityOld.
        this.DomainLicenses = new ObservableCollection<DomainLicense>();
        this.UbiquityLicenseStatus = UbiquityLicenseLevel.Expired;
        this.DomainExpirationTime = Codec.NO_LICENSE_EXPIRATION_TIME;
        this.CompanyName = String.Empty;
        this.Address = String.Empty;
        this.City = String.Empty;
        this.Zip = String.Empty;
        this.State = String.Empty;
        this.Country = String.Empty;
        this.ConnectionCommentEnabled = false;
        this.ConnectionLogEnabled = false;
        this.StrongPasswordPolicyEnabled = false;
        this.MustChangePasswordNextLogin = false;
        this.AssistanceRequestNotificationEmail = String.Empty;
        this.RequireInfoForAssistanceRequest = false;
        // The external identity provider settings, the matching field and GracePeriodEndTime are
        // not reset here.
        this.AccountingNotificationEmail = String.Empty;
    }

    /// <summary>
    /// Create a list of DomainLicense objects
    /// </summary>
    public void LoadDomainLicenses(List<LicenseData> liceKeysList)
    {
        DomainLicense domainLicEntry = default(DomainLicense);
        // The list is built in full before it is assigned, so bindings get a single replacement
        // notice rather than one per item.
        var objectList = new ObservableCollection<DomainLicense>();

        // A null list throws here; an empty list leaves an empty collection.
        foreach (LicenseData key in liceKeysList)
        {
            domainLicEntry = new DomainLicense(key);
            objectList.Add(domainLicEntry);
        }

        this.DomainLicenses = objectList;
    }

    /// <summary>
    /// Property notification event.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Send event about property change.
    /// </summary>
    protected void RaisePropertyChanged(string name)
    {
        var handler = this.PropertyChanged;
        if (handler == null)
            return;
        handler(this, new PropertyChangedEventArgs(name));
    }

    /// <summary>
    /// Build the Ubiquity domain license warning message.
    /// All of the information for the license warning message is concentrated into this one call.
    /// </summary>
    /// <returns>the Ubiquity domain license warning message</returns>
    private string BuildUbiquityDomainLicenseWarningMessage()
    {
        // The check order matters: an expired status wins over everything else, and a missing
        // expiry silences the demo, grace-period and expiring messages.
        string appPrefix = AppResources.ProductDisplayName;

        if (UbiquityExpired)
        {
            return AppResources.LicenseExpiredMessagePrefix + appPrefix + AppResources.LicenseExpiredMessageSuffix;
        }

        if( DomainExpirationTime == Codec.NO_LICENSE_EXPIRATION_TIME )
        {
            return string.Empty;
        }

        int daysLeftBeforeLicenseExpiration;
        // A demo counts down to DomainExpirationTime. Zero whole days left uses the "today"
        // wording; for example, 5 days shows the middle text, then "5", then the suffix.
        if (UbiquityLicenseStatus == UbiquityLicenseLevel.UbiquityDemo &&
            IsLessThanThirtyDaysLeft(DomainExpirationTime, out daysLeftBeforeLicenseExpiration))
        {
            return AppResources.LicenseWarningMessagePrefix +
                (daysLeftBeforeLicenseExpiration == 0 ? AppResources.LicenseWarningTodayMessageSuffix :
                AppResources.LicenseWarningMessageMiddle + daysLeftBeforeLicenseExpiration.ToString() + AppResources.LicenseWarningMessageSuffix);
        }

        int daysLeftInGracePeriod;
        // The grace-period message counts down to GracePeriodEndTime, not DomainExpirationTime,
        // and adds a second line of text.
        if (IsInGracePeriod() && IsLessThanThirtyDaysLeft(GracePeriodEndTime, out daysLeftInGracePeriod))
        {
            return AppResources.LicenseGracePeriodWarningMessagePrefix +
                (daysLeftInGracePeriod == 0 ? AppResources.LicenseWarningTodayMessageSuffix :
                AppResources.LicenseGracePeriodWarningMessageMiddle + daysLeftInGracePeriod.ToString() + AppResources.LicenseWarningMessageSuffix) +
                System.Environment.NewLine + AppResources.LicenseGracePeriodWarningMessageSuffix;
        }

        int daysLeft;
        // Any other level gets the generic expiring text once 30 or fewer whole days remain.
        if (IsLessThanThirtyDaysLeft(DomainExpirationTime, out daysLeft))
        {
            return AppResources.LicenseExpiringMessagePrefix + appPrefix
                + AppResources.LicenseExpiringMessageMiddle
                + (daysLeft == 0 ? AppResources.LicenseWarningTodayMessageSuffix :
                    AppResources.LicenseWarningMessageMiddle + daysLeft.ToString() + AppResources.LicenseWarningMessageSuffix);
        }

        return string.Empty;
    }

    /// <summary>
    /// Whether or not this device is within a grace period
    /// to use non-GTS updates after the expiration of the subscription.
    /// </summary>
    private bool IsInGracePeriod()
    {
        // Only the UbiquityXService level can be in a grace period, and only once an end time has
        // been set.
        return UbiquityLicenseStatus == UbiquityLicenseLevel.UbiquityXService && GracePeriodEndTime != Codec.NO_LICENSE_EXPIRATION_TIME;
    }

    /// <summary>
    /// Calculate number of days left before endTime and whether or not endTime is at most thirty days away.
    /// </summary>
    private static bool IsLessThanThirtyDaysLeft(DateTime endTime, out int daysLeft)
    {
        daysLeft = 0;
        // This uses local time. Days is truncated, so 30 days and 23 hours counts as 30 and
        // passes, while 31 days does not. A time already passed returns false with daysLeft set to
        // 0.
        TimeSpan timeLeft = endTime - DateTime.Now;
        if (timeLeft.TotalSeconds < 0 || timeLeft.Days> 30)
        {
            return false;
        }

        daysLeft = timeLeft.Days;
        return true;
    }
}

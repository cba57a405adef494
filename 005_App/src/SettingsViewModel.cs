/*
 * View model for a settings screen that holds license state, a company address, connection and
 * password flags, and notification email addresses. Most setters raise PropertyChanged only when
 * the value changes. Flags such as UbiquityOld and the warning texts are recomputed from stored
 * state on every read, so the setters for status and expiration time also raise the names of the
 * values derived from them. LoadDomainLicenses and ResetToDefaults replace state by assigning
 * through these setters. GetUbiquityExpirationWarning picks a warning from the status, the
 * expiration and grace-period times, and a window of 30 days or less.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using ControlCenter;
using ControlCenterResources;
using LocalizationResources;

sealed class SettingsViewModel : INotifyPropertyChanged
{
    bool _connectionCommentEnabled;
    bool _connectionLogEnabled;
    bool _strongPasswordPolicyEnabled;
    bool _isExternalIdentityProviderSupported;
    bool _isEmailEditableForExternalAuthenticatedUsers;
    bool _mustChangePasswordNextLogin;
    string _assistanceRequestNotificationEmail;
    string _accountingNotificationEmail;
    bool _requireInfoForAssistanceRequest;
    ObservableCollection<CacheEntry> _domainLicenses = new ObservableCollection<CacheEntry>();
    LicenseStatus _ubiquityLicenseStatus = LicenseStatus.Ubiquity;
    DateTime _domainExpirationTime = DateValues.MaxDate;
    string _companyName = string.Empty;
    string _address = string.Empty;
    string _city = string.Empty;
    string _state = string.Empty;
    string _zip = string.Empty;
    string _country = string.Empty;

    public SettingsViewModel()
    {
        // Tells bindings to reread MissingLicenseMessage whenever AppHost reports that
        // registration info was updated.
        AppHost.Instance.ProductRegistrationInfoWasUpdated += delegate
        {
            RaisePropertyChanged("MissingLicenseMessage");
        };
    }

    public ObservableCollection<CacheEntry> DomainLicenses
    {
        get => _domainLicenses;
        // This setter has no equality check, so every assignment raises. Replacing the collection
        // is what raises PropertyChanged. Items added to the existing collection raise only the
        // collection's own change events, so values that count over it, such as
        // HasUbiquityXUnlimited, are not re-read.
        set
        {
            _domainLicenses = value;
            RaisePropertyChanged(StringResolver.Resolve(1213851194));
            RaisePropertyChanged(StringResolver.Resolve(1213851169));
        }
    }

    public LicenseStatus UbiquityLicenseStatus
    {
        get => _ubiquityLicenseStatus;
        set
        {
            // Any new property derived from the status has to be added to the names raised here,
            // or its bindings keep the old value.
            if (value != UbiquityLicenseStatus)
            {
                _ubiquityLicenseStatus = value;
                RaisePropertyChanged("UbiquityLicenseStatus");
                RaisePropertyChanged(nameof(UbiquityOld));
                RaisePropertyChanged(nameof(UbiquityXLite));
                RaisePropertyChanged(nameof(UbiquityXService));
                RaisePropertyChanged("UbiquityDemo");
                RaisePropertyChanged(nameof(UbiquityExpired));
                RaisePropertyChanged("HasValidUbiquityDomainLicenseOrDemo");
                RaisePropertyChanged("MissingLicenseMessage");
                RaisePropertyChanged(nameof(DomainExpiredMessage));
            }
        }
    }

    public DateTime DomainExpirationTime
    {
        get => _domainExpirationTime;
        set
        {
            // The expiration time feeds GetUbiquityExpirationWarning, and DateValues.MaxDate is
            // treated there as having no expiration date.
            if (value != DomainExpirationTime)
            {
                _domainExpirationTime = value;
                RaisePropertyChanged(nameof(DomainExpirationTime));
                RaisePropertyChanged("HasValidUbiquityDomainLicenseOrDemo");
                RaisePropertyChanged("MissingLicenseMessage");
            }
        }
    }

    /// <summary>
    /// Returns true iff the device has OLD-style Ubiquity Domain licensing.
    /// </summary>
    public bool UbiquityOld => UbiquityLicenseStatus == LicenseStatus.Ubiquity;

    /// <summary>
    /// Returns true iff the device has XLite-style Ubiquity Domain licensing.
    /// </summary>
    public bool UbiquityXLite => UbiquityLicenseStatus == LicenseStatus.XLite;

    /// <summary>
    /// Returns true iff the device has XService-style Ubiquity Domain licensing.
    /// </summary>
    public bool UbiquityXService => UbiquityLicenseStatus == LicenseStatus.XService;

    /// <summary>
    /// Returns true iff the device has an expired Ubiquity Domain license.
    /// </summary>
    public bool UbiquityExpired => UbiquityLicenseStatus == LicenseStatus.Expired;

    /// <summary>
    /// Returns true iff the device has a valid Ubiquity Domain license or is running in demo mode.
    /// </summary>
    public bool HasValidUbiquityDomainLicenseOrDemo => UbiquityOld || UbiquityXLite || UbiquityXService || !UbiquityExpired;

    public string MissingLicenseMessage => Strings.MissingLicenseError;

    /// <summary>
    /// Built by joining a start string, the product display name and an end string.
    /// </summary>
    public string DomainExpiredMessage => Strings.DomainExpirationErrorStart + AppResources.ProductDisplayName + Strings.DomainExpirationErrorEnd;

    /// <summary>
    /// Returns true iff the device has Domain Basic or Domain Concurrent Runtime access.
    /// </summary>
    public bool HasDomainBasicConcurrentRuntimeAccess => DomainLicenses.Count(x => LicenseBoxRules.IsDomainBasicOrDomainConcurrentRuntime(x.GetPayload())) != 0;

    /// <summary>
    /// Returns true iff the device has UBIQ XUNLIMITED access.
    /// </summary>
    public bool HasUbiquityXUnlimited => DomainLicenses.Count(x => x.GetPayload() == PayloadData.UbiqXUnlimited || x.GetPayload() == PayloadData.UbiqXUnlimitedHD) != 0;

    /// <summary>
    /// Determines the ItemVisibilityId to use for the Domain license warning message.
    /// </summary>
    public ItemVisibilityId DomainLicenseWarningMessageID
    {
        // Checks run in a fixed order, so Expired outranks Demo and Demo outranks a grace period.
        // Example: XService with GracePeriodEndTime set to something other than DateValues.MaxDate
        // gives the grace-period warning, while XLite falls through to the expiring warning.
        get
        {
            if (UbiquityLicenseStatus == LicenseStatus.Expired)
            {
                return ItemVisibilityId.DomainLicenseUbiquityExpiredWarning;
            }
            if (UbiquityLicenseStatus == LicenseStatus.Demo)
            {
                return ItemVisibilityId.DomainLicenseUbiquityDemoWarning;
            }
            if (IsInGracePeriod)
            {
                return ItemVisibilityId.DomainLicenseUbiquityGracePeriodWarning;
            }
            return ItemVisibilityId.DomainLicenseUbiquityExpiringWarning;
        }
    }

    /// <summary>
    /// Determines whether or not the Domain license warning message
    /// should be shown.
    /// </summary>
    public bool ShowDomainLicenseWarningMessage =>
        !string.IsNullOrEmpty(DomainLicenseWarningMessage) && AppHost.Instance.CheckForItemVisibility(DomainLicenseWarningMessageID);

    /// <summary>
    /// Gets the text of the Domain license warning.
    /// </summary>
    public string DomainLicenseWarningMessage => GetUbiquityExpirationWarning();

    /// <summary>
    /// Same pattern as the other address properties: strings are compared by value, and assigning
    /// an equal value raises nothing.
    /// </summary>
    public string CompanyName
    {
        get => _companyName;
        set
        {
            if (_companyName != value)
            {
                _companyName = value;
                RaisePropertyChanged(nameof(CompanyName));
            }
        }
    }

    public string Address
    {
        get => _address;
        set
        {
            if (_address != value)
            {
                _address = value;
                RaisePropertyChanged(nameof(Address));
            }
        }
    }

    public string City
    {
        get => _city;
        set
        {
            if (_city != value)
            {
                _city = value;
                RaisePropertyChanged(nameof(City));
            }
        }
    }

    public string State
    {
        get => _state;
        set
        {
            if (_state != value)
            {
                _state = value;
                RaisePropertyChanged(nameof(State));
            }
        }
    }

    public string Zip
    {
        get => _zip;
        set
        {
            if (_zip != value)
            {
                _zip = value;
                RaisePropertyChanged(nameof(Zip));
            }
        }
    }

    public string Country
    {
        get => _country;
        set
        {
            if (_country != value)
            {
                _country = value;
                RaisePropertyChanged(nameof(Country));
            }
        }
    }

    public bool ConnectionCommentEnabled
    {
        get => _connectionCommentEnabled;
        set
        {
            if (_connectionCommentEnabled != value)
            {
                _connectionCommentEnabled = value;
                RaisePropertyChanged(nameof(ConnectionCommentEnabled));
            }
        }
    }

    public bool ConnectionLogEnabled
    {
        get => _connectionLogEnabled;
        set
        {
            if (_connectionLogEnabled != value)
            {
                _connectionLogEnabled = value;
                RaisePropertyChanged(nameof(ConnectionLogEnabled));
            }
        }
    }

    public bool StrongPasswordPolicyEnabled
    {
        get => _strongPasswordPolicyEnabled;
        set
        {
            if (_strongPasswordPolicyEnabled != value)
            {
                _strongPasswordPolicyEnabled = value;
                RaisePropertyChanged(nameof(StrongPasswordPolicyEnabled));
            }
        }
    }

    public bool IsExternalIdentityProviderSupported
    {
        get => _isExternalIdentityProviderSupported;
        set
        {
            if (value != IsExternalIdentityProviderSupported)
            {
                _isExternalIdentityProviderSupported = value;
                RaisePropertyChanged(nameof(IsExternalIdentityProviderSupported));
            }
        }
    }

    public bool IsEmailEditableForExternalAuthenticatedUsers
    {
        get => _isEmailEditableForExternalAuthenticatedUsers;
        set
        {
            if (value != IsEmailEditableForExternalAuthenticatedUsers)
            {
                _isEmailEditableForExternalAuthenticatedUsers = value;
                RaisePropertyChanged(nameof(IsEmailEditableForExternalAuthenticatedUsers));
            }
        }
    }

    /// <summary>
    /// These auto-properties raise no PropertyChanged. GracePeriodEndTime still changes
    /// IsInGracePeriod and the warning text the next time they are read.
    /// </summary>
    public bool IsAuthorizationManagedExternallyForExternalAuthenticatedUsers { get; set; }
    public MatchingField ExternalAuthenticationMatchingField { get; set; }
    public DateTime GracePeriodEndTime { get; set; }

    public bool MustChangePasswordNextLogin
    {
        get => _mustChangePasswordNextLogin;
        set
        {
            if (_mustChangePasswordNextLogin != value)
            {
                _mustChangePasswordNextLogin = value;
                RaisePropertyChanged(nameof(MustChangePasswordNextLogin));
            }
        }
    }

    public string AssistanceRequestNotificationEmail
    {
        get => _assistanceRequestNotificationEmail;
        set
        {
            if (_assistanceRequestNotificationEmail != value)
            {
                _assistanceRequestNotificationEmail = value;
                RaisePropertyChanged(nameof(AssistanceRequestNotificationEmail));
            }
        }
    }

    public string AccountingNotificationEmail
    {
        get => _accountingNotificationEmail;
        set
        {
            // Uses an early return but keeps the same rule as the other setters: equal values
            // raise nothing.
            if (_accountingNotificationEmail == value) return;
            _accountingNotificationEmail = value;
            RaisePropertyChanged(nameof(AccountingNotificationEmail));
        }
    }

    public bool RequireInfoForAssistanceRequest
    {
        get => _requireInfoForAssistanceRequest;
        set
        {
            if (_requireInfoForAssistanceRequest != value)
            {
                _requireInfoForAssistanceRequest = value;
                RaisePropertyChanged(nameof(RequireInfoForAssistanceRequest));
            }
        }
    }

    /// <summary>
    /// Assigns through the setters, so each value that actually changes raises its notification.
    /// The status becomes Expired, which makes the warning the expired message. The
    /// external-identity flags, the auto-properties and GracePeriodEndTime are left as they are.
    /// </summary>
    public void ResetToDefaults()
    {
        DomainLicenses = new ObservableCollection<CacheEntry>();
        UbiquityLicenseStatus = LicenseStatus.Expired;
        DomainExpirationTime = DateValues.MaxDate;
        CompanyName = string.Empty;
        Address = string.Empty;
        City = string.Empty;
        Zip = string.Empty;
        State = string.Empty;
        Country = string.Empty;
        ConnectionCommentEnabled = false;
        ConnectionLogEnabled = false;
        StrongPasswordPolicyEnabled = false;
        MustChangePasswordNextLogin = false;
        AssistanceRequestNotificationEmail = string.Empty;
        RequireInfoForAssistanceRequest = false;
        AccountingNotificationEmail = string.Empty;
    }

    /// <summary>
    /// licenses must not be null. Each source is wrapped in a new CacheEntry, and the collection is
    /// assigned once at the end, so notifications fire once rather than once per item. An empty
    /// list gives an empty collection.
    /// </summary>
    public void LoadDomainLicenses(List<EntrySource> licenses)
    {
        var newLicenses = new ObservableCollection<CacheEntry>();
        foreach (EntrySource li in licenses)
        {
            var license = new CacheEntry(li);
            newLicenses.Add(license);
        }
        DomainLicenses = newLicenses;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void RaisePropertyChanged(string property)
    {
        // With no subscribers, the null-conditional call does nothing.
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
    }

    /// <summary>
    /// The order of checks decides the result. Expired wins whatever the dates are. A MaxDate
    /// expiration then returns empty, even in Demo or a grace period. Otherwise Demo, then a grace
    /// period, then any status is checked against a window of 30 days or less. Example: XLite
    /// expiring in 5 days and 3 hours gives the domain warning with 5, while 10 hours left gives
    /// Days 0 and the "today" ending.
    /// </summary>
    string GetUbiquityExpirationWarning()
    {
        string productName = AppResources.ProductDisplayName;

        if (UbiquityExpired)
        {
            return Strings.LicenseExpiredMessage + productName + Strings.LicenseExpiredMessageEnd;
        }

        if (DomainExpirationTime == DateValues.MaxDate)
        {
            return string.Empty;
        }

        if (UbiquityLicenseStatus == LicenseStatus.Demo &&
                GetDaysLeft(DomainExpirationTime, out int daysLeft))
        {
            // If Demo has more than 30 days left, control falls through, and the later expiration
            // check also fails, so the result is empty.
            return Strings.LicenseExpirationWarningStart + (daysLeft == 0 ?
                Strings.LicenseExpirationWarningEndToday : Strings.LicenseExpirationWarningEndDays + daysLeft + Strings.LicenseExpirationWarningEndDaysPluralization);
        }

        if (IsInGracePeriod && GetDaysLeft(GracePeriodEndTime, out int daysLeftGrace))
        {
            return Strings.GracePeriodExpirationWarningStart + (daysLeftGrace == 0 ?
                Strings.LicenseExpirationWarningEndToday : Strings.GracePeriodExpirationWarningEndDays + daysLeftGrace + Strings.LicenseExpirationWarningEndDaysPluralization) +
                Environment.NewLine +
                Strings.LicenseExpirationWarningEndGracePeriod;
        }

        if (GetDaysLeft(DomainExpirationTime, out int daysLeftX))
        {
            return Strings.DomainLicenseExpirationWarning +
                productName +
                Strings.DomainLicenseExpirationMiddle +
                (daysLeftX == 0 ? Strings.LicenseExpirationWarningEndToday : Strings.LicenseExpirationWarningEndDays + daysLeftX + Strings.LicenseExpirationWarningEndDaysPluralization);
        }
        return string.Empty;
    }

    bool IsInGracePeriod
    {
        get
        {
            // A grace period needs XService status and an end time other than DateValues.MaxDate.
            return UbiquityLicenseStatus == LicenseStatus.XService
                   && GracePeriodEndTime != DateValues.MaxDate;
        }
    }

    static bool GetDaysLeft(DateTime targetTime, out int daysLeft)
    {
        daysLeft = 0;
        // Measured from local DateTime.Now. TimeSpan.Days counts whole days, dropping any
        // remainder.
        TimeSpan timeLeft = targetTime - DateTime.Now;
        // A past target, or more than 30 whole days left, returns false with daysLeft 0. Example:
        // 30 days and 23 hours gives Days 30 and returns true, while 31 days returns false.
        if (timeLeft.TotalSeconds < 0 || timeLeft.Days > 30)
        {
            return false;
        }
        daysLeft = timeLeft.Days;

        return true;
    }
}

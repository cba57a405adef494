/*
 * Keeps domain license state, company contact details and account policy settings for data-bound
 * views, raising PropertyChanged under names fetched from ResourceStrings whenever most of its
 * setters store a new value. The license status and expiration time feed read-only properties (the
 * Ubiquity flags, the warning ID and the warning text) that have no storage of their own and are
 * recomputed on each read, partly from DateTime.Now. The constructor hooks ControlCenterService
 * visibility changes so that those also produce a notification. ResetLicenseState clears values
 * through the setters, and LoadDomainLicenses swaps in a new collection built from records.
 */
using App.Views;
using LocalizationResources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

internal sealed class LicenseSettings : INotifyPropertyChanged
{
  /// <summary>
  /// Within this class the collection is only ever replaced through the DomainLicenses setter,
  /// never edited in place, so bound views receive that setter's notifications.
  /// </summary>
  private ObservableCollection<DomainLicense> domainLicenses = new ObservableCollection<DomainLicense>();
  /// <summary>
  /// Starts at Old, while ResetLicenseState sets Expired, so a fresh instance and a reset one
  /// report different status and different warnings.
  /// </summary>
  private DomainAction ubiquityLicenseStatus = DomainAction.Old;
  /// <summary>
  /// DateDefaults.Unset means no expiration is known; BuildDomainLicenseWarningMessage then returns
  /// an empty warning unless the status is Expired.
  /// </summary>
  private DateTime domainExpirationTime = DateDefaults.Unset;
  private string companyName = string.Empty;
  private string address = string.Empty;
  private string city = string.Empty;
  private string state = string.Empty;
  private string zip = string.Empty;
  private string country = string.Empty;
  private bool connectionCommentEnabled;
  private bool connectionLogEnabled;
  private bool strongPasswordPolicyEnabled;
  private bool isExternalIdentityProviderSupported;
  private bool isEmailEditableForExternalAuthenticatedUsers;
  private bool isAuthorizationManagedExternallyForExternalAuthenticatedUsers;
  private LoginIdentifierType externalAuthenticationMatchingField;
  private DateTime gracePeriodEndTime;
  private bool mustChangePasswordNextLogin;
  /// <summary>
  /// Both notification emails start as null, unlike the other strings; the reset assigns empty
  /// strings, which count as a change and notify.
  /// </summary>
  private string assistanceRequestNotificationEmail;
  private string accountingNotificationEmail;
  private bool requireInfoForAssistanceRequest;

  public LicenseSettings()
  {
    // Any visibility change reported by ControlCenterService raises a notification, which matters
    // because ShowDomainLicenseWarningMessage depends on IsItemVisible.
    ControlCenterService.GetInstance().AddItemVisibilityChangedHandler((EventHandler) ((sender, e) => this.RaisePropertyChanged(ResourceStrings.GetString(739774090))));
  }

  public ObservableCollection<DomainLicense> DomainLicenses
  {
    get => this.domainLicenses;
    set
    {
      // There is no equality check, so assigning even the same collection raises both
      // notifications.
      this.domainLicenses = value;
      this.RaisePropertyChanged(ResourceStrings.GetString(739792219));
      this.RaisePropertyChanged(ResourceStrings.GetString(739792204));
    }
  }

  public DomainAction UbiquityLicenseStatus
  {
    get => this.ubiquityLicenseStatus;
    set
    {
      // An unchanged value returns without notifying; a real change raises nine notifications,
      // since the Ubiquity flags, the warning ID and the warning text all read this status.
      if (this.ubiquityLicenseStatus == value)
        return;
      this.ubiquityLicenseStatus = value;
      this.RaisePropertyChanged(ResourceStrings.GetString(739792152));
      this.RaisePropertyChanged(ResourceStrings.GetString(739792180));
      this.RaisePropertyChanged(ResourceStrings.GetString(739774064));
      this.RaisePropertyChanged(ResourceStrings.GetString(739792170));
      this.RaisePropertyChanged(ResourceStrings.GetString(739774194));
      this.RaisePropertyChanged(ResourceStrings.GetString(739824888));
      this.RaisePropertyChanged(ResourceStrings.GetString(739774180));
      this.RaisePropertyChanged(ResourceStrings.GetString(739774090));
      this.RaisePropertyChanged(ResourceStrings.GetString(739774124));
    }
  }

  public DateTime DomainExpirationTime
  {
    get => this.domainExpirationTime;
    set
    {
      // The double negative returns early when the new time equals the current one.
      if (!(this.domainExpirationTime != value))
        return;
      this.domainExpirationTime = value;
      this.RaisePropertyChanged(ResourceStrings.GetString(739792093));
      this.RaisePropertyChanged(ResourceStrings.GetString(739774180));
      this.RaisePropertyChanged(ResourceStrings.GetString(739774090));
    }
  }

  public bool UbiquityOld => this.UbiquityLicenseStatus == DomainAction.Old;

  public bool UbiquityXLite => this.UbiquityLicenseStatus == DomainAction.Lite;

  public bool UbiquityXService => this.UbiquityLicenseStatus == DomainAction.Service;

  public bool UbiquityExpired => this.UbiquityLicenseStatus == DomainAction.Expired;

  public bool HasValidUbiquityDomainLicenseOrDemo
  {
    get
    {
      // Old, Lite and Service return true at once, and every other status returns true unless it
      // is Expired; for example, Demo gives true and Expired gives false, so the result always
      // equals !UbiquityExpired.
      if (this.UbiquityOld || this.UbiquityXLite || this.UbiquityXService)
        return true;
      return !this.UbiquityExpired;
    }
  }

  public string MissingLicenseMessage => ResourceStrings.GetString(739792120);

  public string DomainExpiredMessage
  {
    get
    {
      // The product name is spliced between two resource fragments on every read, so it follows
      // AppResources at the moment of reading.
      return ResourceStrings.GetString(739792034) + LocalizationResources.AppResources.ProductDisplayName + ResourceStrings.GetString(739792041);
    }
  }

  public bool HasDomainBasicConcurrentRuntimeAccess
  {
    get
    {
      // Count(...) != 0 is true when at least one license passes IsBasicConcurrentLicense; an
      // empty collection gives false.
      return this.DomainLicenses.Count<DomainLicense>((Func<DomainLicense, bool>) (license => LicenseRules.IsBasicConcurrentLicense(license.Type))) != 0;
    }
  }

  public bool HasUbiquityXUnlimited
  {
    get
    {
      // This is true when any license has the Demo or the ConnectivityServiceUNL edition.
      return this.DomainLicenses.Count<DomainLicense>((Func<DomainLicense, bool>) (license => license.Type == LicenseEdition.UBIQUITYXDemo || license.Type == LicenseEdition.UBIQUITYXConnectivityServiceUNL)) != 0;
    }
  }

  public ControlCenter.ItemVisibilityId DomainLicenseWarningMessageID
  {
    get
    {
      // The checks run in order: Expired first, then Demo, then Service with a set grace end. Any
      // other status, Old and Lite included, falls through to the expiring warning.
      if (this.UbiquityLicenseStatus == DomainAction.Expired)
        return ControlCenter.ItemVisibilityId.DomainLicenseUbiquityExpiredWarning;
      return this.UbiquityLicenseStatus == DomainAction.Demo ? ControlCenter.ItemVisibilityId.DomainLicenseUbiquityDemoWarning : (!this.IsInGracePeriod() ? ControlCenter.ItemVisibilityId.DomainLicenseUbiquityExpiringWarning : ControlCenter.ItemVisibilityId.DomainLicenseUbiquityGracePeriodWarning);
    }
  }

  public bool ShowDomainLicenseWarningMessage
  {
    get
    {
      // The full message is built on each read. An empty message hides the warning even when the
      // service reports the ID as visible.
      return !string.IsNullOrEmpty(this.DomainLicenseWarningMessage) && ControlCenterService.GetInstance().IsItemVisible(this.DomainLicenseWarningMessageID);
    }
  }

  public string DomainLicenseWarningMessage => this.BuildDomainLicenseWarningMessage();

  public string CompanyName
  {
    get => this.companyName;
    // Like the other string setters, this guard uses ordinal inequality, so a change in letter
    // case alone still notifies, and null and empty count as different values.
    set
    {
      if (!(this.companyName != value))
        return;
      this.companyName = value;
      this.RaisePropertyChanged(ResourceStrings.GetString(739832010));
    }
  }

  public string Address
  {
    get => this.address;
    set
    {
      if (!(this.address != value))
        return;
      this.address = value;
      this.RaisePropertyChanged(ResourceStrings.GetString(739832056));
    }
  }

  public string City
  {
    get => this.city;
    set
    {
      if (!(this.city != value))
        return;
      this.city = value;
      this.RaisePropertyChanged(ResourceStrings.GetString(739831956));
    }
  }

  public string State
  {
    get => this.state;
    set
    {
      if (!(this.state != value))
        return;
      this.state = value;
      this.RaisePropertyChanged(ResourceStrings.GetString(739831939));
    }
  }

  public string Zip
  {
    get => this.zip;
    set
    {
      if (!(this.zip != value))
        return;
      this.zip = value;
      this.RaisePropertyChanged(ResourceStrings.GetString(739831951));
    }
  }

  public string Country
  {
    get => this.country;
    set
    {
      if (!(this.country != value))
        return;
      this.country = value;
      this.RaisePropertyChanged(ResourceStrings.GetString(739832042));
    }
  }

  public bool ConnectionCommentEnabled
  {
    get => this.connectionCommentEnabled;
    set
    {
      // The Boolean setters notify only on an actual flip.
      if (this.connectionCommentEnabled == value)
        return;
      this.connectionCommentEnabled = value;
      this.RaisePropertyChanged(ResourceStrings.GetString(739831989));
    }
  }

  public bool ConnectionLogEnabled
  {
    get => this.connectionLogEnabled;
    set
    {
      if (this.connectionLogEnabled == value)
        return;
      this.connectionLogEnabled = value;
      this.RaisePropertyChanged(ResourceStrings.GetString(739831892));
    }
  }

  public bool StrongPasswordPolicyEnabled
  {
    get => this.strongPasswordPolicyEnabled;
    set
    {
      if (this.strongPasswordPolicyEnabled == value)
        return;
      this.strongPasswordPolicyEnabled = value;
      this.RaisePropertyChanged(ResourceStrings.GetString(739832070));
    }
  }

  public bool IsExternalIdentityProviderSupported
  {
    get => this.isExternalIdentityProviderSupported;
    set
    {
      // The guard compares against the property getter, which returns the same field, so it
      // behaves like the other guards.
      if (value == this.IsExternalIdentityProviderSupported)
        return;
      this.isExternalIdentityProviderSupported = value;
      this.RaisePropertyChanged(ResourceStrings.GetString(739782628));
    }
  }

  public bool IsEmailEditableForExternalAuthenticatedUsers
  {
    get => this.isEmailEditableForExternalAuthenticatedUsers;
    set
    {
      if (value == this.IsEmailEditableForExternalAuthenticatedUsers)
        return;
      this.isEmailEditableForExternalAuthenticatedUsers = value;
      this.RaisePropertyChanged(ResourceStrings.GetString(739791896));
    }
  }

  public bool IsAuthorizationManagedExternallyForExternalAuthenticatedUsers
  {
    get => this.isAuthorizationManagedExternallyForExternalAuthenticatedUsers;
    // This setter, ExternalAuthenticationMatchingField and GracePeriodEndTime all store their
    // values without any notification.
    set => this.isAuthorizationManagedExternallyForExternalAuthenticatedUsers = value;
  }

  public LoginIdentifierType ExternalAuthenticationMatchingField
  {
    get => this.externalAuthenticationMatchingField;
    set => this.externalAuthenticationMatchingField = value;
  }

  public DateTime GracePeriodEndTime
  {
    get => this.gracePeriodEndTime;
    // IsInGracePeriod and the grace branch of the warning text read this value, yet setting it
    // raises nothing, so the bound warning refreshes only when some other notification fires.
    set => this.gracePeriodEndTime = value;
  }

  public bool MustChangePasswordNextLogin
  {
    get => this.mustChangePasswordNextLogin;
    set
    {
      if (this.mustChangePasswordNextLogin == value)
        return;
      this.mustChangePasswordNextLogin = value;
      this.RaisePropertyChanged(ResourceStrings.GetString(739832100));
    }
  }

  public string AssistanceRequestNotificationEmail
  {
    get => this.assistanceRequestNotificationEmail;
    set
    {
      if (!(this.assistanceRequestNotificationEmail != value))
        return;
      this.assistanceRequestNotificationEmail = value;
      this.RaisePropertyChanged(ResourceStrings.GetString(739832155));
    }
  }

  public string AccountingNotificationEmail
  {
    get => this.accountingNotificationEmail;
    set
    {
      if (!(this.accountingNotificationEmail != value))
        return;
      this.accountingNotificationEmail = value;
      this.RaisePropertyChanged(ResourceStrings.GetString(739832160));
    }
  }

  public bool RequireInfoForAssistanceRequest
  {
    get => this.requireInfoForAssistanceRequest;
    set
    {
      if (this.requireInfoForAssistanceRequest == value)
        return;
      this.requireInfoForAssistanceRequest = value;
      this.RaisePropertyChanged(ResourceStrings.GetString(739831923));
    }
  }

  /// <summary>
  /// Every assignment goes through a setter, so each value that actually changes notifies. The
  /// external identity settings, the matching field and GracePeriodEndTime are not touched and keep
  /// their values.
  /// </summary>
  public void ResetLicenseState()
  {
    this.DomainLicenses = new ObservableCollection<DomainLicense>();
    // Expired makes the warning text return the expired message, even though the expiration time
    // is cleared on the next line.
    this.UbiquityLicenseStatus = DomainAction.Expired;
    this.DomainExpirationTime = DateDefaults.Unset;
    this.CompanyName = string.Empty;
    this.Address = string.Empty;
    this.City = string.Empty;
    this.Zip = string.Empty;
    this.State = string.Empty;
    this.Country = string.Empty;
    this.ConnectionCommentEnabled = false;
    this.ConnectionLogEnabled = false;
    this.StrongPasswordPolicyEnabled = false;
    this.MustChangePasswordNextLogin = false;
    this.AssistanceRequestNotificationEmail = string.Empty;
    this.RequireInfoForAssistanceRequest = false;
    this.AccountingNotificationEmail = string.Empty;
  }

  public void LoadDomainLicenses(List<LicenseRecord> records)
  {
    // Filling a local collection and assigning it once raises a single pair of notifications. A
    // null records list throws at the foreach, before any state changes.
    ObservableCollection<DomainLicense> licenses = new ObservableCollection<DomainLicense>();
    foreach (LicenseRecord record in records)
    {
      DomainLicense license = new DomainLicense(record);
      licenses.Add(license);
    }
    this.DomainLicenses = licenses;
  }

  public event PropertyChangedEventHandler PropertyChanged;

  protected void RaisePropertyChanged(string propertyName)
  {
    // With no subscribers the event is null and nothing is raised.
    if (this.PropertyChanged == null)
      return;
    this.PropertyChanged((object) this, new PropertyChangedEventArgs(propertyName));
  }

  private string BuildDomainLicenseWarningMessage()
  {
    string productDisplayName = LocalizationResources.AppResources.ProductDisplayName;
    // Expired takes precedence over everything else, even an unset expiration time.
    if (this.UbiquityExpired)
      return ResourceStrings.GetString(739791919) + productDisplayName + ResourceStrings.GetString(739792861);
    // Without an expiration time no later branch runs, so the grace text also needs
    // DomainExpirationTime to be set.
    if (this.DomainExpirationTime == DateDefaults.Unset)
      return string.Empty;
    int demoDays;
    // The Demo text appears only within 0 to 30 whole days of expiry, and zero days selects a
    // separate string; 10 hours left gives demoDays 0. A Demo status outside that range falls
    // through to an empty result.
    if (this.UbiquityLicenseStatus == DomainAction.Demo && LicenseSettings.TryGetDaysUntil(this.DomainExpirationTime, out demoDays))
      return ResourceStrings.GetString(739792726) + (demoDays == 0 ? ResourceStrings.GetString(739792657) : ResourceStrings.GetString(739792766) + (object) demoDays + ResourceStrings.GetString(739792740));
    int graceDays;
    // The grace branch counts days to GracePeriodEndTime rather than to the domain expiration, and
    // it adds a second line after Environment.NewLine.
    if (this.IsInGracePeriod() && LicenseSettings.TryGetDaysUntil(this.GracePeriodEndTime, out graceDays))
      return ResourceStrings.GetString(739792642) + (graceDays == 0 ? ResourceStrings.GetString(739792657) : ResourceStrings.GetString(739792586) + (object) graceDays + ResourceStrings.GetString(739792740)) + Environment.NewLine + ResourceStrings.GetString(739792630);
    int expiringDays;
    // Any other status gets the expiring text only when expiry is 0 to 30 days away; otherwise the
    // result is empty, which hides the warning.
    return LicenseSettings.TryGetDaysUntil(this.DomainExpirationTime, out expiringDays) ? ResourceStrings.GetString(739792552) + productDisplayName + ResourceStrings.GetString(739792476) + (expiringDays == 0 ? ResourceStrings.GetString(739792657) : ResourceStrings.GetString(739792766) + (object) expiringDays + ResourceStrings.GetString(739792740)) : string.Empty;
  }

  private bool IsInGracePeriod()
  {
    // Service status alone is not enough; GracePeriodEndTime must also differ from
    // DateDefaults.Unset.
    return this.UbiquityLicenseStatus == DomainAction.Service && this.GracePeriodEndTime != DateDefaults.Unset;
  }

  private static bool TryGetDaysUntil(DateTime time, out int days)
  {
    days = 0;
    // The span is measured against local time, and TimeSpan.Days truncates, so 2 days 20 hours
    // ahead gives 2.
    TimeSpan timeSpan = time - DateTime.Now;
    // Past times and spans over 30 whole days return false with days set to 0; 30 days 23 hours
    // still passes because Days is 30.
    if (timeSpan.TotalSeconds < 0.0 || timeSpan.Days > 30)
      return false;
    days = timeSpan.Days;
    return true;
  }
}

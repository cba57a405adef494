using System;

/// <summary>
/// A single domain license with its kind, key and expiration time.
/// </summary>
sealed class DomainLicense
{
    private LicenseKind _licenseKind;
    private string _licenseKey;
    private DateTime _expirationTime;

    public DomainLicense(LicenseKind licenseKind, string licenseKey, DateTime expirationTime)
    {
        SetLicenseKind(licenseKind);
        SetLicenseKey(licenseKey);
        // DateTime.MinValue is treated the same as "no expiry", so HasExpiration only needs to
        // check a single sentinel.
        SetExpirationTime(expirationTime == DateTime.MinValue ? DateDefaults.Unset : expirationTime);
    }

    public DomainLicense(LicenseData data)
    {
        SetLicenseKind(data.Kind);
        SetLicenseKey(data.Key);
        SetExpirationTime(data.Expiration == DateTime.MinValue ? DateDefaults.Unset : data.Expiration);
    }

    /// <summary>
    /// Returns the display name of the license kind.
    /// </summary>
    public string GetDisplayName()
    {
        return LicenseRules.GetProductName(Type);
    }

    /// <summary>
    /// Returns true if the license has an expiration time.
    /// </summary>
    public bool HasExpiration()
    {
        return GetExpirationTime() != DateDefaults.Unset;
    }

    /// <summary>
    /// Returns the number of whole days until expiration, counted from today (UTC).
    /// </summary>
    public int GetDaysRemaining()
    {
        DateTime today = DateTime.UtcNow;
        // Today's UTC midnight is subtracted from the stored time, and the result is truncated to
        // whole days; 1.9 days gives 1.
        TimeSpan remaining = GetExpirationTime().Subtract(today.Date);
        return (int)remaining.TotalDays;
    }

    /// <summary>
    /// Returns true if the license has an expiration time that has passed.
    /// </summary>
    public bool IsExpired()
    {
        if (HasExpiration())
        {
            // The seconds are truncated to an int, so a licence with less than one second left
            // already counts as expired.
            return (int)GetExpirationTime().Subtract(DateTime.Now).TotalSeconds <= 0;
        }
        return false;
    }

    public bool IsAllowedKind()
    {
        return LicenseRules.IsKnownProduct((int)GetLicenseKind());
    }

    public bool IsExpiringToday()
    {
        // This is based on UTC days, while IsExpired uses local time, so the two can disagree near
        // midnight.
        return GetDaysRemaining() == 0;
    }

    /// <summary>The kind as 001's edition (LicenseKind carries its numbers), as LicenseSettings reads it.</summary>
    public App.Views.LicenseEdition Type => (App.Views.LicenseEdition)GetLicenseKind();

    public LicenseKind GetLicenseKind()
    {
        return _licenseKind;
    }

    public void SetLicenseKind(LicenseKind licenseKind)
    {
        _licenseKind = licenseKind;
    }

    public string GetLicenseKey()
    {
        return _licenseKey;
    }

    public void SetLicenseKey(string licenseKey)
    {
        _licenseKey = licenseKey;
    }

    public DateTime GetExpirationTime()
    {
        return _expirationTime;
    }

    public void SetExpirationTime(DateTime expirationTime)
    {
        _expirationTime = expirationTime;
    }
}

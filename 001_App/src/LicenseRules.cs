/*
 * Sorts license editions, given as ints or as LicenseEdition values, into overlapping families
 * such as standard, enterprise, domain, connectivity, concurrent and storage, and builds license
 * checks on those tests. Most int overloads cast to LicenseEdition and forward, and most family
 * tests are fixed equality chains, so a new edition must be added to each predicate that should
 * include it. A static constructor fills two shared tables, a known-product list and a per-edition
 * connection limit map, which IsKnownProduct, IsLicenseCurrent and GetConnectionLimit read. The
 * date checks compare the supplied dates with DateTimeOffset.Now, so their results change as time
 * passes.
 */
using System;
using System.Collections.Generic;
using App.Views;

internal sealed class LicenseRules
{
    /// <summary>
    /// Editions for which IsLicenseCurrent requires a trial start date. RemoveKnownProduct changes
    /// it, and so does the list that GetKnownProducts returns, and every later check sees the
    /// change.
    /// </summary>
    private static readonly List<LicenseEdition> knownProducts;
    /// <summary>
    /// Connection counts per edition. Editions not in the map, such as the unlimited connectivity
    /// edition and the demo edition, get -1 from GetConnectionLimit.
    /// </summary>
    private static readonly Dictionary<LicenseEdition, int> connectionLimits;

    /// <summary>
    /// Both collections must exist before InitializeKnownProducts runs, because it only adds to
    /// them. The runtime runs this once, before the first static member is used.
    /// </summary>
    static LicenseRules()
    {
        knownProducts = new List<LicenseEdition>();
        connectionLimits = new Dictionary<LicenseEdition, int>();
        InitializeKnownProducts();
    }

    public static bool IsRuntimeLicense(int license)
    {
        return IsRuntimeLicense((LicenseEdition)license);
    }

    /// <summary>
    /// True for every edition in the standard set, including Expired and WrongOEM, and for both
    /// runtime editions, so a true result does not mean the license is active.
    /// </summary>
    public static bool IsRuntimeLicense(LicenseEdition license)
    {
        if (IsStandardLicense(license))
        {
            return true;
        }
        return IsRuntimeEdition(license);
    }

    public static bool IsLegacyEdition(int license)
    {
        return IsLegacyEdition((LicenseEdition)license);
    }

    public static bool IsLegacyEdition(LicenseEdition license)
    {
        // Matches exactly five editions. The set overlaps both the standard set and
        // IsRuntimeEdition, so one edition can be legacy, standard and runtime at once.
        return license == LicenseEdition.Basic
            || license == LicenseEdition.Pro
            || license == LicenseEdition.Pro20
            || license == LicenseEdition.ProR
            || license == LicenseEdition.UniQloudRuntime;
    }

    public static bool IsDomainLicense(int license)
    {
        return IsDomainLicense((LicenseEdition)license);
    }

    public static bool IsDomainLicense(LicenseEdition license)
    {
        // Domain licenses are every enterprise edition (domain access, lite, connectivity and
        // demo) plus the single edition that IsUniQloudDomainLicense matches.
        if (IsEnterpriseLicense(license))
        {
            return true;
        }
        return IsUniQloudDomainLicense(license);
    }

    public static bool IsConcurrentAccessLicense(int license)
    {
        return IsConcurrentAccessLicense((LicenseEdition)license);
    }

    public static bool IsKnownProduct(int license)
    {
        // Searches the shared list by value, so an edition removed with RemoveKnownProduct stops
        // counting as known here.
        return knownProducts.Contains((LicenseEdition)license);
    }

    public static bool IsConcurrentAccessLicense(LicenseEdition license)
    {
        // Checks the families in order: basic concurrent, storage, AR mobile, VPN mobile, then
        // geolocation. Any match returns true. Only an edition in none of them reaches the final
        // comparison and gets false.
        if (!IsBasicConcurrentLicense(license))
        {
            if (!IsStorageLicense(license))
            {
                if (!IsARMobileLicense(license) && license != LicenseEdition.VPNMobile)
                {
                    return license == LicenseEdition.Geolocation;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Returns a proper license name for license displayed in Control Center
    /// </summary>
    /// <param name="license"></param>
    /// <returns></returns>
    public static string GetProductName(LicenseEdition license)
    {
        // Values above 1020 are resolved only by the first switch and never reach the second. An
        // unmatched value in either range gets the same fallback resource id. The value 0 gets its
        // own string before the second switch. Names come from ResourceStrings.blv by numeric id,
        // so a new edition needs a case here and a matching resource.
        if ((int)license > 1020)
        {
            switch (license)
            {
                case LicenseEdition.GenericDomainLicense:
                    return ResourceStrings.blv(739809593);
                case LicenseEdition.UniQloudDomain:
                    return ResourceStrings.blv(739809576);
                case LicenseEdition.UniQloudStorage50:
                    return ResourceStrings.blv(739809367);
                case LicenseEdition.UniQloudStorage100:
                    return ResourceStrings.blv(739809358);
                case LicenseEdition.UniQloudStorage200:
                    return ResourceStrings.blv(739809382);
                case LicenseEdition.UniQloudStorage500:
                    return ResourceStrings.blv(739809310);
            }
            return ResourceStrings.blv(739809967);
        }

        if ((int)license == 0)
        {
            return ResourceStrings.blv(739809544);
        }

        switch (license)
        {
            case LicenseEdition.DomainMultiAccessSingleEntity:
                return ResourceStrings.blv(739809701);
            case LicenseEdition.DomainSingleAccessSingleEntity:
                return ResourceStrings.blv(739809610);
            case LicenseEdition.DomainMultiAccessMultiEntity:
                return ResourceStrings.blv(739809640);
            case LicenseEdition.DomainBasicConcurrentRuntimeAccess2:
                return ResourceStrings.blv(739809503);
            case LicenseEdition.DomainBasicConcurrentRuntimeAccess5:
                return ResourceStrings.blv(739809533);
            case LicenseEdition.DomainBasicConcurrentRuntimeAccess15:
                return ResourceStrings.blv(739809411);
            case LicenseEdition.VPNMobile:
                return ResourceStrings.blv(739809446);
            case LicenseEdition.Geolocation:
                return ResourceStrings.blv(739809334);
            case LicenseEdition.ARMobile2:
                return ResourceStrings.blv(739809316);
            case LicenseEdition.ARMobile5:
                return ResourceStrings.blv(739810264);
            case LicenseEdition.ARMobile10:
                return ResourceStrings.blv(739810252);
            case LicenseEdition.UBIQUITYXLite:
                return ResourceStrings.blv(739810273);
            case LicenseEdition.UBIQUITYXConnectivityServiceXS:
                return ResourceStrings.blv(739810203);
            case LicenseEdition.UBIQUITYXConnectivityServiceS:
                return ResourceStrings.blv(739810208);
            case LicenseEdition.UBIQUITYXConnectivityServiceM:
                return ResourceStrings.blv(739810120);
            case LicenseEdition.UBIQUITYXConnectivityServiceL:
                return ResourceStrings.blv(739810064);
            case LicenseEdition.UBIQUITYXConnectivityServiceXL:
                return ResourceStrings.blv(739810104);
            case LicenseEdition.UBIQUITYXConnectivityServiceXXL:
                return ResourceStrings.blv(739809985);
            case LicenseEdition.UBIQUITYXConnectivityServiceUNL:
                return ResourceStrings.blv(739810031);
            case LicenseEdition.UBIQUITYXDemo:
                return ResourceStrings.blv(739809973);
        }
        return ResourceStrings.blv(739809967);
    }

    public static List<LicenseEdition> GetKnownProducts()
    {
        // Returns the shared static list itself, not a copy, so adding or removing through it
        // changes IsKnownProduct and IsLicenseCurrent for all callers.
        return knownProducts;
    }

    public static int GetConnectionLimit(LicenseEdition license)
    {
        int limit;
        // -1 means no limit is recorded. For example, DomainBasicConcurrentRuntimeAccess15 gives
        // 15, but the unlimited connectivity edition, the demo edition and the AR mobile editions
        // give -1, so callers must not treat the result as a count.
        if (!connectionLimits.TryGetValue(license, out limit))
        {
            return -1;
        }
        return limit;
    }

    /// <summary>
    /// Only enterprise editions can be current. A known product needs a trial start: a start in the
    /// future counts as current, a start now or earlier is passed to IsWithinGracePeriod, and no
    /// start is not current. Enterprise editions outside the known list, such as the domain access
    /// and lite editions, are current whatever the dates. IsWithinGracePeriod also requires a
    /// connectivity edition, so the demo edition with a past start is never current.
    /// </summary>
    public static bool IsLicenseCurrent(int? license, DateTimeOffset? trialStart, int? trialDays)
    {
        if (!license.HasValue || !IsEnterpriseLicense(license.Value))
        {
            return false;
        }
        if (IsKnownProduct(license.Value))
        {
            if (trialStart.HasValue)
            {
                if (!(trialStart.Value > DateTimeOffset.Now))
                {
                    return IsWithinGracePeriod(license, trialStart, trialDays);
                }
                return true;
            }
            return false;
        }
        return true;
    }

    public static bool IsWithinGracePeriod(int? license, DateTimeOffset? trialStart, int? trialDays)
    {
        // Reading the clock once makes the start check and the end check use the same instant.
        DateTimeOffset now = DateTimeOffset.Now;
        if (license.HasValue)
        {
            if (trialStart.HasValue && trialDays.HasValue && IsConnectivityLicense(license.Value) && trialStart.Value <= now)
            {
                // Example: a start 10 days ago with 30 trial days ends 20 days ahead, giving true.
                // A start 31 days ago ends yesterday, giving false. The comparison is strict, so
                // the end instant itself is already outside the period.
                return trialStart.Value.AddDays((double)trialDays.Value) > now;
            }
        }
        return false;
    }

    public static void RemoveKnownProduct(LicenseEdition license)
    {
        // List.Remove drops the first matching entry and does nothing if the edition is absent.
        // The list holds each edition once.
        knownProducts.Remove(license);
    }

    public static bool IsStandardLicense(int license)
    {
        return IsStandardLicense((LicenseEdition)license);
    }

    public static bool IsDomainAccessLicense(int license)
    {
        return IsDomainAccessLicense((LicenseEdition)license);
    }

    public static bool IsLiteLicense(int license)
    {
        return IsLiteLicense((LicenseEdition)license);
    }

    public static bool IsConnectivityLicense(int license)
    {
        return IsConnectivityLicense((LicenseEdition)license);
    }

    public static bool IsEnterpriseLicense(int license)
    {
        return IsEnterpriseLicense((LicenseEdition)license);
    }

    public static bool IsSupportedLicense(int license)
    {
        return IsSupportedLicense((LicenseEdition)license);
    }

    public static bool IsActiveLicense(int license)
    {
        return IsActiveLicense((LicenseEdition)license);
    }

    public static bool IsStandardLicense(LicenseEdition license)
    {
        // This set also holds Expired and WrongOEM, so membership means the code is recognized,
        // not that it is usable. IsActiveLicense narrows it.
        return license == LicenseEdition.Free
            || license == LicenseEdition.Pro
            || license == LicenseEdition.Basic
            || license == LicenseEdition.ProDemo
            || license == LicenseEdition.BasicDemo
            || license == LicenseEdition.Pro20
            || license == LicenseEdition.ProR
            || license == LicenseEdition.Expired
            || license == LicenseEdition.WrongOEM;
    }

    public static bool IsDomainAccessLicense(LicenseEdition license)
    {
        return license == LicenseEdition.DomainMultiAccessSingleEntity
            || license == LicenseEdition.DomainSingleAccessSingleEntity
            || license == LicenseEdition.DomainMultiAccessMultiEntity
            || license == LicenseEdition.GenericDomainLicense;
    }

    public static bool IsLiteLicense(LicenseEdition license)
    {
        return license == LicenseEdition.UBIQUITYXLite;
    }

    public static bool IsConnectivityLicense(LicenseEdition license)
    {
        return license == LicenseEdition.UBIQUITYXConnectivityServiceXS
            || license == LicenseEdition.UBIQUITYXConnectivityServiceS
            || license == LicenseEdition.UBIQUITYXConnectivityServiceM
            || license == LicenseEdition.UBIQUITYXConnectivityServiceL
            || license == LicenseEdition.UBIQUITYXConnectivityServiceXL
            || license == LicenseEdition.UBIQUITYXConnectivityServiceXXL
            || license == LicenseEdition.UBIQUITYXConnectivityServiceUNL;
    }

    public static bool IsDemoLicense(LicenseEdition license)
    {
        return license == LicenseEdition.UBIQUITYXDemo;
    }

    public static bool IsUnlimitedLicense(LicenseEdition license)
    {
        return license == LicenseEdition.UBIQUITYXConnectivityServiceUNL;
    }

    public static bool IsEnterpriseLicense(LicenseEdition license)
    {
        // Storage, AR mobile, basic concurrent and runtime editions fall outside both tests, so
        // they are never enterprise.
        if (IsDomainAccessLicense(license))
        {
            return true;
        }
        return IsLiteOrConnectivityLicense(license);
    }

    public static bool IsActiveLicense(LicenseEdition license)
    {
        if (!IsStandardLicense(license))
        {
            return false;
        }
        if (license == LicenseEdition.WrongOEM || license == LicenseEdition.Expired)
        {
            return false;
        }
        // Rejects the numeric value 0 even when it passed the standard-set test above.
        return (int)license != 0;
    }

    public static bool IsProOrBasicDemo(LicenseEdition license)
    {
        if (license == LicenseEdition.BasicDemo)
        {
            return true;
        }
        return license == LicenseEdition.ProDemo;
    }

    public static bool IsSupportedLicense(LicenseEdition license)
    {
        // Runtime, storage, AR mobile, VPN mobile and geolocation editions are in neither set, so
        // they are not supported here.
        if (IsStandardLicense(license))
        {
            return true;
        }
        return IsEnterpriseLicense(license);
    }

    public static bool IsLicenseExpired(LicenseEdition license, DateTimeOffset? expiryDate, DateTimeOffset? issueDate)
    {
        DateTimeOffset? effectiveExpiry;
        // The effective expiry is the explicit date, else the issue date plus 90 days, else none.
        // Example: no expiry date and an issue date 100 days ago gives an expiry 10 days ago. With
        // neither date, the license never expires.
        if (!expiryDate.HasValue)
        {
            if (!issueDate.HasValue)
            {
                effectiveExpiry = null;
            }
            else
            {
                effectiveExpiry = issueDate.Value.AddDays(90.0);
            }
        }
        else
        {
            effectiveExpiry = expiryDate;
        }
        // Only the Pro and Basic demo editions can expire. For every other edition the dates are
        // ignored and the result is false. A comparison below 0 means the expiry is strictly
        // before now.
        return IsProOrBasicDemo(license) && effectiveExpiry.HasValue && DateTimeOffset.Compare(effectiveExpiry.Value, DateTimeOffset.Now) < 0;
    }

    public static bool IsLicenseMatch(int productId, int installationId, int? licensedProductId, int? licensedInstallationId, int? license, DateTimeOffset? expiryDate, DateTimeOffset? issueDate)
    {
        // A missing license or licensed product id, or a product id that differs, fails before any
        // edition rule runs.
        if (!license.HasValue || !licensedProductId.HasValue || licensedProductId.Value != productId)
        {
            return false;
        }
        if (!IsActiveLicense(license.Value))
        {
            return false;
        }
        // A null or 0 installation id matches any installation. For example, a licensed id of 0
        // with installationId 42 passes, but 7 with 42 fails.
        if (licensedInstallationId.GetValueOrDefault(0) != 0 && licensedInstallationId.GetValueOrDefault(0) != installationId)
        {
            return false;
        }
        // IsActiveLicense has already limited the license to standard editions, so this expiry
        // step changes the result only for the two demo editions.
        return !IsLicenseExpired((LicenseEdition)license.Value, expiryDate, issueDate);
    }

    public static bool IsRuntimeEdition(int license)
    {
        return IsRuntimeEdition((LicenseEdition)license);
    }

    public static bool IsUniQloudDomainLicense(int license)
    {
        return IsUniQloudDomainLicense((LicenseEdition)license);
    }

    public static bool IsRuntimeEdition(LicenseEdition license)
    {
        if (license == LicenseEdition.UniQloudRuntime)
        {
            return true;
        }
        // Exactly two editions count as runtime editions.
        return license == LicenseEdition.UniQloudRuntimeDemo;
    }

    public static bool IsUniQloudDomainLicense(LicenseEdition license)
    {
        return license == LicenseEdition.UniQloudDomain;
    }

    public static bool IsUniQloudLicense(LicenseEdition license)
    {
        if (IsRuntimeEdition(license))
        {
            return true;
        }
        return IsUniQloudDomainLicense(license);
    }

    public static bool IsBasicConcurrentLicense(int license)
    {
        return IsBasicConcurrentLicense((LicenseEdition)license);
    }

    public static bool IsBasicConcurrentLicense(LicenseEdition license)
    {
        // The connection limits of these three editions (2, 5 and 15) are stored in
        // connectionLimits.
        return license == LicenseEdition.DomainBasicConcurrentRuntimeAccess2
            || license == LicenseEdition.DomainBasicConcurrentRuntimeAccess5
            || license == LicenseEdition.DomainBasicConcurrentRuntimeAccess15;
    }

    public static bool IsARMobileLicense(int license)
    {
        return IsARMobileLicense((LicenseEdition)license);
    }

    public static bool IsARMobileLicense(LicenseEdition license)
    {
        // These editions count as concurrent access but have no entry in connectionLimits, so
        // GetConnectionLimit returns -1 for them.
        return license == LicenseEdition.ARMobile2
            || license == LicenseEdition.ARMobile5
            || license == LicenseEdition.ARMobile10;
    }

    public static bool IsStorageLicense(int license)
    {
        return IsStorageLicense((LicenseEdition)license);
    }

    public static bool IsStorageLicense(LicenseEdition license)
    {
        // Each of these four editions has its own case in the first switch of GetProductName and
        // counts as concurrent access.
        return license == LicenseEdition.UniQloudStorage50
            || license == LicenseEdition.UniQloudStorage100
            || license == LicenseEdition.UniQloudStorage200
            || license == LicenseEdition.UniQloudStorage500;
    }

    public static bool IsGeolocationLicense(LicenseEdition license)
    {
        return license == LicenseEdition.Geolocation;
    }

    public static bool IsDemoLicense(int license)
    {
        return IsDemoLicense((LicenseEdition)license);
    }

    public static bool IsDemoLicenseCode(int license)
    {
        // Runs the same test as IsDemoLicense(int).
        return IsDemoLicense((LicenseEdition)license);
    }

    public static bool IsLiteOrConnectivityLicense(int license)
    {
        return IsLiteOrConnectivityLicense((LicenseEdition)license);
    }

    public static bool IsLiteOrConnectivityLicense(LicenseEdition license)
    {
        // Including the demo edition here is what makes it an enterprise and domain license.
        if (IsLiteLicense(license) || IsConnectivityLicense(license))
        {
            return true;
        }
        return IsDemoLicense(license);
    }

    private static void InitializeKnownProducts()
    {
        // The order has no effect because lookups search by value. The lite edition is not added,
        // so IsLicenseCurrent treats it as current without any trial date.
        knownProducts.Add(LicenseEdition.DomainBasicConcurrentRuntimeAccess2);
        knownProducts.Add(LicenseEdition.DomainBasicConcurrentRuntimeAccess5);
        knownProducts.Add(LicenseEdition.DomainBasicConcurrentRuntimeAccess15);
        knownProducts.Add(LicenseEdition.ARMobile2);
        knownProducts.Add(LicenseEdition.ARMobile5);
        knownProducts.Add(LicenseEdition.ARMobile10);
        knownProducts.Add(LicenseEdition.UBIQUITYXConnectivityServiceXS);
        knownProducts.Add(LicenseEdition.UBIQUITYXConnectivityServiceS);
        knownProducts.Add(LicenseEdition.UBIQUITYXConnectivityServiceM);
        knownProducts.Add(LicenseEdition.UBIQUITYXConnectivityServiceL);
        knownProducts.Add(LicenseEdition.UBIQUITYXConnectivityServiceXL);
        knownProducts.Add(LicenseEdition.UBIQUITYXConnectivityServiceXXL);
        knownProducts.Add(LicenseEdition.UBIQUITYXConnectivityServiceUNL);
        knownProducts.Add(LicenseEdition.UBIQUITYXDemo);

        // Dictionary.Add throws on a duplicate key, so each edition can appear once. The unlimited
        // connectivity edition and the demo edition are not added and get -1.
        connectionLimits.Add(LicenseEdition.DomainBasicConcurrentRuntimeAccess2, 2);
        connectionLimits.Add(LicenseEdition.DomainBasicConcurrentRuntimeAccess5, 5);
        connectionLimits.Add(LicenseEdition.DomainBasicConcurrentRuntimeAccess15, 15);
        connectionLimits.Add(LicenseEdition.UBIQUITYXLite, 1);
        connectionLimits.Add(LicenseEdition.UBIQUITYXConnectivityServiceXS, 1);
        connectionLimits.Add(LicenseEdition.UBIQUITYXConnectivityServiceS, 2);
        connectionLimits.Add(LicenseEdition.UBIQUITYXConnectivityServiceM, 5);
        connectionLimits.Add(LicenseEdition.UBIQUITYXConnectivityServiceL, 10);
        connectionLimits.Add(LicenseEdition.UBIQUITYXConnectivityServiceXL, 25);
        connectionLimits.Add(LicenseEdition.UBIQUITYXConnectivityServiceXXL, 50);
    }
}

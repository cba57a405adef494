/*
 * Holds one license's edition, serial number, trial days and two server-supplied values, and turns
 * them into display text. TypeDisplay puts the product or cloud product name in front of a
 * resource string chosen by edition. For three Pro editions it picks a different suffix depending
 * on serverType and a flag bit. TrialNotice and HasSerialNumber derive more UI text and a check
 * from the same fields, and loadState suppresses the trial notice.
 */
using App.Views;
using LocalizationResources;
using System;

internal sealed class LicenseInfo
{
    private LicenseEdition type;

    private string serialNumber;

    private int trialDays;

    /// <summary>
    /// Read only by TypeDisplay, which compares it with 3; the first constructor fills it from its
    /// licenseType argument.
    /// </summary>
    private int serverType;

    /// <summary>
    /// Only the bit with value 2 is tested here, in TypeDisplay.
    /// </summary>
    private uint licenseFlags;

    /// <summary>
    /// When true, TrialNotice is empty whatever the edition.
    /// </summary>
    private bool loadState;

    public LicenseEdition Type
    {
        get
        {
            return this.type;
        }
        set
        {
            this.type = value;
        }
    }

    public string SerialNumber
    {
        get
        {
            return this.serialNumber;
        }
        set
        {
            this.serialNumber = value;
        }
    }

    /// <summary>
    /// The two cloud editions use CloudProductDisplayName as prefix and every other listed edition
    /// uses ProductDisplayName; an edition not listed gets a bare resource string with no prefix.
    /// </summary>
    public string TypeDisplay
    {
        get
        {
            string productDisplayName = global::LocalizationResources.AppResources.ProductDisplayName;
            string cloudProductDisplayName = global::LocalizationResources.AppResources.CloudProductDisplayName;
            switch (this.Type)
            {
                case LicenseEdition.Free:
                    return productDisplayName + ResourceStrings.blv(739771948);
                case LicenseEdition.Pro:
                    // Example: serverType 3 with licenseFlags 5 has bit 2 clear (5 & 2 = 0), so
                    // the alternate suffix is used; flags 6 has it set and falls through to the
                    // regular suffix, as does any serverType other than 3.
                    if (this.serverType == 3 && (this.licenseFlags & 2u) != 2u)
                    {
                        return productDisplayName + ResourceStrings.blv(739772028);
                    }
                    return productDisplayName + ResourceStrings.blv(739772015);
                case LicenseEdition.Basic:
                    return productDisplayName + ResourceStrings.blv(739772888);
                case LicenseEdition.ProDemo:
                    if (this.serverType == 3 && (this.licenseFlags & 2u) != 2u)
                    {
                        return productDisplayName + ResourceStrings.blv(739772923);
                    }
                    return productDisplayName + ResourceStrings.blv(739772911);
                case LicenseEdition.BasicDemo:
                    return productDisplayName + ResourceStrings.blv(739772869);
                case LicenseEdition.Pro20:
                    if (this.serverType == 3 && (this.licenseFlags & 2u) != 2u)
                    {
                        return productDisplayName + ResourceStrings.blv(739771930);
                    }
                    return productDisplayName + ResourceStrings.blv(739771918);
                case LicenseEdition.ProR:
                    return productDisplayName + ResourceStrings.blv(739771966);
                case LicenseEdition.Expired:
                    return productDisplayName + ResourceStrings.blv(739772831);
                case LicenseEdition.WrongOEM:
                    return productDisplayName + ResourceStrings.blv(739772814);
                case LicenseEdition.UniQloudRuntime:
                    return cloudProductDisplayName + ResourceStrings.blv(739772841);
                case LicenseEdition.UniQloudRuntimeDemo:
                    return cloudProductDisplayName + ResourceStrings.blv(739772760);
                default:
                    return ResourceStrings.blv(739809967);
            }
        }
    }

    public int GetTrialDays()
    {
        return this.trialDays;
    }

    public void SetTrialDays(int value)
    {
        this.trialDays = value;
    }

    /// <summary>
    /// licenseType is stored as serverType; trial days go through SetTrialDays like the other
    /// constructor.
    /// </summary>
    public LicenseInfo(LicenseEdition type, string serialNumber, int trialDays, int licenseType, uint licenseFlags, bool loadState)
    {
        this.Type = type;
        this.SerialNumber = serialNumber;
        this.SetTrialDays(trialDays);
        this.serverType = licenseType;
        this.licenseFlags = licenseFlags;
        this.loadState = loadState;
    }

    /// <summary>
    /// Edition, serial number and trial days come from the record's fields; server type, flags and
    /// load state come from the caller.
    /// </summary>
    public LicenseInfo(LicenseRecord ld, int serverType, uint loadFlags, bool loadState)
    {
        this.Type = ld.jfv;
        this.SerialNumber = ld.jfw;
        this.SetTrialDays(ld.jfx);
        this.serverType = serverType;
        this.licenseFlags = loadFlags;
        this.loadState = loadState;
    }

    public string TrialNotice
    {
        get
        {
            // Example: Pro20 with loadState false and 14 trial days gives the first resource
            // string, then "14", then the second; every other case gives an empty string, not
            // null.
            if (!this.loadState && this.Type == LicenseEdition.Pro20)
            {
                return ResourceStrings.blv(739772748) + this.GetTrialDays() + ResourceStrings.blv(739815438);
            }
            return string.Empty;
        }
    }

    public bool HasSerialNumber
    {
        get
        {
            // Null and empty both count as having no serial number.
            return !string.IsNullOrEmpty(this.SerialNumber);
        }
    }
}

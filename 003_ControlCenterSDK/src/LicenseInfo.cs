/// <summary>
/// Holds one licence's kind, key, count, variant and flag bits, and turns them into display text.
/// The constructors take raw values, the kind, key and count fields of a LicenseData, or an
/// App.Views.LicenseEdition cast directly to LicenseKind. Type, SerialNumber, TypeDisplay and
/// DevicesCount read the same values back through the getters. GetDisplayName appends a decoded
/// suffix to the product name, or to the cloud product name for the two cloud kinds; unknown kinds
/// get decoded text alone. For Professional, Business and Trial, a different suffix is chosen when
/// the variant is 3 and flag bit 2 is clear. GetRemainingText returns text only for an unactivated
/// Trial.
/// </summary>
internal sealed class LicenseInfo
{
    private LicenseKind mKind;
    private string mKey;
    private int mCount;
    private int mVariant;
    private uint mFlags;
    private bool mIsActivated;

    public LicenseInfo(LicenseKind kind, string key, int count, int variant, uint flags, bool isActivated)
    {
        this.SetKind(kind);
        this.SetKey(key);
        this.SetCount(count);
        this.mVariant = variant;
        this.mFlags = flags;
        this.mIsActivated = isActivated;
    }
    public LicenseInfo(LicenseData data, int variant, uint flags, bool isActivated)
    {
        this.SetKind(data.mKind);
        this.SetKey(data.mKey);
        this.SetCount(data.mCount);
        this.mVariant = variant;
        this.mFlags = flags;
        this.mIsActivated = isActivated;
    }

    /// <summary>
    /// The device record (RemoteDevice) builds its licences from 001's edition, which is the same number
    /// as the kind (see LicenseKind).
    /// </summary>
    public LicenseInfo(App.Views.LicenseEdition edition, string key, int count, int variant, uint flags, bool isActivated)
        : this((LicenseKind)edition, key, count, variant, flags, isActivated)
    {
    }

    /// <summary>The kind, key, display name and count under the names the device record, the device node
    /// (which calls a licence LicenseGroup and its count DevicesCount) and the tree's search read them by.</summary>
    public App.Views.LicenseEdition Type => (App.Views.LicenseEdition)this.GetKind();

    public string SerialNumber => this.GetKey();

    public string TypeDisplay => this.GetDisplayName();

    public int DevicesCount => this.GetCount();

    public LicenseKind GetKind()
    {
        return this.mKind;
    }
    public void SetKind(LicenseKind p)
    {
        this.mKind = p;
    }

    public string GetKey()
    {
        return this.mKey;
    }
    public void SetKey(string p)
    {
        this.mKey = p;
    }

    public string GetDisplayName()
    {
        string productName = LocalizationResources.AppResources.ProductDisplayName;
        string cloudProductName = LocalizationResources.AppResources.CloudProductDisplayName;

        switch (this.GetKind())
        {
            case LicenseKind.Standard:
                return productName + StringDecoder.DecodeString(1400919803);
            case LicenseKind.Professional:
                if (this.mVariant == 3 && (this.mFlags & 2u) != 2u)
                {
                    return productName + StringDecoder.DecodeString(1400919883);
                }
                return productName + StringDecoder.DecodeString(1400919738);
            case LicenseKind.Home:
                return productName + StringDecoder.DecodeString(1400919783);
            case LicenseKind.Business:
                if (this.mVariant == 3 && (this.mFlags & 2u) != 2u)
                {
                    return productName + StringDecoder.DecodeString(1400919750);
                }
                return productName + StringDecoder.DecodeString(1400919610);
            case LicenseKind.Education:
                return productName + StringDecoder.DecodeString(1400919760);
            case LicenseKind.Trial:
                if (this.mVariant == 3 && (this.mFlags & 2u) != 2u)
                {
                    return productName + StringDecoder.DecodeString(1400919713);
                }
                return productName + StringDecoder.DecodeString(1400919701);
            case LicenseKind.Subscription:
                return productName + StringDecoder.DecodeString(1400919685);
            case LicenseKind.Bundled:
                return productName + StringDecoder.DecodeString(1400919594);
            case LicenseKind.BundledProfessional:
                return productName + StringDecoder.DecodeString(1400919573);
            case LicenseKind.Cloud:
                return cloudProductName + StringDecoder.DecodeString(1400919668);
            case LicenseKind.CloudProfessional:
                return cloudProductName + StringDecoder.DecodeString(1400919655);

            default:
                return StringDecoder.DecodeString(1400898401);
        }
    }

    public int GetCount()
    {
        return this.mCount;
    }
    public void SetCount(int p)
    {
        this.mCount = p;
    }

    public string GetRemainingText()
    {
        if (!this.mIsActivated && this.GetKind() == LicenseKind.Trial)
        {
            return StringDecoder.DecodeString(1400919643) + this.GetCount().ToString() + StringDecoder.DecodeString(1400905366);
        }

        return string.Empty;
    }

    public bool HasKey()
    {
        return !string.IsNullOrEmpty(this.GetKey());
    }
}

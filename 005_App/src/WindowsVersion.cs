/*
 * Turns platform, version numbers, build, product type and suite mask into a display name for
 * Windows NT or Windows CE. Other platforms and unrecognized versions give an empty string.
 * ToString picks the family, and the NT branch consults IsServer and IsEmbedded, which read only
 * productType and suiteMask.
 */
using System;

internal sealed class WindowsVersion
{
    private PlatformID platform;

    private int major;

    private int minor;

    private int build;

    private int productType;

    private int suiteMask;

    /// <summary>
    /// This overload leaves productType at 0, so IsServer decides by the suite mask alone.
    /// </summary>
    public WindowsVersion(PlatformID platform, int major, int minor, int build, int suiteMask)
    {
        this.platform = platform;
        this.major = major;
        this.minor = minor;
        this.build = build;
        this.suiteMask = suiteMask;
    }

    public WindowsVersion(PlatformID platform, int major, int minor, int build, int suiteMask, int productType)
    {
        this.platform = platform;
        this.major = major;
        this.minor = minor;
        this.build = build;
        this.productType = productType;
        this.suiteMask = suiteMask;
    }

    public override string ToString()
    {
        switch (platform)
        {
        case PlatformID.Win32NT:
            return GetWindowsNtName();
        case PlatformID.WinCE:
            return GetWindowsCeName();
        default:
            return string.Empty;
        }
    }

    private string GetWindowsCeName()
    {
        // Major 6, minor 0 returns the fixed name; major 7, minor 5 appends 5 to a prefix; major
        // 5, minor 2 builds prefix, 5, separator, 2.
        if (major != 6 || minor != 0)
        {
            if (major == 7)
            {
                return StringResolver.Get(1213829239) + minor;
            }
            return StringResolver.Get(1213829521) + major + StringResolver.Get(1213832857) + minor;
        }
        return StringResolver.Get(1213829201);
    }

    private string GetWindowsNtName()
    {
        if (major == 5)
        {
            // The embedded check runs before the server check, so an embedded server with major 5
            // gets the embedded name.
            if (IsEmbedded())
            {
                return StringResolver.Get(1213829507);
            }
            if (IsServer() && minor == 2)
            {
                return StringResolver.Get(1213829539);
            }
            // Any other minor matches no case and, because major is neither 6 nor 10, ends at the
            // empty string.
            switch (minor)
            {
            case 0:
                return StringResolver.Get(1213829573);
            case 1:
                return StringResolver.Get(1213829622);
            case 2:
                return StringResolver.Get(1213829601);
            }
        }
        if (major == 6)
        {
            if (minor == 0)
            {
                return IsServer() ? StringResolver.Get(1213829377) : StringResolver.Get(1213829419);
            }
            if (minor == 1)
            {
                return IsEmbedded() ? StringResolver.Get(1213829463) : (IsServer() ? StringResolver.Get(1213829489) : StringResolver.Get(1213828756));
            }
            if (minor == 2)
            {
                return IsServer() ? StringResolver.Get(1213828740) : StringResolver.Get(1213828782);
            }
            if (minor == 3)
            {
                return IsServer() ? StringResolver.Get(1213828830) : StringResolver.Get(1213828861);
            }
        }
        else if (major == 10 && minor == 0)
        {
            if (IsServer())
            {
                // Server builds below 17677 get one name, 17677 through 20347 another, and 20348
                // and up a third; build 19041 gets the middle one.
                return (build >= 17677) ? ((build < 20348) ? StringResolver.Get(1213828625) : StringResolver.Get(1213828667)) : StringResolver.Get(1213828847);
            }
            return (build >= 22000) ? StringResolver.Get(1213828701) : StringResolver.Get(1213828684);
        }
        return string.Empty;
    }

    private bool IsServer()
    {
        // Product type 0 or 1 defers to the sign bit of suiteMask (int.MinValue); any other
        // product type counts as server.
        if (productType == 0 || productType == 1)
        {
            return (suiteMask & int.MinValue) != 0;
        }
        return true;
    }

    private bool IsEmbedded()
    {
        return (suiteMask & 0x40) != 0;
    }
}

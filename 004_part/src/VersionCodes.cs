/// <summary>
/// Packs a major.minor.patch version into one uint as major × 1,000,000 + minor × 10,000 + patch,
/// so 3.1.6 becomes 3,010,006, and keeps named thresholds in that form. The helpers split such
/// codes back into fields, format them, compare them by major and minor, and decide whether one
/// firmware is older than another. Several fields share a value. The expression-bodied properties
/// at the end give some thresholds the names other code uses.
/// </summary>
internal sealed class VersionCodes
{
    /// <summary>
    /// These two are stored as raw numbers rather than built from fields.
    /// </summary>
    public static readonly uint VersionCode01 = 99u;
    public static readonly uint VersionCode02 = 9999u;
    public static readonly uint VersionCode03 = BuildVersionCode(3u, 0u, 0u);
    public static readonly uint VersionCode04 = BuildVersionCode(3u, 1u, 0u);
    public static readonly uint VersionCode05 = BuildVersionCode(3u, 1u, 6u);
    public static readonly uint VersionCode06 = BuildVersionCode(3u, 9u, 1u);
    /// <summary>
    /// VersionCode06, 07 and 09 all equal 3.9.1, which packs to 3,090,001.
    /// </summary>
    public static readonly uint VersionCode07 = BuildVersionCode(3u, 9u, 1u);
    public static readonly uint VersionCode08 = BuildVersionCode(3u, 9u, 12u);
    public static readonly uint VersionCode09 = BuildVersionCode(3u, 9u, 1u);
    public static readonly uint VersionCode10 = BuildVersionCode(4u, 0u, 14u);
    public static readonly uint VersionCode11 = BuildVersionCode(5u, 1u, 0u);
    public static readonly uint VersionCode12 = BuildVersionCode(5u, 1u, 0u);
    public static readonly uint VersionCode13 = BuildVersionCode(5u, 1u, 0u);
    public static readonly uint VersionCode14 = BuildVersionCode(5u, 1u, 6u);
    public static readonly uint VersionCode15 = BuildVersionCode(5u, 9u, 0u);
    public static readonly uint VersionCode16 = BuildVersionCode(6u, 9u, 0u);
    public static readonly uint VersionCode17 = BuildVersionCode(7u, 9u, 0u);
    public static readonly uint VersionCode18 = BuildVersionCode(7u, 9u, 9u);
    public static readonly uint VersionCode19 = BuildVersionCode(7u, 9u, 18u);
    public static readonly uint VersionCode20 = BuildVersionCode(8u, 1u, 0u);
    public static readonly uint VersionCode21 = BuildVersionCode(9u, 0u, 19u);
    /// <summary>
    /// 11.10.0 packs to 11,100,000; a minor of 10 stays below 100, so it does not spill into the
    /// major field.
    /// </summary>
    public static readonly uint VersionCode22 = BuildVersionCode(11u, 10u, 0u);
    public static readonly uint VersionCode23 = BuildVersionCode(3u, 0u, 0u);
    public static readonly uint VersionCode24 = BuildVersionCode(3u, 1u, 0u);
    public static readonly uint VersionCode25 = BuildVersionCode(4u, 9u, 0u);
    public static readonly uint VersionCode26 = BuildVersionCode(3u, 1u, 0u);
    public static readonly uint VersionCode27 = BuildVersionCode(3u, 1u, 6u);
    public static readonly uint VersionCode28 = BuildVersionCode(3u, 1u, 0u);
    public static readonly uint VersionCode29 = BuildVersionCode(3u, 1u, 4u);
    public static readonly uint VersionCode30 = BuildVersionCode(5u, 1u, 0u);
    public static readonly uint VersionCode31 = BuildVersionCode(5u, 1u, 5u);
    public static readonly uint VersionCode32 = BuildVersionCode(5u, 1u, 0u);
    public static readonly uint VersionCode33 = BuildVersionCode(5u, 1u, 0u);
    public static readonly uint VersionCode34 = BuildVersionCode(3u, 1u, 0u);
    public static readonly uint VersionCode35 = BuildVersionCode(6u, 0u, 1u);
    public static readonly uint VersionCode36 = BuildVersionCode(6u, 9u, 0u);
    public static readonly uint VersionCode37 = BuildVersionCode(5u, 1u, 8u);
    public static readonly uint VersionCode38 = BuildVersionCode(7u, 0u, 9u);
    public static readonly uint VersionCode39 = BuildVersionCode(7u, 0u, 0u);
    public static readonly uint VersionCode40 = BuildVersionCode(7u, 9u, 0u);
    public static readonly uint VersionCode41 = BuildVersionCode(7u, 9u, 5u);
    public static readonly uint VersionCode42 = BuildVersionCode(7u, 9u, 10u);
    public static readonly uint VersionCode43 = BuildVersionCode(8u, 0u, 0u);
    public static readonly uint VersionCode44 = BuildVersionCode(8u, 0u, 1u);
    public static readonly uint VersionCode45 = BuildVersionCode(8u, 9u, 9u);
    public static readonly uint VersionCode46 = BuildVersionCode(8u, 9u, 9u);
    public static readonly uint VersionCode47 = BuildVersionCode(8u, 9u, 9u);
    public static readonly uint VersionCode48 = BuildVersionCode(8u, 1u, 0u);
    public static readonly uint VersionCode49 = BuildVersionCode(9u, 0u, 24u);
    public static readonly uint VersionCode50 = BuildVersionCode(10u, 0u, 33u);
    public static readonly uint VersionCode51 = BuildVersionCode(10u, 0u, 77u);
    public static readonly uint VersionCode52 = BuildVersionCode(6u, 9u, 0u);
    public static readonly uint VersionCode53 = BuildVersionCode(7u, 9u, 8u);
    public static readonly uint VersionCode54 = BuildVersionCode(8u, 0u, 2u);
    public static readonly uint VersionCode55 = BuildVersionCode(8u, 1u, 0u);
    public static readonly uint VersionCode56 = BuildVersionCode(8u, 1u, 0u);
    public static readonly uint VersionCode57 = BuildVersionCode(9u, 0u, 13u);
    public static readonly uint VersionCode58 = BuildVersionCode(9u, 0u, 1u);
    public static readonly uint VersionCode59 = BuildVersionCode(9u, 0u, 20u);
    public static readonly uint VersionCode60 = BuildVersionCode(4u, 9u, 0u);
    public static readonly uint VersionCode61 = BuildVersionCode(5u, 9u, 0u);
    public static readonly uint VersionCode62 = BuildVersionCode(6u, 9u, 0u);
    public static readonly uint VersionCode63 = BuildVersionCode(7u, 9u, 0u);

    /// <summary>
    /// Fields are not range-checked. A minor of 100 or more, or a patch of 10,000 or more, carries
    /// into the next field, so 1.100.0 packs to the same 2,000,000 as 2.0.0. A major above 4294
    /// overflows uint and wraps in an unchecked context.
    /// </summary>
    public static uint BuildVersionCode(uint major, uint minor, uint patch)
    {
        return major * 1000000u + minor * 10000u + patch;
    }

    /// <summary>
    /// Only the patch is zero-padded to three digits: 9.0.19 prints as 9.0.019, while a patch of
    /// 1000 or more prints unpadded.
    /// </summary>
    public static string FormatVersion(uint major, uint minor, uint patch)
    {
        return major.ToString() + "." + minor.ToString() + "." + patch.ToString().PadLeft(3, '0');
    }

    /// <summary>
    /// Reverses BuildVersionCode: 10,000,077 splits into 10, 0 and 77 and prints as 10.0.077.
    /// </summary>
    public static string FormatVersionCode(uint code)
    {
        var major = code / 1000000u;
        var minor = (code - major * 1000000u) / 10000u;
        var patch = code - major * 1000000u - minor * 10000u;
        return FormatVersion(major, minor, patch);
    }

    /// <summary>
    /// Integer division by 10,000 drops the patch, so 3,010,006 and 3,010,000 compare equal (0).
    /// The sign follows uint.CompareTo and is negative when left is lower.
    /// </summary>
    public static int CompareMajorMinor(uint left, uint right)
    {
        var leftMajorMinor = left / 10000u;
        var rightMajorMinor = right / 10000u;
        return leftMajorMinor.CompareTo(rightMajorMinor);
    }

    public static uint GetMajor(uint code)
    {
        return code / 1000000u;
    }

    /// <summary>
    /// GetMinor and GetPatch recompute the same split as FormatVersionCode, each calling GetMajor
    /// again.
    /// </summary>
    public static uint GetMinor(uint code)
    {
        return (code - GetMajor(code) * 1000000u) / 10000u;
    }

    public static uint GetPatch(uint code)
    {
        return code - GetMajor(code) * 1000000u - GetMinor(code) * 10000u;
    }

    /// <summary>
    /// Returns true when the left firmware counts as older. If either build number is 1012 or more,
    /// only the builds are compared. Otherwise the patch is ignored and three rules apply. A
    /// greater left major is never older. A right version of 9.2 or later makes anything before 9.2
    /// older. Otherwise left is older when its major differs from right's, or, within one major,
    /// when right's minor is exactly 9 and left's is below 9.
    /// </summary>
    public static bool IsOlderThan(uint leftBuild, uint leftVersion, uint rightBuild, uint rightVersion)
    {
        if (leftBuild >= 1012u || rightBuild >= 1012u)
        {
            return leftBuild < rightBuild;
        }

        var leftMajor = GetMajor(leftVersion);
        var leftMinor = GetMinor(leftVersion);
        var rightMajor = GetMajor(rightVersion);
        var rightMinor = GetMinor(rightVersion);
        if (leftMajor > rightMajor)
        {
            return false;
        }

        if (rightMajor == 9u && rightMinor >= 2u)
        {
            if (leftMajor < 9u || leftMajor == 9u && leftMinor < 2u)
            {
                return true;
            }
        }

        // Here left's major is not above right's, so a difference means it is lower. For example,
        // 8.1 against 8.9 gives true, 8.1 against 8.5 gives false, and 9.0 against 9.2 has already
        // returned true above.
        return leftMajor != rightMajor || leftMinor < 9u && rightMinor == 9u;
    }

    // The Control Center's files call this class Limits. MakeVersion and the one-argument FormatVersion are
    // BuildVersionCode and FormatVersionCode; the multi-monitor check is 7.9.0, and jmo is the firmware from
    // which the serial page asks for the port's status.
    public static uint MakeVersion(uint major, uint minor, uint patch) => BuildVersionCode(major, minor, patch);
    public static string FormatVersion(uint code) => FormatVersionCode(code);
    public static uint MultiMonitorMinVersion => VersionCode17;
    public static uint jmo => VersionCode20;
    // The file explorer copies files over 2 GB from a device from MinLargeFileVersion on (10.0.77).
    public static uint MinLargeFileVersion => VersionCode51;

    // The router configurator's names (it calls this class FirmwareLimits): the firmware levels from which a
    // router has static routes, port forwarding, the password policy, data roaming, the user's password and
    // date and time. The levels of the VPN features and of port forwarding's protocol check are 0, so for
    // firmware before build 1009 the capability flags decide alone (SupportsVpn) and the sections count as
    // supported.
    public static uint RoutingMinAddress => VersionCode07;
    public static uint DnatMinAddress => VersionCode21;
    public static uint PasswordPolicyMinLevel => VersionCode55;
    public static uint DataRoamingMinLevel => VersionCode56;
    public static uint UserPasswordMinLevel => VersionCode59;
    public static uint DateTimeMinLevel => VersionCode60;
    /// <summary>
    /// Packs to 1,090,000 and, as an expression-bodied property, is recomputed on each read.
    /// </summary>
    public static uint FIRMWARE_1_9_0 => BuildVersionCode(1u, 9u, 0u);
    public static uint LegacyVpnFirmwareRelease => 0u;
    public static uint VPNFeatureFirmwareRelease => 0u;
    public static uint MinimumProtocolLevel => 0u;
}

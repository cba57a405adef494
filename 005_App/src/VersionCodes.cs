/*
 * Encodes versions as one UInt32, major × 1,000,000 + minor × 10,000 + patch, and keeps named
 * static codes built with that packing. Format(UInt32), GetMajor, GetMinor and GetPatch undo Pack
 * by division and subtraction, so they only round-trip while minor stays below 100 and patch below
 * 10,000. CompareMajor and IsBefore compare codes on their major and minor parts, and IsBefore
 * first falls back to plain numeric order for large inputs.
 */
using System;

internal sealed class VersionCodes
{
    public static readonly UInt32 LowLimit = 99;

    public static readonly UInt32 HighLimit = 9999;

    /// <summary>
    /// Each code is computed once, at type initialization, through Pack.
    /// </summary>
    public static readonly UInt32 Ver3_0_0A = Pack(3, 0, 0);
    public static readonly UInt32 Ver3_1_0A = Pack(3, 1, 0);

    public static readonly UInt32 Ver3_1_6A = Pack(3, 1, 6);

    public static readonly UInt32 Ver3_9_1A = Pack(3, 9, 1);

    /// <summary>
    /// Ver3_9_1A, Ver3_9_1B and Ver3_9_1C are all 3,090,001, so equality and ordering treat them as
    /// one version; the other A–F groups below work the same way.
    /// </summary>
    public static readonly UInt32 Ver3_9_1B = Pack(3, 9, 1);

    public static readonly UInt32 Ver3_9_12 = Pack(3, 9, 12);

    public static readonly UInt32 Ver3_9_1C = Pack(3, 9, 1);

    public static readonly UInt32 Ver4_0_14 = Pack(4, 0, 14);
    public static readonly UInt32 Ver5_1_0A = Pack(5, 1, 0);
    public static readonly UInt32 Ver5_1_0B = Pack(5, 1, 0);
    public static readonly UInt32 Ver5_1_0C = Pack(5, 1, 0);
    public static readonly UInt32 Ver5_1_6 = Pack(5, 1, 6);
    public static readonly UInt32 Ver5_9_0A = Pack(5, 9, 0);
    public static readonly UInt32 Ver6_9_0A = Pack(6, 9, 0);
    public static readonly UInt32 Ver7_9_0A = Pack(7, 9, 0);
    public static readonly UInt32 Ver7_9_9 = Pack(7, 9, 9);
    public static readonly UInt32 Ver7_9_18 = Pack(7, 9, 18);
    public static readonly UInt32 Ver8_1_0A = Pack(8, 1, 0);
    public static readonly UInt32 Ver9_0_19 = Pack(9, 0, 19);
    /// <summary>
    /// 11,100,000: major 11 and minor 10, still under the minor-100 bound that keeps the fields
    /// apart.
    /// </summary>
    public static readonly UInt32 Ver11_10_0 = Pack(11, 10, 0);

    public static readonly UInt32 Ver3_0_0B = Pack(3, 0, 0);
    public static readonly UInt32 Ver3_1_0B = Pack(3, 1, 0);
    public static readonly UInt32 Ver4_9_0A = Pack(4, 9, 0);
    public static readonly UInt32 Ver3_1_0C = Pack(3, 1, 0);
    public static readonly UInt32 Ver3_1_6B = Pack(3, 1, 6);
    public static readonly UInt32 Ver3_1_0D = Pack(3, 1, 0);
    public static readonly UInt32 Ver3_1_4 = Pack(3, 1, 4);

    public static readonly UInt32 Ver5_1_0D = Pack(5, 1, 0);
    public static readonly UInt32 Ver5_1_5 = Pack(5, 1, 5);
    public static readonly UInt32 Ver5_1_0E = Pack(5, 1, 0);
    public static readonly UInt32 Ver5_1_0F = Pack(5, 1, 0);

    public static readonly UInt32 Ver3_1_0E = Pack(3, 1, 0);
    public static readonly UInt32 Ver6_0_1 = Pack(6, 0, 1);

    public static readonly UInt32 Ver6_9_0B = Pack(6, 9, 0);

    public static readonly UInt32 Ver5_1_8 = Pack(5, 1, 8);

    public static readonly UInt32 Ver7_0_9 = Pack(7, 0, 9);
    public static readonly UInt32 Ver7_0_0 = Pack(7, 0, 0);

    public static readonly UInt32 Ver7_9_0B = Pack(7, 9, 0);
    public static readonly UInt32 Ver7_9_5 = Pack(7, 9, 5);
    public static readonly UInt32 Ver7_9_10 = Pack(7, 9, 10);
    public static readonly UInt32 Ver8_0_0 = Pack(8, 0, 0);
    public static readonly UInt32 Ver8_0_1 = Pack(8, 0, 1);
    public static readonly UInt32 Ver8_9_9A = Pack(8, 9, 9);
    public static readonly UInt32 Ver8_9_9B = Pack(8, 9, 9);
    public static readonly UInt32 Ver8_9_9C = Pack(8, 9, 9);

    public static readonly UInt32 Ver8_1_0B = Pack(8, 1, 0);

    public static readonly UInt32 Ver9_0_24 = Pack(9, 0, 24);
    public static readonly UInt32 Ver10_0_33 = Pack(10, 0, 33);
    public static readonly UInt32 Ver10_0_77 = Pack(10, 0, 77);

    public static readonly UInt32 Ver6_9_0C = Pack(6, 9, 0);
    public static readonly UInt32 Ver7_9_8 = Pack(7, 9, 8);
    public static readonly UInt32 Ver8_0_2 = Pack(8, 0, 2);
    public static readonly UInt32 Ver8_1_0C = Pack(8, 1, 0);
    public static readonly UInt32 Ver8_1_0D = Pack(8, 1, 0);
    public static readonly UInt32 Ver9_0_13 = Pack(9, 0, 13);
    public static readonly UInt32 Ver9_0_1 = Pack(9, 0, 1);
    public static readonly UInt32 Ver9_0_20 = Pack(9, 0, 20);

    public static readonly UInt32 Ver4_9_0B = Pack(4, 9, 0);
    public static readonly UInt32 Ver5_9_0B = Pack(5, 9, 0);
    public static readonly UInt32 Ver6_9_0D = Pack(6, 9, 0);
    public static readonly UInt32 Ver7_9_0C = Pack(7, 9, 0);

    public static UInt32 Pack(UInt32 v1, UInt32 v2, UInt32 v3)
    {
        // Example: Pack(7, 9, 18) = 7,000,000 + 90,000 + 18 = 7,090,018. A minor of 100 or more
        // spills into the major, a patch of 10,000 or more spills into the minor, and a major
        // above 4294 overflows UInt32.
        return v1 * (1000000 * 1) + v2 * (1000 * 10) + v3;
    }

    public static string Format(UInt32 v1, UInt32 v2, UInt32 v3)
    {
        // The patch is left-padded to at least three digits, so Format(9, 0, 5) joins 9, 0 and 005
        // with the resolver's separator; a four-digit patch is kept whole.
        return v1.ToString() + StringResolver.fgm(1213832857) + v2.ToString() + StringResolver.fgm(1213832857) + v3.ToString().PadLeft(3, '0');
    }

    public static string Format(UInt32 v1)
    {
        // Example: 10,000,033 gives major 10, minor 33 / 10,000 = 0 and patch 33, formatted with
        // patch 033.
        UInt32 mainVersion = v1 / (1000000 * 1);
        UInt32 midVersion = (v1 - mainVersion * (1000000 * 1)) / (1000 * 10);
        UInt32 minorVersion = v1 - mainVersion * (1000000 * 1) - midVersion * (1000 * 10);
        return Format(mainVersion, midVersion, minorVersion);
    }

    public static int CompareMajor(UInt32 v1, UInt32 v2)
    {
        // Dividing by 10,000 drops only the patch, so major and minor are compared together:
        // 3,090,012 becomes 309 and 3,100,000 becomes 310, giving -1.
        UInt32 mid1 = v1 / (1000 * 10);
        UInt32 mid2 = v2 / (1000 * 10);
        return mid1.CompareTo(mid2);
    }

    public static UInt32 GetMajor(UInt32 v1)
    {
        UInt32 value1 = v1;
        UInt32 mainVersion = value1 / (1000000 * 1);
        return mainVersion;
    }

    public static UInt32 GetMinor(UInt32 v1)
    {
        UInt32 value1 = v1;
        UInt32 value2 = GetMajor(v1);
        // Strips the major part before dividing: 7,090,018 − 7,000,000 = 90,018, and 90,018 /
        // 10,000 = 9.
        UInt32 midVersion = (value1 - value2 * (1000000 * 1)) / (1000 * 10);
        return midVersion;
    }

    public static UInt32 GetPatch(UInt32 v1)
    {
        UInt32 value1 = v1;
        UInt32 value2 = GetMajor(v1);
        UInt32 value3 = value1 - value2 * (1000000 * 1);
        UInt32 value4 = v1;
        UInt32 value5 = GetMinor(value4);
        // Removes the major and then the minor: 90,018 − 9 × 10,000 = 18.
        UInt32 minorVersion = value3 - value5 * (1000 * 10);
        return minorVersion;
    }

    public static bool IsBefore(UInt32 version, UInt32 sVersion, UInt32 oldVersion, UInt32 nVersion)
    {
        // When version or oldVersion is 1012 or more, the two are compared as plain numbers and
        // sVersion and nVersion are ignored.
        if (version >= 1012 || oldVersion >= 1012)
        {
            return version < oldVersion;
        }

        // Otherwise only the major and minor of sVersion and nVersion matter; their patches are
        // ignored.
        UInt32 major1 = GetMajor(sVersion);
        UInt32 mid1 = GetMinor(sVersion);
        UInt32 major2 = GetMajor(nVersion);
        UInt32 mid2 = GetMinor(nVersion);

        if (major1 > major2)
            return false;

        // A target of 9.2 or later treats any lower major, or 9.0 and 9.1, as before it; for
        // example, 9.1 against 9.2 gives true.
        if (major2 == 9 && mid2 >= 2)
        {
            if (major1 < 9 || (major1 == 9 && mid1 < 2))
                return true;
        }

        // Here major1 is at most major2: a lower major gives true, and within one major only a
        // minor below 9 against a minor of exactly 9 does. Example: 8.1 against 8.9 is true, while
        // 9.0 against 9.1 is false.
        return major1 != major2 || (mid1 < 9 && mid2 == 9);
    }
}

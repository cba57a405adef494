using System;

//类似枚举类
internal sealed class FirmwareVersionTable
{
    /// <summary>
    /// Versions are packed as major times 1,000,000 plus minor times 10,000 plus revision, so
    /// revision must stay below 10,000 and minor below 100.
    /// </summary>
    public static readonly uint LegacyMajorLimit = 99;
    public static readonly uint LegacyBuildLimit = 9999;
    public static readonly uint Version3_0_0 = EncodeVersion(3, 0, 0);
    public static readonly uint Version3_1_0 = EncodeVersion(3, 1, 0);
    public static readonly uint Version3_1_6 = EncodeVersion(3, 1, 6);
    public static readonly uint Version3_9_1 = EncodeVersion(3, 9, 1);
    /// <summary>
    /// Several fields share one encoded value, so equality checks cannot tell them apart.
    /// </summary>
    public static readonly uint Version3_9_1Copy2 = EncodeVersion(3, 9, 1);
    public static readonly uint Version3_9_12 = EncodeVersion(3, 9, 12);
    public static readonly uint Version3_9_1Copy3 = EncodeVersion(3, 9, 1);
    public static readonly uint Version4_0_14 = EncodeVersion(4, 0, 14);
    public static readonly uint Version5_1_0 = EncodeVersion(5, 1, 0);
    public static readonly uint Version5_1_0Copy2 = EncodeVersion(5, 1, 0);
    public static readonly uint Version5_1_0Copy3 = EncodeVersion(5, 1, 0);
    public static readonly uint Version5_1_6 = EncodeVersion(5, 1, 6);
    public static readonly uint Version5_9_0 = EncodeVersion(5, 9, 0);
    public static readonly uint Version6_9_0 = EncodeVersion(6, 9, 0);
    public static readonly uint Version7_9_0 = EncodeVersion(7, 9, 0);
    public static readonly uint Version7_9_9 = EncodeVersion(7, 9, 9);
    public static readonly uint Version7_9_18 = EncodeVersion(7, 9, 18);
    public static readonly uint Version8_1_0 = EncodeVersion(8, 1, 0);
    public static readonly uint Version9_0_19 = EncodeVersion(9, 0, 19);
    public static readonly uint Version11_10_0 = EncodeVersion(11, 10, 0);
    public static readonly uint Version3_0_0Copy2 = EncodeVersion(3, 0, 0);
    public static readonly uint Version3_1_0Copy2 = EncodeVersion(3, 1, 0);
    public static readonly uint Version4_9_0 = EncodeVersion(4, 9, 0);
    public static readonly uint Version3_1_0Copy3 = EncodeVersion(3, 1, 0);
    public static readonly uint Version3_1_6Copy2 = EncodeVersion(3, 1, 6);
    public static readonly uint Version3_1_0Copy4 = EncodeVersion(3, 1, 0);
    public static readonly uint Version3_1_4 = EncodeVersion(3, 1, 4);
    public static readonly uint Version5_1_0Copy4 = EncodeVersion(5, 1, 0);
    public static readonly uint Version5_1_5 = EncodeVersion(5, 1, 5);
    public static readonly uint Version5_1_0Copy5 = EncodeVersion(5, 1, 0);
    public static readonly uint Version5_1_0Copy6 = EncodeVersion(5, 1, 0);
    public static readonly uint Version3_1_0Copy5 = EncodeVersion(3, 1, 0);
    public static readonly uint Version6_0_1 = EncodeVersion(6, 0, 1);
    public static readonly uint Version6_9_0Copy2 = EncodeVersion(6, 9, 0);
    public static readonly uint Version5_1_8 = EncodeVersion(5, 1, 8);
    public static readonly uint Version7_0_9 = EncodeVersion(7, 0, 9);
    public static readonly uint Version7_0_0 = EncodeVersion(7, 0, 0);
    public static readonly uint Version7_9_0Copy2 = EncodeVersion(7, 9, 0);
    public static readonly uint Version7_9_5 = EncodeVersion(7, 9, 5);
    public static readonly uint Version7_9_10 = EncodeVersion(7, 9, 10);
    public static readonly uint Version8_0_0 = EncodeVersion(8, 0, 0);
    public static readonly uint Version8_0_1 = EncodeVersion(8, 0, 1);
    public static readonly uint Version8_9_9 = EncodeVersion(8, 9, 9);
    public static readonly uint Version8_9_9Copy2 = EncodeVersion(8, 9, 9);
    public static readonly uint Version8_9_9Copy3 = EncodeVersion(8, 9, 9);
    public static readonly uint Version8_1_0Copy2 = EncodeVersion(8, 1, 0);
    public static readonly uint Version9_0_24 = EncodeVersion(9, 0, 24);
    public static readonly uint Version10_0_33 = EncodeVersion(10, 0, 33);
    public static readonly uint Version10_0_77 = EncodeVersion(10, 0, 77);
    public static readonly uint Version6_9_0Copy3 = EncodeVersion(6, 9, 0);
    public static readonly uint Version7_9_8 = EncodeVersion(7, 9, 8);
    public static readonly uint Version8_0_2 = EncodeVersion(8, 0, 2);
    public static readonly uint Version8_1_0Copy3 = EncodeVersion(8, 1, 0);
    public static readonly uint Version8_1_0Copy4 = EncodeVersion(8, 1, 0);
    public static readonly uint Version9_0_13 = EncodeVersion(9, 0, 13);
    public static readonly uint Version9_0_1 = EncodeVersion(9, 0, 1);
    public static readonly uint Version9_0_20 = EncodeVersion(9, 0, 20);
    public static readonly uint Version4_9_0Copy2 = EncodeVersion(4, 9, 0);
    public static readonly uint Version5_9_0Copy2 = EncodeVersion(5, 9, 0);
    public static readonly uint Version6_9_0Copy4 = EncodeVersion(6, 9, 0);
    public static readonly uint Version7_9_0Copy3 = EncodeVersion(7, 9, 0);

    //格式化某个版本号
    public static uint EncodeVersion(uint major, uint minor, uint revision)
    {
        // Example: 3, 9, 12 becomes 3,000,000 + 90,000 + 12 = 3090012. Major above 4294 overflows
        // a uint.
        uint Version = major;
        Version *= 1000000;	//100万
        uint SecondVersion = minor;
        SecondVersion *= 10000;	//1万
        uint ThreadVersion = revision;
        return (Version + SecondVersion + ThreadVersion);
    }
    public static string FormatVersion(uint version, uint second_version, uint revision)
    {
        // Revision is padded to three digits, e.g. 3090012 formats as "3.9.012".
        return version.ToString() + "." + second_version.ToString() + "." + revision.ToString().PadLeft(3, '0');
    }
    public static string FormatEncodedVersion(uint serial_version)
    {
        uint version = serial_version / 1000000;
        uint second_version = (serial_version - (version * 1000000)) / 10000;
        uint revision = serial_version - (version * 1000000) - (second_version * 10000);
        return FormatVersion(version, second_version, revision);
    }
    public static int CompareMajorMinor(uint v1, uint v2)
    {
        // Dividing by 10,000 drops the revision, so 3.9.1 and 3.9.12 compare equal.
        uint secondversion_1 = v1 / 10000;
        uint secondversion_2 = v2 / 10000;
        return secondversion_1.CompareTo(secondversion_2);
    }
    //得到主版本号
    public static uint GetMajor(uint a)
    {
        uint temp_a = a;
        return temp_a / 1000000;
    }
    //得到次版本号
    public static uint GetMinor(uint a)
    {
        uint temp_a = a;
        return (temp_a - (GetMajor(a) * 1000000)) / 10000;
    }
    //取得更新版本号
    public static uint GetPatch(uint a)
    {
        uint temp_a = a;
        uint temp_count1 = temp_a - GetMajor(a) * 1000000;
        return temp_count1 - GetMinor(a) * 10000;
    }
    public static bool IsCompatibleVersion(uint type1, uint v1, uint type2, uint v2)
    {
        // When either type value is 1012 or more, only the types decide and the versions are
        // ignored.
        if (type1 >= 1012 || type2 >= 1012)
        {
            return type1 < type2;
        }
        uint mainVersion_1 = GetMajor(v1);
        uint minVersion_1 = GetMinor(v1);

        uint mainVersion_2 = GetMajor(v2);
        uint minVersion_2 = GetMinor(v2);
        // An older target major is never compatible.
        if (mainVersion_1 > mainVersion_2)
        {
            return false;
        }
        // A target at 9.2 or later accepts any source below 9.2, even across the same major.
        if (mainVersion_2 == 9 && minVersion_2 >= 2)
        {
            if (mainVersion_1 < 9 || (mainVersion_1 == 9 && minVersion_1 < 2))
            {
                return true;
            }
        }
        // Otherwise compatibility needs a different major, or the same major with the source minor
        // below 9 and the target minor exactly 9; identical versions give false.
        return mainVersion_1 != mainVersion_2 || (minVersion_1 < 9 && minVersion_2 == 9);
    }
}

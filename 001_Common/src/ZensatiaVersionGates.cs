/*
 * Version helpers on two encodings. The gate fields are ZENSATIAVersion longs with 10000 per part,
 * computed once when the type initializes. FormatVersion(uint), CompareVersionPrefix and the Get
 * methods read a uint as major*1000000 + minor*10000 + build, so minor takes two decimal digits
 * and build four. IsCompatibleWith chooses between a plain uint comparison and a major/minor check
 * on two packed longs.
 */
using System;
using ZENSATIA.Common;

internal static class ZensatiaVersionGates
{
    public static readonly uint ShortVersionMarker = 99;
    public static readonly uint LongVersionMarker = 9999;

    #region VERSION_CODE

    /// <summary>
    /// Each field is a packed number from ZENSATIAVersion.ToNumber, so the fields compare with
    /// plain long comparisons. Several fields hold equal values under different names, so check the
    /// value itself before reusing a field for a new gate.
    /// </summary>
    public static readonly long Version3_0_0_0 = new ZENSATIAVersion(3, 0, 0, 0).ToNumber();
    /// <summary>
    /// For example, this field holds ((3*10000+1)*10000)*10000 = 3000100000000, and comparing
    /// fields as longs follows the order of their version parts.
    /// </summary>
    public static readonly long Version3_1_0_0 = new ZENSATIAVersion(3, 1, 0, 0).ToNumber();
    public static readonly long Version3_1_0_6 = new ZENSATIAVersion(3, 1, 0, 6).ToNumber();
    public static readonly long Version3_9_0_1 = new ZENSATIAVersion(3, 9, 0, 1).ToNumber();
    public static readonly long Version3_9_0_1Alt = new ZENSATIAVersion(3, 9, 0, 1).ToNumber();
    public static readonly long Version3_9_0_12 = new ZENSATIAVersion(3, 9, 0, 12).ToNumber();
    public static readonly long Version3_9_0_1Alt2 = new ZENSATIAVersion(3, 9, 0, 1).ToNumber();
    public static readonly long Version4_0_0_14 = new ZENSATIAVersion(4, 0, 0, 14).ToNumber();
    public static readonly long Version5_1_0_0 = new ZENSATIAVersion(5, 1, 0, 0).ToNumber();
    public static readonly long Version5_1_0_0Alt = new ZENSATIAVersion(5, 1, 0, 0).ToNumber();
    public static readonly long Version5_1_0_0Alt2 = new ZENSATIAVersion(5, 1, 0, 0).ToNumber();
    public static readonly long Version5_1_0_6 = new ZENSATIAVersion(5, 1, 0, 6).ToNumber();
    public static readonly long Version5_9_0_0 = new ZENSATIAVersion(5, 9, 0, 0).ToNumber();
    public static readonly long Version6_9_0_0 = new ZENSATIAVersion(6, 9, 0, 0).ToNumber();
    public static readonly long Version7_0_0_0 = new ZENSATIAVersion(7, 0, 0, 0).ToNumber();
    public static readonly long Version7_9_0_0 = new ZENSATIAVersion(7, 9, 0, 0).ToNumber();
    public static readonly long Version7_9_0_9 = new ZENSATIAVersion(7, 9, 0, 9).ToNumber();
    public static readonly long Version7_9_0_18 = new ZENSATIAVersion(7, 9, 0, 18).ToNumber();
    public static readonly long Version8_1_0_0 = new ZENSATIAVersion(8, 1, 0, 0).ToNumber();
    public static readonly long Version9_0_0_19 = new ZENSATIAVersion(9, 0, 0, 19).ToNumber();
    public static readonly long Version11_10_0_0 = new ZENSATIAVersion(11, 10, 0, 0).ToNumber();
    public static readonly long Version14_3_0_0 = new ZENSATIAVersion(14, 3, 0, 0).ToNumber();
    public static readonly long Version14_3_0_0Alt = new ZENSATIAVersion(14, 3, 0, 0).ToNumber();
    public static readonly long Version14_3_0_0Alt2 = new ZENSATIAVersion(14, 3, 0, 0).ToNumber();

    /// <summary>
    /// These fields depend only on ZENSATIAVersion, so the order in which they are initialized does
    /// not change their values.
    /// </summary>
    public static readonly long Version3_0_0_0Alt = new ZENSATIAVersion(3, 0, 0, 0).ToNumber();
    public static readonly long Version3_1_0_0Alt = new ZENSATIAVersion(3, 1, 0, 0).ToNumber();
    public static readonly long Version4_9_0_0 = new ZENSATIAVersion(4, 9, 0, 0).ToNumber();
    public static readonly long Version3_1_0_0Alt2 = new ZENSATIAVersion(3, 1, 0, 0).ToNumber();
    public static readonly long Version3_1_0_6Alt = new ZENSATIAVersion(3, 1, 0, 6).ToNumber();
    public static readonly long Version3_1_0_0Alt3 = new ZENSATIAVersion(3, 1, 0, 0).ToNumber();
    public static readonly long Version3_1_0_4 = new ZENSATIAVersion(3, 1, 0, 4).ToNumber();
    public static readonly long Version5_1_0_0Alt4 = new ZENSATIAVersion(5, 1, 0, 0).ToNumber();
    public static readonly long Version5_1_0_5 = new ZENSATIAVersion(5, 1, 0, 5).ToNumber();
    public static readonly long Version5_1_0_0Alt5 = new ZENSATIAVersion(5, 1, 0, 0).ToNumber();
    public static readonly long Version5_1_0_0Alt6 = new ZENSATIAVersion(5, 1, 0, 0).ToNumber();
    public static readonly long Version3_1_0_0Alt4 = new ZENSATIAVersion(3, 1, 0, 0).ToNumber();
    public static readonly long Version6_0_0_1 = new ZENSATIAVersion(6, 0, 0, 1).ToNumber();
    public static readonly long Version6_9_0_0Alt = new ZENSATIAVersion(6, 9, 0, 0).ToNumber();
    public static readonly long Version5_1_0_8 = new ZENSATIAVersion(5, 1, 0, 8).ToNumber();
    public static readonly long Version7_0_9_0 = new ZENSATIAVersion(7, 0, 9, 0).ToNumber();
    public static readonly long Version7_0_0_0Alt = new ZENSATIAVersion(7, 0, 0, 0).ToNumber();
    public static readonly long Version7_9_0_0Alt = new ZENSATIAVersion(7, 9, 0, 0).ToNumber();
    public static readonly long Version7_9_0_5 = new ZENSATIAVersion(7, 9, 0, 5).ToNumber();
    public static readonly long Version7_9_0_10 = new ZENSATIAVersion(7, 9, 0, 10).ToNumber();
    public static readonly long Version8_0_0_0 = new ZENSATIAVersion(8, 0, 0, 0).ToNumber();
    public static readonly long Version8_0_0_1 = new ZENSATIAVersion(8, 0, 0, 1).ToNumber();
    public static readonly long Version8_9_0_9 = new ZENSATIAVersion(8, 9, 0, 9).ToNumber();
    public static readonly long Version8_9_0_9Alt = new ZENSATIAVersion(8, 9, 0, 9).ToNumber();
    public static readonly long Version8_9_0_9Alt2 = new ZENSATIAVersion(8, 9, 0, 9).ToNumber();
    public static readonly long Version8_1_0_0Alt = new ZENSATIAVersion(8, 1, 0, 0).ToNumber();
    public static readonly long Version9_0_0_24 = new ZENSATIAVersion(9, 0, 0, 24).ToNumber();
    public static readonly long Version10_0_0_33 = new ZENSATIAVersion(10, 0, 0, 33).ToNumber();
    public static readonly long Version10_0_0_77 = new ZENSATIAVersion(10, 0, 0, 77).ToNumber();
    public static readonly long Version14_3_0_0Alt3 = new ZENSATIAVersion(14, 3, 0, 0).ToNumber();

    public static readonly long Version6_9_0_0Alt2 = new ZENSATIAVersion(6, 9, 0, 0).ToNumber();
    public static readonly long Version7_9_0_8 = new ZENSATIAVersion(7, 9, 0, 8).ToNumber();
    public static readonly long Version8_0_0_2 = new ZENSATIAVersion(8, 0, 0, 2).ToNumber();
    public static readonly long Version8_1_0_0Alt2 = new ZENSATIAVersion(8, 1, 0, 0).ToNumber();
    public static readonly long Version8_1_0_0Alt3 = new ZENSATIAVersion(8, 1, 0, 0).ToNumber();
    public static readonly long Version9_0_0_13 = new ZENSATIAVersion(9, 0, 0, 13).ToNumber();
    public static readonly long Version9_0_0_1 = new ZENSATIAVersion(9, 0, 0, 1).ToNumber();
    public static readonly long Version9_0_0_20 = new ZENSATIAVersion(9, 0, 0, 20).ToNumber();
    public static readonly long Version4_9_0_0Alt = new ZENSATIAVersion(4, 9, 0, 0).ToNumber();
    public static readonly long Version5_9_0_0Alt = new ZENSATIAVersion(5, 9, 0, 0).ToNumber();
    public static readonly long Version6_9_0_0Alt3 = new ZENSATIAVersion(6, 9, 0, 0).ToNumber();
    public static readonly long Version7_9_0_0Alt2 = new ZENSATIAVersion(7, 9, 0, 0).ToNumber();

    #endregion VERSION_CODE

    public static string FormatVersion(uint major, uint minor, uint build)
    {
        // PadLeft widens build to at least three digits, so 7 becomes "007", but it never
        // shortens, so 1234 stays "1234". Both separators come from a decoded resource string.
        return $"{major}{ResourceStringDecoder.DecodeString(923210859)}{minor}{ResourceStringDecoder.DecodeString(923210859)}{build.ToString().PadLeft(3, '0')}";
    }

    public static string FormatVersion(uint version)
    {
        // For example, 5010012 gives major 5, minor (5010012-5000000)/10000 = 1 and build
        // 10012-10000 = 12, formatted with build "012".
        uint major = version / 1000000;
        uint minor = (version - (major * 1000000)) / 10000;
        uint build = version - (major * 1000000) - (minor * 10000);
        return FormatVersion(major, minor, build);
    }

    public static int CompareVersionPrefix(uint versionA, uint versionB)
    {
        // Dividing by 10000 drops the build and leaves major*100 + minor. So 5010012 and 5019999
        // both give 501 and compare equal (0).
        uint minor = versionA / 10000;
        uint minorB = versionB / 10000;
        return minor.CompareTo(minorB);
    }

    public static uint GetMajor(uint version)
    {
        // Whole millions are the major part, so 12030045 gives 12.
        return version / 1000000U;
    }

    public static uint GetMinor(uint version)
    {
        // Removes the major part, then counts whole ten-thousands as the minor: 12030045 leaves
        // 30045, and 30045/10000 = 3.
        return (version - GetMajor(version) * 1000000U) / 10000U;
    }

    public static uint GetBuild(uint version)
    {
        // What remains after major and minor is the build, so 12030045 gives 45. A build of 10000
        // or more would read back as a higher minor.
        return version - GetMajor(version) * 1000000U - GetMinor(version) * 10000U;
    }

    public static bool IsCompatibleWith(uint clientVersion, long version, uint targetUpdateVersion, long targetVersion)
    {
        // When either uint reaches 1012, the packed longs are ignored and the result is just
        // clientVersion < targetUpdateVersion, even if only one side reaches it.
        if (clientVersion >= 1012U || targetUpdateVersion >= 1012U)
            return clientVersion < targetUpdateVersion;
        // Otherwise only Major and Minor of the two packed longs take part, and Revision and Build
        // never affect the result.
        uint num1 = (uint) new ZENSATIAVersion(version).Major;
        uint num2 = (uint) new ZENSATIAVersion(version).Minor;
        uint num3 = (uint) new ZENSATIAVersion(targetVersion).Major;
        uint num4 = (uint) new ZENSATIAVersion(targetVersion).Minor;
        // A source major above the target major always returns false.
        if (num1 > num3)
            return false;
        // A 9.x target with minor 2 or more accepts any source below 9.2. For example, source 8.1
        // against target 9.2 returns true.
        if (num3 == 9U && num4 >= 2U)
        {
            if (num1 < 9U || num1 == 9U && num2 < 2U)
                return true;
        }
        // By this point num1 is at most num3, so a lower major returns true. Equal majors return
        // true only when the target minor is 9 and the source minor is below 9. So 7.1 against 7.9
        // is true, while 7.9 against 7.9 or 9.5 against 9.5 is false.
        return num1 != num3 || num2 < 9U && num4 == 9U;
    }
}

/*
 * Holds version constants and arithmetic for packed version numbers, and reads two ten-digit
 * version values from a settings file. ProtocolVersions reads a uint version as major × 1,000,000
 * + minor × 10,000 + revision. It can split and format such a value, compare two of them while
 * ignoring the revision, and apply a compatibility rule to ZENSATIAVersion numbers. SettingsReader
 * loads its two values once, in its constructor, and exposes them through FirstValue and
 * SecondValue.
 */
using System;
using System.Text.RegularExpressions;
using ZENSATIA.Common;
using DocoptNet;
using RuntimeCli.CliOptions;

/// <summary>
/// Fields built from ZENSATIAVersion.ToNumber are long values. Entries whose names differ only by
/// Alt, Second, Third and so on are built from the same four parts, so they hold equal numbers.
/// </summary>
internal static class ProtocolVersions
{
    public static readonly uint ShortMarker = 99u;
    public static readonly uint LongMarker = 9999u;
    public static readonly long Version3_0_0_0 = new ZENSATIAVersion(3U, 0U, 0U, 0U).ToNumber();
    public static readonly long Version3_1_0_0 = new ZENSATIAVersion(3U, 1U, 0U, 0U).ToNumber();
    public static readonly long Version3_1_0_6 = new ZENSATIAVersion(3U, 1U, 0U, 6U).ToNumber();
    public static readonly long Version3_9_0_1 = new ZENSATIAVersion(3U, 9U, 0U, 1U).ToNumber();
    public static readonly long Version3_9_0_1Alt = new ZENSATIAVersion(3U, 9U, 0U, 1U).ToNumber();
    public static readonly long Version3_9_0_12 = new ZENSATIAVersion(3U, 9U, 0U, 12U).ToNumber();
    public static readonly long Version3_9_0_1Second = new ZENSATIAVersion(3U, 9U, 0U, 1U).ToNumber();
    public static readonly long Version4_0_0_14 = new ZENSATIAVersion(4U, 0U, 0U, 14U).ToNumber();
    public static readonly long Version5_1_0_0 = new ZENSATIAVersion(5U, 1U, 0U, 0U).ToNumber();
    public static readonly long Version5_1_0_0Alt = new ZENSATIAVersion(5U, 1U, 0U, 0U).ToNumber();
    public static readonly long Version5_1_0_0Second = new ZENSATIAVersion(5U, 1U, 0U, 0U).ToNumber();
    public static readonly long Version5_1_0_6 = new ZENSATIAVersion(5U, 1U, 0U, 6U).ToNumber();
    public static readonly long Version5_9_0_0 = new ZENSATIAVersion(5U, 9U, 0U, 0U).ToNumber();
    public static readonly long Version6_9_0_0 = new ZENSATIAVersion(6U, 9U, 0U, 0U).ToNumber();
    public static readonly long Version7_0_0_0 = new ZENSATIAVersion(7U, 0U, 0U, 0U).ToNumber();
    public static readonly long Version7_9_0_0 = new ZENSATIAVersion(7U, 9U, 0U, 0U).ToNumber();
    public static readonly long Version7_9_0_9 = new ZENSATIAVersion(7U, 9U, 0U, 9U).ToNumber();
    public static readonly long Version7_9_0_18 = new ZENSATIAVersion(7U, 9U, 0U, 18U).ToNumber();
    public static readonly long Version8_1_0_0 = new ZENSATIAVersion(8U, 1U, 0U, 0U).ToNumber();
    public static readonly long Version9_0_0_19 = new ZENSATIAVersion(9U, 0U, 0U, 19U).ToNumber();
    public static readonly long Version11_10_0_0 = new ZENSATIAVersion(11U, 10U, 0U, 0U).ToNumber();
    public static readonly long Version14_3_0_0 = new ZENSATIAVersion(14U, 3U, 0U, 0U).ToNumber();
    public static readonly long Version14_3_0_0Alt = new ZENSATIAVersion(14U, 3U, 0U, 0U).ToNumber();
    public static readonly long Version14_3_0_0Second = new ZENSATIAVersion(14U, 3U, 0U, 0U).ToNumber();

    public static readonly long Version3_0_0_0Alt = new ZENSATIAVersion(3U, 0U, 0U, 0U).ToNumber();
    public static readonly long Version3_1_0_0Alt = new ZENSATIAVersion(3U, 1U, 0U, 0U).ToNumber();
    public static readonly long Version4_9_0_0 = new ZENSATIAVersion(4U, 9U, 0U, 0U).ToNumber();
    public static readonly long Version3_1_0_0Second = new ZENSATIAVersion(3U, 1U, 0U, 0U).ToNumber();
    public static readonly long Version3_1_0_6Alt = new ZENSATIAVersion(3U, 1U, 0U, 6U).ToNumber();
    public static readonly long Version3_1_0_0Third = new ZENSATIAVersion(3U, 1U, 0U, 0U).ToNumber();
    public static readonly long Version3_1_0_4 = new ZENSATIAVersion(3U, 1U, 0U, 4U).ToNumber();
    public static readonly long Version5_1_0_0Fourth = new ZENSATIAVersion(5U, 1U, 0U, 0U).ToNumber();
    public static readonly long Version5_1_0_5 = new ZENSATIAVersion(5U, 1U, 0U, 5U).ToNumber();
    public static readonly long Version5_1_0_0Fifth = new ZENSATIAVersion(5U, 1U, 0U, 0U).ToNumber();
    public static readonly long Version5_1_0_0Sixth = new ZENSATIAVersion(5U, 1U, 0U, 0U).ToNumber();
    public static readonly long Version3_1_0_0Fourth = new ZENSATIAVersion(3U, 1U, 0U, 0U).ToNumber();
    public static readonly long Version6_0_0_1 = new ZENSATIAVersion(6U, 0U, 0U, 1U).ToNumber();
    public static readonly long Version6_9_0_0Third = new ZENSATIAVersion(6U, 9U, 0U, 0U).ToNumber();
    public static readonly long Version5_1_0_8 = new ZENSATIAVersion(5U, 1U, 0U, 8U).ToNumber();
    public static readonly long Version7_0_9_0 = new ZENSATIAVersion(7U, 0U, 9U, 0U).ToNumber();
    public static readonly long Version7_0_0_0Alt = new ZENSATIAVersion(7U, 0U, 0U, 0U).ToNumber();
    public static readonly long Version7_9_0_0Alt = new ZENSATIAVersion(7U, 9U, 0U, 0U).ToNumber();
    public static readonly long Version7_9_0_5 = new ZENSATIAVersion(7U, 9U, 0U, 5U).ToNumber();
    public static readonly long Version7_9_0_10 = new ZENSATIAVersion(7U, 9U, 0U, 10U).ToNumber();
    public static readonly long Version8_0_0_0 = new ZENSATIAVersion(8U, 0U, 0U, 0U).ToNumber();
    public static readonly long Version8_0_0_1 = new ZENSATIAVersion(8U, 0U, 0U, 1U).ToNumber();
    public static readonly long Version8_9_0_9 = new ZENSATIAVersion(8U, 9U, 0U, 9U).ToNumber();
    public static readonly long Version8_9_0_9Alt = new ZENSATIAVersion(8U, 9U, 0U, 9U).ToNumber();
    public static readonly long Version8_9_0_9Second = new ZENSATIAVersion(8U, 9U, 0U, 9U).ToNumber();
    public static readonly long Version8_1_0_0Alt = new ZENSATIAVersion(8U, 1U, 0U, 0U).ToNumber();
    public static readonly long Version9_0_0_24 = new ZENSATIAVersion(9U, 0U, 0U, 24U).ToNumber();
    public static readonly long Version10_0_0_33 = new ZENSATIAVersion(10U, 0U, 0U, 33U).ToNumber();
    public static readonly long Version10_0_0_77 = new ZENSATIAVersion(10U, 0U, 0U, 77U).ToNumber();
    public static readonly long Version14_3_0_0Third = new ZENSATIAVersion(14U, 3U, 0U, 0U).ToNumber();

    public static readonly long Version6_9_0_0Alt = new ZENSATIAVersion(6U, 9U, 0U, 0U).ToNumber();
    public static readonly long Version7_9_0_8 = new ZENSATIAVersion(7U, 9U, 0U, 8U).ToNumber();
    public static readonly long Version8_0_0_2 = new ZENSATIAVersion(8U, 0U, 0U, 2U).ToNumber();
    public static readonly long Version8_1_0_0Second = new ZENSATIAVersion(8U, 1U, 0U, 0U).ToNumber();
    public static readonly long Version8_1_0_0Third = new ZENSATIAVersion(8U, 1U, 0U, 0U).ToNumber();
    public static readonly long Version9_0_0_13 = new ZENSATIAVersion(9U, 0U, 0U, 13U).ToNumber();
    public static readonly long Version9_0_0_1 = new ZENSATIAVersion(9U, 0U, 0U, 1U).ToNumber();
    public static readonly long Version9_0_0_20 = new ZENSATIAVersion(9U, 0U, 0U, 20U).ToNumber();
    public static readonly long Version4_9_0_0Alt = new ZENSATIAVersion(4U, 9U, 0U, 0U).ToNumber();
    public static readonly long Version5_9_0_0Alt = new ZENSATIAVersion(5U, 9U, 0U, 0U).ToNumber();
    public static readonly long Version6_9_0_0Second = new ZENSATIAVersion(6U, 9U, 0U, 0U).ToNumber();
    public static readonly long Version7_9_0_0Second = new ZENSATIAVersion(7U, 9U, 0U, 0U).ToNumber();

    /// <summary>
    /// The revision is padded to at least three digits but never cut, so (3, 1, 4) gives "3.1.004"
    /// and (3, 1, 1234) gives "3.1.1234".
    /// </summary>
    public static string FormatVersion(uint runtimeClientVersionNumber, uint runtimeClientMainVersionNumber,
        uint runtimeClientSubVersionNumber)
    {
        return $"{runtimeClientVersionNumber}.{runtimeClientMainVersionNumber}.{runtimeClientSubVersionNumber.ToString().PadLeft(3, '0')}";
    }

    /// <summary>
    /// 3010004 splits into major 3, minor (3010004 − 3000000) / 10000 = 1 and revision 10004 −
    /// 10000 = 4, giving "3.1.004". A minor value above 99 spills into the major part.
    /// </summary>
    public static string FormatVersion(uint runtimeClientVersionNumberFull)
    {
        var runtimeClientVersionNumber = runtimeClientVersionNumberFull / 1000000;
        var runtimeClientMainVersionNumber = (runtimeClientVersionNumberFull - runtimeClientVersionNumber * 1000000) / 10000;
        var runtimeClientSubVersionNumber = runtimeClientVersionNumberFull - runtimeClientVersionNumber * 1000000 - runtimeClientMainVersionNumber * 10000;

        return FormatVersion(runtimeClientVersionNumber, runtimeClientMainVersionNumber,
            runtimeClientSubVersionNumber);
    }

    /// <summary>
    /// Integer division by 10000 drops the revision, so 3010004 and 3010099 both become 301 and
    /// compare as 0. The result is negative, zero or positive, as with CompareTo.
    /// </summary>
    public static int CompareTruncatedVersions(uint runtimeClientVersionNumberFull1, uint runtimeClientVersionNumberFull2)
    {
        var runtimeClientMainVersionNumber1Full = runtimeClientVersionNumberFull1 / 10000;
        var runtimeClientMainVersionNumber2Full = runtimeClientVersionNumberFull2 / 10000;
        return runtimeClientMainVersionNumber1Full.CompareTo(runtimeClientMainVersionNumber2Full);
    }

    /// <summary>
    /// For 3010004 this is 3.
    /// </summary>
    public static uint GetMajor(uint runtimeClientVersionNumberFull)
    {
        var toConvert = runtimeClientVersionNumberFull;
        var runtimeClientVersionNumber = toConvert / 1000000;
        return runtimeClientVersionNumber;
    }

    /// <summary>
    /// Removes the major part and divides by 10000, so 3010004 gives 10004 / 10000 = 1.
    /// </summary>
    public static uint GetMinor(uint runtimeClientVersionNumberFull)
    {
        var toConvert = runtimeClientVersionNumberFull;
        var runtimeClientVersionNumber = GetMajor(toConvert);
        var runtimeClientMainVersionNumber = (toConvert - runtimeClientVersionNumber * 1000000) / 10000;
        return runtimeClientMainVersionNumber;
    }

    /// <summary>
    /// Subtracts both the major and the minor parts, so 3010004 leaves 10004 − 10000 = 4.
    /// </summary>
    public static uint GetRevision(uint runtimeClientVersionNumberFull)
    {
        var toConvert = runtimeClientVersionNumberFull;
        var runtimeClientVersionNumber = GetMajor(toConvert);
        var runtimeClientMainVersionNumber =
            toConvert - runtimeClientVersionNumber * 1000000;
        var runtimeClientSubVersionNumber =
            (runtimeClientMainVersionNumber -
             GetMinor(toConvert) * 10000);

        return runtimeClientSubVersionNumber;
    }

    /// <summary>
    /// Decides from the two majors first and, failing that, from the major and minor that
    /// ZENSATIAVersion reads out of the long numbers.
    /// </summary>
    public static bool IsCompatibleWith(uint runtimeFirstVersionMajor, long runtimeFirstVersionNumber, uint runtimeSecondVersionMajor, long runtimeSecondVersionNumber)
    {
        // If either major is 1012 or more, only the majors are compared, and the result is true
        // exactly when the first is smaller: 1012 against 1013 is true, 1013 against 1012 is
        // false.
        if (runtimeFirstVersionMajor >= 1012u || runtimeSecondVersionMajor >= 1012u)
        {
            return runtimeFirstVersionMajor < runtimeSecondVersionMajor;
        }

        // Major and minor here come from ZENSATIAVersion's reading of the long numbers, not from
        // the packed million-based form above.
        uint clientVersionMain =
            (uint)new ZENSATIAVersion(runtimeFirstVersionNumber).Major;
        uint clientVersionSub = (uint)new ZENSATIAVersion(runtimeFirstVersionNumber).Minor;
        uint versionMain = (uint)new ZENSATIAVersion(runtimeSecondVersionNumber).Major;
        uint versionSub = (uint)new ZENSATIAVersion(runtimeSecondVersionNumber).Minor;

        // A first major above the second is never compatible here, whatever the minors are.
        if (clientVersionMain > versionMain) return false;
        // Against a second version of 9.2 or later within major 9, any first version below 9.2
        // returns true; for example, 8.5 against 9.3 is true.
        if (versionMain == 9 && versionSub >= 2)
        {
            if (clientVersionMain < 9 || (clientVersionMain == 9 && clientVersionSub < 2))
            {
                return true;
            }
        }

        // Otherwise the result is true when the majors differ (by now the first is smaller), or
        // when the majors are equal, the first minor is below 9 and the second is exactly 9. So
        // 7.5 against 7.9 is true, while 7.9 against 7.9 and 7.5 against 7.8 are false.
        return clientVersionMain != versionMain || clientVersionSub < 9 && versionSub == 9;
    }
}

/// <summary>
/// Both values stay 0 if the file is missing or no line matches.
/// </summary>
public sealed class SettingsReader
{
    private sealed class LineMatcher
    {
        /// <summary>
        /// RegexOptions.Compiled builds IL for the pattern, and each pattern runs against every
        /// line of the file.
        /// </summary>
        public readonly Regex pattern;
        public readonly Action<String> handler;

        public LineMatcher(string regexTxt, Action<String> action)
        {
            pattern = new Regex(regexTxt, RegexOptions.Compiled);
            handler = action;
        }
    }
    
    /// <summary>
    /// Filled from the rcf-serverClientVersion line and returned by FirstValue.
    /// </summary>
    private long _clientVersionNumberFull;
    /// <summary>
    /// Filled from the rcf-clientVersion line and returned by SecondValue.
    /// </summary>
    private long _versionNumberFull;

    public SettingsReader()
    {
        GetMaxVersions();
    }

    public long FirstValue()
    {
        return _clientVersionNumberFull;
    }

    private void SetClientVersionNumberFull(long value)
    {
        _clientVersionNumberFull = value;
    }

    public long SecondValue()
    {
        return _versionNumberFull;
    }

    private void SetVersionNumberFull(long value)
    {
        _versionNumberFull = value;
    }

    /// <summary>
    /// Reads the file named by UserPaths.RcTempMaxVersionFile and returns at once if it is missing.
    /// Every line is tried against both patterns, so a later matching line overwrites an earlier
    /// value.
    /// </summary>
    private void GetMaxVersions()
    {
        var tempFileName = UserPaths.RcTempMaxVersionFile;
        if (!System.IO.File.Exists(tempFileName))
            return;
        var lines = System.IO.File.ReadAllLines(tempFileName);
        // Each pattern needs the key, whitespace and then ten digits. Match is unanchored, so
        // surrounding text is allowed, and an eleven-digit run still matches on its first ten.
        var regexActions = new LineMatcher[]
        {
            new(@"rcf-clientVersion\s+([0-9]{10})", SetVersionNumberFull),
            new(@"rcf-serverClientVersion\s+([0-9]{10})", (b) => SetClientVersionNumberFull(Convert.ToInt64(b)))
        };
        foreach (var line in lines)
        {
            foreach (var regexAction in regexActions)
            {
                var match = regexAction.pattern.Match(line);
                // With one capture group, Groups.Count is 2 even when the match fails, so
                // Groups[1].Success decides whether the line matched.
                if (match.Groups.Count >= 2 && match.Groups[1].Success)
                {
                    var value = match.Groups[1].Value;
                    regexAction.handler(value);
                }
            }
        }
    }

    /// <summary>
    /// Lets the method group SetVersionNumberFull bind to Action&lt;String&gt; above;
    /// Convert.ToInt64 cannot overflow on ten digits.
    /// </summary>
    private void SetVersionNumberFull(String v) => SetVersionNumberFull(Convert.ToInt64(v));
}

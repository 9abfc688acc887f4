/*
 * Sorts integer or enum status codes into overlapping groups, such as transient, fatal,
 * recoverable and permanent, plus several narrower sets, using fixed membership tests. It also
 * maps codes to display text through StringTable lookups. Each int overload casts to ContentKind
 * and defers to the enum overload, so both give the same answer. The static constructor fills a
 * shared allow-list and a weight table once. IsAllowed, CanUse and GetWeight read those tables,
 * while RemoveAllowed, or any caller holding the list from GetAllowedCodes, changes the allow-list
 * for every later caller.
 */
using System;
using System.Collections.Generic;

internal sealed class ErrorCodeRules
{
    /// <summary>
    /// Shared allow-list filled by RegisterDefaults. GetAllowedCodes returns this same list, so
    /// changes made through it or through RemoveAllowed affect IsAllowed and CanUse.
    /// </summary>
    private static readonly List<ContentKind> allowedCodes;
    /// <summary>
    /// Holds a weight only for the ten codes added in RegisterDefaults; GetWeight reports -1 for
    /// every other code.
    /// </summary>
    private static readonly Dictionary<ContentKind, int> weights;

    /// <summary>
    /// Both collections must exist before RegisterDefaults runs, because it adds to them directly.
    /// </summary>
    static ErrorCodeRules()
    {
        allowedCodes = new List<ContentKind>();
        weights = new Dictionary<ContentKind, int>();
        RegisterDefaults();
    }

    public static bool IsTransient(int code)
    {
        return IsTransient((ContentKind)code);
    }

    public static bool IsTransient(ContentKind kind)
    {
        // True for the basic codes 1–7, 100 and 101, and for 1500 and 1501. Codes 2, 3, 6, 7 and
        // 1500 also pass IsFatal, so a code can be both transient and fatal.
        return IsBasicCode(kind) || IsCode1500(kind);
    }

    public static bool IsFatal(int code)
    {
        return IsFatal((ContentKind)code);
    }

    public static bool IsFatal(ContentKind kind)
    {
        // The fatal set is five fixed codes; 1501 is transient like 1500 but is not in it.
        return kind == (ContentKind)3
            || kind == (ContentKind)2
            || kind == (ContentKind)6
            || kind == (ContentKind)7
            || kind == (ContentKind)1500;
    }

    public static bool IsRecoverable(int code)
    {
        return IsRecoverable((ContentKind)code);
    }

    public static bool IsRecoverable(ContentKind kind)
    {
        // True for 1001–1003, 1100, 1012–1020 (the extended codes) and 1601.
        return IsExtendedCode(kind) || IsCode1601(kind);
    }

    public static bool IsPermanent(int code)
    {
        return IsPermanent((ContentKind)code);
    }

    public static bool IsAllowed(int code)
    {
        // Checks the current contents of the shared list, so a code taken out by RemoveAllowed no
        // longer passes.
        return allowedCodes.Contains((ContentKind)code);
    }

    public static bool IsPermanent(ContentKind kind)
    {
        // True for 1004, 1007, 1008, 1602–1605, 1009–1011, 1005 and 1006.
        return IsRetryCode(kind)
            || IsGatewayCode(kind)
            || IsThrottleCode(kind)
            || kind == (ContentKind)1005
            || kind == (ContentKind)1006;
    }

    public static string GetMessage(ContentKind kind)
    {
        // Codes above 1020 are resolved here. 1500 and 1501 are not listed, so they get the shared
        // fallback text.
        if ((int)kind > 1020)
        {
            switch (kind)
            {
                case (ContentKind)1100:
                    return StringTable.Lookup(998805435);
                case (ContentKind)1601:
                    return StringTable.Lookup(998805428);
                case (ContentKind)1602:
                    return StringTable.Lookup(998805025);
                case (ContentKind)1603:
                    return StringTable.Lookup(998805002);
                case (ContentKind)1604:
                    return StringTable.Lookup(998805106);
                case (ContentKind)1605:
                    return StringTable.Lookup(998805082);
                default:
                    return StringTable.Lookup(998804521);
            }
        }

        // Zero has its own text. Basic codes such as 1–7, 100 and 101 reach the default of the
        // next switch.
        if ((int)kind == 0)
        {
            return StringTable.Lookup(998805332);
        }

        switch (kind)
        {
            case (ContentKind)1001:
                return StringTable.Lookup(998805303);
            case (ContentKind)1002:
                return StringTable.Lookup(998805270);
            case (ContentKind)1003:
                return StringTable.Lookup(998805364);
            case (ContentKind)1004:
                return StringTable.Lookup(998805401);
            case (ContentKind)1007:
                return StringTable.Lookup(998805503);
            case (ContentKind)1008:
                return StringTable.Lookup(998805469);
            case (ContentKind)1005:
                return StringTable.Lookup(998805042);
            case (ContentKind)1006:
                return StringTable.Lookup(998805058);
            case (ContentKind)1009:
                return StringTable.Lookup(998805168);
            case (ContentKind)1010:
                return StringTable.Lookup(998805156);
            case (ContentKind)1011:
                return StringTable.Lookup(998805128);
            case (ContentKind)1012:
                return StringTable.Lookup(998805235);
            case (ContentKind)1018:
                return StringTable.Lookup(998805221);
            case (ContentKind)1013:
                return StringTable.Lookup(998804796);
            case (ContentKind)1014:
                return StringTable.Lookup(998804756);
            case (ContentKind)1015:
                return StringTable.Lookup(998804844);
            case (ContentKind)1019:
                return StringTable.Lookup(998804804);
            case (ContentKind)1020:
                return StringTable.Lookup(998804883);
            case (ContentKind)1016:
                return StringTable.Lookup(998804969);
            case (ContentKind)1017:
                return StringTable.Lookup(998804935);
            default:
                // Same fallback id as the default of the first switch.
                return StringTable.Lookup(998804521);
        }
    }

    public static List<ContentKind> GetAllowedCodes()
    {
        // Returns the live list, not a copy; adding or removing through it changes the allow-list
        // for all callers.
        return allowedCodes;
    }

    public static int GetWeight(ContentKind kind)
    {
        int weight;
        // Example: 1009 is allowed but has no weight, so the result is -1. 1012 has weight 1 but
        // is not on the allow-list.
        if (weights.TryGetValue(kind, out weight))
        {
            return weight;
        }
        return -1;
    }

    public static bool CanUse(int? code, DateTimeOffset? since, int? days)
    {
        // Only extended codes (1001–1003, 1100, 1012–1020) can be used; a null code or any other
        // code gives false.
        if (!code.HasValue || !IsExtendedCode(code.Value))
        {
            return false;
        }
        // Extended codes that are not on the allow-list, such as 1001 or 1012, return true with no
        // time check.
        if (IsAllowed(code.Value))
        {
            if (since.HasValue)
            {
                // A since later than now returns true at once; one at or before now must fall
                // inside the window. Example: code 1015, since 10 days ago, days 30: the window
                // ends 20 days ahead, so true. With days 5 it ended 5 days ago, so false.
                if (!(since.Value > DateTimeOffset.Now))
                {
                    return IsWithinWindow(code, since, days);
                }
                return true;
            }
            // An allowed code with no since value cannot be used.
            return false;
        }
        return true;
    }

    public static bool IsWithinWindow(int? code, DateTimeOffset? since, int? days)
    {
        // Now is read once, so both comparisons below use the same instant.
        DateTimeOffset now = DateTimeOffset.Now;
        if (code.HasValue)
        {
            // Only special-group codes (1013–1016, 1018–1020) can fall in a window. Code 1017, a
            // null since or days, or a since in the future all give false.
            if (since.HasValue && days.HasValue && IsSpecialGroup(code.Value) && since.Value <= now)
            {
                // The end of the window is exclusive. With since 3 days ago and days 3 the end
                // equals now, so the result is false; zero or negative days always give false.
                return since.Value.AddDays((double)days.Value) > now;
            }
        }
        return false;
    }

    public static void RemoveAllowed(ContentKind kind)
    {
        // List.Remove drops only the first match, and does nothing if the code is absent.
        allowedCodes.Remove(kind);
    }

    public static bool IsBasicCode(int code)
    {
        return IsBasicCode((ContentKind)code);
    }

    public static bool IsSpecialCode(int code)
    {
        return IsSpecialCode((ContentKind)code);
    }

    public static bool IsCode1012(int code)
    {
        return IsCode1012((ContentKind)code);
    }

    public static bool IsSpecialGroup(int code)
    {
        return IsSpecialGroup((ContentKind)code);
    }

    public static bool IsExtendedCode(int code)
    {
        return IsExtendedCode((ContentKind)code);
    }

    public static bool IsStandardCode(int code)
    {
        return IsStandardCode((ContentKind)code);
    }

    public static bool IsNonZeroCode(int code)
    {
        return IsNonZeroCode((ContentKind)code);
    }

    public static bool IsBasicCode(ContentKind kind)
    {
        return kind == (ContentKind)1
            || kind == (ContentKind)2
            || kind == (ContentKind)3
            || kind == (ContentKind)4
            || kind == (ContentKind)5
            || kind == (ContentKind)6
            || kind == (ContentKind)7
            || kind == (ContentKind)100
            || kind == (ContentKind)101;
    }

    public static bool IsSpecialCode(ContentKind kind)
    {
        return kind == (ContentKind)1001
            || kind == (ContentKind)1002
            || kind == (ContentKind)1003
            || kind == (ContentKind)1100;
    }

    public static bool IsCode1012(ContentKind kind)
    {
        return kind == (ContentKind)1012;
    }

    public static bool IsSpecialGroup(ContentKind kind)
    {
        switch (kind)
        {
            case (ContentKind)1018:
            case (ContentKind)1013:
            case (ContentKind)1014:
            case (ContentKind)1015:
            case (ContentKind)1019:
            case (ContentKind)1020:
            case (ContentKind)1016:
                return true;
            default:
                return false;
        }
    }

    public static bool IsCode1017(ContentKind kind)
    {
        return kind == (ContentKind)1017;
    }

    public static bool IsCode1016(ContentKind kind)
    {
        return kind == (ContentKind)1016;
    }

    public static bool IsExtendedCode(ContentKind kind)
    {
        return IsSpecialCode(kind) || IsCompositeCode(kind);
    }

    public static bool IsNonZeroCode(ContentKind kind)
    {
        // Passes only codes 1–7. 100 and 101 are excluded here, and zero already fails
        // IsBasicCode.
        if (!IsBasicCode(kind) || kind == (ContentKind)101 || kind == (ContentKind)100)
        {
            return false;
        }
        return (int)kind != 0;
    }

    public static bool IsCodeFour(ContentKind kind)
    {
        // Matches codes 4 and 5, the only codes IsExpired can report as expired.
        return kind == (ContentKind)5 || kind == (ContentKind)4;
    }

    public static bool IsStandardCode(ContentKind kind)
    {
        // True for the basic codes plus the extended codes.
        return IsBasicCode(kind) || IsExtendedCode(kind);
    }

    public static bool IsExpired(ContentKind kind, DateTimeOffset? expiresAt, DateTimeOffset? issuedAt)
    {
        DateTimeOffset? expiry;
        // An explicit expiresAt wins. Otherwise the expiry is issuedAt plus 90 days, and with
        // neither value the entry never expires.
        if (expiresAt.HasValue)
        {
            expiry = expiresAt;
        }
        else if (issuedAt.HasValue)
        {
            expiry = issuedAt.Value.AddDays(90d);
        }
        else
        {
            expiry = null;
        }
        // Example: code 4 issued 100 days ago with no expiresAt expired 10 days ago, so true. An
        // expiry exactly equal to now is not yet expired.
        return IsCodeFour(kind) && expiry.HasValue && DateTimeOffset.Compare(expiry.Value, DateTimeOffset.Now) < 0;
    }

    public static bool IsValidEntry(int expectedId, int expectedOwner, int? id, int? owner, int? code, DateTimeOffset? expiresAt, DateTimeOffset? issuedAt)
    {
        // A null code or id, or an id other than expectedId, fails before any other check.
        if (!code.HasValue || !id.HasValue || id.Value != expectedId)
        {
            return false;
        }
        // Only codes 1–7 can form a valid entry.
        if (!IsNonZeroCode(code.Value))
        {
            return false;
        }
        // A null or zero owner matches any expectedOwner; any other owner must equal it exactly.
        if (owner.GetValueOrDefault(0) != 0 && owner.GetValueOrDefault(0) != expectedOwner)
        {
            return false;
        }
        // Expiry is checked last and can only fail for codes 4 and 5.
        return !IsExpired((ContentKind)code.Value, expiresAt, issuedAt);
    }

    public static bool IsCode1500(int code)
    {
        return IsCode1500((ContentKind)code);
    }

    public static bool IsCode1601(int code)
    {
        return IsCode1601((ContentKind)code);
    }

    public static bool IsCode1500(ContentKind kind)
    {
        return kind == (ContentKind)1500 || kind == (ContentKind)1501;
    }

    public static bool IsCode1601(ContentKind kind)
    {
        return kind == (ContentKind)1601;
    }

    public static bool IsCodeGroupTwo(ContentKind kind)
    {
        // True for 1500, 1501 and 1601.
        return IsCode1500(kind) || IsCode1601(kind);
    }

    public static bool IsRetryCode(int code)
    {
        return IsRetryCode((ContentKind)code);
    }

    public static bool IsRetryCode(ContentKind kind)
    {
        return kind == (ContentKind)1004
            || kind == (ContentKind)1007
            || kind == (ContentKind)1008;
    }

    public static bool IsThrottleCode(int code)
    {
        return IsThrottleCode((ContentKind)code);
    }

    public static bool IsThrottleCode(ContentKind kind)
    {
        return kind == (ContentKind)1009
            || kind == (ContentKind)1010
            || kind == (ContentKind)1011;
    }

    public static bool IsGatewayCode(int code)
    {
        return IsGatewayCode((ContentKind)code);
    }

    public static bool IsGatewayCode(ContentKind kind)
    {
        return kind == (ContentKind)1602
            || kind == (ContentKind)1603
            || kind == (ContentKind)1604
            || kind == (ContentKind)1605;
    }

    public static bool IsCode1006(ContentKind kind)
    {
        return kind == (ContentKind)1006;
    }

    public static bool IsCode1017(int code)
    {
        return IsCode1017((ContentKind)code);
    }

    public static bool IsCode1017Raw(int code)
    {
        // Gives the same result as IsCode1017(int).
        return IsCode1017((ContentKind)code);
    }

    public static bool IsCompositeCode(int code)
    {
        return IsCompositeCode((ContentKind)code);
    }

    public static bool IsCompositeCode(ContentKind kind)
    {
        // Together these cover every code from 1012 through 1020.
        return IsCode1012(kind) || IsSpecialGroup(kind) || IsCode1017(kind);
    }

    private static void RegisterDefaults()
    {
        // The allow-list holds 1004, 1007–1011 and 1013–1020. 1012 is not on it, so CanUse passes
        // 1012 without a time check.
        allowedCodes.Add((ContentKind)1004);
        allowedCodes.Add((ContentKind)1007);
        allowedCodes.Add((ContentKind)1008);
        allowedCodes.Add((ContentKind)1009);
        allowedCodes.Add((ContentKind)1010);
        allowedCodes.Add((ContentKind)1011);
        allowedCodes.Add((ContentKind)1018);
        allowedCodes.Add((ContentKind)1013);
        allowedCodes.Add((ContentKind)1014);
        allowedCodes.Add((ContentKind)1015);
        allowedCodes.Add((ContentKind)1019);
        allowedCodes.Add((ContentKind)1020);
        allowedCodes.Add((ContentKind)1016);
        allowedCodes.Add((ContentKind)1017);
        // Dictionary.Add throws on a duplicate key, so each code may be added only once. Within
        // the special group the weights run 1, 2, 5, 10, 25 and 50.
        weights.Add((ContentKind)1004, 2);
        weights.Add((ContentKind)1007, 5);
        weights.Add((ContentKind)1008, 15);
        weights.Add((ContentKind)1012, 1);
        weights.Add((ContentKind)1018, 1);
        weights.Add((ContentKind)1013, 2);
        weights.Add((ContentKind)1014, 5);
        weights.Add((ContentKind)1015, 10);
        weights.Add((ContentKind)1019, 25);
        weights.Add((ContentKind)1020, 50);
    }
}

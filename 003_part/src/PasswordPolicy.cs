/*
 * Password checks: a minimum length of 8 characters, and a complexity rule that needs at least 3
 * of 4 categories (uppercase, lowercase, digit, symbol or punctuation).
 */
using System.Globalization;

sealed partial class PasswordPolicy
{
    public static bool HasMinimumLength(string pass)
    {
        // Length counts UTF-16 code units, and a null pass throws.
        return pass.Length >= 8;
    }

    /* return true if password has enough categories
     */
    public static bool MeetsComplexityRules(string pass)
    {
        // Anything shorter than 8 fails before any category is counted.
        if(pass.Length < 8)
            return false;

        const int required = 3; // out of 4

        int count = 0;
        bool hasUpper = false;
        bool hasLower = false;
        bool hasDigit = false;
        bool hasSpecial = false;

        for (int i = 0; i < pass.Length; i++)
        {
            char ch = pass[i];

            // The else-if chain lets each character add at most one new category. Trace
            // "Abcdefg1": A gives upper (1), b gives lower (2), c to g add nothing, and 1 gives
            // digit (3), so the method returns true.
            if (!hasUpper && char.IsUpper(ch))
            {
                hasUpper = true; // Uppercase
                count++;
            }
            else if (!hasLower && char.IsLower(ch))
            {
                hasLower = true; // Lowercase
                count++;
            }
            else if (!hasDigit && char.IsDigit(ch))
            {
                hasDigit = true; // Digit
                count++;
            }
            else if (!hasSpecial && IsSpecialCharacter(ch))
            {
                hasSpecial = true; // Special char
                count++;
            }

            // Returns as soon as three categories are found, without scanning the rest.
            if (count >= required)
                return true; // short circuit
        }

        return false;
    }

    static bool IsSpecialCharacter(char ch)
    {
        // Spaces and letters that are neither upper nor lower case fall into the default branch
        // and count as nothing.
        var cat = char.GetUnicodeCategory(ch);
        switch(cat)
        {
            case UnicodeCategory.ConnectorPunctuation:
            case UnicodeCategory.DashPunctuation:
            case UnicodeCategory.OpenPunctuation:
            case UnicodeCategory.ClosePunctuation:
            case UnicodeCategory.OtherPunctuation:
            case UnicodeCategory.MathSymbol:
            case UnicodeCategory.CurrencySymbol:
            case UnicodeCategory.ModifierSymbol:
            case UnicodeCategory.OtherSymbol:
                return true;

            default: return false;
        }
    }
}

/*
 * Accepts a password only if it has at least eight characters and uses three of four classes:
 * uppercase letters, lowercase letters, digits, and symbols or punctuation.
 */
using System.Globalization;

internal sealed partial class PasswordPolicy
{
    public static bool HasRequiredCharacterClasses(string password)
    {
        if (password.Length < 8)
        {
            return false;
        }

        int classCount = 0;
        bool hasUpper = false;
        bool hasLower = false;
        bool hasDigit = false;
        bool hasSymbol = false;
        // The else-if chain lets one character add at most one class, and the loop returns as soon
        // as a third class appears. For example, "abcdefg1" reaches two classes and fails, while
        // "Abcdefg1" passes at its last character.
        foreach (char c in password)
        {
            if (!hasUpper && char.IsUpper(c))
            {
                hasUpper = true;
                classCount++;
            }
            else if (!hasLower && char.IsLower(c))
            {
                hasLower = true;
                classCount++;
            }
            else if (!hasDigit && char.IsDigit(c))
            {
                hasDigit = true;
                classCount++;
            }
            else if (!hasSymbol && PasswordPolicy.IsSymbolOrPunctuation(c))
            {
                hasSymbol = true;
                classCount++;
            }

            if (classCount >= 3)
            {
                return true;
            }
        }

        return false;
    }

    private static bool IsSymbolOrPunctuation(char c)
    {
        UnicodeCategory unicodeCategory = char.GetUnicodeCategory(c);
        // The ranges cover connector, dash, open and close punctuation, plus other punctuation and
        // math, currency, modifier and other symbols. Initial and final quote marks fall between
        // the two ranges and do not count.
        if ((unicodeCategory >= UnicodeCategory.ConnectorPunctuation && unicodeCategory <= UnicodeCategory.ClosePunctuation) || (unicodeCategory >= UnicodeCategory.OtherPunctuation && unicodeCategory <= UnicodeCategory.OtherSymbol))
        {
            return true;
        }

        return false;
    }
}

/*
 * Validates identity-card data with synchronous checks, plus Task-returning wrappers that complete
 * at once. isCNPValid needs exactly 13 characters, derives a birth year from the first three
 * digits, and compares the 13th digit with a weighted sum of the first twelve. isNameValid needs
 * at least one non-empty name part.
 */
namespace MelviTec.Services.Helpers;

/// <summary>
/// Checks of the data read from an identity card: the personal number (CNP) and the names.
/// </summary>
public static class CiDataHelper
{
    public static Task<bool> IsCNPValidAsync(string cnp) => Task.FromResult(isCNPValid(cnp));

    public static Task<bool> IsNameValidAsync(string familyName, string otherNames) => Task.FromResult(isNameValid(familyName, otherNames));

    public static bool isCNPValid(string p_cnp)
    {
        // verify if not null
        if (string.IsNullOrEmpty(p_cnp)) return false;

        int i = 0;
        int year = 0;
        int sum = 0;

        int[] digits = new int[13];
        int[] weights = new int[] { 2, 7, 9, 1, 4, 6, 3, 5, 8, 2, 7, 9 };

        if (p_cnp.Length != 13)
        {
            return false;
        }

        for (i = 0; i < 13; i++)
        {
            digits[i] = 0;
            int.TryParse(p_cnp[i].ToString(), out digits[i]);
            if (i < 12)
                sum += digits[i] * weights[i];
        }

        // The check digit is the weighted sum modulo 11, with 10 taken as 1: a sum of 54 leaves 10
        // and so expects a last digit of 1, while 53 leaves 9 and expects 9.
        sum %= 11;

        if (sum == 10)
        {
            sum = 1;
        }

        year = ((digits[1] * 10) + digits[2]);
        // The first digit sets the century of the two-digit year: 1 or 2 give 19xx, 3 or 4 give
        // 18xx, 5 or 6 give 20xx, and 0 is rejected. For 7 to 9 the year is 20xx unless that is
        // later than the current year minus 14, when it drops to 19xx. For example, year digits 85
        // become 1985 with first digit 1 and 1885 with 3.
        switch (digits[0])
        {
            case 1:
            case 2:
                {
                    year += 1900;
                    break;
                }
            case 3:
            case 4:
                {
                    year += 1800;
                    break;
                }
            case 5:
            case 6:
                {
                    year += 2000;
                    break;
                }
            case 7:
            case 8:
            case 9:
                {
                    year += 2000;
                    if (year > (DateTime.Now.Year - 14)) // varsta minima
                    {
                        year -= 100;
                    }
                    break;
                }
            default:
                return false;
        }

        return (year >= 1800) && (year <= 2099) && (digits[12] == sum);
    }

    public static bool isNameValid(string familyName, string otherName)
    {
        // Returns false only when both parts are null or empty; a family name alone, or other
        // names alone, is enough.
        if (string.IsNullOrEmpty(familyName)) 
            if (string.IsNullOrEmpty(otherName)) 
                return false;

        return true;
    }
}

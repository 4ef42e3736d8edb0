using System.Text.RegularExpressions;

namespace SelfService.Services;

public static class Helper
{
    public static class Validations
    {
        public static bool IsValidEmail(string email)
        {
            // The address is trimmed before matching, so surrounding spaces are accepted; each
            // domain label is 1 to 63 characters and cannot start or end with a hyphen.
            string pattern = @"^[a-zA-Z0-9.!#$%&'*+\/=?^_`{|}~-]+@[a-zA-Z0-9](?:[a-zA-Z0-9-]{0,61}[a-zA-Z0-9])?(?:\.[a-zA-Z0-9](?:[a-zA-Z0-9-]{0,61}[a-zA-Z0-9])?)*$";
            return Regex.IsMatch(email.Trim(), pattern);
        }

        /// <summary>
        /// Weights for the first 12 digits, in order; digit i is multiplied by CnpWeights[i].
        /// </summary>
        static readonly int[] CnpWeights = { 2, 7, 9, 1, 4, 6, 3, 5, 8, 2, 7, 9 };

        public static bool IsRomanianCnp(string cnp)
        {

            // If the supplied cnp is null, return true because we only return false when it is non-empty
            if (string.IsNullOrEmpty(cnp))
                return true;

            // Remove any spaces from the cnp supplied
            cnp = cnp.Replace(" ", "");

            // First a quick check to see if we have a numeric cnp of exactly 13 digits
            if (cnp.Length != 13 || !long.TryParse(cnp, System.Globalization.NumberStyles.None, null, out _))
                return false;

            // Next, calculate the birthday denoted by the cnp
            var sex = int.Parse(cnp[0].ToString());        
            // Digits 2-3 give the two-digit year, 4-5 the month, 6-7 the day; the century comes
            // from the first digit.
            var twoDigitYear = int.Parse(cnp.Substring(1, 2));  
            var month = int.Parse(cnp.Substring(3, 2));    
            var day = int.Parse(cnp.Substring(5, 2));      

            var birthDay = CalculateDate(sex, twoDigitYear, month, day);

            // Return false if the person's birthday is after today's date (or on error)
            if (!birthDay.HasValue || birthDay > DateTime.Today)
                return false;

            // Checksum over the first 12 digits using the predefined weights
            int sum = 0;
            for (int i = 0; i < 12; i++)
            {
                int digit = int.Parse(cnp[i].ToString());
                sum += digit * CnpWeights[i];
            }
            // Remainder 10 maps to check digit 1, so the thirteenth digit is always 0 to 9.
            sum %= 11;

            if (sum == 10)
                sum = 1;

            var testDigit = int.Parse(cnp[12].ToString());

            return testDigit == sum;
        }
        private static DateTime? CalculateDate(int sex, int twoDigitYear, int month, int day)
        {
            if (twoDigitYear < 0 || twoDigitYear > 99)
                return null;

            var year = twoDigitYear;

            switch (sex)
            {
                case 1:     // Male
                case 2:     // Female
                    year += 1900;
                    break;
                case 3:     // Male
                case 4:     // Female
                    year += 1800;
                    break;
                case 5:     // Male
                case 6:     // Female
                    year += 2000;
                    break;
                case 7:     // Foreign resident male
                case 8:     // Foreign resident female
                case 9:     // Any other foreign person (like tourist)
                    year += 2000;
                    // Foreign codes carry no century, so a 20xx year that would make the person
                    // younger than 18 is moved to 19xx; e.g. 15 gives 2015, then 1915 while
                    // under 18.
                    if (year > DateTime.Today.Year - 18)
                        year -= 100;
                    break;
                default:    // Invalid
                    return null;
            }

            // Parsing rejects impossible dates such as month 13 or February 30, which makes the
            // code invalid.
            if (!DateTime.TryParse($"{year}-{month}-{day}", out DateTime birthDate))
                return null;

            return birthDate;
        }

    }

}

using System.Text.RegularExpressions;

namespace calravia.common.BTValidator
{
    public static class Validator
    {
        public static bool CheckRegex(string value, string pattern)
        {
            return value != null && Regex.IsMatch(value, pattern);
        }

        /// <summary>Dotted IPv4 address, four numbers from 0 to 255.</summary>
        public static bool CheckIP(string value)
        {
            return CheckRegex(value, @"^((25[0-5]|2[0-4]\d|1\d\d|[1-9]?\d)\.){3}(25[0-5]|2[0-4]\d|1\d\d|[1-9]?\d)$");
        }

        /// <summary>A project name: 1 to 20 letters, digits, spaces, '_' or '-'.</summary>
        public static bool CheckProjectName(string value)
        {
            return CheckRegex(value, @"^[\w \-]{1,20}$");
        }

        /// <summary>Free text that goes into the project XML as it is: no markup characters or
        /// control characters. Empty text passes.</summary>
        public static bool CheckGenericDescription(string value)
        {
            return CheckRegex(value, "^[^<>&\"'\\p{Cc}]*$");
        }

        public static bool CheckEmail(string value)
        {
            return CheckRegex(value, @"^[\w.+\-]+@[\w\-]+(\.[\w\-]+)+$");
        }

        public static bool CheckNumericValue(string value, int lower, int upper)
        {
            int number;
            return int.TryParse(value, out number) && number >= lower && number <= upper;
        }

        public static bool CheckNumericValue(string value, ulong lower, ulong upper)
        {
            ulong number;
            return ulong.TryParse(value, out number) && number >= lower && number <= upper;
        }

        public static bool CheckIfValidInterval(string lower, string upper)
        {
            int low, up;
            return int.TryParse(lower, out low) && int.TryParse(upper, out up) && low <= up;
        }

        /// <summary>Digits only, at least one.</summary>
        public static bool CheckIfNumeric(string value)
        {
            return CheckRegex(value, @"^[0-9]+$");
        }

        /// <summary>An OPEN frame: '*', then fields separated by '*' (each digits, maybe led by
        /// '#' and with '#'-joined parts; only the first must be filled), then "##".</summary>
        public static bool CheckOPENFrame(string value)
        {
            return CheckRegex(value, @"^\*#?[0-9]+(#[0-9]+)*(\*(#?[0-9]+(#[0-9]+)*)?)+##$");
        }
    }
}

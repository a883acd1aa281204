using System.Text.RegularExpressions;

namespace calravia.common.BTValidator
{
    public static class Validator
    {
        public static bool CheckRegex(string value, string pattern)
        {
            return value != null && Regex.IsMatch(value, pattern);
        }
    }
}

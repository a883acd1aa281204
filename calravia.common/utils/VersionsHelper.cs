using System;

namespace calravia.common.utils
{
    /// <summary>Compares dotted versions (release.major.minor) number by number.</summary>
    public static class VersionsHelper
    {
        public enum CheckResult
        {
            FIRST_MINOR,
            EQUAL,
            FIRST_MAJOR
        }

        public enum PrecisionRequired
        {
            RELEASE = 1,
            MAJOR = 2,
            MINOR = 3
        }

        /// <summary>Compares only the numbers that both versions have ("1" against "1.0.67" is EQUAL).</summary>
        public static CheckResult CompareVersions(string first, string second)
        {
            return Compare(first.Split('.'), second.Split('.'), Math.Min(first.Split('.').Length, second.Split('.').Length));
        }

        /// <summary>Compares down to the given precision; a missing number counts as 0.</summary>
        public static CheckResult CompareVersions(string first, string second, PrecisionRequired precision)
        {
            return Compare(first.Split('.'), second.Split('.'), (int)precision);
        }

        private static CheckResult Compare(string[] first, string[] second, int count)
        {
            for (int i = 0; i < count; i++)
            {
                int a = i < first.Length ? int.Parse(first[i]) : 0;
                int b = i < second.Length ? int.Parse(second[i]) : 0;
                if (a != b)
                {
                    return a < b ? CheckResult.FIRST_MINOR : CheckResult.FIRST_MAJOR;
                }
            }
            return CheckResult.EQUAL;
        }
    }
}

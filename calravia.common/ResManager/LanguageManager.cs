using System;
using System.Globalization;
using System.Reflection;

namespace calravia.common.ResManager
{
    /// <summary>
    /// Opens the string table of an assembly for a language.
    /// </summary>
    public static class LanguageManager
    {
        private const string MainResources = ".MainResources.resources";

        /// <summary>
        /// Language codes are "it", "en", ... or "zh_TW"; baseName null picks the assembly's
        /// MainResources.
        /// </summary>
        public static TxtResourceManager InitLanguage(string lang, Assembly assembly, string baseName)
        {
            if (baseName == null)
            {
                foreach (string name in assembly.GetManifestResourceNames())
                {
                    if (name.EndsWith(MainResources, StringComparison.Ordinal))
                    {
                        baseName = name.Substring(0, name.Length - ".resources".Length);
                    }
                }
            }
            return new TxtResourceManager(baseName, assembly, new CultureInfo(lang.Replace('_', '-')));
        }
    }
}

/*
 * Checks that the Italian resource tables of the program, the wizard and five plug-ins, plus the
 * plug-ins' shared text table, hold every string of their neutral tables. Each string must use the
 * same set of placeholder indices as its neutral text. Each manager's Italian table is loaded on
 * its own, without falling back to parent cultures. Its keys are then walked through the neutral
 * table. The two texts are compared through Arguments, which reduces a string to its sorted,
 * distinct placeholder numbers.
 */
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Text.RegularExpressions;
using calravia.common.ResManager;
using calravia.WSConfig.Configurator.Resources.Languages;
using Xunit;

namespace calravia.tests
{
    public class LangTests
    {
        /// <summary>The program's, the wizard's and each plug-in's Italian table holds every text of its
        /// neutral one with the same arguments; a text named *Format takes one at least.</summary>
        [Fact]
        public void ItalianHoldsEveryTextWithTheSameArguments()
        {
            // The neutral Italian culture is used both to build the wizard's text manager and to
            // ask every manager for its table.
            CultureInfo italian = new CultureInfo("it");
            ResourceManager[] managers =
            {
                Lang.ResXResourceManager,
                new TxtResourceManager("calravia.BtESUWizard.Resources.Strings", typeof(BtESUWizard.XMLHelper).Assembly, italian),
                LanguageManager.InitLanguage("it", typeof(Plugins.AutomationAddress.AutomationAddressUtility).Assembly, null),
                LanguageManager.InitLanguage("it", typeof(Plugins.CondTime.CondTimeUtility).Assembly, null),
                LanguageManager.InitLanguage("it", typeof(Plugins.IPAddress.IPAddressUtility).Assembly, null),
                LanguageManager.InitLanguage("it", typeof(Plugins.OpenCommandNitoo.OpenCommandNitooUtility).Assembly, null),
                LanguageManager.InitLanguage("it", typeof(Plugins.OpenFrame.OpenFrameUtility).Assembly, null),
                new ResourceManager("calravia.Plugins.Texts", typeof(Plugins.PluginsItemManager).Assembly)
            };
            foreach (ResourceManager rm in managers)
            {
                // The last argument, tryParents false, gives only the Italian table itself and
                // never the neutral one in its place. A missing translation table comes back null
                // and fails here, with the manager's base name as the message.
                ResourceSet texts = rm.GetResourceSet(italian, true, false);
                Assert.True(texts != null, rm.BaseName);
                // The invariant culture's set is the neutral table, so every key the program can
                // ask for is visited.
                foreach (DictionaryEntry entry in rm.GetResourceSet(CultureInfo.InvariantCulture, true, false))
                {
                    string key = (string)entry.Key, neutral = entry.Value as string, text = texts.GetString(key);
                    // Non-string resources, such as images, have no text to compare and are passed
                    // over.
                    if (neutral == null)
                        continue;
                    // A key absent from the Italian table gives a null text and fails with the
                    // manager and the key named.
                    Assert.True(text != null && Arguments(text) == Arguments(neutral), rm.BaseName + ": " + key);
                    Assert.True(!key.EndsWith("Format") || Arguments(text) != string.Empty, key + ": no argument");
                }
            }
        }

        private static string Arguments(string text)
        {
            // For "{1:N2} of {0}, {1}" the regex captures 1, 0 and 1. Distinct and ordered, they
            // give "0,1". Alignment and format parts are dropped by [^}]*. The ordering compares
            // strings, so "10" sorts before "2", which is the same on both sides.
            return string.Join(",", Regex.Matches(text, @"\{(\d+)[^}]*\}").Cast<Match>().Select(m => m.Groups[1].Value).Distinct().OrderBy(v => v));
        }
    }
}

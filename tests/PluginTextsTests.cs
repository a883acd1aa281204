using System.Collections;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Text.RegularExpressions;
using calravia.common.ResManager;
using Xunit;

namespace calravia.tests
{
    public class PluginTextsTests
    {
        /// <summary>The wizard's and each plug-in's Italian table holds every text of its neutral one, with the same placeholders.</summary>
        [Fact]
        public void ItalianTablesHoldEveryTextWithItsPlaceholders()
        {
            CultureInfo italian = new CultureInfo("it");
            ResourceManager[] managers =
            {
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
                ResourceSet texts = rm.GetResourceSet(italian, true, false);
                Assert.True(texts != null, rm.BaseName);
                foreach (DictionaryEntry entry in rm.GetResourceSet(CultureInfo.InvariantCulture, true, false))
                {
                    string neutral = entry.Value as string, text = texts.GetString((string)entry.Key);
                    if (neutral != null)
                        Assert.True(text != null && Placeholders(text) == Placeholders(neutral), rm.BaseName + ": " + entry.Key);
                }
            }
        }

        private static string Placeholders(string text)
        {
            return string.Join(",", Regex.Matches(text, @"\{\d+\}").Cast<Match>().Select(m => m.Value).Distinct().OrderBy(v => v));
        }
    }
}

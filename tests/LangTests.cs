using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using calravia.WSConfig.Configurator.Resources.Languages;
using Xunit;

namespace calravia.tests
{
    public class LangTests
    {
        [Fact]
        public void ItalianHoldsEveryTextWithTheSameArguments()
        {
            var english = Lang.ResXResourceManager.GetResourceSet(CultureInfo.InvariantCulture, true, false);
            var italian = Lang.ResXResourceManager.GetResourceSet(new CultureInfo("it"), true, false);
            Assert.NotNull(italian);
            foreach (DictionaryEntry entry in english)
            {
                string key = (string)entry.Key, text = italian.GetString(key);
                Assert.True(text != null, key + ": no Italian text");
                Assert.True(Arguments((string)entry.Value).SetEquals(Arguments(text)), key + ": other arguments in Italian");
                Assert.True(!key.EndsWith("Format") || Arguments(text).Count > 0, key + ": no argument");
            }
        }

        private static HashSet<string> Arguments(string text)
        {
            return new HashSet<string>(Regex.Matches(text, @"\{(\d+)[^}]*\}").Cast<Match>().Select(m => m.Groups[1].Value));
        }
    }
}

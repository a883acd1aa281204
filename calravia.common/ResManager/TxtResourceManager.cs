using System;
using System.Globalization;
using System.Reflection;

namespace calravia.common.ResManager
{
    /// <summary>
    /// The string table of one assembly in one language; a text missing in that language falls
    /// back to the neutral (English) table. Arguments are formatted into the text.
    /// </summary>
    public class TxtResourceManager : BTResourceManager
    {
        private readonly CultureInfo _culture;

        public TxtResourceManager(string baseName, Assembly assembly, CultureInfo culture) : base(baseName, assembly)
        {
            _culture = culture;
        }

        public override string GetString(string name)
        {
            return base.GetString(name, _culture);
        }

        public string GetString(string name, params object[] args)
        {
            string text = base.GetString(name, _culture);
            return args == null || args.Length == 0 ? text : string.Format(text, args);
        }
    }
}

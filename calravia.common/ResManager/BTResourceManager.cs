using System;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace calravia.common.ResManager
{
    /// <summary>
    /// A resource manager that, with TextID set, shows the keys in place of the texts.
    /// </summary>
    public class BTResourceManager : ResourceManager
    {
        public BTResourceManager(string baseName, Assembly assembly) : base(baseName, assembly)
        {
        }

        public bool TextID { get; set; }

        public override string GetString(string name, CultureInfo culture)
        {
            return TextID ? name : base.GetString(name, culture);
        }
    }
}

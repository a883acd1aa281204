using System.Collections.Generic;

namespace calravia.WSConfig.Configurator.Utilities
{
    internal static partial class GenericUtilities
    {
        /// <summary>The tree nodes and the project entities the device has (from TreeNodes.dll).</summary>
        internal static List<string> ConfigNodes;
        internal static List<string> ConfigEntities;

        /// <summary>The program's language, e.g. "en" or "zh_TW".</summary>
        internal static string AppLanguage;

        internal static bool CheckIfEntityEnabled(string entity)
        {
            return ConfigEntities.Contains(entity);
        }
    }
}

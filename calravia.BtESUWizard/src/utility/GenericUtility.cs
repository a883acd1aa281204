/*
 * Keeps the wizard's string table, logger and theme parser in static fields. The field
 * initializers give a string table in the current UI culture and a default logger before Init
 * runs. Init replaces both for the chosen language and log folder and fetches the theme parser,
 * which stays null until then. ExportPrpMessages writes a log grid's messages to a text file.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using calravia.BTTemplate;
using calravia.common.Grids.PropertyGrids;
using calravia.common.Logging;
using calravia.common.ResManager;

namespace calravia.BtESUWizard.utility
{
    /// <summary>The wizard's string table, log and theme.</summary>
    public static class GenericUtility
    {
        public static TxtResourceManager RM = new TxtResourceManager("calravia.BtESUWizard.Resources.Strings", typeof(GenericUtility).Assembly, CultureInfo.CurrentUICulture);

        public static Logger MyLogger = new Logger();

        public static BTThemeParser ThemeParser;

        /// <summary>The language (a culture name), the log and the theme of one run.</summary>
        public static void Init(string language, string logFolder, short logLevel)
        {
            // A null or empty language falls back to the current UI culture; any other value must
            // be a culture name that CultureInfo accepts.
            RM = new TxtResourceManager("calravia.BtESUWizard.Resources.Strings", typeof(GenericUtility).Assembly,
                string.IsNullOrEmpty(language) ? CultureInfo.CurrentUICulture : new CultureInfo(language));
            MyLogger = logFolder == null ? new Logger() : new Logger(logFolder, "BtESUWizard", logLevel);
            ThemeParser = BTThemeParser.GetInstance();
        }

        public static void DisposeThemeParser()
        {
            ThemeParser = null;
        }

        public static void ActivateAllLogs()
        {
            MyLogger.SetLevel(int.MaxValue);
        }

        /// <summary>Writes the header lines, then one line per grid message.</summary>
        public static void ExportPrpMessages(PrpProtocolOperations grid, string file, string[] headerLines)
        {
            File.WriteAllLines(file, headerLines.Concat(grid.Messages));
        }
    }
}

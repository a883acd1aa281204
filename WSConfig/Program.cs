/*
 * Reads WSConfig.settings from beside the executable into a Hashtable and sets up the program's
 * environment from it. The brand and the versioned name go to AppFolderManager before any folder
 * is asked for. Next come the log and INI folders, the INI file and the log, whose level is read
 * from that INI or defaults to 1. The attributes, with the node and entity lists from the
 * BTConfigNodesParser singleton, then go to WSConfigurator.Start. Start's result is the process
 * exit code, and the message loop runs only when it is 0.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using calravia.common.BTConfigNodes;
using calravia.WSConfig.Common.StaticManagers;
using calravia.WSConfig.Configurator;

[assembly: AssemblyTitle("WSConfig")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyInformationalVersion("1.0.0")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("calravia.tests")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("calravia.program.tests")]

namespace calravia.WSConfig
{
    /// <summary>
    /// The program's start: folders, log and INI, the device's attributes from WSConfig.settings,
    /// the enabled nodes and entities from TreeNodes.dll, then the configurator until it exits.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// ReadSettings parses the values of these keys with int.Parse and stores them boxed. A
        /// non-numeric value for any of them throws FormatException.
        /// </summary>
        private static readonly string[] BoxedIntKeys = { "rebootMinDelay", "serialOpenPortRetry", "serialOpenPortDelayOnRetry" };

        [STAThread]
        private static int Main()
        {
            Application.EnableVisualStyles();
            // A missing settings file makes File.ReadAllLines throw before any folder or log
            // exists.
            Hashtable attributes = ReadSettings(Path.Combine(Application.StartupPath, "WSConfig.settings"));
            string name = (string)attributes["softwareFriendlyName"];

            AppFolderManager.Brand = (string)attributes["brand"];
            // For example, name "WSConfig" and applicationVersion "1.0" give "WSConfig 1.0".
            AppFolderManager.SwFriendlyNameWithVersion = name + " " + attributes["applicationVersion"];
            Directory.CreateDirectory(AppFolderManager.GetFolder(FolderTypes.LogFolder));
            Directory.CreateDirectory(AppFolderManager.GetFolder(FolderTypes.IniFolder));
            IniFileManager.CreateIni(Path.Combine(AppFolderManager.GetFolder(FolderTypes.IniFolder), name + ".ini"));
            // int.Parse throws if the INI holds a level that is not a number.
            LogManager.CreateLogFile(IniFileManager.DoesLogLevelExist() ? int.Parse(IniFileManager.GetLogLevel()) : 1, name);

            BTConfigNodesParser parser = BTConfigNodesParser.GetInstance();
            int exitCode = WSConfigurator.Start(attributes, false, parser.GetNodeList(), parser.GetEntityList());
            // Application.Run with no form keeps a message loop going until something calls
            // Application.Exit.
            if (exitCode == 0)
                Application.Run();
            return exitCode;
        }

        /// <summary>
        /// One "key = value" a line ('#' starts a comment). usbVidsPids is a comma-separated list;
        /// the boxed-int keys become ints; the rest stay strings, as Start reads them.
        /// </summary>
        internal static Hashtable ReadSettings(string path)
        {
            Hashtable attributes = new Hashtable();
            foreach (string line in File.ReadAllLines(path))
            {
                int equals = line.IndexOf('=');
                // Comment lines and lines without '=' are skipped. The split is at the first '=',
                // so "a = b=c" gives key "a" and value "b=c".
                if (line.TrimStart().StartsWith("#") || equals < 0)
                    continue;
                string key = line.Substring(0, equals).Trim();
                string value = line.Substring(equals + 1).Trim();
                // Empty entries are dropped, so "1234,,5678" gives two items. Pieces are not
                // trimmed, so "1234, 5678" keeps the leading space on the second one.
                if (key == "usbVidsPids")
                    attributes[key] = value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                else if (Array.IndexOf(BoxedIntKeys, key) >= 0)
                    attributes[key] = int.Parse(value);
                else
                    attributes[key] = value;
            }
            // A key that appears twice keeps its last value, because the indexer overwrites it.
            return attributes;
        }
    }
}

/*
 * Maps each named application folder to a path under the user's documents folder or the
 * machine-wide application data folder, each followed by Brand and SwFriendlyNameWithVersion, and
 * prepares those folders on disk. Paths are built once, lazily and under a lock, the first time
 * GetFolder or InitAppFolders runs. Brand and the version name must therefore be set before then,
 * including before LogManager.CreateLogFile(level, swName), which asks for the log folder.
 * InitAppFolders empties the Temporary folders and creates every folder not excluded;
 * UninitAppFolders empties the Temporary ones again. Small static holders keep the logger, the INI
 * file, the check mode and language codes.
 */
using System;
using System.Collections.Generic;
using calravia.common.Exceptions;
using calravia.common.utils;


namespace calravia.WSConfig.Common.StaticManagers
{
    public class AppFolderManager
	{
		/// <summary>
		/// Set true only at the end of Init; GetFolder and InitAppFolders test it so later calls
		/// skip the lock.
		/// </summary>
		private static bool inited = false;
		/// <summary>
		/// Root for per-user folders: the Personal special folder, then Brand, then the version
		/// name. Only LogFolder sits under it.
		/// </summary>
		private static string MyDocumentsFolder_BT = string.Empty;
		/// <summary>
		/// Root for every other registered folder, under CommonApplicationData, so those folders
		/// are shared by all users of the machine.
		/// </summary>
		private static string AppDataFolder_BT = string.Empty;
		/// <summary>
		/// Guards Init so that two first calls cannot both fill foldersDB; a second Add of the same
		/// key would throw ArgumentException.
		/// </summary>
		private static object plock = new object();

		/// <summary>
		/// Read only by Init; changing it after the first lookup moves no folder, because the paths
		/// are already built.
		/// </summary>
		private static string _swFriendlyNameWithVersion;
		public static string SwFriendlyNameWithVersion
		{
			set { _swFriendlyNameWithVersion = value; }
			get { return _swFriendlyNameWithVersion; }
		}

		/// <summary>
		/// Second path segment under both roots. Like the version name it is read once, and a null
		/// value makes Path.Combine throw inside Init.
		/// </summary>
		private static string _brand;
		public static string Brand
		{
			set { _brand = value; }
			get { return _brand; }
		}

		/// <summary>
		/// Holds one entry per registered FolderTypes value. ExtraTmpFolder and SkinSourceFolder
		/// are never added, so looking them up throws KeyNotFoundException.
		/// </summary>
		private static readonly Dictionary<FolderTypes, Folder> foldersDB = new Dictionary<FolderTypes, Folder>();

		private static void Init()
		{
			lock (plock)
			{
				// Checked again inside the lock: a caller that waited while another thread ran
				// Init returns here instead of adding every key twice.
				if (inited)
					return;

				// Example: with Brand "Br" and version name "App 3", this gives <Personal>\Br\App
				// 3 and the next statement gives <CommonApplicationData>\Br\App 3.
				MyDocumentsFolder_BT = System.IO.Path.Combine(
										System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), _brand),
										_swFriendlyNameWithVersion);

				AppDataFolder_BT = System.IO.Path.Combine(
										System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), _brand),
										_swFriendlyNameWithVersion);

				Folder folder;

				// Temporary entries are emptied by InitAppFolders and UninitAppFolders; Permanent
				// and Session ones are only created there, so their files are kept.
				folder = new Folder(FolderTypes.TemporaryFolder, System.IO.Path.Combine(AppDataFolder_BT, "tmp"), FolderAttributes.Temporary);
				foldersDB.Add(folder.FolderType, folder);

				folder = new Folder(FolderTypes.ServicePackFolder, System.IO.Path.Combine(AppDataFolder_BT, "sp_files"), FolderAttributes.Temporary);
				foldersDB.Add(folder.FolderType, folder);

				folder = new Folder(FolderTypes.SystemFolder, System.IO.Path.Combine(AppDataFolder_BT, "system"), FolderAttributes.Temporary);
				foldersDB.Add(folder.FolderType, folder);

				folder = new Folder(FolderTypes.ScenarioEditor, System.IO.Path.Combine(AppDataFolder_BT, "scenEdit"), FolderAttributes.Temporary);
				foldersDB.Add(folder.FolderType, folder);

				// The only folder placed under the per-user documents root.
				folder = new Folder(FolderTypes.LogFolder, System.IO.Path.Combine(MyDocumentsFolder_BT, "log"), FolderAttributes.Permanent);
				foldersDB.Add(folder.FolderType, folder);

				folder = new Folder(FolderTypes.IniFolder, System.IO.Path.Combine(AppDataFolder_BT, "ini"), FolderAttributes.Permanent);
				foldersDB.Add(folder.FolderType, folder);

				folder = new Folder(FolderTypes.CfgRestore, System.IO.Path.Combine(AppDataFolder_BT, "cfgRestore"), FolderAttributes.Permanent);
				foldersDB.Add(folder.FolderType, folder);

				folder = new Folder(FolderTypes.EmailNotificationFolder, System.IO.Path.Combine(AppDataFolder_BT, "email"), FolderAttributes.Temporary);
				foldersDB.Add(folder.FolderType, folder);

				folder = new Folder(FolderTypes.BabelFishFolder, System.IO.Path.Combine(AppDataFolder_BT, "babelFish"), FolderAttributes.Temporary);
				foldersDB.Add(folder.FolderType, folder);

				folder = new Folder(FolderTypes.Localizer, System.IO.Path.Combine(AppDataFolder_BT, "loc"), FolderAttributes.Temporary);
				foldersDB.Add(folder.FolderType, folder);
				
				// Session is not tested anywhere in this class, so this folder is handled like a
				// Permanent one: created, but never emptied by InitAppFolders or UninitAppFolders.
				folder = new Folder(FolderTypes.GuiTemplateWorkingFolder, System.IO.Path.Combine(AppDataFolder_BT, "guiTemplate"), FolderAttributes.Session);
                foldersDB.Add(folder.FolderType, folder);

				folder = new Folder(FolderTypes.GuiTemplateWorkingFolderLocalizer, System.IO.Path.Combine(AppDataFolder_BT, "guiTemplateLoc"), FolderAttributes.Temporary);
				foldersDB.Add(folder.FolderType, folder);

				folder = new Folder(FolderTypes.FileVault, System.IO.Path.Combine(AppDataFolder_BT, "vault"), FolderAttributes.Temporary);
				foldersDB.Add(folder.FolderType, folder);

                folder = new Folder(FolderTypes.MessagesFolder, System.IO.Path.Combine(AppDataFolder_BT, "messages"), FolderAttributes.Permanent);
                foldersDB.Add(folder.FolderType, folder); 

				// The configurator's folders; a parent is registered before the folders inside it.
				folder = new Folder(FolderTypes.TemporaryXml, System.IO.Path.Combine(AppDataFolder_BT, System.IO.Path.Combine("tmp", "xml")), FolderAttributes.Temporary);
				foldersDB.Add(folder.FolderType, folder);

				folder = new Folder(FolderTypes.Configurator, System.IO.Path.Combine(AppDataFolder_BT, "configurator"), FolderAttributes.Temporary);
				foldersDB.Add(folder.FolderType, folder);

				folder = new Folder(FolderTypes.AddDevConf, System.IO.Path.Combine(AppDataFolder_BT, System.IO.Path.Combine("configurator", "conf")), FolderAttributes.Temporary);
				foldersDB.Add(folder.FolderType, folder);

				folder = new Folder(FolderTypes.ContainerEmailNotification, System.IO.Path.Combine(AppDataFolder_BT, System.IO.Path.Combine("configurator", System.IO.Path.Combine("extra", "6"))), FolderAttributes.Temporary);
				foldersDB.Add(folder.FolderType, folder);

				folder = new Folder(FolderTypes.ConfExtrasFolder, System.IO.Path.Combine(AppDataFolder_BT, "extras"), FolderAttributes.Temporary);
				foldersDB.Add(folder.FolderType, folder);

				folder = new Folder(FolderTypes.ContainerEmailNotificationForDownload, System.IO.Path.Combine(AppDataFolder_BT, System.IO.Path.Combine("extras", "6")), FolderAttributes.Temporary);
				foldersDB.Add(folder.FolderType, folder);

				folder = new Folder(FolderTypes.ExtraSWFolder, System.IO.Path.Combine(AppDataFolder_BT, "extraSW"), FolderAttributes.Temporary);
				foldersDB.Add(folder.FolderType, folder);

				folder = new Folder(FolderTypes.BinFiles, System.IO.Path.Combine(AppDataFolder_BT, "bin"), FolderAttributes.Permanent);
				foldersDB.Add(folder.FolderType, folder);

				folder = new Folder(FolderTypes.ProgramfilesEmailGateAttachments, System.IO.Path.Combine(AppDataFolder_BT, "emailAttach"), FolderAttributes.Session);
				foldersDB.Add(folder.FolderType, folder);

				folder = new Folder(FolderTypes.FWRepository, System.IO.Path.Combine(AppDataFolder_BT, "fw"), FolderAttributes.Permanent);
				foldersDB.Add(folder.FolderType, folder);

				folder = new Folder(FolderTypes.Data, System.IO.Path.Combine(AppDataFolder_BT, "data"), FolderAttributes.Temporary);
				foldersDB.Add(folder.FolderType, folder);

				// Set only after the last Add; until then every caller goes through the lock.
				inited = true;
			}
		}

		/// <summary>
		/// Returns the stored path string and does not create the folder. A value that is not
		/// exactly one registered key, such as TemporaryFolder | LogFolder, throws
		/// KeyNotFoundException.
		/// </summary>
		public static string GetFolder(FolderTypes folderType)
		{
			if (!inited)
				Init();

			return foldersDB[folderType].Path;
		}

		/// <summary>
		/// Empties the folder and its subfolders whatever its attribute, so even a Permanent folder
		/// such as IniFolder loses its contents before it is created. It does not call Init: if
		/// paths are not built yet, the lookup inside ClearFolder fails and surfaces as
		/// E_DELETING_TMP_DIR.
		/// </summary>
		public static void CreateFolder(FolderTypes folder)
		{
			ClearFolder(folder, BTUtil.DeleteOptions.IncludeSubfolders); 
			BTUtil.CreateFolder(foldersDB[folder].Path);
		}

		/// <summary>
		/// Any failure, including a missing key, is logged and replaced by BTException
		/// E_DELETING_TMP_DIR. The logging step needs a logger from LogManager.CreateLogFile, or it
		/// throws NullReferenceException in place of the BTException.
		/// </summary>
		public static void ClearFolder(FolderTypes folder, BTUtil.DeleteOptions options)
		{
			try
			{
				BTUtil.ClearFolder(foldersDB[folder].Path, options);
			}
			catch (Exception ex)
			{
				LogManager.LogException(ex, "[AppFolderManager][ClearFolder]");
				throw new BTException(BTException.ExceptionType.E_DELETING_TMP_DIR);
			}
		}

		/// <summary>
		/// A mask of 0 excludes nothing, so every registered folder is prepared.
		/// </summary>
		public static void InitAppFolders()
		{
			InitAppFolders(0);
		}

		/// <summary>
		/// FolderTypes is a Flags enum, so several folders can be excluded at once by OR-ing them,
		/// for example LogFolder | IniFolder.
		/// </summary>
		public static void InitAppFolders(FolderTypes foldersToExclude)
		{
			InitAppFolders((int)foldersToExclude);
		}

		public static void InitAppFolders(int foldersToExclude)
		{
			if (!inited)
				Init();

			// Folders are handled in the dictionary's enumeration order. A Temporary parent such
			// as tmp is emptied with its subfolders, so a child such as tmp\xml survives only if
			// it is processed after its parent.
			foreach (Folder folder in foldersDB.Values)
			{
				// A folder is skipped only when all its bits are in the mask. With mask 24
				// (LogFolder 8 | IniFolder 16), LogFolder gives 24 & 8 = 8, equal to 8, so it is
				// skipped; TemporaryFolder gives 24 & 1 = 0, not 1, so it is processed.
				if ((foldersToExclude & (int)folder.FolderType) != (int)folder.FolderType)
				{
					if (folder.FolderAttribute == FolderAttributes.Temporary)
						BTUtil.ClearFolder(folder.Path, BTUtil.DeleteOptions.IncludeSubfolders);

					BTUtil.CreateFolder(folder.Path);
				}
			}
		}
        
		/// <summary>
		/// Reads foldersDB without calling Init, so before the first GetFolder or InitAppFolders it
		/// finds no entries and does nothing. It takes no mask, so every Temporary folder is
		/// emptied, including ones that InitAppFolders was told to exclude.
		/// </summary>
		public static void UninitAppFolders()
		{
			foreach (Folder folder in foldersDB.Values)
			{
				if (folder.FolderAttribute == FolderAttributes.Temporary)
					BTUtil.ClearFolder(folder.Path, BTUtil.DeleteOptions.IncludeSubfolders);
			}
		}

		/// <summary>
		/// Both paths come from GetFolder, so this call can trigger Init. Any failure, in lookup or
		/// copy, becomes BTException UNABLE_TO_COPY_FOLDER; unlike ClearFolder it logs nothing, and
		/// the original exception is not passed on.
		/// </summary>
		public static void CopyFolder(FolderTypes sourceFolder, FolderTypes destFolder)
		{
			try
			{
				BTUtil.CopyFolder(AppFolderManager.GetFolder(sourceFolder), AppFolderManager.GetFolder(destFolder));
			}
			catch (Exception)
			{
				throw new BTException(BTException.ExceptionType.UNABLE_TO_COPY_FOLDER);
			}
		}
	}

    /// <summary>
    /// Pairs a path with its FolderTypes key and FolderAttributes value; AppFolderManager uses the
    /// attribute to decide which folders to empty. ToString returns the path.
    /// </summary>
    public class Folder
	{
        private string _path;

        public Folder(FolderTypes folderType, string path, FolderAttributes folderAttribute)
        {
            _path = path;
            _folderAttribute = folderAttribute;
            _folderType = folderType;
        }

        public string Path
        {
            get { return _path; }
            set { _path = value; }
        }

		private FolderAttributes _folderAttribute;
		public FolderAttributes FolderAttribute
        {
			get { return _folderAttribute; }
			set { _folderAttribute = value; }
        }

		private FolderTypes _folderType;
		public FolderTypes FolderType
        {
			get { return _folderType; }
			set { _folderType = value; }
        }

        public override string ToString()
        {
            return _path;
        }
    }

	public class LanguageCodes
	{
		public const string English = "en";
		public const string Italian = "it";
		public const string German = "de";
		public const string French = "fr";
		public const string Flemish = "nl";
		public const string Spanish = "es";
		public const string Portuguese = "pt";
		public const string Slovenian = "sl";
		public const string Romanian = "ro";
		public const string Slovak = "sk";
		public const string Hungarian = "hu";
		public const string Czech = "cs";
		public const string Croatian = "hr";
		/// <summary>
		/// The two Chinese codes put the region after an underscore, so they differ from the
		/// hyphenated names that CultureInfo uses.
		/// </summary>
		public const string SimplifiedChinese = "zh_CN";
		public const string TraditionalChinese = "zh_TW";
		public const string Arabic = "ar";
		public const string Hebrew = "he";
		public const string Hindi = "hi";
		public const string Russian = "ru";
		public const string Turkish = "tr";
		public const string Greek = "el";
		public const string Polish = "pl";
	}

    public class GlobalProperties
    {
        /// <summary>
        /// Stored as an int and 0 until SetCheckMode runs, which is CheckModes.All. GetCheckMode
        /// returns the int, so compare it with a cast value such as (int)CheckModes.NoCheck, which
        /// is 1.
        /// </summary>
        static private int _checkMode;

        public static void SetCheckMode(CheckModes checkMode)
        {
            _checkMode = (int)checkMode;
        }

        public static int GetCheckMode()
        {
            return _checkMode;
        }

        /// <summary>
        /// A plain static value with no checks, 0 until set.
        /// </summary>
        private static int _BtESUlog;

        public static int BtESUlog
        {
            get { return _BtESUlog; }
            set { _BtESUlog = value; }
        }
    }

    /// <summary>
    /// Forwards each call to one shared Logger. Every method except the CreateLogFile overloads
    /// dereferences it, so one of those must run first; calling CreateLogFile again replaces the
    /// logger.
    /// </summary>
    public class LogManager
    {
        static private calravia.common.Logging.Logger _myLogger;

        public static void CreateLogFile()
        {
            _myLogger = new calravia.common.Logging.Logger();
        }

        /// <summary>
        /// Asks AppFolderManager for LogFolder, so this call builds all folder paths if they are
        /// not built yet.
        /// </summary>
        public static void CreateLogFile(int level, string swName)
        {
            _myLogger = new calravia.common.Logging.Logger(AppFolderManager.GetFolder(FolderTypes.LogFolder), swName, level);
        }

        public static void SetLogFileParams(string productName, string path)
        {
            _myLogger.SetLogFileParams(productName, path);
        }

        public static void LogException(Exception ex, string location)
        {
            _myLogger.LogException(location, ex); 
        }

        public static void Log(string data)
        {
            _myLogger.Log(data);
        }

        public static void Log(string data, object arg)
        {
            _myLogger.Log(data, arg);
        }

        public static void Log(string data, object arg1, object arg2)
        {
            // Packs the two arguments into an array, which binds to the Logger's array overload
            // rather than its single-argument one.
            _myLogger.Log(data, new object[] { arg1, arg2 });
        }

        public static void Log(string data, object[] args)
        {
            _myLogger.Log(data, args);
        }

        public static int GetLogLevel()
        {
            return _myLogger.GetLevel();
        }

        public static void SetLogLevel(int level)
        {
            _myLogger.SetLevel(level);
        }
    }

    /// <summary>
    /// Wraps one INI file. CreateIni must run before any other method, because each of them
    /// dereferences _iniUser. The language is kept in section Localization, entry Language, and the
    /// log level in section Log, entry level.
    /// </summary>
    public class IniFileManager
    {
        private static AMS.Profile.Ini _iniUser;

        public static void CreateIni(string path)
        {
            _iniUser = new AMS.Profile.Ini(path);
        }

        public static void SetLanguage(string val)
        {
            SetValue("Localization", "Language", val);
        }

        public static string GetLanguage()
        {
            return GetValue("Localization", "Language");
        }

        public static bool DoesLanguageExist()
        {
            return HasEntry("Localization", "Language"); 
        }

        /// <summary>
        /// The level is stored as text while LogManager.SetLogLevel takes an int, so passing one to
        /// the other needs a conversion.
        /// </summary>
        public static void SetLogLevel(string val)
        {
            SetValue("Log", "level", val);
        }

        public static string GetLogLevel()
        {
            return GetValue("Log", "level");
        }

        public static bool DoesLogLevelExist()
        {
            return HasEntry("Log", "level");
        }

        public static void SetValue(string section, string entry, string val)
        {
            _iniUser.SetValue(section, entry, val);
        }

        public static string GetValue(string section, string entry)
        {
            // The library's value is converted with ToString, which throws NullReferenceException
            // if that value is null; HasEntry lets a caller test for the entry first.
            return _iniUser.GetValue(section, entry).ToString();
        }

        public static bool HasEntry(string section, string entry)
        {
            return _iniUser.HasEntry(section, entry);
        }
    }

    public enum CheckModes
    {
        /// <summary>
        /// The default value 0, which is also what GlobalProperties reports before SetCheckMode
        /// runs.
        /// </summary>
        All,
        NoCheck,
        NoCheckPlus,
    }

    /// <summary>
    /// Declared without an access modifier, so it is internal to this assembly.
    /// </summary>
    enum ErrorCodes
    {
        undefined = -1,
        cantCancelTmpDir = 1,
        alteredIniFile = 2,
        cantEncodeHMAC = 3,
        unableToCopyFolder = 4
    }

	public enum FolderAttributes
	{
		/// <summary>
		/// Only this value makes InitAppFolders and UninitAppFolders empty a folder.
		/// </summary>
		Temporary = 0,
		Permanent = 1,
		Session = 2
	}

	/// <summary>
	/// Each real folder has its own power of two, so values can be OR-ed into the exclusion mask
	/// for InitAppFolders. TemporaryXml is 8192, listed out of order, and fills the gap between
	/// 4096 and 16384.
	/// </summary>
	[Flags]
	public enum FolderTypes
	{
		TemporaryFolder = 1,
		ServicePackFolder = 2,
		SystemFolder = 4,
		LogFolder = 8,
		IniFolder = 16,
		ScenarioEditor = 32,
		ExtraTmpFolder = 64,
		SkinSourceFolder = 128,
		CfgRestore = 256,
		EmailNotificationFolder = 512,
		BabelFishFolder = 1024,
		GuiTemplateWorkingFolder = 2048,
		GuiTemplateWorkingFolderLocalizer = 4096,
		Localizer = 16384,
		FileVault = 32768,
        MessagesFolder = 65536,
		TemporaryXml = 8192,
		Configurator = 131072,
		AddDevConf = 262144,
		ContainerEmailNotification = 524288,
		ConfExtrasFolder = 1048576,
		ContainerEmailNotificationForDownload = 2097152,
		ExtraSWFolder = 4194304,
		BinFiles = 8388608,
		ProgramfilesEmailGateAttachments = 16777216,
		FWRepository = 33554432,
		Data = 67108864,
		// Other names of the folders above: the project is unpacked, and its mail.conf and
		// certificate read, in the temporary folder; it is saved where it is sent from.
		TempFolder = TemporaryFolder,
		/// <summary>
		/// Aliases share their target's bit, so excluding TempFolder also excludes TemporaryFolder,
		/// Vault and ServerMailConfigFiles. Vault resolves to the tmp folder, not to FileVault's
		/// vault folder.
		/// </summary>
		Vault = TemporaryFolder,
		ServerMailConfigFiles = TemporaryFolder,
		/// <summary>
		/// Names the conf folder inside configurator, not the Configurator entry itself.
		/// </summary>
		configuratorFolder = AddDevConf,
		Log = LogFolder,
		EmailFiles = EmailNotificationFolder
	}
}

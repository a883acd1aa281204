using System;
using System.Collections;
using System.Globalization;
using System.Threading;
using calravia.BTTemplate;
using calravia.WSConfig.Common.StaticManagers;
using calravia.WSConfig.Configurator.Managers;

namespace calravia.WSConfig.Configurator.Utilities
{
    internal static partial class GenericUtilities
    {
        internal static BTThemeParser ThemeParser;

        /// <summary>The cultures met so far, by code ("en", "zh-TW"): one instance each.</summary>
        internal static Hashtable CultureHT = new Hashtable();

        internal static CultureInfo GetCulture(string code)
        {
            if (!CultureHT.ContainsKey(code))
                CultureHT[code] = new CultureInfo(code);
            return (CultureInfo)CultureHT[code];
        }

        /// <summary>
        /// Theme, cultures and language (the INI's, else the first of AppAttributes.AppLanguages),
        /// folders, both forms and the managers. The main form's handle is made here, before it is
        /// shown, because the data area is drawn through Invoke.
        /// </summary>
        internal static void InitApplication()
        {
            ThemeParser = BTThemeParser.GetInstance();
            foreach (string language in AppAttributes.AppLanguages.Split(','))
                GetCulture(language.Trim().Replace('_', '-'));

            AppLanguage = IniFileManager.DoesLanguageExist() ? IniFileManager.GetLanguage() : AppAttributes.AppLanguages.Split(',')[0].Trim();
            Thread.CurrentThread.CurrentUICulture = GetCulture(AppLanguage.Replace('_', '-'));
            ThemeParser.RightToLeft = Thread.CurrentThread.CurrentUICulture == CultureHT["ar"];

            AppFolderManager.InitAppFolders();
            ExtraFilesManager.InitFileManagementLists();

            MainForm mainForm = new MainForm();
            StartMenuForm startMenuForm = new StartMenuForm();
            IntPtr handle = mainForm.Handle;
            AppHelper.InitManagers(mainForm, startMenuForm);
            ThemeParser.ApplyTheme(mainForm);
            ThemeParser.ApplyTheme(startMenuForm);
        }
    }
}

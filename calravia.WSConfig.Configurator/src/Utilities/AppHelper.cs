/*
 * A static access point to the application's singleton managers and its two forms. InitManagers
 * must run before any property or GetProject is used, since every field starts out null. It
 * creates the managers in dependency order and hands them all to the AppController. UninitManagers
 * releases each singleton and clears the fields, after which the properties return null again.
 */
using System;
using System.Windows.Forms;
using calravia.common.GUICommonComponents;
using calravia.WSConfig.Configurator.Managers;
using calravia.WSConfig.Configurator.Project;

namespace calravia.WSConfig.Configurator.Utilities
{
    internal class AppHelper
    {
        #region Fields

        /// <summary>
        /// The status bar, file, XML and validation managers have no property here. They are kept
        /// to be passed to the AppController, and the XML manager also serves GetProject.
        /// </summary>
        private static StatusBarManager _statusBarManager;
        private static ProjectFileManager _projectFileManager;
        private static ProjectXMLManager _projectXMLManager;
        private static TreeViewManager _treeViewManager;
        private static DataAreaManager _dataAreaManager;
        private static ProjectValidationManager _projectValidationManager;
        private static EmailNotificationManager _emailNotificationManager;
        private static AppController _appController;

        private static MainForm _mainForm;
        private static StartMenuForm _startMenuForm;

        #endregion

        #region Properties

        internal static AppController Controller
        {
            get { return _appController; }
        }

        internal static MainForm AppMainForm
        {
            get { return _mainForm; }
        }

        internal static DataAreaManager AreaManager
        {
            get { return _dataAreaManager; }
        }

        internal static TreeViewManager TreeManager
        {
            get { return _treeViewManager; }
        }

        internal static StartMenuForm AppStartMenuForm
        {
            get { return _startMenuForm; }
        }

        public static EmailNotificationManager EmailManager
        {
            get { return _emailNotificationManager;  }
        }

        #endregion
        #region Methods

        internal static void InitManagers(MainForm mainForm, StartMenuForm startMenuForm)
        {
            // Both forms
            _mainForm = mainForm;
            _startMenuForm = startMenuForm;

            // Create singleton instances
            _statusBarManager = StatusBarManager.GetInstance(mainForm.uiStatusBar);
            // The XML and e-mail managers are created before the file manager because its
            // GetInstance takes both.
            _projectXMLManager = ProjectXMLManager.GetInstance();
            _emailNotificationManager = EmailNotificationManager.GetInstance();
            _projectFileManager = ProjectFileManager.GetInstance(_projectXMLManager, _emailNotificationManager);
            // mainForm must not be null: its status bar, tree view and data area are read to
            // create these managers.
            _treeViewManager = TreeViewManager.GetInstance(mainForm.treeView);
            _dataAreaManager = DataAreaManager.GetInstance(mainForm.dataArea);
            _projectValidationManager = ProjectValidationManager.GetInstance();
            // The controller is created last, once every manager it receives exists.
            _appController = AppController.GetInstance(mainForm, 
                                                        startMenuForm, 
                                                        _statusBarManager, 
                                                        _treeViewManager, 
                                                        _dataAreaManager, 
                                                        _projectValidationManager, 
                                                        _projectFileManager,
                                                        _emailNotificationManager);

            // Form texts are set only after all managers exist.
            _mainForm.SetText();
            _startMenuForm.SetText();
        }

        internal static void UninitManagers()
        {
            // Each singleton is released before its field is cleared below.
            StatusBarManager.ReleaseInstance();
            ProjectXMLManager.ReleaseInstance();
            ProjectFileManager.ReleaseInstance();
            TreeViewManager.ReleaseInstance();
            DataAreaManager.ReleaseInstance();
            ProjectValidationManager.ReleaseInstance();
            EmailNotificationManager.ReleaseInstance();
            AppController.ReleaseInstance();

            _statusBarManager = null;
            _projectXMLManager = null;
            _projectFileManager = null;
            _treeViewManager = null;
            _dataAreaManager = null;
            _projectValidationManager = null;
            _emailNotificationManager = null;
            _appController = null;

            _mainForm = null;
            _startMenuForm = null;
        }

        internal static WSConfigProject GetProject()
        {
            // Goes through the XML manager, so calling this before InitManagers or after
            // UninitManagers throws NullReferenceException.
            return _projectXMLManager.GetProject();
        }

        internal static MyOperationResult StartWaitFormWork(BackgroundOperationDelegate dlg, string message, params object[] args)
        {
            try
            {
                ProgressForm dlgProgress = new ProgressForm(GenericUtilities.ThemeParser, dlg, _mainForm, message, args);

                // ShowDialog blocks until the progress form closes, with the main form as its
                // owner, and Result is read only after that.
                dlgProgress.ShowDialog(_mainForm);

                return dlgProgress.Result;
            }
            catch (Exception) { throw; }
        }
        #endregion
    }
}

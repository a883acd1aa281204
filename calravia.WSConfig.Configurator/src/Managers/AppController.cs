/*
 * Coordinates the configurator's project lifecycle and device operations through one shared
 * instance. The instance hooks events from the forms and the file, validation and tree managers,
 * and routes them mostly to the status bar. Most user actions first call SavingProcess, and its
 * cancel answer, stored in the shared response fields, stops the action. Loading a project goes
 * through InitProject: it builds the project and tree under a wait form, records any failure in
 * _initProjectError, then builds nodes, selects the root and runs a full validity check.
 * _isCurrentProjectValid changes only when the validation manager raises PrjValidityRecalculated,
 * and it gates downloads. Protocol operations describe the job in XML through XMLHelper, run the
 * embedded wizard and read its results back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using calravia.BTUtils.validation;
using calravia.BtESUWizard;
using calravia.BtESUWizard.parameters;
using calravia.BtESUWizard.utility;
using calravia.common.GUICommonComponents;
using calravia.common.ResManager;
using calravia.common.utils;
using calravia.WSConfig.Common.StaticManagers;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.WSConfig.Configurator.StaticManagers;
using calravia.WSConfig.Configurator.Utilities;

namespace calravia.WSConfig.Configurator.Managers
{
	/// <summary>
	/// Singleton: the constructor is private, so instances come only from GetInstance, and
	/// ReleaseInstance clears the cached reference so the next GetInstance builds a new one.
	/// </summary>
	internal class AppController
	{
        #region attributes
		//Reference to the Singleton
		private static AppController _instance;

        //Reference from the ApplicationController to the Singleton Form Instance
        private static Form _mainForm;                // class Form is base for all the windows
        /// <summary>
        /// Read by both static and instance code. The constructor sets it, and UploadAction,
        /// UpdateFirmwareAction and DownloadExtraAndConfAction overwrite it with their calling
        /// form. The wizard is therefore embedded in, and the progress handlers marshal through,
        /// whichever form started the latest of these actions.
        /// </summary>
        public static Form MainFormRef
        {
            get { return AppController._mainForm; }
            set { AppController._mainForm = value; }
        }

        #region Managers & Forms Declaration
		private readonly StartMenuForm _startMenuForm;
		private readonly StatusBarManager _statusbarManager;
		private readonly TreeViewManager _treeViewManager;
		private readonly ProjectValidationManager _projectValidationManager;
		private readonly ProjectFileManager _projectFileManager;
        private readonly EmailNotificationManager _emailNotificationManager;
        #endregion

        #region SavingProcess parameters
        /// <summary>
        /// Overwritten by every SavingProcess call; each action reads them right after its own
        /// call, so their values carry no meaning between actions.
        /// </summary>
        private bool _saveDlgResponseIsCancel;
        private bool _saveDlgResponseIsNo;
        #endregion

		//Reference to the current project validity or not
		private bool _isCurrentProjectValid;

		// Error text from the last InitProjectProcess run, or null when it completed
		private string _initProjectError;
        #endregion

        #region constructor
        /// <summary>
        /// Fields are all assigned before AssignEventhandlers runs, because that method null-checks
        /// them to decide which events to hook.
        /// </summary>
        private AppController(MainForm mainForm,
			StartMenuForm startMenuForm,
			StatusBarManager statusbarManager,
			TreeViewManager treeViewManager,
			ProjectValidationManager projectValidationManager,
			ProjectFileManager projectFileManager,
            EmailNotificationManager emailNotificationManager)
        {
			// _mainForm is static, so building the instance also sets the form that MainFormRef
			// and the static RunProtocolOperation use.
			_mainForm = mainForm;
			_startMenuForm = startMenuForm;
			_statusbarManager = statusbarManager;
		    _treeViewManager = treeViewManager;			
			_projectFileManager = projectFileManager;
			_projectValidationManager = projectValidationManager;
            _emailNotificationManager = emailNotificationManager;
			AssignEventhandlers();
        }

		/// <summary>
		/// Arguments matter only on the first call; later calls return the cached instance and
		/// ignore whatever forms or managers they pass.
		/// </summary>
		internal static AppController GetInstance(MainForm mainForm, StartMenuForm startMenuForm, 
			StatusBarManager statusbarManager, TreeViewManager treeViewManager, DataAreaManager dataAreaManager,
			ProjectValidationManager projectValidationManager, ProjectFileManager projectFileManager, EmailNotificationManager emailNotificationManager)
        {
			// Check to see if there is an instance already created 
			// if it does not exist
            if (_instance == null)
            {
				// create the instance
				return _instance = new AppController(mainForm, startMenuForm,
					statusbarManager, treeViewManager, projectValidationManager, projectFileManager, emailNotificationManager);
            }

			return _instance;
		}

		/// <summary>
		/// Releases this instance.
		/// </summary>
		internal static void ReleaseInstance()
		{ 
			// Only drops the cached reference; the handlers the old instance attached to the forms
			// and managers stay attached.
			_instance = null; 
		}
		#endregion

		/// <summary>
		/// Each source is null-checked, so a missing form or manager simply gets no handlers. A
		/// non-null _mainForm must be a MainForm at this point, because it is cast to MainForm to
		/// reach its events.
		/// </summary>
		private void AssignEventhandlers()
		{
			if (_mainForm != null)
			{
				((MainForm)_mainForm).TextChanged += new TextChangedEventHandler(_textChanged);
                ((MainForm)_mainForm).StartRotatingProgress += new StartStopRotatingProgressEventHandler(_mainForm_StartRotatingProgress);
                ((MainForm)_mainForm).StopRotatingProgress += new StartStopRotatingProgressEventHandler(_mainForm_StopRotatingProgress);
			}

			if (_startMenuForm != null)
			{
				_startMenuForm.TextChanged += new TextChangedEventHandler(_textChanged);
			}

			if (_projectFileManager != null)
			{
				_projectFileManager.ProjectFileStatusChanged += _projectFileManager_ProjectFileStatusChanged;
				_projectFileManager.ProjectFileNameChanged += _projectFileManager_ProjectFileNameChanged;
			}

			if (_projectValidationManager != null)
			{
				_projectValidationManager.StartProgress += _projectValidationManager_StartProgress;
				_projectValidationManager.StopProgress += _projectValidationManager_StopProgress; 
				_projectValidationManager.ReportProgress += _projectValidationManager_ReportProgress;
                _projectValidationManager.PrjValidityRecalculated += _projectValidationManager_PrjValidityRecalculated;
			}

			if (_treeViewManager != null)
			{
				_treeViewManager.TreeViewAfterSelected += _treeViewManager_TreeViewAfterSelected;
			}

		}

		/// <summary>
		/// A node's view is built lazily: BuildNode runs on the first selection, while View is
		/// still null, and DrawNode runs on every selection. The null check reads the node
		/// argument, but building and drawing act on _treeViewManager.SelectedNode, so the two are
		/// expected to be the same node. Any exception is reported through ExceptionManager and not
		/// rethrown.
		/// </summary>
		private void _treeViewManager_TreeViewAfterSelected(Nodes.BTTreeNode node)
		{
            try
            {
                // nodes of the tree are loaded dinamically only when selected
                if (node.View == null)
                {
                    _treeViewManager.SelectedNode.BuildNode();
                }
                _treeViewManager.SelectedNode.DrawNode();
			}
			catch (Exception ex_)
			{
				ExceptionManager.Manage(ex_, @"[AppController][DrawTreeNode]");
			}
		}

		//this routine is triggered by a delegated calculation on cross-checks
		private void _projectValidationManager_PrjValidityRecalculated(NodeListStatus nodeListStatus)
		{
            // Without a status bar the validity flag is not updated either, so
            // DownloadExtraAndConfAction keeps using the previous value.
            if (_statusbarManager == null)
            {
                return;
            }

            // A single error anywhere in the node list marks the whole project invalid and blocks
            // downloads.
            _isCurrentProjectValid = !nodeListStatus.HasErrors();
			_statusbarManager.UpdateValidityIcon(nodeListStatus);
		}

		/// <summary>
		/// Delegate types used to re-run the start and stop progress handlers on the form's thread
		/// through Control.Invoke.
		/// </summary>
		private delegate void StartProgressCallBack(int value);

		/// <summary>
		/// Unlike the start and stop handlers, this one does not check InvokeRequired; it passes
		/// the value straight to the status bar.
		/// </summary>
		private void _projectValidationManager_ReportProgress(int value)
		{
			if (_statusbarManager == null)
			{
				return;
			}

			_statusbarManager.ReportProgress(value);
		}

		private delegate void StopProgressCallBack();


		private void _projectValidationManager_StopProgress()
		{
			// When raised off the form's thread, the handler re-invokes itself synchronously on
			// that thread and returns. The cursor and status bar are therefore only touched on the
			// UI thread.
			if (_mainForm.InvokeRequired)
			{
                StopProgressCallBack callbackdel = _projectValidationManager_StopProgress;
                _mainForm.Invoke(callbackdel);
                return;
            }

            if (_statusbarManager == null)
            {
                return;
            }
            
            // Restores the cursor that StartProgress switched to WaitCursor.
            _mainForm.Cursor = Cursors.Default;
			_statusbarManager.StopProgressWait();
		}

		private void _projectValidationManager_StartProgress(int value)
		{
            // Same marshalling as StopProgress; the progress value travels through Invoke's
            // argument array.
            if (_mainForm.InvokeRequired)
			{
                StartProgressCallBack delegatecb = _projectValidationManager_StartProgress;
                _mainForm.Invoke(delegatecb, value);
				return;
			}

			if (_statusbarManager == null)
			{
				return;
			}

			// The wait cursor stays until a matching StopProgress restores Default.
			_mainForm.Cursor = Cursors.WaitCursor;
			_statusbarManager.StartProgressWait(value);
		}

		private void _projectFileManager_ProjectFileNameChanged(string fileName)
		{
			// A new file name is shown together with an Undefined status.
			_statusbarManager.UpdateStatusBar(ProjectStatus.Undefined, fileName);
		}

		private void _projectFileManager_ProjectFileStatusChanged(ProjectStatus projectStatus)
		{
			// Only the status is supplied; the name argument is null.
			_statusbarManager.UpdateStatusBar(projectStatus, null);
		}

		/// <summary>
		/// Reacts to the language change event, reload statusbar and reload project folder name
		/// </summary>
		private void _textChanged()
		{
			// Subscribed to the text-change events of both the main form and the start menu form,
			// so either one refreshes the status bar language and rechecks the file name.
			_statusbarManager.SetLanguageId();
			_projectFileManager.ResetFileNameWithChecks();
		}
        
        private void _mainForm_StopRotatingProgress()
        {
            _statusbarManager.StopRotatingBar();
        }

        private void _mainForm_StartRotatingProgress()
        {
            _statusbarManager.StartRotatingBar();
        }

		/// <summary>
		/// Every overload validates starting from the currently selected tree node. This one
		/// requests a redraw and leaves doAllChecks false.
		/// </summary>
		public void CheckProjectValidity(object sender)
		{
            _projectValidationManager.RecalculatePrjValidity(_treeViewManager.SelectedNode, true, false);
		}

		public void CheckProjectValidity(object sender, bool redrawRequired)
		{
            _projectValidationManager.RecalculatePrjValidity(_treeViewManager.SelectedNode, redrawRequired, false);
		}

        public void CheckProjectValidity(object sender, bool redrawRequired, bool doAllChecks)
        {
            // doAllChecks true is the form InitProject and SetLanguage use after rebuilding the
            // tree.
            _projectValidationManager.RecalculatePrjValidity(_treeViewManager.SelectedNode, redrawRequired, doAllChecks);
        }

        internal void NewProject()
        {
            // Asks only if the project is modified. Cancel, or a failing save, aborts; No goes on
            // to the new project.
            SavingProcess(out _saveDlgResponseIsCancel, out _saveDlgResponseIsNo, true, false);
            if (_saveDlgResponseIsCancel)
            {
                return;
            }

            // Shown modally over the main form; NewProject returns once the dialog closes.
            new NewProjectForm(_mainForm, false).ShowDialog();
        }

        /// <summary>
        /// Works in two phases. InitProjectProcess runs under a wait form, and then, on this
        /// thread, folders are initialised, nodes built, the root selected and a full validity
        /// check run. A failure is shown in a message box and ends the method early instead of
        /// throwing. Callers must check _initProjectError afterwards, as OpenProject and
        /// UploadAction do.
        /// </summary>
        internal void InitProject(string projectName)
        {
            try
            {
                BackgroundOperationDelegate d = new BackgroundOperationDelegate(InitProjectProcess);
                // Cleared before each run so an earlier failure cannot abort this one. The check
                // right after StartWaitFormWork relies on that call returning only once
                // InitProjectProcess has finished.
                _initProjectError = null;
                AppHelper.StartWaitFormWork(d, Lang.progressForm_pleaseWait, projectName);
                if (_initProjectError != null)
                {
                    MessageBox.Show(_initProjectError, AppAttributes.SoftwareFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                AppFolderManager.InitAppFolders(FolderTypes.Configurator | FolderTypes.AddDevConf);
                AppHelper.AppStartMenuForm.Refresh();
                AppHelper.AppMainForm.Refresh();

                // The wait cursor covers the synchronous tree building on both forms. The finally
                // block restores Default on success, on an exception and on the early error
                // return.
                AppHelper.AppStartMenuForm.Cursor = Cursors.WaitCursor;
                AppHelper.AppMainForm.Cursor = Cursors.WaitCursor;

                AppHelper.TreeManager.BuildNodes();                
                AppHelper.TreeManager.SafeSelectRootNode();

                _projectValidationManager.RecalculatePrjValidity(_treeViewManager.SelectedNode, true, true);
            }
            finally
            {
                AppHelper.AppStartMenuForm.Cursor = Cursors.Default;
                AppHelper.AppMainForm.Cursor = Cursors.Default;
            }
        }
		
        /// <summary>
        /// Matches BackgroundOperationDelegate, with args[0] carrying the name given to
        /// StartWaitFormWork. Progress reaches 35 after the project is built, 65 after InitNodes
        /// and 100 after BuildTreeView, followed by a 500 ms pause. On an exception it stores the
        /// ErrorManager text for ErrorCodes, or the raw exception message when that text is null,
        /// in _initProjectError and returns false.
        /// </summary>
        private bool InitProjectProcess(Form parentForm, object[] args, BackgroundWorker worker, DoWorkEventArgs e)
        {
            MyOperationResult res = new MyOperationResult(Result.Undefined);
            string errDescription;
            try
            {
                _projectFileManager.BuildProject((string)args[0]);        // args[0]: string project name
                
                worker.ReportProgress(35);
                _treeViewManager.InitNodes();                 

                worker.ReportProgress(65);
                _treeViewManager.BuildTreeView();                

                worker.ReportProgress(100);
                Thread.Sleep(500);
                
                return true;
            }
            catch (Exception ex)
            {
                errDescription = calravia.common.ResManager.ErrorManager.GetErrorMessage(ex, Lang.ResXResourceManager, typeof(ErrorCodes));
                res = new MyOperationResult(Result.Errors, errDescription);
                _initProjectError = errDescription ?? ex.Message;
            }

            return false;
        }

		internal void SaveProject(bool isSaveAs)
		{   
            // Passes isConfirmAsked false, so SavingProcess goes on to Save even when the project
            // is unmodified; isSaveAs is passed through unchanged.
            SavingProcess(out _saveDlgResponseIsCancel, out _saveDlgResponseIsNo, false, isSaveAs);			
		}

        /// <summary>
        /// Returns false when the save prompt is cancelled or fails, when Open yields no file, or
        /// when InitProject fails. The file name and saved status are applied only after a
        /// successful load. With openInMainForm, the start menu is swapped for the main form only
        /// if the main form is hidden.
        /// </summary>
        internal bool OpenProject(bool openInMainForm)
        {
            SavingProcess(out _saveDlgResponseIsCancel, out _saveDlgResponseIsNo, true, false);
            if (_saveDlgResponseIsCancel)
            {
                return false;
            }

            string fileName;
            if (_projectFileManager.Open(out fileName))
            {
                InitProject(string.Empty);
                if (_initProjectError != null)
                {
                    return false;
                }
                _projectFileManager.SetFileName(fileName);
                _projectFileManager.SetSavedProjectStatus();

                if (openInMainForm && !AppHelper.AppMainForm.Visible)
                {
                    AppHelper.AppStartMenuForm.Hide();
                    AppHelper.AppMainForm.Show();
                }
            }
            else
            {
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Both answers start false and only Save changes them. A failing save is reported and
        /// becomes a cancel.
        /// </summary>
        private void SavingProcess(out bool dialogResponseIsCancel, out bool dialogResponseIsNo, bool isConfirmAsked, bool isSaveAs)
        {
            dialogResponseIsCancel = false;
            dialogResponseIsNo = false;

            // With confirmation requested, an unmodified project needs no prompt and both answers
            // stay false. Without confirmation, as for Save and Save As, it falls through and
            // saves anyway.
            if (!_projectFileManager.IsModified())
            {
                if (isConfirmAsked)
                {
                    return;
                }
                // if not modified and if the new project/open has been ordered, nothing to save
            }

            try
            {
                // Save fills both out answers; a Cancel returns here with dialogResponseIsCancel
                // true.
                _projectFileManager.Save(_mainForm, isConfirmAsked, isSaveAs, out dialogResponseIsCancel, out dialogResponseIsNo);                
                if (dialogResponseIsCancel)
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                // A failing save is reported and becomes a cancel, so that no caller leaves the
                // unsaved project behind.
                ExceptionManager.Manage(ex, @"[AppController][SavingProcess]");
                dialogResponseIsCancel = true;
            }
        }

        /// <summary>
        /// Default device list for RunProtocolOperation; the shorter overloads pass this list, so
        /// an upload updates FileListRx on its entries in place. While the list is empty, no device
        /// info is added to the wizard XML.
        /// </summary>
        private static List<MultiDeviceInfo> _multiDeviceInfo = new List<MultiDeviceInfo>();
        public static List<MultiDeviceInfo> MultiDeviceInfo
        {
            get { return _multiDeviceInfo; }
            set { _multiDeviceInfo = value; }
        }


        /// <summary>
        /// Static sink for the cancel result of the firmware, download and device-info operations;
        /// it holds whichever of them ran last.
        /// </summary>
        private static bool _operationCancelled = false;
        /// <summary>
        /// Steps run in this order: save prompt, extra-file lists reset, upload through the wizard,
        /// then the uploaded project opened in OnUpload mode, its extra files handled and the
        /// project loaded. The loaded project gets its file name reset and is marked not saved and
        /// modified. Any cancel or failure along the way stops at that step.
        /// </summary>
        internal void UploadAction(Form sender, bool checkProjectStatus)
        {
            MainFormRef = sender;
            
            SavingProcess(out _saveDlgResponseIsCancel, out _saveDlgResponseIsNo, true, false);
            if (_saveDlgResponseIsCancel)
            {
                return;
            }

            ExtraFilesManager.InitFileManagementLists();
            bool cancelledOperation;
            RunProtocolOperation(OperationType.UploadConf, out cancelledOperation);
            if (cancelledOperation)
            {
                return;
            }
            
            string fileName;
            if (_projectFileManager.Open(ProjectFileManager.OpenProjectMode.OnUpload, out fileName))
            {
                // Extra files are handled before InitProject rebuilds the tree from the uploaded
                // project.
                ExtraFilesManager.ManageUploadedExtraFiles();

                InitProject(string.Empty);
                if (_initProjectError != null)
                {
                    return;
                }
                _projectFileManager.ResetFileName();
                _projectFileManager.SetNotSavedProjectStatus();
                _projectFileManager.SetModifiedProjectStatus();

                if (!AppHelper.AppMainForm.Visible)
                {
                    // Hides the form that started the upload, which MainFormRef now holds, before
                    // showing the main form.
                    MainFormRef.Hide();
                    AppHelper.AppMainForm.Show();
                }
            }
        }

        internal void UpdateFirmwareAction(Form sender, bool checkProjectStatus)
        {
            MainFormRef = sender;

            SavingProcess(out _saveDlgResponseIsCancel, out _saveDlgResponseIsNo, true, false);
            if (_saveDlgResponseIsCancel)
            {
                return;
            }

            // The firmware result goes to the static _operationCancelled; nothing here acts on it.
            RunProtocolOperation(OperationType.FirmwareUpdate, out _operationCancelled);
        }

		/// <summary>
		/// Blocked while the last validity check reported errors. Unlike the other actions, a No
		/// answer to the save prompt also aborts here, so only an unmodified or just-saved project
		/// is downloaded.
		/// </summary>
		internal void DownloadExtraAndConfAction(Form sender, bool checkProjectStatus)
        {
            if (!_isCurrentProjectValid)
            {
                MessageBox.Show(Lang.mainForm_message_projectNotValid, AppAttributes.SoftwareFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            MainFormRef = sender;

            SavingProcess(out _saveDlgResponseIsCancel, out _saveDlgResponseIsNo, true, false);
            if (_saveDlgResponseIsCancel || _saveDlgResponseIsNo)
            {
                return;
            }

            // Email notification is prepared before the extra-file setup, so it runs even when
            // that setup is then cancelled.
            _emailNotificationManager.PrepareForDownload();

            ExtraFilesManager.InitFileManagementLists();
            bool isCancelled;
            ExtraFilesManager.SetupExtraFilesToDownload(out isCancelled);
            if (isCancelled)
            {                
                return;
            }

            // The zip content list is rebuilt on each download. It always holds the configuration
            // XML from the AddDevConf folder, and adds the message file only when an answer
            // service exists whose AnsweringService value is not "0".
            AppAttributes.ConfZipContent = new List<MyZipEntry>();

            MyZipEntry zipEntry = new MyZipEntry(Path.Combine(AppFolderManager.GetFolder(FolderTypes.AddDevConf), AppAttributes.ConfXml), "");
            AppAttributes.ConfZipContent.Add(zipEntry);
            if (AppHelper.GetProject().AnswerService != null && AppHelper.GetProject().AnswerService.Service.AnsweringService != "0")
            {
                zipEntry = new MyZipEntry(Path.Combine(AppFolderManager.GetFolder(FolderTypes.AddDevConf), MessageForm.MessageFile), "");
                AppAttributes.ConfZipContent.Add(zipEntry);
            }

            ExtraFilesManager.AddConfToDownloadListFile();

            RunProtocolOperation(OperationType.DownloadConfiguration, out _operationCancelled);
        }

        internal void RequestDeviceInfoAction(Form form)
        {
            RunProtocolOperation(OperationType.DeviceInfo, out _operationCancelled);
        }

        /// <summary>
        /// Picks the localised wizard title for each operation type. Only DownloadConfiguration
        /// sends the project's clock time zone; the others send an empty string. A type not listed
        /// gets an empty title.
        /// </summary>
        public static void RunProtocolOperation(OperationType optype, out bool cancelledOperation)
        {
            string title = string.Empty;
            bool addTimeZone = false;
            string timeZone = string.Empty;

            switch (optype)
            {
                case OperationType.DeviceInfo:
                    title = Lang.protocolOp_ReqDeviceInfo;
                    break;

                case OperationType.DownloadConfiguration:
                    title = Lang.protocolOp_Dwn;
                    addTimeZone = true;
                    break;

                case OperationType.UploadConf:
                    title = Lang.protocolOp_Upl;
                    break;

                case OperationType.FirmwareUpdate:
                    title = Lang.protocolOp_UpdFw;
                    break;
            }

            timeZone = string.Empty;
            if (addTimeZone)
            {
                timeZone = AppHelper.GetProject().Clock.TimeZone;
            }

            RunProtocolOperation(optype, title, timeZone, out cancelledOperation);
        }

        public static void RunProtocolOperation(OperationType optype, string title, string timeZone, out bool cancelledOperation)
        {
            RunProtocolOperation(optype, title, timeZone, out cancelledOperation, MultiDeviceInfo);
        }

        /// <summary>
        /// Builds the wizard's XML input from application attributes, folders, log level, passwords
        /// and device settings, then adds every entry of mDevInfo. After RunEmbedded returns, it
        /// reads the results back from the same XMLHelper.
        /// </summary>
        public static void RunProtocolOperation(OperationType optype, string title, string timeZone, out bool cancelledOperation, List<MultiDeviceInfo> mDevInfo)
        {
            cancelledOperation = false;

            BtESUWizard.BtESUWizard esuWizard = new BtESUWizard.BtESUWizard();
            
            XMLHelper xmlMgr = new XMLHelper(title,
                GenericUtilities.AppLanguage,
                AppAttributes.Brand,
                AppFolderManager.GetFolder(FolderTypes.FWRepository),
                AppFolderManager.GetFolder(FolderTypes.Data),
                AppAttributes.ManagedFirmwareVersion,
                AppAttributes.WatershedVer,
                AppAttributes.BTESU2Ver,
                AppAttributes.RequestUploadVer,
                AppAttributes.ZipConfFileName,
                AppFolderManager.GetFolder(FolderTypes.Log),
				(short)LogManager.GetLogLevel(),
                AppAttributes.RebootMinDelay,
                GlobalProperties.GetCheckMode(),
                timeZone,
				AppAttributes.UsbVidsPids,
				string.Empty);

            
            xmlMgr.SetPasswords(AppAttributes.ConfPwd,
                AppAttributes.ZipFrwPassword,
                AppAttributes.Ftp_user_uploadCfg,
                AppAttributes.Ftp_pwd_uploadCfg,
                AppAttributes.Ftp_user_downloadCfg,
                AppAttributes.Ftp_pwd_downloadCfg,
                AppAttributes.Ftp_user_updateFw,
                AppAttributes.Ftp_pwd_updateFw,
                AppAttributes.Ftp_user_ConfRecovery,
                AppAttributes.Ftp_pwd_ConfRecovery,
                AppAttributes.Ftp_user_UpdateRecovery,
                AppAttributes.Ftp_pwd_UpdateRecovery);

			xmlMgr.SetDevice(AppAttributes.DeviceCodeEthOpen,
				AppAttributes.DeviceCodeUSB,
				AppAttributes.DeviceID,
				AppAttributes.UsbSerialTransferResultTimeoutFactor,
				AppAttributes.UsbSerialDefaultReadTimeout,
				AppAttributes.UsbSerialTxDelay,
                AppAttributes.RetryDelayOnReboot,
                AppAttributes.SerialOpenPortRetry,
                AppAttributes.SerialOpenPortDelayOnRetry);
			
			xmlMgr.Operation = optype;

            xmlMgr.DefaultAllowedProtocols = AppAttributes.AllowedProtocols;
            xmlMgr.CustomChecks = AppAttributes.CustomChecks;


            // An empty list adds no device entries to the XML.
            foreach (MultiDeviceInfo mdi in mDevInfo)
            {
                xmlMgr.AddMultiDeviceInfo(mdi);
            }

            // The wizard is embedded in MainFormRef, so the form set by the calling action hosts
            // it.
            esuWizard.RunEmbedded(MainFormRef, title, xmlMgr.GetXmlDocument());

            bool operationResult;
            int deviceNumber;
            string folder;
            string fileName;
            List<MultiDeviceInfo> multiDeviceInfo;

            xmlMgr.GetOperationResults(out operationResult, out deviceNumber, out folder, out fileName, out multiDeviceInfo);
            
            // For uploads only, each received file list is copied onto the entry of mDevInfo with
            // the same Id. Returned devices with no match in mDevInfo are ignored, and no entries
            // are added.
            if (optype == OperationType.UploadConf)
            {
                foreach (MultiDeviceInfo uploadedDevice in multiDeviceInfo)
                {
                    MultiDeviceInfo storedDevice = mDevInfo.Find(delegate(MultiDeviceInfo devInfo)
                    {
                        return devInfo.Id == uploadedDevice.Id;
                    });

                    if (storedDevice != null)
                    {
                        storedDevice.FileListRx = uploadedDevice.FileListRx;
                    }
                }
            }

            // Any unsuccessful result counts as cancelled, not just an explicit user cancel.
            cancelledOperation = !operationResult;
        }

        /// <summary>
        /// Returns false only when the save prompt is cancelled, which includes a failed save.
        /// Otherwise it uninitialises the app folders, calls Application.Exit and returns true.
        /// With doAskSaving false the prompt is skipped entirely.
        /// </summary>
        internal bool Exit(bool doAskSaving)
        {
            if (doAskSaving)
            {
                SavingProcess(out _saveDlgResponseIsCancel, out _saveDlgResponseIsNo, true, false);
                if (_saveDlgResponseIsCancel)
                {
                    return false;
                }
            }

            AppFolderManager.UninitAppFolders();
            Application.Exit();

            return true;
        }

        /// <summary>
        /// The UI culture and the RTL flag are set before ApplyTheme runs, so rethemed forms use
        /// the new language. Underscores in the code become hyphens, so "en_US" is looked up as
        /// "en-US". RightToLeft is on only when the resulting culture is the one stored under "ar".
        /// </summary>
        internal void SetLanguage(string languageCode, Form form)
        {
            // set the selected language
            GenericUtilities.AppLanguage = languageCode;
            
            // apply the culture to the main thread
            Thread.CurrentThread.CurrentUICulture = GenericUtilities.GetCulture(languageCode.Replace('_', '-'));
            
            // workaround the setting of RTL through the BTThemeParser (GenericUtilities.ThemeParser) RightToLeft property of the sender's form
            GenericUtilities.ThemeParser.RightToLeft = Thread.CurrentThread.CurrentUICulture == GenericUtilities.CultureHT["ar"];


            // behind the scene (in the .NET Framework) the forms can't follow the language change by themselves,
            // so we have to do it and this is the trick
            GenericUtilities.ThemeParser.ApplyTheme(form);
            // When the sender is the main form it has just been themed, so it is not themed twice.
            if ((AppHelper.AppMainForm != null) && !(form is MainForm))
            {
                // update the main form if it's started
                GenericUtilities.ThemeParser.ApplyTheme(AppHelper.AppMainForm);
            }

            // The choice is persisted before any tree rebuild.
            IniFileManager.SetLanguage(languageCode);

            // The tree and a full validity check are rebuilt only when the main form is the
            // sender; from other forms the main form is rethemed but its tree is left as it is.
            if (form is MainForm)
            {
                _treeViewManager.InitNodes();
                _treeViewManager.BuildTreeView();

                AppHelper.TreeManager.BuildNodes();
                AppHelper.TreeManager.SafeSelectRootNode();

                _projectValidationManager.RecalculatePrjValidity(_treeViewManager.SelectedNode, true, true);
            }
        }
	}
}

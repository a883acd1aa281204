/*
 * A wizard step control that, each time it becomes visible, runs the operation chosen in
 * WizardParameter.OperType against a device on a new worker thread. The operations are device
 * information, receiving configuration and extra files, sending configuration and extra files, and
 * a multi-phase firmware update. The link is Serial, USB or Ethernet, per
 * WizardParameter.ConnType. Every protocol call follows one pattern: BuildParams fills the shared
 * p and paramArgs fields, a Begin* method starts the operation, and GetOperationResult writes
 * opResult, resultCode and arg, which decide the next step. Results and protocol progress reach
 * the message grid and progress bar only through wrappers that Invoke onto the UI thread. Each
 * chain finishes in EndOfOperation, which clears the manager's running flag and sets
 * FormBtESUWizard.OperationCompleted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Janus.Windows.UI.Dock;
using Logging;
using calravia.common.utils;
using calravia.common.Grids.PropertyGrids;
using calravia.BtESUProtocol;
using calravia.BtESUWizard.parameters;
using calravia.BtESUWizard.service;
using calravia.BtESUWizard.internationalization;
using calravia.BtESUWizard.configuration;
using calravia.BtESUWizard.utility;
using System.Runtime.InteropServices;

namespace calravia.BtESUWizard.steps
{
    /// <summary>
    /// Of the IStep answers, Validate and IsLast always return true, so this step never blocks
    /// navigation and is always reported as the last one. Only IsFirst depends on state, whatever
    /// SetFirst last stored.
    /// </summary>
    [ComVisible(false)]
    public class StepDataTransfer : System.Windows.Forms.UserControl, IStep, IDisposable, calravia.BtESUWizard.internationalization.LocalizedObj {
        private static readonly object padlock = new object();
        private static Timer myTimer = new Timer();   

        #region [[UI VAR]]
        [DllImport("user32")]
        private static extern int GetInputState();

        /// <summary>
        /// Step manager received by the constructor; it is stored here and kept for the control's
        /// lifetime.
        /// </summary>
        private calravia.BtESUWizard.service.StepManager sm;

        private Step _stepName = Step.DataTransfer;

        /// <summary>
        /// Operation scratch state shared by every method running on the worker thread. BuildParams
        /// rewrites p and paramArgs before each protocol call, and GetOperationResult fills
        /// opResult, resultCode and arg; the -1 casts only mean that no value has been written yet.
        /// A nested call, such as DoFullConfUpdate run from inside the firmware update, leaves
        /// these fields holding its own last values when it returns.
        /// </summary>
        private Protocol p = (Protocol)(-1);
        private OpResult opResult = (OpResult)(-1);
        private int resultCode = -1;
        private ProtocolHelper btESUProtocol;
        private string[] paramArgs;
        private object arg;
        /// <summary>
        /// Written per device by CheckSupportForExtraOperations inside UploadRxFileList; extra
        /// files are skipped for a device whose firmware release compares lower than BTESU2Ver.
        /// </summary>
        private bool _extraOperationsSupported = true;
        private bool _isFirst;
        #endregion

        #region [[UI INIT]]
        /// <summary>
        /// The protocol helper comes from the factory before the designer controls are built.
        /// Localize must run after InitializeComponent because it writes into the group box,
        /// buttons and labels. The theme is applied last, on top of the localized controls.
        /// </summary>
        public StepDataTransfer(StepManager sm) {
            this.sm = sm;
            btESUProtocol = BtESUProtocolFactory.GetInstance();

            InitializeComponent();
            Localize();

            // The theme is optional; without a ThemeParser the designer styling stays as built.
            if (GenericUtility.ThemeParser != null) {
                GenericUtility.ThemeParser.ApplyTheme(this);
            }
        }
        #endregion

        #region [[EVENTS]]
        private System.ComponentModel.IContainer components;
        private Janus.Windows.EditControls.UIGroupBox groupTransfer;
        private calravia.common.Grids.PropertyGrids.PrpProtocolOperations prpProtocolOperations;
        private Janus.Windows.EditControls.UIButton uiButtonExportGridRows;
        private System.Windows.Forms.Label labelComm;
        private System.Windows.Forms.Label labelOper;
        private SaveFileDialog saveFileDialog1;
        private Timer timer;
        private Janus.Windows.EditControls.UIButton btnCancOperation;
        private Panel panel1;
        private ProgressBar progressBar;
        private Timer timerUBoot;

        /// <summary>
        /// Subscribes to the singleton manager's status event so the export button follows the
        /// running state. Initialize always unsubscribes first, so showing the step again does not
        /// stack duplicate handlers.
        /// </summary>
        private void AssignEventHandlers() {
            parameters.WizardParametersManager.GetInstance().OperationStatusChanged += new parameters.OperationStatusChangeEventHandler(StepDataTransfer_OperationStatusChanged);
        }

        /// <summary>
        /// Removes both subscriptions. A delegate built from the same method and target removes the
        /// earlier one, and removing a handler that was never added leaves the event unchanged, so
        /// this can run any number of times.
        /// </summary>
        private void UnassignEventHandlers() {
            calravia.BtESUWizard.parameters.WizardParametersManager.GetInstance().OperationStatusChanged -= new calravia.BtESUWizard.parameters.OperationStatusChangeEventHandler(StepDataTransfer_OperationStatusChanged);
            if (btESUProtocol != null) {
                btESUProtocol.ReportProgress -= new ReportProgressHandler(btESUProtocol_ReportProgress);
            }
        }

        /// <summary>
        /// Collapses the status to a single busy flag: only RUNNING counts as busy, and every other
        /// status counts as idle.
        /// </summary>
        private void StepDataTransfer_OperationStatusChanged(OperationStatus status) {
            UpdateAbortButton(status == OperationStatus.RUNNING ? true : false);
        }

        private delegate void SafeUpdateUI(object arg);

        /// <summary>
        /// Can be raised from the worker thread. Off the UI thread it re-enters itself through a
        /// synchronous Invoke, so the raising thread waits for the UI change. It only hides or
        /// shows the export button; btnCancOperation is not touched.
        /// </summary>
        private void UpdateAbortButton(object arg) {
            if (InvokeRequired) {
                SafeUpdateUI d = new SafeUpdateUI(UpdateAbortButton);
                Invoke(d, new object[] { arg });
            } else {
                // While the step is hidden the status change is ignored. VisibleChanged hides the
                // button again on every show anyway.
                if (!Visible)
                    return;
                // arg must be a boxed bool, which StepDataTransfer_OperationStatusChanged always
                // passes; any other type makes this cast throw.
                bool isBusy = (bool)arg;
                uiButtonExportGridRows.Visible = !isBusy;
            }
        }
        #endregion

        #region [[UI OPERATIONS]]
        public Step GetStepName() {
            return _stepName;
        }

        /// <summary>
        /// Always true, so the Validate check in StartCommunication never stops a run.
        /// </summary>
        public bool Validate() {
            return true;
        }

        public bool IsFirst() {
            return _isFirst;
        }

        public bool SetFirst(bool isFirst) {
            return _isFirst = isFirst;
        }

        public bool IsLast() {
            return true;
        }

        /// <summary>
        /// Called by the wizard when the step is left; it detaches from the manager and from
        /// protocol progress.
        /// </summary>
        public void UnInit() {
            UnassignEventHandlers();
        }

        /// <summary>
        /// Rebuilds every text from the resource manager, including the two summary labels. An
        /// OperType or ConnType outside the listed cases leaves an empty string to be substituted
        /// into the label template. For example, USB with FirmwareUpdate fills labelComm with the
        /// "gen.usb" text and labelOper with the "gen.updFw" text.
        /// </summary>
        public void Localize() {
            this.groupTransfer.Text = GenericUtility.RM.GetString("steps.StepDataTransfer.caption");
            this.uiButtonExportGridRows.Text = GenericUtility.RM.GetString("steps.StepDataTransfer.export");
            this.btnCancOperation.Text = GenericUtility.RM.GetString("steps.StepDataTransfer.stop");

            string commType = "";
            string operType = "";

            switch (WizardParameter.OperType) {
                case OperationType.DeviceInfo:
                    operType = GenericUtility.RM.GetString("gen.getInfo");
                    break;
                case OperationType.FirmwareUpdate:
                    operType = GenericUtility.RM.GetString("gen.updFw");
                    break;
                case OperationType.UploadConf:
                    operType = GenericUtility.RM.GetString("gen.upload");
                    break;

                case OperationType.DownloadConfiguration:
                    operType = GenericUtility.RM.GetString("gen.downloadExtra");
                    break;
            }

            switch (WizardParameter.ConnType) {
                case SupportedProtocol.Serial:
                    commType = GenericUtility.RM.GetString("gen.serial");
                    break;
                case SupportedProtocol.USB:
                    commType = GenericUtility.RM.GetString("gen.usb");
                    break;
                case SupportedProtocol.Ethernet:
                    commType = GenericUtility.RM.GetString("gen.ethernet");
                    break;
                default:
                    break;
            }
            // The labels are also exported as header arguments by the export button, so they must
            // describe the current run.
            this.labelComm.Text = GenericUtility.RM.GetString("steps.StepDataTransfer.labelComm", new string[] { commType });
            this.labelOper.Text = GenericUtility.RM.GetString("steps.StepDataTransfer.labelOper", new string[] { operType });
        }
        #endregion

        #region [[COMMON OPERATION HANDLERS]]
        /// <summary>
        /// Turns a numeric protocol code into a localized message in two steps: ErrorCodeToStr
        /// yields a resource key, and RM looks that key up.
        /// </summary>
        private void DefaultEndOperation(OpResult operationResult, int resultCode) {
            DefaultEndOperation(operationResult, GenericUtility.RM.GetString(btESUProtocol.ErrorCodeToStr(resultCode)));
        }

        /// <summary>
        /// Picks the grid row type from the outcome. On abort the given message is ignored and a
        /// fixed text is shown. Any other OpResult value, including the -1 placeholder, adds no
        /// row, but the operation is still ended below.
        /// </summary>
        private void DefaultEndOperation(OpResult operationResult, string message) {
            if (operationResult == OpResult.RESULT_ABORT) {
                SafeUpdateList(PrpProtocolOperations.PrpGridMessageType.ErrorInterface, GenericUtility.RM.GetString("gen.msg.opAbortByUs"));
            } else if (operationResult == OpResult.RESULT_ERROR) {
                SafeUpdateList(PrpProtocolOperations.PrpGridMessageType.ErrorStandard, message);
            } else if (operationResult == OpResult.RESULT_OK) {
                SafeUpdateList(PrpProtocolOperations.PrpGridMessageType.OkInterface, message);
            }

            // Always reached, so every call ends the current operation: the running flag is
            // cleared and OperationCompleted is set from operationResult.
            EndOfOperation(operationResult);
        }

        /// <summary>
        /// Central check after a Begin call, writing into the shared result fields. OK with isLast
        /// false returns true without ending anything, so the caller can chain the next request. OK
        /// with isLast true ends the operation successfully and returns true. Any other result ends
        /// the operation with an error or abort row and returns false, so callers only need to
        /// return when they see false.
        /// </summary>
        private bool DefaultGetSynchResult(OperationType op, ProtocolHelper btESUProtocol, bool isLast) {
            btESUProtocol.GetOperationResult(out opResult, out resultCode, out arg);
            switch (opResult) {
                case OpResult.RESULT_OK:
                    if (isLast) {
                        DefaultEndOperation(opResult, resultCode);
                    }
                    break;
                default:
                    DefaultEndOperation(opResult, resultCode);
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Lets the user save the grid messages to a .log file. The dialog title reuses the
        /// localized button text, and the two summary labels go into the export as its header
        /// values.
        /// </summary>
        private void uiButtonExportGridRows_Click(object sender, EventArgs e) {
            saveFileDialog1.Title = this.uiButtonExportGridRows.Text;
            saveFileDialog1.FileName = "export.log";
            saveFileDialog1.Filter = GenericUtility.RM.GetString("logFiles", "(*.log)|*.log");
            saveFileDialog1.DefaultExt = "log";

            // ShowDialog with this control as owner keeps the dialog modal to the wizard.
            // Cancelling writes nothing.
            if (saveFileDialog1.ShowDialog(this) == DialogResult.OK) {
                GenericUtility.ExportPrpMessages(this.prpProtocolOperations, saveFileDialog1.FileName, new string[] { this.labelOper.Text, this.labelComm.Text });
            }
        }

        /// <summary>
        /// Every show starts a fresh run and every hide detaches progress reporting. The export
        /// button is hidden first and reappears only when the manager reports a status other than
        /// RUNNING.
        /// </summary>
        private void StepDataTransfer_VisibleChanged(object sender, EventArgs e) {
            this.uiButtonExportGridRows.Visible = false;
            if (Visible) {
                // Order matters here. Handlers are attached and the grid is cleared before
                // StartCommunication, so the first status change and the first progress report of
                // the new run are not lost.
                Initialize();
                SafeResetList();
                Localize();
                // Paired with the removal on hide. Two shows in a row without a hide would attach
                // this handler twice and duplicate progress rows.
                btESUProtocol.ReportProgress += new ReportProgressHandler(btESUProtocol_ReportProgress);
                StartCommunication();
            } else {
                btESUProtocol.ReportProgress -= new ReportProgressHandler(btESUProtocol_ReportProgress);
            }
        }
        #endregion

        #region [[WORKFLOW MANAGEMENT]]
        /// <summary>
        /// Re-subscribes cleanly: the removal before the addition keeps exactly one status handler
        /// attached however often the step is shown.
        /// </summary>
        public void Initialize() {
            UnassignEventHandlers();
            AssignEventHandlers();
        }

        /// <summary>
        /// Sends a device-info request without UI reporting and reads the answer itself. A failed
        /// read has already ended the operation through DefaultEndOperation and returns false.
        /// Otherwise it compares only the FirmwareReleaseVersion field with BTESU2Ver. FIRST_MINOR,
        /// meaning the device release is lower as the log text states, sets the out flag false; any
        /// other result sets it true. The return value only reports whether the device answered.
        /// </summary>
        private bool CheckSupportForExtraOperations(out bool operationsAreSupported) {
            operationsAreSupported = true;

            GenericUtility.MyLogger.Log("[CheckSupportForExtraOperations]");
            GenericUtility.MyLogger.Log("[CheckSupportForExtraOperations][debug] 1");
            // internalCall true only starts the request, so the result must be read right here
            // through DefaultGetSynchResult.
            StartGetDeviceInfo(true);
            GenericUtility.MyLogger.Log("[CheckSupportForExtraOperations][debug] 2");
            if (!DefaultGetSynchResult(WizardParameter.OperType, btESUProtocol, false)) {
                GenericUtility.MyLogger.Log("[CheckSupportForExtraOperations][debug] 2.1");
                return false;
            }
            GenericUtility.MyLogger.Log("[CheckSupportForExtraOperations][debug] 3");
            string firmwareVersion = btESUProtocol.GetDeviceInfo(ProtocolHelper.DeviceInfos.FirmwareReleaseVersion);
            GenericUtility.MyLogger.Log("[CheckSupportForExtraOperations][debug] 4");

            GenericUtility.MyLogger.Log("[CheckSupportForExtraOperations][debug] firmwareVersion: " + firmwareVersion);
            GenericUtility.MyLogger.Log("[CheckSupportForExtraOperations][debug] BTESU2Ver: " + WizardParameter.BTESU2Ver);

            GenericUtility.MyLogger.Log("[CheckSupportForExtraOperations][debug] CompareVersions ...");
            // Compares the single release field, not the dotted triple that the firmware update
            // builds.
            VersionsHelper.CheckResult checkRes = VersionsHelper.CompareVersions(firmwareVersion, WizardParameter.BTESU2Ver);
            GenericUtility.MyLogger.Log("[CheckSupportForExtraOperations][debug] CompareVersions ok - checkRes = " + checkRes);

            if (checkRes == VersionsHelper.CheckResult.FIRST_MINOR) {
                GenericUtility.MyLogger.Log("[CheckSupportForExtraOperations] firmwareVersion (0) < watershedVersion (1)", new string[] { firmwareVersion, WizardParameter.BTESU2Ver });
                operationsAreSupported = false;
            } else {
                GenericUtility.MyLogger.Log("[CheckSupportForExtraOperations] extraOperationsSupported OK");
                operationsAreSupported = true;
            }
            return true;
        }

        /// <summary>
        /// Runs on the UI thread: it sets the running flag and resets the bar, then hands all
        /// device work to a new thread. From that point every UI change must go through the Invoke
        /// wrappers.
        /// </summary>
        private void StartCommunication() {
            calravia.BtESUWizard.parameters.WizardParametersManager mw = calravia.BtESUWizard.parameters.WizardParametersManager.GetInstance();
            mw.SetRunning(true);
            SafeResetProgressBar();

            if (!Validate()) {
                return;
            }
            System.Threading.ThreadStart ts = new System.Threading.ThreadStart(() => {
                try {
                    // An OperType outside these four cases starts nothing, and the running flag
                    // set above stays true.
                    switch (WizardParameter.OperType) {
                        case OperationType.DownloadConfiguration:
                            StartFullConfigurationUpdate(false);
                            break;

                        case OperationType.UploadConf:
                            UploadRxFileList();
                            break;

                        case OperationType.FirmwareUpdate:
                            StartFirmwareUpdateLastFwVersion();
                            break;

                        case OperationType.DeviceInfo:
                            StartGetDeviceInfo(false);
                            break;
                    }
                } catch (Exception ex) {
                    MessageBox.Show("Internal error: " + ex.Message, "error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            });
            // The thread is not marked as a background thread, so by .NET's default it keeps the
            // process alive until the operation returns.
            new System.Threading.Thread(ts).Start();
        }

        /// <summary>
        /// For each device entry it first checks whether extra operations are supported; a device
        /// that does not answer is skipped, because that check already ended the operation with an
        /// error. Each received file is then handled in list order, and the first failure stops
        /// that device's list.
        /// </summary>
        private void UploadRxFileList() {
            foreach (MultiDeviceInfo info in WizardParameter.MultiDeviceFileList) {
                // The out argument overwrites the shared _extraOperationsSupported field, so each
                // device is judged on its own answer.
                if (!CheckSupportForExtraOperations(out _extraOperationsSupported))
                    continue;

                int successfulCount = 0;
                bool OK = false;
                // OK reflects only the last handled file, since skipped extras do not change it.
                // If a device's list is empty, or holds only skipped extras, OK stays false and no
                // success row is written for that device.
                foreach (BTFileInfo fInfo in info.FileListRx) {
                    if (fInfo.IsExtra) {
                        if (_extraOperationsSupported) {
                            ExtraFileRule.RxActionVal rxAction = ExtraFileRule.RxActionVal.getInfo;
                            // A rule matches when its Dir equals the file's numeric Dir, and with
                            // no matching rule the file only has its info read. int.Parse throws
                            // on a non-numeric Dir, and that exception reaches the catch in
                            // StartCommunication.
                            ExtraFileRule rule = info.XtrFilesRules.Find((ExtraFileRule r) => r.Dir == int.Parse(fInfo.ExtraXmlInfo.Dir) );
                            if (rule != null) {
                                rxAction = rule.RxAction;
                            }
                            switch (rxAction) {
                                case ExtraFileRule.RxActionVal.getInfo:
                                    OK = RequestExtraInfo(fInfo);
                                    break;
                                case ExtraFileRule.RxActionVal.getFile:
                                    OK = UplExtra(fInfo);
                                    break;
                            }
                            
                        } else {
                            GenericUtility.MyLogger.Log("[UploadRxFileList] extraOperationsSupported FALSE - skipping extra operations");
                            continue;
                        }
                    } else {
                        OK = UplCfg(fInfo);
                    }
                    // A failed transfer has already ended the operation inside RequestExtraInfo,
                    // UplExtra or UplCfg, so breaking is all that is left to do.
                    if (!OK)
                        break;

                    ++successfulCount;
                }

                // Success is reported once per device. With several devices EndOfOperation runs
                // several times, and the last call decides OperationCompleted.
                if (OK) {
                    DefaultEndOperation(OpResult.RESULT_OK, (int)ErrorCodes.NONE);
                }
            }
        }

        /// <summary>
        /// Common failure exit for the firmware update. The message box is marshalled
        /// synchronously, so the worker waits until the user closes it, then the grid row is added
        /// and the operation is ended with an error.
        /// </summary>
        private void FirmwareUpdateLastFwVersionError(string errMsg) {
            SafeMessageBox(GenericUtility.RM.GetString("steps.StepDataTransfer.startFullFwUpdate.unableToComplete", errMsg), GenericUtility.RM.GetString("gen.msg.error"), MessageBoxIcon.Hand);
            SafeUpdateList(PrpProtocolOperations.PrpGridMessageType.ErrorStandard, errMsg);
            EndOfOperation(OpResult.RESULT_ERROR);
        }

        /// <summary>
        /// Common success exit: the same localized text goes to the dialog and to the grid, then
        /// the operation ends with RESULT_OK.
        /// </summary>
        private void FirmwareUpdateLastFwVersionOK() {
            SafeMessageBox(GenericUtility.RM.GetString("steps.StepDataTransfer.startFullFwUpdate.completed"), GenericUtility.RM.GetString("gen.msg.info"), MessageBoxIcon.Asterisk);
            SafeUpdateList(PrpProtocolOperations.PrpGridMessageType.OkStandard, GenericUtility.RM.GetString("steps.StepDataTransfer.startFullFwUpdate.completed"));
            EndOfOperation(OpResult.RESULT_OK);
        }

        /// <summary>
        /// Two-phase firmware update. Phase 1 makes up to three attempts to bring the device into
        /// the mod or pre_ristro state, and chooses a recovery, firmware or configuration action
        /// from the status it reads each time. Phase 2 compares the resulting version with
        /// WatershedVer. A device below it gets the full chain: firmware update, reboot,
        /// recovery-type update, reboot, forced full configuration send and reboot. Otherwise a
        /// single firmware update is enough, unless phase 1 already sent the package. Every failure
        /// leaves through FirmwareUpdateLastFwVersionError and returns.
        /// </summary>
        private void StartFirmwareUpdateLastFwVersion() {
            calravia.BtESUWizard.parameters.WizardParametersManager.GetInstance().SetRunning(true);
            GenericUtility.MyLogger.Log("[StartFirmwareUpdateLastFwVersion] ---------- START ----------");

            bool fullUpdateRequired = false;

            // maxTentativi bounds the phase-1 attempts. maxTentativiGetDeviceInfo bounds each
            // status read, and GetDeviceInfo waits between its tries.
            int maxTentativi = 3;
            int maxTentativiGetDeviceInfo = 5;

            int count = 1;

            DialogResult dresult;

            // carica il file del sp e verifica che sia valido
            ServicePackInfo spInfo = null;

            // The service pack is checked before any device traffic; any ErrorCode other than NONE
            // aborts without contacting the device.
            spInfo = calravia.BtESUWizard.service.BtESUProtocolFactory.GetInstance().GetSPInfo(
                WizardParameter.FirmwareFilePath,
                WizardParameter.FirmwareFilePwd,
                WizardParameter.NoCheck);

            if (spInfo.ErrorCode != ErrorCodes.NONE) {
                FirmwareUpdateLastFwVersionError(GenericUtility.RM.GetString("servicePackVerError"));
                return;
            }
            GenericUtility.MyLogger.Log("[StartFirmwareUpdateLastFwVersion] service pack OK");

            // controlla lo stato del dispositivo
            // con l'equipment
            if (!GetDeviceInfo(maxTentativiGetDeviceInfo)) {
                FirmwareUpdateLastFwVersionError(GenericUtility.RM.GetString("steps.StepDataTransfer.startFullFwUpdate.unableToGetDeviceInfo"));
                return;
            }

            // Builds a dotted triple from three device fields, for example "1", "0" and "67" give
            // "1.0.67". It is compared with ManagedFirmwareVersion to decide whether the
            // extra_corrupted case needs a firmware update.
            string deviceFirmwareVersion = String.Format("{0}.{1}.{2}",
                btESUProtocol.GetDeviceInfo(ProtocolHelper.DeviceInfos.FirmwareReleaseVersion),
                btESUProtocol.GetDeviceInfo(ProtocolHelper.DeviceInfos.FirmwareMajor),
                btESUProtocol.GetDeviceInfo(ProtocolHelper.DeviceInfos.FirmwareMinor));

            GenericUtility.MyLogger.Log("[StartFirmwareUpdateLastFwVersion] versione firmware service pack ={0}", spInfo.FrwVersion);
            GenericUtility.MyLogger.Log("[StartFirmwareUpdateLastFwVersion] versione firmware dispositivo  ={0}", deviceFirmwareVersion);

            //se la funz CompareVersions riporta che la versione fw del selezionato (quella del
            //device) è uguale alla managed version allora non sono
            //necessarie operazioni particolari
            VersionsHelper.CheckResult currentVersionStatus = VersionsHelper.CompareVersions(deviceFirmwareVersion, WizardParameter.ManagedFirmwareVersion);
            // Set when phase 1 has already sent the firmware package, so phase 2 can stop early
            // when no full update is needed.
            bool spSent = false;

            // Holds the status seen on the first attempt; the placeholder mod is overwritten when
            // count is 1. It decides both the extra_corrupted path and whether phase 2 is skipped.
            ProtocolHelper.DeviceStatus firstDeviceStatus = ProtocolHelper.DeviceStatus.mod;
            bool operationEnded = false;
            count = 1;
            int deviceStatus;
            OpResult r;
            VersionsHelper.CheckResult requestUploadVerCheck;

            // le fasi di recovery e aggiornamento normali non possono essere fatte nello stesso momento
            // un dispositivo puo' avere lo standard normale o quello di recovery nella seconda fase tutto puo' 
            // succedere
            // la prima fase tenta di portare il dispositivo allo status MOD
            do {
                GenericUtility.MyLogger.Log("[StartFirmwareUpdateLastFwVersion] fase 1 - tentativo {0}/{1}", count, maxTentativi);

                // From the second attempt on, the status is read again because the previous
                // attempt's action and reboot wait may have changed it. The first attempt reuses
                // the read made before the loop.
                if (count > 1) {
                    if (!GetDeviceInfo(maxTentativiGetDeviceInfo)) {
                        FirmwareUpdateLastFwVersionError(GenericUtility.RM.GetString("steps.StepDataTransfer.startFullFwUpdate.unableToGetDeviceInfo"));
                        return;
                    }
                }

                // The status arrives as text; a non-numeric value throws and reaches the worker
                // thread's catch.
                deviceStatus = int.Parse(btESUProtocol.GetDeviceInfo(ProtocolHelper.DeviceInfos.FirmwareStatus));
                if (count == 1) {
                    firstDeviceStatus = (ProtocolHelper.DeviceStatus)deviceStatus;
                    GenericUtility.MyLogger.Log("[StartFirmwareUpdateLastFwVersion] fase 1 - firstDeviceStatus={0}",  firstDeviceStatus);
                }
                GenericUtility.MyLogger.Log("[StartFirmwareUpdateLastFwVersion] fase 1 - deviceStatus={0}", (ProtocolHelper.DeviceStatus)deviceStatus);

                // Either of these states is the goal of phase 1; reaching one ends the loop at the
                // while test.
                if (deviceStatus == (int)ProtocolHelper.DeviceStatus.mod || deviceStatus == (int)ProtocolHelper.DeviceStatus.pre_ristro) {
                    GenericUtility.MyLogger.Log("[StartFirmwareUpdateLastFwVersion] fase 1 - stato = '{0}', fine fase 1", (ProtocolHelper.DeviceStatus)deviceStatus);
                    operationEnded = true;
                } else {
                    GenericUtility.MyLogger.Log("[StartFirmwareUpdateLastFwVersion] fase 1 - stato = '{0}'", (ProtocolHelper.DeviceStatus)deviceStatus);
                    // richiede il telecontrollo manuale della procedura
                    if ((ProtocolHelper.DeviceStatus)deviceStatus != ProtocolHelper.DeviceStatus.recovery) {
                        // Every status except recovery needs the user's consent. Yes continues,
                        // and No aborts the whole update with an error.
                        dresult = SafeMessageBoxYesNo(GenericUtility.RM.GetString("steps.StepDataTransfer.startFullFwUpdate.uplWarning"), GenericUtility.RM.GetString("gen.msg.attention"), MessageBoxIcon.Exclamation);
                        switch (dresult) {
                            case DialogResult.Yes:
                                // do nothing
                                break;
                            case DialogResult.No:
                                FirmwareUpdateLastFwVersionError(GenericUtility.RM.GetString("steps.StepDataTransfer.startFullFwUpdate.operationAborted"));
                                return;
                        }
                    }

                    // Progress row naming the attempt, for example "2" of "3".
                    SafeUpdateList(PrpProtocolOperations.PrpGridMessageType.ExtraMessage, GenericUtility.RM.GetString("steps.StepDataTransfer.startFullFwUpdate.fwRestore", count.ToString(), maxTentativi.ToString()));

                    // Statuses other than the three cases below take no action here, but still
                    // wait for a reboot and use up an attempt.
                    switch ((ProtocolHelper.DeviceStatus)deviceStatus) {
                        case ProtocolHelper.DeviceStatus.recovery: {
                                // prova il primo recovery
                                GenericUtility.MyLogger.Log("[StartFirmwareUpdateLastFwVersion] fase 1 - DeviceStatus.recovery - START");
                                // The arg false puts "0" in the last parameter slot. The result is
                                // not read here; spSent is set regardless, and the next attempt's
                                // status read shows whether the update took.
                                paramArgs = BuildParams(ProtocolHelper.ProtocolOperation.FIRMWARE_UPDATE, out p, false);
                                btESUProtocol.BeginFirmwareUpdate(p, ref paramArgs);
                                spSent = true;
                                GenericUtility.MyLogger.Log("[StartFirmwareUpdateLastFwVersion] fase 1 - DeviceStatus.recovery - END");
                            }
                            break;

                        case ProtocolHelper.DeviceStatus.recovery_corrupted: {
                                // esegue il recovery_uboot da manuale
                                GenericUtility.MyLogger.Log("[StartFirmwareUpdateLastFwVersion] fase 1 - DeviceStatus.recovery_corrupted - START");

                                // Recovery-type update for a corrupted recovery image; as above,
                                // the outcome is judged only by the next status read.
                                paramArgs = BuildParams(ProtocolHelper.ProtocolOperation.FIRMWARE_UPDATE_RECOVERY, out p, false);
                                btESUProtocol.BeginFirmwareUpdateRecovery(p, ref paramArgs);

                                GenericUtility.MyLogger.Log("[StartFirmwareUpdateLastFwVersion] fase 1 - DeviceStatus.recovery_corrupted - END");
                            }
                            break;

                        case ProtocolHelper.DeviceStatus.extra_corrupted: {
                                GenericUtility.MyLogger.Log("[StartFirmwareUpdateLastFwVersion] fase 1 - DeviceStatus.extra_corrupted - START");
                                // prima di iniziare controlla se  il device è in recocery, in questo caso eseguo l'upload + recovery + reboot
                                if (firstDeviceStatus == ProtocolHelper.DeviceStatus.recovery) {
                                    // This path applies only when the device was in recovery at
                                    // the first attempt. A failed recovery update is retried:
                                    // continue in a do-while jumps straight to the while test,
                                    // skipping the later count++ and the general reboot wait, so
                                    // the attempt is counted once.
                                    GenericUtility.MyLogger.Log("[StartFirmwareUpdateLastFwVersion] fase 1 - DeviceStatus.extra_corrupted con firstDeviceStatus recovery= -> START FirmwareUpdateRecovery");

                                    paramArgs = BuildParams(ProtocolHelper.ProtocolOperation.FIRMWARE_UPDATE_RECOVERY, out p, false);
                                    btESUProtocol.BeginFirmwareUpdateRecovery(p, ref paramArgs);
                                    // Result read into the shared fields right after the Begin
                                    // call.
                                    btESUProtocol.GetOperationResult(out opResult, out resultCode, out arg);

                                    if (opResult != OpResult.RESULT_OK) {
                                        GenericUtility.MyLogger.Log("[StartFirmwareUpdateLastFwVersion] fase 1 - DeviceStatus.extra_corrupted con firstDeviceStatus recovery= -> FirmwareUpdateRecovery KO!");
                                        count++;  // incrementa il contatore, riprova
                                        continue;
                                    }

                                    GenericUtility.MyLogger.Log("[StartFirmwareUpdateLastFwVersion] fase 1 - DeviceStatus.extra_corrupted con firstDeviceStatus recovery= -> END FirmwareUpdateRecovery");
                                    // aspetta il reboot del dispositivo
                                    r = WaitForReboot();
                                    // A device that does not come back after the recovery update
                                    // aborts the whole update instead of retrying.
                                    if (r != OpResult.RESULT_OK) {
                                        FirmwareUpdateLastFwVersionError(GenericUtility.RM.GetString("steps.StepDataTransfer.startFullFwUpdate.unableToReboot"));
                                        return;
                                    }
                                    GenericUtility.MyLogger.Log("[StartFirmwareUpdateLastFwVersion] fase 1 - DeviceStatus.extra_corrupted con firstDeviceStatus recovery= -> Reboot OK");
                                } else {  // recovery normale
                                    // la versione del dispositivo è minore della managed e la versione del service pack è come quella managed
                                    if (currentVersionStatus != VersionsHelper.CheckResult.EQUAL) {
                                        // A firmware update is sent only when the device version
                                        // differs from the managed one.
                                        // FillParamsForFirmwareUpdate then sets the force slot to
                                        // "1". A failure retries the attempt the same way as the
                                        // recovery path above.
                                        GenericUtility.MyLogger.Log("[StartFirmwareUpdateLastFwVersion] fase 1 - DeviceStatus.extra_corrupted - versione fw Device != da versione fw ServicePack -> START FirmwareUpdate");
                                        paramArgs = BuildParams(ProtocolHelper.ProtocolOperation.FIRMWARE_UPDATE, out p, false);
                                        FillParamsForFirmwareUpdate(ref paramArgs, true);
                                        btESUProtocol.BeginFirmwareUpdate(p, ref paramArgs);
                                        btESUProtocol.GetOperationResult(out opResult, out resultCode, out arg);

                                        if (opResult != OpResult.RESULT_OK) {
                                            GenericUtility.MyLogger.Log("[StartFirmwareUpdateLastFwVersion] fase 1 - DeviceStatus.extra_corrupted - versione fw Device != da versione fw ServicePack -> FirmwareUpdate KO -> opResult: {0}, resultCode: {1}", opResult, resultCode);

                                            count++;  // incrementa il contatore, riprova
                                            continue;
                                        }
                                        GenericUtility.MyLogger.Log("[StartFirmwareUpdateLastFwVersion] fase 1 - DeviceStatus.extra_corrupted - versione fw Device != da versione fw ServicePack -> END FirmwareUpdate");
                                        // Marked only after a successful result, unlike the
                                        // recovery case.
                                        spSent = true;
                                        r = WaitForReboot();
                                        if (r != OpResult.RESULT_OK) {
                                            FirmwareUpdateLastFwVersionError(GenericUtility.RM.GetString("steps.StepDataTransfer.startFullFwUpdate.unableToReboot"));
                                            return;
                                        }

                                    }
                                }

                                // prova il metodo del full conf update per vedere se si resetta il device
                                GenericUtility.MyLogger.Log("[StartFirmwareUpdateLastFwVersion] fase 1 - DeviceStatus.extra_corrupted -  StartFullConfigurationUpdate START");
                                // Every extra_corrupted path ends with a configuration send that
                                // does not force the extras. DoFullConfUpdate may itself end the
                                // operation and overwrite the shared result fields; phase 1 still
                                // carries on with the reboot wait and the next status read.
                                StartFullConfigurationUpdate(false);
                                GenericUtility.MyLogger.Log("[StartFirmwareUpdateLastFwVersion] fase 1 - DeviceStatus.extra_corrupted -  StartFullConfigurationUpdate END");
                            }
                            break;

                    }

                    // aspetta il riavvio
                    GenericUtility.MyLogger.Log("[StartFirmwareUpdateLastFwVersion] fase 1 - WaitForReboot START");
                    // The result is ignored here; the next attempt's status read decides whether
                    // the action worked.
                    WaitForReboot();
                    GenericUtility.MyLogger.Log("[StartFirmwareUpdateLastFwVersion] fase 1 - WaitForReboot END");
                }
                // Example: if attempt 3 still sees a wrong status, count becomes 4, the loop exits
                // and the unableToRecoverDevice error follows.
                count++;
            } while (!operationEnded && count <= maxTentativi);

            // operationEnded is the only success exit of the loop, so a false value here always
            // means the attempts ran out.
            if (!operationEnded && count > maxTentativi) {
                FirmwareUpdateLastFwVersionError(GenericUtility.RM.GetString("steps.StepDataTransfer.startFullFwUpdate.unableToRecoverDevice"));
                return;
            }

            // A device that started in recovery and now reads as mod or pre_ristro is finished;
            // phase 2 is skipped.
            if (firstDeviceStatus == ProtocolHelper.DeviceStatus.recovery) {
                // caso in cui il device era nello stato di recovery e lo abbiamo portato allo stato normale
                GenericUtility.MyLogger.Log("[StartFirmwareUpdateLastFwVersion] fase 1 - END - device inizialmente in recovery portato allo stato normale- OK");
                FirmwareUpdateLastFwVersionOK();
                return;
            }

            // procedura di AGG TOTALE + PARZIALE
            GenericUtility.MyLogger.Log("[StartFirmwareUpdateLastFwVersion] fase 2 - START");

            // No new request is made; the fields come from the last device-info read of phase 1.
            deviceFirmwareVersion = String.Format("{0}.{1}.{2}",
                btESUProtocol.GetDeviceInfo(ProtocolHelper.DeviceInfos.FirmwareReleaseVersion),
                btESUProtocol.GetDeviceInfo(ProtocolHelper.DeviceInfos.FirmwareMajor),
                btESUProtocol.GetDeviceInfo(ProtocolHelper.DeviceInfos.FirmwareMinor));

            GenericUtility.MyLogger.Log("[StartFirmwareUpdateLastFwVersion] fase 2 - versione fw = {0}", deviceFirmwareVersion);

            // Compared at MINOR precision. Only a device below WatershedVer (FIRST_MINOR) needs
            // the full update chain; equal or higher does not.
            VersionsHelper.CheckResult currentVersionStatus2 = VersionsHelper.CompareVersions(deviceFirmwareVersion, WizardParameter.WatershedVer, VersionsHelper.PrecisionRequired.MINOR);
            GenericUtility.MyLogger.Log("[StartFirmwareUpdateLastFwVersion] fase 2 - currentVersionStatus = {0}", currentVersionStatus2);

            if (currentVersionStatus2 != VersionsHelper.CheckResult.FIRST_MINOR) {
                fullUpdateRequired = false;
                GenericUtility.MyLogger.Log("[StartFirmwareUpdateLastFwVersion] fase 2 - NON RICHIESTO AGGIORNAMENTO TOTALE");
            } else {
                GenericUtility.MyLogger.Log("[StartFirmwareUpdateLastFwVersion] fase 2 - RICHIESTO AGGIORNAMENTO TOTALE");
                fullUpdateRequired = true;
            }

            // When no full update is needed and phase 1 already sent the package, nothing else has
            // to be sent.
            if (!fullUpdateRequired) {
                if (spSent) {
                    GenericUtility.MyLogger.Log("[StartFirmwareUpdateLastFwVersion] fase 2 - agg totale non richiesto e SP già inviata al passo 1 - FINE OK");
                    FirmwareUpdateLastFwVersionOK();
                    return;
                }
            }
            // A device below RequestUploadVersion needs the user's consent again before the
            // package is sent. This can be a second prompt if phase 1 already asked.
            requestUploadVerCheck = calravia.common.utils.VersionsHelper.CompareVersions(deviceFirmwareVersion, WizardParameter.RequestUploadVersion, VersionsHelper.PrecisionRequired.MINOR);
            if (requestUploadVerCheck == VersionsHelper.CheckResult.FIRST_MINOR) {
                dresult = SafeMessageBoxYesNo(GenericUtility.RM.GetString("steps.StepDataTransfer.startFullFwUpdate.uplWarning"), GenericUtility.RM.GetString("gen.msg.attention"), MessageBoxIcon.Exclamation);
                switch (dresult) {
                    case DialogResult.Yes:
                        // do nothing
                        break;
                    case DialogResult.No:
                        FirmwareUpdateLastFwVersionError(GenericUtility.RM.GetString("steps.StepDataTransfer.startFullFwUpdate.operationAborted"));
                        return;
                }
            }

            GenericUtility.MyLogger.Log("[StartFirmwareUpdateLastFwVersion] fase 2 - firmwareUpdateFull - START");
            // 1a. Aggiornamento Totale: PAC + firmware + boot loader
            SafeUpdateList(PrpProtocolOperations.PrpGridMessageType.ExtraMessage, GenericUtility.RM.GetString("steps.StepDataTransfer.startFullFwUpdate.1"));
            // Step 1 of phase 2: the firmware package with arg false. A failed result is shown
            // through the localized text of its code.
            paramArgs = BuildParams(ProtocolHelper.ProtocolOperation.FIRMWARE_UPDATE, out p, false);
            btESUProtocol.BeginFirmwareUpdate(p, ref paramArgs);

            GenericUtility.MyLogger.Log("[StartFirmwareUpdateLastFwVersion] fase 2 - firmwareUpdateFull - END");
            btESUProtocol.GetOperationResult(out opResult, out resultCode, out arg);

            GenericUtility.MyLogger.Log("[StartFirmwareUpdateLastFwVersion] fase 2 - firmwareUpdateFull -> opResult: {0}, resultCode: {1}", opResult, resultCode);

            if (opResult != OpResult.RESULT_OK) {
                FirmwareUpdateLastFwVersionError(GenericUtility.RM.GetString(btESUProtocol.ErrorCodeToStr(resultCode)));
                return;
            }
            // For a device at or above the watershed, this single update completes the procedure.
            if (!fullUpdateRequired) {
                GenericUtility.MyLogger.Log("[StartFirmwareUpdateLastFwVersion] fase 2 - NOT fullUpdateRequired - FINE OK");
                FirmwareUpdateLastFwVersionOK();
                return;
            }

            // The full chain must reboot between steps; a device that does not answer after reboot
            // aborts the update.
            opResult = WaitForReboot();
            if (opResult != OpResult.RESULT_OK) {
                FirmwareUpdateLastFwVersionError(GenericUtility.RM.GetString("steps.StepDataTransfer.startFullFwUpdate.unableToReboot"));
                return;
            }

            // 2. Aggiornamento Parziale: Applicazione + Conf. Sistema: Conf. Audio, Conf B.Utils, Thresholds e Backlights
            GenericUtility.MyLogger.Log("[StartFirmwareUpdateLastFwVersion] fase 2 - FirmwareUpdateRecovery - START");
            SafeUpdateList(PrpProtocolOperations.PrpGridMessageType.ExtraMessage, GenericUtility.RM.GetString("steps.StepDataTransfer.startFullFwUpdate.2"));

            // BuildParams gives FIRMWARE_UPDATE and FIRMWARE_UPDATE_RECOVERY the same layout, so
            // this array also serves the recovery-type call below.
            paramArgs = BuildParams(ProtocolHelper.ProtocolOperation.FIRMWARE_UPDATE, out p, false);
            btESUProtocol.BeginFirmwareUpdateRecovery(p, ref paramArgs);

            GenericUtility.MyLogger.Log("[StartFirmwareUpdateLastFwVersion] fase 2 - FirmwareUpdateRecovery - END");
            btESUProtocol.GetOperationResult(out opResult, out resultCode, out arg);
            if (opResult != OpResult.RESULT_OK) {
                FirmwareUpdateLastFwVersionError(GenericUtility.RM.GetString(btESUProtocol.ErrorCodeToStr(resultCode)));
                return;
            }


            // attende il riavvio
            opResult = WaitForReboot();
            if (opResult != OpResult.RESULT_OK) {
                FirmwareUpdateLastFwVersionError(GenericUtility.RM.GetString("steps.StepDataTransfer.startFullFwUpdate.unableToReboot"));
                return;
            }

            // 3. Invio delle Confgurazioni del filesystem
            GenericUtility.MyLogger.Log("[StartFirmwareUpdateLastFwVersion] fase 2 - StartFullConfigurationUpdate - START");
            SafeUpdateList(PrpProtocolOperations.PrpGridMessageType.ExtraMessage, GenericUtility.RM.GetString("steps.StepDataTransfer.startFullFwUpdate.3"));
            // true makes every extra rule force its file, so all extras are sent. The
            // configuration send inside may already end the operation before the final reboot
            // wait.
            StartFullConfigurationUpdate(true);
            GenericUtility.MyLogger.Log("[StartFirmwareUpdateLastFwVersion] fase 2 - StartFullConfigurationUpdate - END");

            // Even after a successful reboot the final OK call runs EndOfOperation again, and this
            // last call sets OperationCompleted.
            opResult = WaitForReboot();
            if (opResult != OpResult.RESULT_OK) {
                FirmwareUpdateLastFwVersionError(GenericUtility.RM.GetString("steps.StepDataTransfer.startFullFwUpdate.unableToReboot"));
                return;
            }
            FirmwareUpdateLastFwVersionOK();
            GenericUtility.MyLogger.Log("[StartFirmwareUpdateLastFwVersion] fase 2 - FINE OK");
        }

        /// <summary>
        /// Builds the parameters once and tries up to maxRetry requests. Each failed try goes
        /// through DefaultGetSynchResult, which adds an error row, clears the running flag and
        /// marks the operation failed. The flag is then set again, and WaitEndOperation(15000)
        /// waits before the next try. Example with 5: five failures leave tentativo at 6 and return
        /// false, after five error rows.
        /// </summary>
        private bool GetDeviceInfo(int maxRetry) {
            int tentativo = 1;
            bool infoRead = false;

            paramArgs = BuildParams(ProtocolHelper.ProtocolOperation.DEVICE_INFO, out p);
            do {
                WizardParametersManager.GetInstance().SetRunning(true);

                btESUProtocol.BeginRequestDeviceInfo(p, ref paramArgs);

                if (!DefaultGetSynchResult(WizardParameter.OperType, btESUProtocol, false)) {
                    WizardParametersManager.GetInstance().SetRunning(true);
                    btESUProtocol.WaitEndOperation(15000);
                    tentativo++;
                } else {
                    infoRead = true;
                }
            } while (!infoRead && tentativo <= maxRetry);

            // After the loop this is the same as !infoRead, because the loop only stops early on
            // success.
            if (!infoRead && tentativo > maxRetry) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// First waits WizardParameter.RebootMinDelay through WaitOperation, then polls device info
        /// up to five times, waiting RetryDelayOnReboot after each failed poll. It reads results
        /// directly instead of through DefaultGetSynchResult, so failed polls neither end the
        /// operation nor add error rows. Example: polls 1 and 2 fail and poll 3 succeeds, returning
        /// RESULT_OK; five failures return the last failed result.
        /// </summary>
        private OpResult WaitForReboot() {
            GenericUtility.MyLogger.Log("[WaitForReboot] start");

            WaitOperation(GenericUtility.RM.GetString("steps.StepDataTransfer.startFullFwUpdate.waitMessage"), WizardParameter.RebootMinDelay, false);

            // Placeholder so the loop test has a value; it is overwritten on the first poll.
            OpResult r = (OpResult)(-1);

            paramArgs = BuildParams(ProtocolHelper.ProtocolOperation.DEVICE_INFO, out p);
            int retryCount = 1;
            int retryMax = 5;
            do {
                btESUProtocol.BeginRequestDeviceInfo(p, ref paramArgs);
                btESUProtocol.GetOperationResult(out r, out resultCode, out arg);

                GenericUtility.MyLogger.Log("[WaitForReboot] op result = {0}", r);

                if (r != OpResult.RESULT_OK) {
                    // The message names the retry count, for example "1" of "5". The wait runs
                    // before the next poll.
                    WaitOperation(GenericUtility.RM.GetString("steps.StepDataTransfer.startFullFwUpdate.retryOnReboot", retryCount.ToString(), retryMax.ToString()), WizardParameter.RetryDelayOnReboot, false);
                    retryCount++;
                }
            } while (r != OpResult.RESULT_OK && retryCount <= retryMax);

            GenericUtility.MyLogger.Log("[WaitForReboot] end");

            return r;
        }

        /// <summary>
        /// Shows a marquee and a grid message, then blocks the worker in WaitEndOperation for the
        /// given time. Both callers pass false, so the running flag stays true afterwards and the
        /// UI remains locked for the next step.
        /// </summary>
        private void WaitOperation(string msg, int time, bool unLockUIAtEnd) {
            calravia.BtESUWizard.parameters.WizardParametersManager.GetInstance().SetRunning(true);

            SafeChangeProgressBarStyle(ProgressBarStyle.Marquee);
            SafeUpdateList(PrpProtocolOperations.PrpGridMessageType.ExtraMessage, msg);

            btESUProtocol.WaitEndOperation(time, false);

            calravia.BtESUWizard.parameters.WizardParametersManager.GetInstance().SetRunning(!unLockUIAtEnd);
        }
        #endregion

        #region [[LOW LEVEL OPERATION HANDLERS]]
        /// <summary>
        /// For each device, only the first non-extra file in its send list goes out through DwnCfg;
        /// devices without one are skipped. Each DwnCfg call ends the operation, so the last device
        /// decides OperationCompleted.
        /// </summary>
        private void StartDownloadConfOnly() {
            foreach (MultiDeviceInfo info in WizardParameter.MultiDeviceFileList) {
                List<BTFileInfo> fileList = info.FileListTx;
                // ricerca il file di configruaizone
                BTFileInfo confFileInfo = fileList.Find((f) => (!f.IsExtra));

                if (confFileInfo != null) {
                    DwnCfg(confFileInfo);
                }
            }
        }

        /// <summary>
        /// Sends one configuration archive with the device clock string. The result always ends the
        /// operation, on success or failure, so nothing can be chained after this call.
        /// </summary>
        private void DwnCfg(BTFileInfo confFileInfo) {
            if (confFileInfo == null)
                return;

            calravia.BtESUWizard.parameters.WizardParametersManager.GetInstance().SetRunning(true);
            // SEND_ZIP leaves blank slots that FillParamsForDownloadConf fills with folder, name,
            // password and time.
            paramArgs = BuildParams(ProtocolHelper.ProtocolOperation.SEND_ZIP, out p);

            FillParamsForDownloadConf(ref paramArgs,
                confFileInfo.Folder,
                confFileInfo.Name,
                confFileInfo.Pwd,
                GetDateTimeCommand());

            btESUProtocol.BeginDownloadConfig(p, ref paramArgs);
            btESUProtocol.GetOperationResult(out opResult, out resultCode, out arg);

            EndDownloadConfig(opResult, resultCode);
        }

        /// <summary>
        /// Builds the device clock string as hour*minute*second*TimeZone*weekday*day*month*year,
        /// each number zero-padded. GetHashCode on the DayOfWeek enum yields its numeric value,
        /// Sunday 0 to Saturday 6. Example: 14:07:09 on a Wednesday with TimeZone "1" starts
        /// "14*07*09*1*03*", followed by the two-digit day, the two-digit month and the four-digit
        /// year.
        /// </summary>
        private string GetDateTimeCommand() {
            DateTime dt = WizardParameter.DeviceDateTime;

            return String.Format("{0:00}", dt.Hour) + "*"
                + String.Format("{0:00}", dt.Minute) + "*"
                + String.Format("{0:00}", dt.Second) + "*"
                + WizardParameter.TimeZone + "*"
                + String.Format("{0:00}", dt.DayOfWeek.GetHashCode()) + "*"
                    + String.Format("{0:00}", dt.Day) + "*"
                    + String.Format("{0:00}", dt.Month) + "*"
                    + String.Format("{0:0000}", dt.Year);
        }

        /// <summary>
        /// Handles each device entry in turn. With forceSendAllExtraFiles every extra rule is first
        /// forced to send, before DoFullConfUpdate decides what goes out.
        /// </summary>
        private void StartFullConfigurationUpdate(bool forceSendAllExtraFiles) {
            foreach (MultiDeviceInfo info in WizardParameter.MultiDeviceFileList) {
                if (forceSendAllExtraFiles) {
                    foreach (ExtraFileRule rule in info.XtrFilesRules) {
                        rule.ForceSend();
                    }
                }
                DoFullConfUpdate(info.FileListTx, info.XtrFilesRules);
            }
        }

        /// <summary>
        /// Sends the extras and configuration a device needs. It first reads device info and, when
        /// version checks are on, refuses a non-recovery device whose release differs from
        /// ManagedFirmwareVersion. It then collects extra dirs that the rules mark to send or that
        /// the device reports as incompatible, together with their dependencies. It decides whether
        /// the configuration must follow, sends the extras in that order and the configuration
        /// last. Ending the operation is left to the last transfer; when nothing is sent, a notice
        /// is shown and the operation ends as OK.
        /// </summary>
        private void DoFullConfUpdate(List<BTFileInfo> fList, List<ExtraFileRule> rList) {
            calravia.BtESUWizard.parameters.WizardParametersManager.GetInstance().SetRunning(true);
            List<int> xtraFilesToSend = new List<int>();

            bool confToSend = false;
            string[] dwnXtraParams = null;
            Protocol libProt = (Protocol)(-1);
            ExtraFilesRules xtraRules = new ExtraFilesRules();
            xtraRules.SetList(rList);
            int extraToSendCount = 0;

            // prima di tutto controlla la versione del firmware in caso di FirmwareUpdate
            StartGetDeviceInfo(true);
            // A failed info read has already ended the operation, so returning is enough.
            if (!DefaultGetSynchResult(WizardParameter.OperType, btESUProtocol, false)) {
                return;
            }
            int deviceState = int.Parse(btESUProtocol.GetDeviceInfo(ProtocolHelper.DeviceInfos.FirmwareStatus));
            // Devices in recovery skip the version gate, since their reported release may not
            // describe the running firmware.
            if (deviceState != (int)ProtocolHelper.DeviceStatus.recovery) {
                string firmwareVersion = btESUProtocol.GetDeviceInfo(ProtocolHelper.DeviceInfos.FirmwareReleaseVersion);
                // NoCheck equal to 0 turns the gate on. Any CompareVersions result other than
                // EQUAL stops the send, shows a dialog and ends with an error.
                if (WizardParameter.NoCheck == 0) {
                    calravia.common.utils.VersionsHelper.CheckResult checkRes = calravia.common.utils.VersionsHelper.CompareVersions(firmwareVersion, WizardParameter.ManagedFirmwareVersion);
                    if (checkRes != VersionsHelper.CheckResult.EQUAL) {
                        SafeMessageBox(GenericUtility.RM.GetString("steps.StepDataTransfer.deviceNotCompatibleDwnCfg"), GenericUtility.RM.GetString("gen.msg.error"), MessageBoxIcon.Hand);
                        SafeUpdateList(PrpProtocolOperations.PrpGridMessageType.ErrorStandard, GenericUtility.RM.GetString("gen.msg.error"));
                        EndOfOperation(OpResult.RESULT_ERROR);
                        return;
                    }
                }
            }

            // A '#'-separated list of dir numbers the device considers incompatible; "2#5" becomes
            // ["2", "5"], and null leaves the list empty. Entries are matched as text against
            // ExtraXmlInfo.Dir.
            string incompatibleExistingExtrasIds = btESUProtocol.GetDeviceInfo(ProtocolHelper.DeviceInfos.ExtraIncompatibleDir);
            List<string> incompatibleExistingExtrasList = new List<string>();
            if (incompatibleExistingExtrasIds != null) {
                incompatibleExistingExtrasList = new List<string>(incompatibleExistingExtrasIds.Split(new char[] { '#' }));
            }

            BTFileInfo confFileInfo = null;
            int dir;
            foreach (BTFileInfo fInfo in fList) {
                if (fInfo.IsExtra) {
                    // The XML info of an extra is created on first use, with a grid note and a
                    // marquee while it is built.
                    if (fInfo.ExtraXmlInfo == null) {
                        SafeUpdateList(PrpProtocolOperations.PrpGridMessageType.OkInterface, GenericUtility.RM.GetString("checkingExtraFile"));
                        SafeChangeProgressBarStyle(ProgressBarStyle.Marquee);
                        fInfo.CreateExtraXMLFileInfo();
                    }

                    dir = int.Parse(fInfo.ExtraXmlInfo.Dir);
                    // Each dir is listed once, in the order first met. Dependencies are appended
                    // after the dir that needs them, so with rules sending 3 and 3 depending on 7
                    // the send order is [3, 7].
                    if (xtraRules.IsExtraToSend(dir) || incompatibleExistingExtrasList.Contains(fInfo.ExtraXmlInfo.Dir)) {
                        if (!xtraFilesToSend.Contains(dir)) {
                            xtraFilesToSend.Add(dir);
                        }
                        //se il file extra in questi cicli deve essere inviato devo gestire le eventuali dipendenze
                        List<int> depDirs = xtraRules.GetDependecies(dir);
                        if (depDirs != null) {
                            foreach (int d in depDirs) {
                                if (!xtraFilesToSend.Contains(d)) {
                                    xtraFilesToSend.Add(d);
                                }
                            }
                        }
                    }
                }
            }
            // Counted before any send, so the last-extra test below knows the full total.
            extraToSendCount = xtraFilesToSend.Count;

            // Only dirs whose own rule says to send and that depend on the configuration pull the
            // configuration in. Dirs added only through incompatibility or dependency do not.
            foreach (int d in xtraFilesToSend) {
                if (xtraRules.IsExtraToSend(d) && xtraRules.IsExtraConfDependent(d)) {
                    confToSend = true;
                    break;
                }
            }

            if (!confToSend) {
                if (xtraRules.IsConfToSend()) {
                    confToSend = true;
                }
            }

            int downloadOpCount = 0;
            foreach (int int_dir in xtraFilesToSend) {
                BTFileInfo xtraFileInfo = fList.Find((BTFileInfo f) => { return f.IsExtra && f.ExtraXmlInfo.Dir == int_dir.ToString(); });
                dwnXtraParams = BuildParams(ProtocolHelper.ProtocolOperation.SEND_EXTRA, out libProt);
                bool Xreboot = false;

                // The reboot request goes only with the last extra, and only when no configuration
                // follows. Example with 3 extras and no configuration: downloadOpCount 0, 1 and 2
                // give false, false and true. When a configuration follows, all are false and the
                // configuration send ends the chain.
                if (!confToSend) {
                    Xreboot = (downloadOpCount == extraToSendCount - 1) ? true : false;
                }

                // Whether the device must check the extra's ID depends on the rules and on the
                // incompatible list read above.
                bool checkID = xtraRules.RequiresIDCheck(int_dir, incompatibleExistingExtrasList);
                FillParamsForDownloadExtra(ref dwnXtraParams,
                       xtraFileInfo.Folder,
                       xtraFileInfo.Name,
                       xtraFileInfo.Pwd,
                       Xreboot,
                       checkID);

                GenericUtility.MyLogger.Log("[DoFullConfUpdate] sending extra file (Dir={0})...", int_dir);
                btESUProtocol.BeginDownloadExtra(libProt, ref dwnXtraParams);
                GenericUtility.MyLogger.Log("[DoFullConfUpdate] ... ok");
                // Passing Xreboot as isLast lets the final extra's success end the operation. A
                // failure ends it and returns, skipping the remaining extras and the
                // configuration.
                if (!DefaultGetSynchResult(WizardParameter.OperType, btESUProtocol, Xreboot)) {
                    return;
                }
                downloadOpCount++;
            }

            // The first non-extra file is the configuration. DwnCfg ends the operation whatever
            // its result.
            if (confToSend) {
                confFileInfo = fList.Find((BTFileInfo f) => (!f.IsExtra));
                if (confFileInfo != null) {
                    GenericUtility.MyLogger.Log("[DoFullConfUpdate] sending configuration file ...");
                    DwnCfg(confFileInfo);
                    GenericUtility.MyLogger.Log("[DoFullConfUpdate] ... ok");
                }
            }

            // With nothing to send the run still counts as successful, after an attention dialog.
            if (!confToSend && extraToSendCount == 0) {
                SafeMessageBox(GenericUtility.RM.GetString("steps.StepDataTransfer.noFileSent"), GenericUtility.RM.GetString("gen.msg.attention"), MessageBoxIcon.Exclamation);
                EndOfOperation(OpResult.RESULT_OK);
            }
        }

        /// <summary>
        /// Receives one extra file identified by its Dir and Ver. On success the protocol's
        /// LastUploadedFileInfo replaces fInfo's XML info, name, folder and password, so later
        /// steps use the received copy. A null LastUploadedFileInfo leaves fInfo as it was, and the
        /// call still returns true.
        /// </summary>
        private bool UplExtra(BTFileInfo fInfo) {
            calravia.BtESUWizard.parameters.WizardParametersManager.GetInstance().SetRunning(true);
            paramArgs = BuildParams(ProtocolHelper.ProtocolOperation.RECEIVE_EXTRA, out p);

            FillParamsForUploadExtra(ref paramArgs,
                fInfo.ExtraXmlInfo.Dir,
                fInfo.ExtraXmlInfo.Ver);

            btESUProtocol.BeginUploadExtra(p, ref paramArgs);

            if (!DefaultGetSynchResult(WizardParameter.OperType, btESUProtocol, false)) {
                return false;
            }

            if (btESUProtocol.LastUploadedFileInfo != null) {
                fInfo.ExtraXmlInfo = btESUProtocol.LastUploadedFileInfo.ExtraXmlInfo;
                fInfo.Name = btESUProtocol.LastUploadedFileInfo.Name;
                fInfo.Folder = btESUProtocol.LastUploadedFileInfo.Folder;
                fInfo.Pwd = btESUProtocol.LastUploadedFileInfo.Pwd;
            }

            return true;
        }

        /// <summary>
        /// With internalCall true only the request starts, and the caller must read the result
        /// itself, as CheckSupportForExtraOperations and DoFullConfUpdate do. With false the result
        /// is read here and reported to the grid, which also ends the operation.
        /// </summary>
        private void StartGetDeviceInfo(bool internalCall) {
            calravia.BtESUWizard.parameters.WizardParametersManager.GetInstance().SetRunning(true);

            paramArgs = BuildParams(ProtocolHelper.ProtocolOperation.DEVICE_INFO, out p);
            btESUProtocol.BeginRequestDeviceInfo(p, ref paramArgs);
            if (!internalCall) {
                btESUProtocol.GetOperationResult(out opResult, out resultCode, out arg);
                EndRequestDeviceInfo(opResult, resultCode, internalCall);
            }
        }

        /// <summary>
        /// Called by every EndOfOperation to refresh WizardParameter.DevInfo from the last values
        /// the protocol reports. The object is assigned only at the end, so an exception while
        /// reading keeps the previous DevInfo and is not passed on.
        /// </summary>
        private void TryReadDeviceInfoSynch() {
            try {
                DeviceInfo di = new DeviceInfo();

                di.FwVer = string.Format("{0}.{1}.{2}",
                    btESUProtocol.GetDeviceInfo(ProtocolHelper.DeviceInfos.FirmwareReleaseVersion),
                    btESUProtocol.GetDeviceInfo(ProtocolHelper.DeviceInfos.FirmwareMajor),
                    btESUProtocol.GetDeviceInfo(ProtocolHelper.DeviceInfos.FirmwareMinor));
                di.Status = btESUProtocol.GetDeviceInfo(ProtocolHelper.DeviceInfos.FirmwareStatus);
                di.PicVersion = btESUProtocol.GetDeviceInfo(ProtocolHelper.DeviceInfos.PAC_VERSION);

                WizardParameter.DevInfo = di;
            } catch (Exception) {
            }
        }

        /// <summary>
        /// Receives the device configuration. On success fInfo is rewritten to name ZipConfFileName
        /// in ProjectTmpFolder with DefaultPwd and marked as non-extra, so it is treated as the
        /// configuration file from then on.
        /// </summary>
        private bool UplCfg(BTFileInfo fInfo) {
            // esegue l'upload
            calravia.BtESUWizard.parameters.WizardParametersManager.GetInstance().SetRunning(true);
            paramArgs = BuildParams(ProtocolHelper.ProtocolOperation.RECEIVE_CFG, out p);
            btESUProtocol.BeginUploadConfig(p, ref paramArgs);

            if (!DefaultGetSynchResult(WizardParameter.OperType, btESUProtocol, false)) {
                return false;
            }
            fInfo.Folder = WizardParameter.ProjectTmpFolder;
            fInfo.Name = WizardParameter.ZipConfFileName;
            fInfo.IsExtra = false;
            fInfo.Pwd = WizardParameter.DefaultPwd;
            return true;
        }

        /// <summary>
        /// Asks the device for one extra's info, passing the Dir as the GET_EXTRA_INFO argument.
        /// The result goes into locals instead of the shared fields, although p and paramArgs are
        /// still shared. On success the V, R and B version parts and the Id for that Dir are copied
        /// into fInfo's XML info; a failure ends the operation and returns false.
        /// </summary>
        private bool RequestExtraInfo(BTFileInfo finfo) {
            calravia.BtESUWizard.parameters.WizardParametersManager.GetInstance().SetRunning(true);
            OpResult result;
            int resultCode = 0;
            Object arg = String.Empty;

            paramArgs = BuildParams(ProtocolHelper.ProtocolOperation.GET_EXTRA_INFO, out p, finfo.ExtraXmlInfo.Dir);
            btESUProtocol.BeginRequestExtraInfo(p, ref paramArgs);
            btESUProtocol.GetOperationResult(out result, out resultCode, out arg);
            if(result == OpResult.RESULT_OK) {
                finfo.ExtraXmlInfo.Ver_V = btESUProtocol.GetDeviceInfo(ProtocolHelper.DeviceInfos.ExtraFileVerV, finfo.ExtraXmlInfo.Dir);
                finfo.ExtraXmlInfo.Ver_R = btESUProtocol.GetDeviceInfo(ProtocolHelper.DeviceInfos.ExtraFileVerR, finfo.ExtraXmlInfo.Dir);
                finfo.ExtraXmlInfo.Ver_B = btESUProtocol.GetDeviceInfo(ProtocolHelper.DeviceInfos.ExtraFileVerB, finfo.ExtraXmlInfo.Dir);
                finfo.ExtraXmlInfo.Id = btESUProtocol.GetDeviceInfo(ProtocolHelper.DeviceInfos.ExtraFileId, finfo.ExtraXmlInfo.Dir);
            } else {
                DefaultEndOperation(result, resultCode);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Recovery-type update with arg true, which puts "1" in the last firmware slot. The result
        /// always ends the operation.
        /// </summary>
        private void StartFirmwareUpdateRecovery() {
            calravia.BtESUWizard.parameters.WizardParametersManager.GetInstance().SetRunning(true);
            paramArgs = BuildParams(ProtocolHelper.ProtocolOperation.FIRMWARE_UPDATE_RECOVERY, out p, true);
            btESUProtocol.BeginFirmwareUpdateRecovery(p, ref paramArgs);
            btESUProtocol.GetOperationResult(out opResult, out resultCode, out arg);

            EndRecoveryUpdate(opResult, resultCode);
        }

        /// <summary>
        /// Reads device info and acts only on a device in mod state below 1.0.67 at MINOR
        /// precision. For that device it sends the extra with Dir "1" from RestoreCfgFiles, without
        /// reboot or ID check. Any other state or version returns true at once, and a failed read
        /// or send returns false after ending the operation. Example: a device at "1.0.60" compares
        /// FIRST_MINOR and receives the extra.
        /// </summary>
        private bool ExtraCheckBeforeUpdateFirmware_Impl() {
            // se il dispositivo ha una versione fw < 1.0.67 controlla se manca il file di extra 1
            // in caso negativo provvede all'invio

            bool upgradeFrom1_0_67_Required = false;

            paramArgs = BuildParams(ProtocolHelper.ProtocolOperation.DEVICE_INFO, out p);
            btESUProtocol.BeginRequestDeviceInfo(p, ref paramArgs);

            if (!DefaultGetSynchResult(WizardParameter.OperType, btESUProtocol, false)) {
                return false;
            }

            // se il telecontrollo è in recovery non puo' aver già impostato il file extra 1
            // esegue direttamente il recovery  in melter
            int deviceStatus = int.Parse(btESUProtocol.GetDeviceInfo(ProtocolHelper.DeviceInfos.FirmwareStatus));
            if (deviceStatus != (int)ProtocolHelper.DeviceStatus.mod) {
                return true;
            }

            string deviceFirmwareVersion = String.Format("{0}.{1}.{2}",
                btESUProtocol.GetDeviceInfo(ProtocolHelper.DeviceInfos.FirmwareReleaseVersion),
                btESUProtocol.GetDeviceInfo(ProtocolHelper.DeviceInfos.FirmwareMajor),
                btESUProtocol.GetDeviceInfo(ProtocolHelper.DeviceInfos.FirmwareMinor));

            VersionsHelper.CheckResult currentVersionStatus = VersionsHelper.CompareVersions(deviceFirmwareVersion, "1.0.67", VersionsHelper.PrecisionRequired.MINOR);
            if (currentVersionStatus == VersionsHelper.CheckResult.FIRST_MINOR) {
                upgradeFrom1_0_67_Required = true;
            }

            if (!upgradeFrom1_0_67_Required) {
                return true;
            }

            paramArgs = BuildParams(ProtocolHelper.ProtocolOperation.SEND_EXTRA, out p);

            BTFileInfo ef = WizardParameter.RestoreCfgFiles.Find((BTFileInfo f) => { return f.IsExtra && f.ExtraXmlInfo.Dir == "1"; });
            // With no matching file, the blank folder, name and password slots from BuildParams
            // are sent as they are.
            if (ef != null) {
                FillParamsForDownloadExtra(ref paramArgs,
                    ef.Folder,
                    ef.Name,
                    ef.Pwd,
                    false, false);
            }

            btESUProtocol.BeginDownloadExtra(p, ref paramArgs);

            if (!DefaultGetSynchResult(WizardParameter.OperType, btESUProtocol, false)) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same gate as above with 0.0.18: only a mod-state device below that version gets a
        /// recovery-type update with arg true. After the first result check it waits with
        /// WaitEndOperation(60000) and checks the result a second time. Each failed check has
        /// already ended the operation.
        /// </summary>
        private bool RecoveryUpdateBeforeUpdateFirmware_Impl() {
            // se il dispositivo ha una versione fw < 0.0.18 controlla se manca il boot 
            // loader (recovery) in caso affermativo provvede all'aggiornamento

            bool recoveryUpdateRequired = false;

            paramArgs = BuildParams(ProtocolHelper.ProtocolOperation.DEVICE_INFO, out p);
            btESUProtocol.BeginRequestDeviceInfo(p, ref paramArgs);

            if (!DefaultGetSynchResult(WizardParameter.OperType, btESUProtocol, false)) {
                return false;
            }

            // se il telecontrollo è in recovery non puo' aver già impostato il file extra 1
            // esegue direttamente il recovery  in melter
            int deviceStatus = int.Parse(btESUProtocol.GetDeviceInfo(ProtocolHelper.DeviceInfos.FirmwareStatus));
            if (deviceStatus != (int)ProtocolHelper.DeviceStatus.mod) {
                return true;
            }

            string deviceFirmwareVersion = String.Format("{0}.{1}.{2}",
                btESUProtocol.GetDeviceInfo(ProtocolHelper.DeviceInfos.FirmwareReleaseVersion),
                btESUProtocol.GetDeviceInfo(ProtocolHelper.DeviceInfos.FirmwareMajor),
                btESUProtocol.GetDeviceInfo(ProtocolHelper.DeviceInfos.FirmwareMinor));

            VersionsHelper.CheckResult currentVersionStatus = VersionsHelper.CompareVersions(deviceFirmwareVersion, "0.0.18", VersionsHelper.PrecisionRequired.MINOR);
            if (currentVersionStatus == VersionsHelper.CheckResult.FIRST_MINOR) {
                recoveryUpdateRequired = true;
            }

            if (!recoveryUpdateRequired) {
                return true;
            }

            paramArgs = BuildParams(ProtocolHelper.ProtocolOperation.FIRMWARE_UPDATE_RECOVERY, out p, true);
            btESUProtocol.BeginFirmwareUpdateRecovery(p, ref paramArgs);
            if (!DefaultGetSynchResult(WizardParameter.OperType, btESUProtocol, false)) {
                return false;
            }
            btESUProtocol.WaitEndOperation(60000);
            if (!DefaultGetSynchResult(WizardParameter.OperType, btESUProtocol, false)) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Each of these End* handlers passes straight to DefaultEndOperation, so a result code
        /// becomes a localized grid row and ends the operation.
        /// </summary>
        private void EndDownloadConfig(OpResult operationResult, int resultCode) {
            DefaultEndOperation(operationResult, resultCode);
        }

        private void EndRecoveryUpdate(OpResult operationResult, int resultCode) {
            DefaultEndOperation(operationResult, resultCode);
        }

        private void EndFirmwareUpdateUboot(OpResult operationResult, int resultCode) {
            DefaultEndOperation(operationResult, resultCode);
        }

        /// <summary>
        /// Reports a device-info reply from the raw report array. Error and abort add one row and
        /// end the operation. Any other result prints fields whose positions depend on the link.
        /// Serial and USB use 0, 1 and 3 for the firmware parts, 4 for the PIC version, 5 for the
        /// maximum configuration length, 6 for the MAC and 7 for the status. Ethernet uses 0, 1 and
        /// 2 for the firmware parts and 3 for the status.
        /// </summary>
        private void EndRequestDeviceInfo(OpResult operationResult, int resultCode, bool showDeviceInfo) {
            string[] btuGetReport = btESUProtocol.GetRawDeviceInfo();

            if (operationResult == OpResult.RESULT_ERROR) {
                SafeUpdateList(
                    PrpProtocolOperations.PrpGridMessageType.ErrorStandard,
                    GenericUtility.RM.GetString(btESUProtocol.ErrorCodeToStr(resultCode)));
                EndOfOperation(operationResult);
                return;
            } else if (operationResult == OpResult.RESULT_ABORT) {
                SafeUpdateList(PrpProtocolOperations.PrpGridMessageType.ErrorInterface, GenericUtility.RM.GetString("gen.msg.opAbortByUs"));
                EndOfOperation(operationResult);
                return;
            }

            string deviceMode = "";
            if (calravia.BtESUWizard.parameters.WizardParameter.ConnType == SupportedProtocol.Serial ||
                calravia.BtESUWizard.parameters.WizardParameter.ConnType == SupportedProtocol.USB) {
                SafeUpdateList(PrpProtocolOperations.PrpGridMessageType.OkStandard, GenericUtility.RM.GetString("devinfo.verFw", btuGetReport[0], btuGetReport[1], btuGetReport[3]));
                SafeUpdateList(PrpProtocolOperations.PrpGridMessageType.OkStandard, GenericUtility.RM.GetString("devinfo.verPic", btuGetReport[4]));
                SafeUpdateList(PrpProtocolOperations.PrpGridMessageType.OkStandard, GenericUtility.RM.GetString("devinfo.confMaxLen", btuGetReport[5]));
                SafeUpdateList(PrpProtocolOperations.PrpGridMessageType.OkStandard, GenericUtility.RM.GetString("devinfo.macAdr", new string[] { btuGetReport[6] }));
                deviceMode = GetDeviceStatusDescription(btuGetReport[7]);
                SafeUpdateList(PrpProtocolOperations.PrpGridMessageType.OkStandard, GenericUtility.RM.GetString("devinfo.mode", deviceMode));
            } else if (calravia.BtESUWizard.parameters.WizardParameter.ConnType == SupportedProtocol.Ethernet) {
                SafeUpdateList(PrpProtocolOperations.PrpGridMessageType.OkStandard, GenericUtility.RM.GetString("devinfo.verFw", btuGetReport[0], btuGetReport[1], btuGetReport[2]));
                deviceMode = GetDeviceStatusDescription(btuGetReport[3]);
                SafeUpdateList(PrpProtocolOperations.PrpGridMessageType.OkStandard, GenericUtility.RM.GetString("devinfo.mode", deviceMode));
            }

            // Reached with RESULT_OK, or with any other value that is neither error nor abort,
            // such as the -1 placeholder; OperationCompleted is only changed for the three known
            // results.
            EndOfOperation(operationResult);
        }

        /// <summary>
        /// Maps the status text to a localized label. "0" and "4" get the same text. Any value
        /// starting with "3", for example "3" or "31", counts as extra-corrupted. Null and every
        /// other value get the unknown label.
        /// </summary>
        private static string GetDeviceStatusDescription(string status) {
            string text = string.Empty;
            switch (status) {
                case "0": //MOD
                case "4":
                    text = GenericUtility.RM.GetString("devinfo.mode.mod");
                    break;
                case "1": //RECOVERY
                    text = GenericUtility.RM.GetString("devinfo.mode.rec");
                    break;
                case "2": //RECCOVERY_CORRUPTED
                    text = GenericUtility.RM.GetString("devinfo.mode.recCorrupted");
                    break;
                default: {
                        if (status != null && status.StartsWith("3")) { //EXTRACORRUPTED
                            text = GenericUtility.RM.GetString("devinfo.mode.extraCorrupted");
                        } else
                            text = GenericUtility.RM.GetString("devinfo.mode.unknown");
                    }
                    break;
            }
            return text;
        }

        #region [[COMMUNICATION REPORT PROGRESS]]
        /// <summary>
        /// Last values seen by the progress handler, used to drop repeated reports. They are not
        /// reset between runs, so a new run's first PROGRESS report with the same percentage as the
        /// last one seen is skipped.
        /// </summary>
        private int curOpCode = -1;
        private int prevOpCode = -1;
        private int curPercentage = -1;
        private int prevPercentage = -1;
        private string curArg = "";
        private string prevArg = "";

        /// <summary>
        /// Turns protocol callbacks into UI updates. START adds a localized status row. PROGRESS
        /// moves the bar only when the percentage changes. PROGRESS2 also adds a row and fires when
        /// either the percentage or the status code changes. MARQUEE switches the bar style, and
        /// UI_MESSAGE shows a modal notice. Example: PROGRESS with 10, 10 and 20 moves the bar
        /// twice.
        /// </summary>
        private void btESUProtocol_ReportProgress(OpType operationType, int percentage, int operationCode, string arg) {
            curPercentage = percentage;
            curArg = arg;
            curOpCode = operationCode;

            switch (operationType) {
                case OpType.OP_TYPE_START:
                    SafeUpdateList(PrpProtocolOperations.PrpGridMessageType.OkInterface, GenericUtility.RM.GetString(btESUProtocol.StatusCodeToStr(operationCode), arg));
                    break;
                case OpType.OP_TYPE_PROGRESS:
                    if (curPercentage != prevPercentage) {
                        SafeChangeProgressBarStyle(ProgressBarStyle.Blocks);
                        SafeUpdateProgressBar(percentage);
                        prevPercentage = curPercentage;
                    }
                    break;
                case OpType.OP_TYPE_PROGRESS2:
                    if ((curPercentage != prevPercentage) || (curOpCode != prevOpCode)) {
                        SafeChangeProgressBarStyle(ProgressBarStyle.Blocks);
                        SafeUpdateProgressBar(percentage);
                        SafeUpdateList(PrpProtocolOperations.PrpGridMessageType.OkInterface, GenericUtility.RM.GetString(btESUProtocol.StatusCodeToStr(operationCode), arg));
                        prevPercentage = curPercentage;
                        prevOpCode = curOpCode;
                    }
                    break;

                case OpType.OP_TYPE_PROGRESS_MARQUEE:
                    SafeChangeProgressBarStyle(ProgressBarStyle.Marquee);
                    break;

                case OpType.OP_TYPE_UI_MESSAGE:
                    SafeUserInteraction(operationCode, arg);
                    break;
            }
        }
        #endregion

        #region [[ABORT OPERATION]]
        private void btnCancOperation_Click(object sender, EventArgs e) {
        }

        /// <summary>
        /// Shared end of every operation path: it refreshes DevInfo, resets the bar and then fills
        /// it to 100 in block style, and clears the running flag. Abort and error mark the wizard
        /// operation as not completed and OK marks it completed; any other value leaves the flag as
        /// it was. The method can run more than once per run, and the last call wins.
        /// </summary>
        private void EndOfOperation(OpResult operationResult) {
            TryReadDeviceInfoSynch();
            SafeResetProgressBar();
            SafeChangeProgressBarStyle(ProgressBarStyle.Blocks);
            SafeUpdateProgressBar(100);
            calravia.BtESUWizard.parameters.WizardParametersManager.GetInstance().SetRunning(false);

            switch (operationResult) {
                case OpResult.RESULT_ABORT:
                    FormBtESUWizard.OperationCompleted = false;
                    break;

                case OpResult.RESULT_ERROR:
                    FormBtESUWizard.OperationCompleted = false;
                    break;

                case OpResult.RESULT_OK:
                    FormBtESUWizard.OperationCompleted = true;
                    break;
            }
        }

        private delegate void SafeResetProgressBarCallBack();

        /// <summary>
        /// The same pattern serves every wrapper below. Off the UI thread the method builds a
        /// delegate to itself and calls Invoke, which runs it on the UI thread and blocks the
        /// worker until it finishes. On the UI thread it changes the control directly.
        /// </summary>
        private void SafeResetProgressBar() {
            if (this.progressBar.InvokeRequired) {
                SafeResetProgressBarCallBack d = new SafeResetProgressBarCallBack(SafeResetProgressBar);
                this.Invoke(d);
            } else {
                this.progressBar.Value = 0;
            }
        }

        private delegate void SafeChangeProgressbarStyleCallBack(ProgressBarStyle s);

        /// <summary>
        /// Blocks shows the percentage set by SafeUpdateProgressBar; Marquee animates during waits
        /// of unknown length.
        /// </summary>
        private void SafeChangeProgressBarStyle(ProgressBarStyle s) {
            if (this.progressBar.InvokeRequired) {
                SafeChangeProgressbarStyleCallBack d = new SafeChangeProgressbarStyleCallBack(SafeChangeProgressBarStyle);
                this.Invoke(d, new object[] { s });
            } else {
                this.progressBar.Style = s;
            }
        }

        private delegate void SafeUpdateProgressbarCallBack(int percentage);

        /// <summary>
        /// The bar keeps the default 0 to 100 range, so percentages outside it make the Value
        /// assignment throw; the equality check skips redundant assignments.
        /// </summary>
        private void SafeUpdateProgressBar(int percentage) {
            if (this.progressBar.InvokeRequired) {
                SafeUpdateProgressbarCallBack d = new SafeUpdateProgressbarCallBack(SafeUpdateProgressBar);
                this.Invoke(d, new object[] { percentage });
            } else {
                if (percentage != this.progressBar.Value)
                    this.progressBar.Value = percentage;
            }
        }

        private delegate void SafeResetListCallBack();

        /// <summary>
        /// Clears the message grid, as VisibleChanged does at the start of each run.
        /// </summary>
        private void SafeResetList() {
            if (this.prpProtocolOperations.InvokeRequired) {
                SafeResetListCallBack d = new SafeResetListCallBack(SafeResetList);
                this.Invoke(d, new object[] { });
            } else {
                this.prpProtocolOperations.Clear();
            }
        }

        private delegate void SafeUpdateListCallBack(PrpProtocolOperations.PrpGridMessageType type, string text);

        /// <summary>
        /// Adds one message row to the grid; the type chooses how it is displayed.
        /// </summary>
        private void SafeUpdateList(PrpProtocolOperations.PrpGridMessageType type, string text) {
            if (prpProtocolOperations.InvokeRequired) {
                SafeUpdateListCallBack d = new SafeUpdateListCallBack(SafeUpdateList);
                this.Invoke(d, new object[] { type, text });
            } else {
                this.prpProtocolOperations.AddOperation(type, text);
            }
        }

        private delegate void SafeUserInteractionCallBack(int operationCode, string arg);

        /// <summary>
        /// Shows the localized text for a protocol status code in an OK-only box; the worker waits
        /// until the user closes it.
        /// </summary>
        private void SafeUserInteraction(int operationCode, string arg) {
            if (this.InvokeRequired) {
                SafeUserInteractionCallBack d = new SafeUserInteractionCallBack(SafeUserInteraction);
                this.Invoke(d, new object[] { operationCode, arg });
            } else {
                MessageBox.Show(this, GenericUtility.RM.GetString(btESUProtocol.StatusCodeToStr(operationCode)), GenericUtility.RM.GetString("gen.msg.attention"),
                    MessageBoxButtons.OK);
            }
        }

        private delegate void SafeMessageBoxCallBack(string msg, string title, MessageBoxIcon icon);

        /// <summary>
        /// Owned by this control, so the box is modal to the wizard. Invoke keeps the worker
        /// waiting until it is closed.
        /// </summary>
        private void SafeMessageBox(string msg, string title, MessageBoxIcon icon) {
            if (this.InvokeRequired) {
                SafeMessageBoxCallBack d = new SafeMessageBoxCallBack(SafeMessageBox);
                this.Invoke(d, new object[] { msg, title, icon });
            } else {
                MessageBox.Show(this, msg, title, MessageBoxButtons.OK, icon);
            }
        }

        private delegate DialogResult SafeMessageBoxCallBackYesNo(string msg, string title, MessageBoxIcon icon);

        /// <summary>
        /// Invoke returns the answer boxed as object, hence the cast. The worker waits for Yes or
        /// No before the firmware update continues.
        /// </summary>
        private DialogResult SafeMessageBoxYesNo(string msg, string title, MessageBoxIcon icon) {
            if (this.InvokeRequired) {
                SafeMessageBoxCallBackYesNo d = new SafeMessageBoxCallBackYesNo(SafeMessageBoxYesNo);
                return (DialogResult)this.Invoke(d, new object[] { msg, title, icon });

            } else {
                return MessageBox.Show(this, msg, title, MessageBoxButtons.YesNo, icon);
            }
        }
        #endregion

        /// <summary>
        /// Explicit re-implementation of IDisposable: only calls made through an IDisposable
        /// reference reach this method, while Dispose() called on the control type goes straight to
        /// the base Component. It unhooks both events, empties and disposes the grid, then lets the
        /// base release the designer components.
        /// </summary>
        void IDisposable.Dispose() {
            UnassignEventHandlers();
            if (prpProtocolOperations != null) {
                prpProtocolOperations.Clear();
                prpProtocolOperations.Dispose();
            }
            Dispose(true);
        }

        #region [[LOW LEVEL COMMUNICATION FUNCTIONS]]
        /// <summary>
        /// Passes a null argument. FIRMWARE_UPDATE and FIRMWARE_UPDATE_RECOVERY cast that argument
        /// to bool, so those operations must use the three-argument overload with a bool, or the
        /// cast throws.
        /// </summary>
        private static string[] BuildParams(ProtocolHelper.ProtocolOperation op, out Protocol p) {
            return BuildParams(op, out p, null);
        }

        /// <summary>
        /// Returns the string array a protocol call expects, and the Protocol value for the current
        /// link. The layout differs by operation and link, and blank slots are filled afterwards by
        /// the FillParams* helpers at fixed indexes. update_fw is always false, so its slot is "0"
        /// unless FillParamsForFirmwareUpdate changes it. An unknown ConnType, or an operation not
        /// listed, leaves p at -1 and returns null.
        /// </summary>
        private static string[] BuildParams(ProtocolHelper.ProtocolOperation op, out Protocol p, object arg) {
            bool update_fw = false;
            p = (Protocol)(-1);
            string[] paramArgs = null;

            switch (WizardParameter.ConnType) {
                case SupportedProtocol.Ethernet:
                    p = Protocol.ETHERNET;
                    break;

                case SupportedProtocol.USB:
                    p = Protocol.USB;
                    break;

                case SupportedProtocol.Serial:
                    p = Protocol.SERIAL;
                    break;
            }

            switch (op) {
                // Device info: Ethernet sends address, password, update flag and NoCheck; USB
                // sends device, flag and NoCheck; Serial sends the start and end ports, flag and
                // NoCheck.
                case ProtocolHelper.ProtocolOperation.DEVICE_INFO:
                    switch (WizardParameter.ConnType) {
                        case SupportedProtocol.Ethernet:
                            p = Protocol.ETHERNET;
                            paramArgs = new string[] {
                                WizardParameter.IPAddress,
                                WizardParameter.PasswordOpen,
								update_fw ? "1" : "0",
                                WizardParameter.NoCheck.ToString()
                            };
                            break;

                        case SupportedProtocol.USB:
                            p = Protocol.USB;
                            paramArgs = new string[] {
                                WizardParameter.USBDevice,
                                update_fw ? "1" : "0",
                                WizardParameter.NoCheck.ToString()
                            };
                            break;

                        case SupportedProtocol.Serial:
                            p = Protocol.SERIAL;
                            paramArgs = new string[] {
                                WizardParameter.StartPort,
                                WizardParameter.EndPort,
                                update_fw ? "1" : "0",
                                WizardParameter.NoCheck.ToString()
                            };
                            break;
                    }
                    break;

                // The extra's Dir travels as the argument; a non-string argument becomes null
                // through the as cast.
                case ProtocolHelper.ProtocolOperation.GET_EXTRA_INFO:
                    switch (WizardParameter.ConnType) {
                        case SupportedProtocol.Ethernet:
                            p = Protocol.ETHERNET;
                            paramArgs = new string[] {
                                WizardParameter.IPAddress,
                                WizardParameter.PasswordOpen,
                                arg as string,
                                update_fw ? "1" : "0"
                            };
                            break;

                        case SupportedProtocol.USB:
                            p = Protocol.USB;
                            paramArgs = new string[] {
                                WizardParameter.USBDevice,
                                arg as string,
                                update_fw ? "1" : "0"
                            };
                            break;

                        case SupportedProtocol.Serial:
                            p = Protocol.SERIAL;
                            paramArgs = new string[] {
                                WizardParameter.StartPort,
                                WizardParameter.EndPort,
                                arg as string,
                                update_fw ? "1" : "0"
                            };
                            break;
                    }
                    break;

                // Both firmware operations share this layout: Ethernet and Serial use 9 slots with
                // the update flag at index 6, and USB uses 8 slots with the flag at index 5. The
                // last slot comes from the bool argument, and the slot before it stays empty.
                case ProtocolHelper.ProtocolOperation.FIRMWARE_UPDATE:
                case ProtocolHelper.ProtocolOperation.FIRMWARE_UPDATE_RECOVERY:
                    try {
                        switch (WizardParameter.ConnType) {
                            case SupportedProtocol.Ethernet:
                                p = Protocol.ETHERNET;
                                paramArgs = new string[] {
                                    WizardParameter.IPAddress,
                                    WizardParameter.PasswordOpen,
                                    WizardParameter.FirmwareFilePath,
                                    WizardParameter.FirmwareFilePwd,
                                    WizardParameter.NoCheck.ToString(),
                                    WizardParameter.DowngradeVersEn.ToString(),
                                    update_fw ? "1" : "0",
                                    "",
                                    ((bool)arg) ? "1" : "0"
                                };
                                break;

                            case SupportedProtocol.USB:
                                p = Protocol.USB;
                                paramArgs = new string[] {
                                    WizardParameter.USBDevice,
                                    WizardParameter.FirmwareFilePath,
                                    WizardParameter.FirmwareFilePwd,
                                    WizardParameter.NoCheck.ToString(),
                                    WizardParameter.DowngradeVersEn.ToString(),
                                    update_fw ? "1" : "0",
                                    "",
                                    ((bool)arg) ? "1" : "0"
                                };
                                break;

                            case SupportedProtocol.Serial:
                                p = Protocol.SERIAL;
                                paramArgs = new string[] {
                                    WizardParameter.StartPort,
                                    WizardParameter.EndPort,
                                    WizardParameter.FirmwareFilePath,
                                    WizardParameter.FirmwareFilePwd,
                                    WizardParameter.NoCheck.ToString(),
                                    WizardParameter.DowngradeVersEn.ToString(),
                                    update_fw ? "1" : "0",
                                    "",
                                    ((bool)arg) ? "1" : "0"
                                };
                                break;
                        }
                    } catch (Exception) {
                        throw;
                    }
                    break;

                // Send-extra layout: USB has folder, name and password at 1 to 3, restart at 4 and
                // ID check at 7. Serial and Ethernet use the same order one slot later, 2 to 5 and
                // 8. The restart and ID-check slots start as "0" and "".
                case ProtocolHelper.ProtocolOperation.SEND_EXTRA:
                    switch (WizardParameter.ConnType) {
                        case SupportedProtocol.USB:
                            p = Protocol.USB;
                            paramArgs = new string[] { WizardParameter.USBDevice,
                                                        "",
                                                        "",
                                                        "",
                                                        "0",
                                                        WizardParameter.NoCheck.ToString(),
                                                        update_fw ? "1" : "0", 
                                                        "" };
                            break;
                        case SupportedProtocol.Serial:
                            p = Protocol.SERIAL;
                            paramArgs = new string[] { WizardParameter.StartPort,
                                                        WizardParameter.EndPort,
                                                        "",
                                                        "",
                                                        "",
                                                        "0",
                                                        WizardParameter.NoCheck.ToString(),
                                                        update_fw ? "1" : "0", 
                                                        "" };
                            break;
                        case SupportedProtocol.Ethernet:
                            p = Protocol.ETHERNET;
                            paramArgs = new string[] { WizardParameter.IPAddress,
                                                        WizardParameter.PasswordOpen,
                                                        "",
                                                        "",
                                                        "",
                                                        "0",
                                                        WizardParameter.NoCheck.ToString(),
                                                        update_fw ? "1" : "0", 
                                                        "" };
                            break;
                    }
                    break;

                // Send-archive layout: four blank slots for folder, name, password and clock
                // string, at 1 to 4 on USB and 2 to 5 on Serial and Ethernet.
                case ProtocolHelper.ProtocolOperation.SEND_ZIP:
                    switch (WizardParameter.ConnType) {
                        case SupportedProtocol.USB:
                            p = Protocol.USB;
                            paramArgs = new string[] { WizardParameter.USBDevice,
                                                        "",
                                                        "",
                                                        "",
                                                        "",
                                                        WizardParameter.NoCheck.ToString(),
                                                        update_fw ? "1" : "0" 
                                                    };
                            break;

                        case SupportedProtocol.Serial:
                            p = Protocol.SERIAL;
                            paramArgs = new string[] { WizardParameter.StartPort,
                                                        WizardParameter.EndPort,
                                                        "",
                                                        "",
                                                        "",
                                                        "",
                                                        WizardParameter.NoCheck.ToString(),
                                                        update_fw ? "1" : "0"  
                                                    };
                            break;

                        case SupportedProtocol.Ethernet:
                            p = Protocol.ETHERNET;
                            paramArgs = new string[] { WizardParameter.IPAddress,
                                                        WizardParameter.PasswordOpen,
                                                        "",
                                                        "",
                                                        "",
                                                        "",
                                                        WizardParameter.NoCheck.ToString(),
                                                        update_fw ? "1" : "0"  
                                                    };
                            break;
                    }
                    break;

                // Receive-extra layout: the Dir and Ver slots are at 1 and 2 on USB and at 2 and 3
                // on Serial and Ethernet.
                case ProtocolHelper.ProtocolOperation.RECEIVE_EXTRA:
                    switch (WizardParameter.ConnType) {
                        case SupportedProtocol.USB:
                            p = Protocol.USB;
                            paramArgs = new string[] { WizardParameter.USBDevice,
                                                        "",
                                                        "",
                                                        WizardParameter.NoCheck.ToString(),
                                                        update_fw ? "1" : "0"  
                                                        };
                            break;

                        case SupportedProtocol.Serial:
                            p = Protocol.SERIAL;
                            paramArgs = new string[] { WizardParameter.StartPort,
                                                        WizardParameter.EndPort,
                                                        "",
                                                        "",
                                                        WizardParameter.NoCheck.ToString(),
                                                        update_fw ? "1" : "0"  };
                            break;

                        case SupportedProtocol.Ethernet:
                            p = Protocol.ETHERNET;
                            paramArgs = new string[] { WizardParameter.IPAddress,
                                                        WizardParameter.PasswordOpen,
                                                        "",
                                                        "",
                                                        WizardParameter.NoCheck.ToString(),
                                                        update_fw ? "1" : "0"  
                            };
                            break;
                    }
                    break;

                // Receiving the configuration needs only the link data, NoCheck and the update
                // flag; nothing is filled afterwards.
                case ProtocolHelper.ProtocolOperation.RECEIVE_CFG:
                    switch (WizardParameter.ConnType) {
                        case SupportedProtocol.Ethernet:
                            p = Protocol.ETHERNET;
                            paramArgs = new string[] {
                                WizardParameter.IPAddress,
                                WizardParameter.PasswordOpen,
                                WizardParameter.NoCheck.ToString(),
                                update_fw ? "1" : "0"  
                            };
                            break;

                        case SupportedProtocol.USB:
                            p = Protocol.USB;
                            paramArgs = new string[] {
                                WizardParameter.USBDevice,
                                WizardParameter.NoCheck.ToString(),
                                update_fw ? "1" : "0"  
                            };
                            break;

                        case SupportedProtocol.Serial:
                            p = Protocol.SERIAL;
                            paramArgs = new string[] {
                                WizardParameter.StartPort,
                                WizardParameter.EndPort,
                                WizardParameter.NoCheck.ToString(),
                                update_fw ? "1" : "0"  
                            };
                            break;
                    }
                    break;
            }
            return paramArgs;
        }

        /// <summary>
        /// Must follow BuildParams for SEND_EXTRA, because the indexes match only that layout. USB
        /// uses 1 to 4 and 7; Serial and Ethernet use 2 to 5 and 8. On a shorter array the high
        /// index would be out of range.
        /// </summary>
        private static void FillParamsForDownloadExtra(
            ref string[] paramArgs,
            string folder,
            string filename,
            string pwd,
            bool restartAfterOperation,
            bool checkID) {
            switch (WizardParameter.ConnType) {
                case SupportedProtocol.USB:
                    paramArgs[1] = folder;
                    paramArgs[2] = filename;
                    paramArgs[3] = pwd;
                    paramArgs[4] = restartAfterOperation ? "1" : "0";
                    paramArgs[7] = checkID ? "1" : "0";
                    break;

                case SupportedProtocol.Serial:
                case SupportedProtocol.Ethernet:
                    paramArgs[2] = folder;
                    paramArgs[3] = filename;
                    paramArgs[4] = pwd;
                    paramArgs[5] = restartAfterOperation ? "1" : "0";
                    paramArgs[8] = checkID ? "1" : "0";
                    break;
            }
        }

        /// <summary>
        /// Must follow BuildParams for SEND_ZIP. Ethernet and Serial write 2 to 5 and USB writes 1
        /// to 4, matching the blank slots of that layout.
        /// </summary>
        private static void FillParamsForDownloadConf(
            ref string[] paramArgs,
            string folder,
            string filename,
            string pwd,
            string dateTime) {
            switch (WizardParameter.ConnType) {
                case SupportedProtocol.Ethernet:
                    paramArgs[2] = folder;
                    paramArgs[3] = filename;
                    paramArgs[4] = pwd;
                    paramArgs[5] = dateTime;
                    break;

                case SupportedProtocol.USB:
                    paramArgs[1] = folder;
                    paramArgs[2] = filename;
                    paramArgs[3] = pwd;
                    paramArgs[4] = dateTime;
                    break;

                case SupportedProtocol.Serial:
                    paramArgs[2] = folder;
                    paramArgs[3] = filename;
                    paramArgs[4] = pwd;
                    paramArgs[5] = dateTime;
                    break;
            }
        }

        /// <summary>
        /// Must follow BuildParams for RECEIVE_EXTRA; the Dir and Ver go into the two blank slots
        /// of that layout.
        /// </summary>
        private static void FillParamsForUploadExtra(ref string[] paramArgs, string dir, string ver) {
            switch (WizardParameter.ConnType) {
                case SupportedProtocol.Serial:
                case SupportedProtocol.Ethernet:
                    paramArgs[2] = dir;
                    paramArgs[3] = ver;
                    break;

                case SupportedProtocol.USB:
                    paramArgs[1] = dir;
                    paramArgs[2] = ver;
                    break;
            }
        }

        /// <summary>
        /// Writes the force flag into the update_fw slot at index 6 (or 5 on USB), which
        /// BuildParams leaves "0".
        /// </summary>
        private static void FillParamsForFirmwareUpdate(ref string[] paramArgs, bool force) {
            // Must follow BuildParams for a firmware operation; on another operation's array the
            // same index would overwrite an unrelated slot or fall out of range.
            switch (WizardParameter.ConnType) {
                case SupportedProtocol.Serial:
                case SupportedProtocol.Ethernet:
                    paramArgs[6] = force ? "1" : "0";
                    break;

                case SupportedProtocol.USB:
                    paramArgs[5] = force ? "1" : "0";
                    break;
            }

        }
        #endregion
        #endregion

        #region [Windows Form Designer generated code]

        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not change the method contents inside the source code editor. The Forms designer might
        /// not be able to load this method if it was changed manually.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StepDataTransfer));
            this.groupTransfer = new Janus.Windows.EditControls.UIGroupBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.uiButtonExportGridRows = new Janus.Windows.EditControls.UIButton();
            this.btnCancOperation = new Janus.Windows.EditControls.UIButton();
            this.labelComm = new System.Windows.Forms.Label();
            this.labelOper = new System.Windows.Forms.Label();
            this.prpProtocolOperations = new calravia.common.Grids.PropertyGrids.PrpProtocolOperations();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.timerUBoot = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.groupTransfer)).BeginInit();
            this.groupTransfer.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.prpProtocolOperations)).BeginInit();
            this.SuspendLayout();
            // 
            // groupTransfer
            // 
            this.groupTransfer.Controls.Add(this.panel1);
            this.groupTransfer.Controls.Add(this.labelComm);
            this.groupTransfer.Controls.Add(this.labelOper);
            this.groupTransfer.Controls.Add(this.prpProtocolOperations);
            this.groupTransfer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupTransfer.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupTransfer.ForeColor = System.Drawing.SystemColors.Highlight;
            this.groupTransfer.Location = new System.Drawing.Point(0, 0);
            this.groupTransfer.Name = "groupTransfer";
            this.groupTransfer.Size = new System.Drawing.Size(594, 297);
            this.groupTransfer.TabIndex = 13;
            this.groupTransfer.Tag = "plugInForm/groupBox";
            this.groupTransfer.Text = "$Trasferimento dati";
            this.groupTransfer.VisualStyle = Janus.Windows.UI.Dock.PanelVisualStyle.Office2003;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.progressBar);
            this.panel1.Controls.Add(this.uiButtonExportGridRows);
            this.panel1.Controls.Add(this.btnCancOperation);
            this.panel1.Location = new System.Drawing.Point(3, 247);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(576, 37);
            this.panel1.TabIndex = 70;
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(9, 6);
            this.progressBar.MarqueeAnimationSpeed = 35;
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(443, 25);
            this.progressBar.Step = 40;
            this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBar.TabIndex = 67;
            // 
            // uiButtonExportGridRows
            // 
            this.uiButtonExportGridRows.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.uiButtonExportGridRows.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.uiButtonExportGridRows.Icon = ((System.Drawing.Icon)(resources.GetObject("uiButtonExportGridRows.Icon")));
            this.uiButtonExportGridRows.Location = new System.Drawing.Point(476, 6);
            this.uiButtonExportGridRows.Name = "uiButtonExportGridRows";
            this.uiButtonExportGridRows.Size = new System.Drawing.Size(100, 25);
            this.uiButtonExportGridRows.TabIndex = 62;
            this.uiButtonExportGridRows.Text = "$export";
            this.uiButtonExportGridRows.Click += new System.EventHandler(this.uiButtonExportGridRows_Click);
            // 
            // btnCancOperation
            // 
            this.btnCancOperation.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.btnCancOperation.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCancOperation.Image = ((System.Drawing.Image)(resources.GetObject("btnCancOperation.Image")));
            this.btnCancOperation.Location = new System.Drawing.Point(472, 5);
            this.btnCancOperation.Name = "btnCancOperation";
            this.btnCancOperation.Size = new System.Drawing.Size(100, 26);
            this.btnCancOperation.TabIndex = 67;
            this.btnCancOperation.Text = "$Stop";
            this.btnCancOperation.Visible = false;
            this.btnCancOperation.Click += new System.EventHandler(this.btnCancOperation_Click);
            // 
            // labelComm
            // 
            this.labelComm.BackColor = System.Drawing.Color.Transparent;
            this.labelComm.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelComm.Location = new System.Drawing.Point(6, 16);
            this.labelComm.Name = "labelComm";
            this.labelComm.Size = new System.Drawing.Size(165, 19);
            this.labelComm.TabIndex = 68;
            this.labelComm.Text = "$Comunicazione: Ethernet";
            this.labelComm.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelOper
            // 
            this.labelOper.BackColor = System.Drawing.Color.Transparent;
            this.labelOper.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelOper.Location = new System.Drawing.Point(169, 16);
            this.labelOper.Name = "labelOper";
            this.labelOper.Size = new System.Drawing.Size(295, 17);
            this.labelOper.TabIndex = 69;
            this.labelOper.Text = "$Operazione: aggiornamento firmware";
            this.labelOper.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // prpProtocolOperations
            // 
            this.prpProtocolOperations.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.prpProtocolOperations.DrawingManager = VisualHint.SmartPropertyGrid.PropertyGrid.DrawManagers.Office2007;
            this.prpProtocolOperations.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.prpProtocolOperations.GridBackColor = System.Drawing.Color.WhiteSmoke;
            this.prpProtocolOperations.GridColor = System.Drawing.Color.CornflowerBlue;
            this.prpProtocolOperations.HighlightedTextColor = System.Drawing.Color.Black;
            this.prpProtocolOperations.LabelColumnWidthRatio = 0.39189189189189189D;
            this.prpProtocolOperations.LeftColumnWidth = 0;
            this.prpProtocolOperations.Location = new System.Drawing.Point(12, 38);
            this.prpProtocolOperations.Name = "prpProtocolOperations";
            this.prpProtocolOperations.PropertyVerticalMargin = 3;
            this.prpProtocolOperations.SelectedBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(195)))), ((int)(((byte)(218)))), ((int)(((byte)(249)))));
            this.prpProtocolOperations.SelectedNotFocusedBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(195)))), ((int)(((byte)(218)))), ((int)(((byte)(249)))));
            this.prpProtocolOperations.Size = new System.Drawing.Size(567, 203);
            this.prpProtocolOperations.TabIndex = 63;
            this.prpProtocolOperations.Text = "prpProtocolOperations1";
            this.prpProtocolOperations.ToolTipMode = VisualHint.SmartPropertyGrid.PropertyGrid.ToolTipModes.System;
            // 
            // timerUBoot
            // 
            this.timerUBoot.Interval = 1000;
            // 
            // StepDataTransfer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupTransfer);
            this.Name = "StepDataTransfer";
            this.Size = new System.Drawing.Size(594, 297);
            this.VisibleChanged += new System.EventHandler(this.StepDataTransfer_VisibleChanged);
            ((System.ComponentModel.ISupportInitialize)(this.groupTransfer)).EndInit();
            this.groupTransfer.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.prpProtocolOperations)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}

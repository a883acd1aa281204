/*
 * Runs a step-based wizard dialog. Each constructor copies its arguments into the static
 * WizardParameter store, sets up the shared protocol instance in BtESUProtocolFactory from that
 * store, and then lets a StepManager decide which step control is shown inside panelStep. Back,
 * Next and Cancel, from the buttons or from the Backspace, Return and Escape keys, act only while
 * WizardParametersManager reports no running operation. Status changes raised by
 * WizardParametersManager reach UpdateUI, which moves to the UI thread, locks or restores the
 * buttons and sets the operation, connection and running icons. Parameters must be stored before
 * InitBtESUProtocol reads them, and step controls must be added before the first Next.
 */
namespace calravia.BtESUWizard
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using DevComponents.DotNetBar;
    using calravia.BtESUProtocol;
    using calravia.BtESUWizard.internationalization;
    using calravia.BtESUWizard.utility;
    using calravia.BtESUWizard.service;
    using calravia.BtESUWizard.parameters;
    using System.Drawing;
    using System.Collections.Generic;
    using calravia.common.utils;

    /// <summary>
    /// Main wizard form.
    /// </summary>
    [ComVisible(false)]
    public class FormBtESUWizard : Office2007Form, LocalizedObj
    {
        /// <summary>
        /// Backing field for the static OperationCompleted property, so a single value is shared by
        /// every instance in the process; each constructor resets it to false.
        /// </summary>
        private static bool _operationCompleted;

        private System.ComponentModel.IContainer components;
        private TableLayoutPanel tableLayoutPanelCtrl;
        private TableLayoutPanel tableLayoutPanel1;
        private Janus.Windows.EditControls.UIButton uiButtonCanc;
        private Janus.Windows.EditControls.UIButton uiButtonNext;
        private Janus.Windows.EditControls.UIButton uiButtonBack;
        private Panel panelStep;
        private Panel panel3;
        private ImageList opImgList;
        private ImageList commImgList;
        protected Splitter splitter;
        private DevComponents.DotNetBar.Controls.ReflectionImage pbOp;
        private DevComponents.DotNetBar.Controls.ReflectionImage pbCom;
        private DevComponents.DotNetBar.Controls.ReflectionImage pbRun;
        /// <summary>
        /// Owns the step controls that are placed in panelStep; Dispose disposes it.
        /// </summary>
        private StepManager sm;
        /// <summary>
        /// Taken from BtESUProtocolFactory.GetInstance rather than created here; the form releases
        /// it through the factory's DisposeInstance when it closes, not by disposing this field.
        /// </summary>
        private ProtocolHelper btESUProtocol;
        private int counter;

        private string sUpPath = Application.StartupPath;
        /// <summary>
        /// Set by UpdateButtonEnable to a label for the current button state; oldStatus keeps the
        /// last label printed, so the console gets a line only when that state changes.
        /// </summary>
        private string status = "";
        private string oldStatus = "";

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="caption">Caption</param>
        /// <param name="operation">Operation Type</param>
        /// <param name="defaultAllowedProtocols">Default connection type</param>
        /// <param name="language">language</param>
        [Obsolete]
        public FormBtESUWizard(string caption, OperationType operation, SupportedProtocol defaultAllowedProtocols, string language, string appWorkingFolder, string projectTmpFolder, string projectTmpFrwFolder, string managedFirmwareVersion, string confPwd, string zipFrwPassword, string deviceID, string deviceCodeEthOpen, string deviceCodeUSB, List<BTFileInfo> restoreCfgFiles, string ftp_user_uploadCfg, string ftp_pwd_uploadCfg, string ftp_user_downloadCfg, string ftp_pwd_downloadCfg, string ftp_user_updateFw, string ftp_pwd_updateFw, string ftp_user_confRecovery, string ftp_pwd_confRecovery, string ftp_user_updateRecovery, string ftp_pwd_updateRecovery, string zipConfFileName, string logFolder, short logLevel, int usbSerialTransferResultTimeoutFactor, int usbSerialDefaultReadTimeout, int usbSerialTxDelay, string timeZone, int noCheckMode, List<BTFileInfo> filesTransferList, string[] usbVidsPids, int[] customChecks)
        {
            // The designer controls must exist before UpdateButtonEnable, Localize and
            // addStepControls touch them.
            this.InitializeComponent();

            OperationCompleted = false;

            // WizardParameter is static, so these values outlive this form and are overwritten by
            // the next constructor call.
            WizardParameter.TimeZone = timeZone;
            WizardParameter.NoCheck = noCheckMode;

            WizardParameter.OperType = operation;
            WizardParameter.ProjectTmpFolder = projectTmpFolder;
            WizardParameter.ProjectTmpFrwFolder = projectTmpFrwFolder;
            WizardParameter.FilesTransferList = filesTransferList;
            WizardParameter.RestoreCfgFiles = restoreCfgFiles;
            WizardParameter.ManagedFirmwareVersion = managedFirmwareVersion;
            WizardParameter.DefaultPwd = confPwd;
            WizardParameter.FirmwareFilePwd = zipFrwPassword;
            WizardParameter.DeviceID = deviceID;
            WizardParameter.DeviceCodeEthOpen = deviceCodeEthOpen;
            WizardParameter.DeviceCodeUSB = deviceCodeUSB;
            WizardParameter.Ftp_user_uploadCfg = ftp_user_uploadCfg;
            WizardParameter.Ftp_pwd_uploadCfg = ftp_pwd_uploadCfg;
            WizardParameter.Ftp_user_downloadCfg = ftp_user_downloadCfg;
            WizardParameter.Ftp_pwd_downloadCfg = ftp_pwd_downloadCfg;
            WizardParameter.Ftp_user_updateFw = ftp_user_updateFw;
            WizardParameter.Ftp_pwd_updateFw = ftp_pwd_updateFw;
            WizardParameter.Ftp_user_ConfRecovery = ftp_user_confRecovery;
            WizardParameter.Ftp_pwd_ConfRecovery = ftp_pwd_confRecovery;
            WizardParameter.Ftp_user_UpdateRecovery = ftp_user_updateRecovery;
            WizardParameter.Ftp_pwd_UpdateRecovery = ftp_pwd_updateRecovery;
            WizardParameter.ZipConfFileName = zipConfFileName;
            WizardParameter.LogFolder = logFolder;
            WizardParameter.LogLevel = logLevel;
            WizardParameter.UsbSerialTransferResultTimeoutFactor = usbSerialTransferResultTimeoutFactor;
            WizardParameter.UsbSerialDefaultReadTimeout = usbSerialDefaultReadTimeout;
            WizardParameter.UsbSerialTxDelay = usbSerialTxDelay;
            WizardParameter.DefaultAllowedProtocols = defaultAllowedProtocols;

            WizardParameter.UsbVidsPids = usbVidsPids;
            WizardParameter.CustomChecks = customChecks;

            // InitBtESUProtocol reads WizardParameter, so it has to come after all the assignments
            // above.
            this.InitBtESUProtocol();

            // Detaching first keeps a repeated attach from adding the same handlers twice to the
            // static and singleton event sources.
            this.UnassignEventHandlers();
            this.AssignEventHandlers();


            // The steps come from StepManager; addStepControls must run before Next so the first
            // step's control is already in panelStep when it is made visible.
            this.sm = new StepManager();
            this.addStepControls();

            // Preparo la prima pagina
            this.sm.Next();

            this.sm.CurrentStep.Visible = true;

            // Called after the first Next so the first step's state applies (Back off, Next on).
            this.UpdateButtonEnable();
            
            // Replaces the designer placeholder texts on the three buttons with localized strings.
            this.Localize();

            this.ApplyTemplate();

            // Set last, so it replaces the designer's placeholder title after theming.
            this.Text = caption;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="caption">Caption</param>
        /// <param name="operation">Operation Type</param>
        /// <param name="defaultAllowedProtocols">Default connection type</param>
        /// <param name="language">language</param>
        public FormBtESUWizard(string caption, OperationType operation, SupportedProtocol defaultAllowedProtocols, string language, string projectTmpFolder, string projectTmpFrwFolder, string managedFirmwareVersion, string confPwd, string zipFrwPassword, string deviceID, string deviceCodeEthOpen, string deviceCodeUSB, string ftp_user_uploadCfg, string ftp_pwd_uploadCfg, string ftp_user_downloadCfg, string ftp_pwd_downloadCfg, string ftp_user_updateFw, string ftp_pwd_updateFw, string ftp_user_confRecovery, string ftp_pwd_confRecovery, string ftp_user_updateRecovery, string ftp_pwd_updateRecovery, string zipConfFileName, string logFolder, short logLevel, int usbSerialTransferResultTimeoutFactor, int usbSerialDefaultReadTimeout, int usbSerialTxDelay, int serialOpenPortRetry, int serialOpenPortDelayOnRetry, string timeZone, int noCheckMode, List<MultiDeviceInfo> multiDeviceFileList, string[] usbVidsPids, int[] customChecks)
        {
            // Follows the same sequence as the obsolete constructor. It takes the serial port
            // retry settings and a multi-device file list instead of the two file lists.
            this.InitializeComponent();

            OperationCompleted = false;

            WizardParameter.TimeZone = timeZone;
            WizardParameter.NoCheck = noCheckMode;

            WizardParameter.OperType = operation;
            WizardParameter.ProjectTmpFolder = projectTmpFolder;
            WizardParameter.ProjectTmpFrwFolder = projectTmpFrwFolder;
            WizardParameter.ManagedFirmwareVersion = managedFirmwareVersion;
            WizardParameter.DefaultPwd = confPwd;
            WizardParameter.FirmwareFilePwd = zipFrwPassword;
            WizardParameter.DeviceID = deviceID;
            WizardParameter.DeviceCodeEthOpen = deviceCodeEthOpen;
            WizardParameter.DeviceCodeUSB = deviceCodeUSB;
            WizardParameter.Ftp_user_uploadCfg = ftp_user_uploadCfg;
            WizardParameter.Ftp_pwd_uploadCfg = ftp_pwd_uploadCfg;
            WizardParameter.Ftp_user_downloadCfg = ftp_user_downloadCfg;
            WizardParameter.Ftp_pwd_downloadCfg = ftp_pwd_downloadCfg;
            WizardParameter.Ftp_user_updateFw = ftp_user_updateFw;
            WizardParameter.Ftp_pwd_updateFw = ftp_pwd_updateFw;
            WizardParameter.Ftp_user_ConfRecovery = ftp_user_confRecovery;
            WizardParameter.Ftp_pwd_ConfRecovery = ftp_pwd_confRecovery;
            WizardParameter.Ftp_user_UpdateRecovery = ftp_user_updateRecovery;
            WizardParameter.Ftp_pwd_UpdateRecovery = ftp_pwd_updateRecovery;
            WizardParameter.ZipConfFileName = zipConfFileName;
            WizardParameter.LogFolder = logFolder;
            WizardParameter.LogLevel = logLevel;
            // Any positive log level also turns on all logs through GenericUtility; 0 or a
            // negative value only stores the level.
            if (logLevel > 0)
            {
                GenericUtility.ActivateAllLogs();
            }

            WizardParameter.UsbSerialTransferResultTimeoutFactor = usbSerialTransferResultTimeoutFactor;
            WizardParameter.UsbSerialDefaultReadTimeout = usbSerialDefaultReadTimeout;
            WizardParameter.UsbSerialTxDelay = usbSerialTxDelay;
            WizardParameter.DefaultAllowedProtocols = defaultAllowedProtocols;
            
            WizardParameter.UsbVidsPids = usbVidsPids;
            WizardParameter.CustomChecks = customChecks;

            WizardParameter.MultiDeviceFileList = multiDeviceFileList;

            WizardParameter.SerialOpenPortDelayOnRetry = serialOpenPortDelayOnRetry;
            WizardParameter.SerialOpenPortRetry = serialOpenPortRetry;

            this.InitBtESUProtocol();

            this.UnassignEventHandlers();
            this.AssignEventHandlers();


            this.sm = new StepManager();
            this.addStepControls();

            // Preparo la prima pagina
            this.sm.Next();

            this.sm.CurrentStep.Visible = true;

            this.UpdateButtonEnable();
            
            this.Localize();

            this.ApplyTemplate();

            this.Text = caption;

            // NoCheck 1 appends the NOCHECK marker to the caption and 2 appends NOCHECKPLUS; any
            // other positive value, e.g. 3, leaves the caption as passed.
            if (WizardParameter.NoCheck > 0)
            {
                if (WizardParameter.NoCheck == 1)
                {
                    this.Text += "      *** NOCHECK *** ";
                }
                if (WizardParameter.NoCheck == 2)
                {
                    this.Text += "      *** NOCHECKPLUS *** ";
                }
            }
        }

        /// <summary>
        /// Operation completed flag.
        /// </summary>
        public static bool OperationCompleted
        {
            get
            {
                return _operationCompleted;
            }

            set
            {
                _operationCompleted = value;
            }
        }

        #region closing

        /// <summary>
        /// Handlers are detached first so events from the static factory and the singleton manager
        /// stop reaching this form. The step manager and theme parser are released whatever the
        /// value of disposing; only the designer container depends on it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            this.UnassignEventHandlers();

            if (this.sm != null)
            {
                this.sm.Dispose();
            }

            GenericUtility.DisposeThemeParser();

            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            
            base.Dispose(disposing);
        }

        /// <summary>
        /// Hands the stored WizardParameter values to the factory in its fixed positional order,
        /// then keeps the instance the factory returns.
        /// </summary>
        private void InitBtESUProtocol()
        {
            BtESUProtocolFactory.Init
                (WizardParameter.ProjectTmpFolder,
                WizardParameter.ProjectTmpFrwFolder,
                WizardParameter.ManagedFirmwareVersion,
                 WizardParameter.DefaultPwd,
                 WizardParameter.DeviceCodeEthOpen,
                 WizardParameter.DeviceCodeUSB,
                 WizardParameter.Ftp_user_uploadCfg,
                 WizardParameter.Ftp_pwd_uploadCfg,
                 WizardParameter.Ftp_user_downloadCfg,
                 WizardParameter.Ftp_pwd_downloadCfg,
                 WizardParameter.Ftp_user_updateFw,
                 WizardParameter.Ftp_pwd_updateFw,
                WizardParameter.Ftp_user_ConfRecovery,
                WizardParameter.Ftp_pwd_ConfRecovery,
                WizardParameter.Ftp_user_UpdateRecovery,
                WizardParameter.Ftp_pwd_UpdateRecovery,
                 WizardParameter.LogFolder,
                 WizardParameter.LogLevel,
                 WizardParameter.UsbSerialTransferResultTimeoutFactor,
                 WizardParameter.UsbSerialDefaultReadTimeout,
                 WizardParameter.UsbSerialTxDelay,
                WizardParameter.SerialOpenPortRetry, 
                WizardParameter.SerialOpenPortDelayOnRetry,
                WizardParameter.UsbVidsPids);

            btESUProtocol = BtESUProtocolFactory.GetInstance();
        }

        /// <summary>
        /// These are static or singleton event sources, so they keep a reference to this form until
        /// UnassignEventHandlers runs; Dispose calls it for that reason.
        /// </summary>
        private void AssignEventHandlers()
        {
            BtESUProtocolFactory.ResourceClosingEnd += new ResourceClosingEndEventHandler(BtESUProtocolFactory_ResourceClosingEnd);
            BtESUProtocolFactory.ResourceClosingStart += new ResourceClosingStartEventHandler(BtESUProtocolFactory_ResourceClosingStart);
            WizardParametersManager.GetInstance().OperationStatusChanged += new OperationStatusChangeEventHandler(this.FormBtESUWizard_OperationStatusChanged);
        }

        private void UnassignEventHandlers()
        {
            BtESUProtocolFactory.ResourceClosingEnd -= new ResourceClosingEndEventHandler(BtESUProtocolFactory_ResourceClosingEnd);
            BtESUProtocolFactory.ResourceClosingStart -= new ResourceClosingStartEventHandler(BtESUProtocolFactory_ResourceClosingStart);
            WizardParametersManager.GetInstance().OperationStatusChanged -= new OperationStatusChangeEventHandler(this.FormBtESUWizard_OperationStatusChanged);
        }
        /// <summary>
        /// Only RUNNING counts as busy; any other status is treated as idle. The bool is boxed to
        /// match UpdateUI's object parameter.
        /// </summary>
        private void FormBtESUWizard_OperationStatusChanged(OperationStatus status)
        {
            this.UpdateUI(status == OperationStatus.RUNNING);
        }

        #endregion

        /// <summary>
        /// Handler tastiera.
        /// </summary>
        /// <param name="msg">System.Windows.Forms.Message</param>
        /// <param name="keyData">System.Windows.Forms.Keys</param>
        /// <returns>bool</returns>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Enter, Escape and Backspace call the button handlers directly with null event args,
            // which those handlers don't read. Each handler checks the running state again, so
            // keys can't bypass the lock.
            switch (keyData)
            {
                case Keys.Back:
                    // fix per andare indietro premendo backspace
                    // continua a funzionare se si e' dentro un textbox eccetto un
                    // EditControl che, essendo vuoto, apre il popup di selezione
                    if (this.ActiveControl is ContainerControl)
                    {
                        // When focus is in an editable control inside a container, false is
                        // returned so Backspace reaches the control and deletes text instead of
                        // moving back.
                        if ((this.ActiveControl as ContainerControl).ActiveControl is Janus.Windows.GridEX.EditControls.EditBase || (this.ActiveControl as ContainerControl).ActiveControl is TextBoxBase)
                        {
                            // Non gestire il cmd
                            return false;
                        }
                    }

                    // Gestire cmd                    
                    if (this.uiButtonBack.Enabled)
                    {
                        this.uiButtonBack_Click(this, null);
                    }

                    // The key is consumed even when Back is disabled, e.g. on the first step, so
                    // Backspace then does nothing.
                    return true;
                // Return is always consumed here, so step controls never receive Enter through
                // command-key processing.
                case Keys.Return:
                    if (this.uiButtonNext.Enabled)
                    {
                        this.uiButtonNext_Click(this, null);
                    }

                    return true;
                case Keys.Escape:
                    if (this.uiButtonCanc.Enabled)
                    {
                        this.uiButtonCanc_Click(this, null);
                    }

                    return true;
                default:
                    return base.ProcessCmdKey(ref msg, keyData);
            }                       
        }

        /// <summary>
        /// Gestore evento chiusura delle risorse comunicazione.
        /// </summary>
        /// <param name="arg">Parametro</param>
        private static void BtESUProtocolFactory_ResourceClosingEnd(object arg)
        {
        }

        /// <summary>
        /// Gestore evento apertura delle risorse comunicazione.
        /// </summary>
        /// <param name="arg">Parametro</param>
        private static void BtESUProtocolFactory_ResourceClosingStart(object arg)
        {
        }

        /// <summary>
        /// Releases the factory's shared protocol instance; FormClosing calls it, so the protocol
        /// is gone once the form starts closing.
        /// </summary>
        public void UninitBtESUProtocol()
        {
            BtESUProtocolFactory.DisposeInstance();
        }

        private void FormBtESUWizard_FormClosing(object sender, FormClosingEventArgs e)
        {
            this.UninitBtESUProtocol();
        }
        
        /// <summary>
        /// Every step control is docked to fill the same panel, so they overlap and their Visible
        /// state decides which one shows.
        /// </summary>
        private void addStepControls()
        {
            foreach (Control c in this.sm.StepList)
            {
                this.panelStep.Controls.Add(c);
                c.Dock = DockStyle.Fill;
            }
        }
        
        /// <summary>
        /// While an operation runs, the click is ignored, so the current step can't change
        /// mid-operation.
        /// </summary>
        private void uiButtonBack_Click(object sender, EventArgs e)
        {
            if (WizardParametersManager.GetInstance().IsRunning())
            {
                return;
            }

            this.sm.Prev();
            this.UpdateButtonEnable();
            
            // Made visible only after UpdateButtonEnable, so the buttons already match the new
            // step when it appears.
            this.sm.CurrentStep.Visible = true;            
        }

        /// <summary>
        /// Mirrors the Back handler: ignored while running, then advance, refresh the buttons and
        /// show the new current step.
        /// </summary>
        private void uiButtonNext_Click(object sender, EventArgs e)
        {
            if (WizardParametersManager.GetInstance().IsRunning())
            {
                return;
            }

            this.sm.Next();

            this.UpdateButtonEnable();

            this.sm.CurrentStep.Visible = true;
        }

        /// <summary>
        /// Cancel is refused while running; otherwise Close raises FormClosing, which releases the
        /// protocol instance.
        /// </summary>
        private void uiButtonCanc_Click(object sender, EventArgs e)
        {
            if (WizardParametersManager.GetInstance().IsRunning())
            {
                return;
            }

            this.Close();
        }

        /// <summary>
        /// Setta la visibilita'  dei button back, next, cancel.
        /// </summary>
        private void UpdateButtonEnable()
        {
                        
            // First is tested before last, so a wizard whose single step is both first and last
            // gets Back disabled and Next enabled.
            if (this.sm.CurrentIStep.IsFirst()) 
            {   
                this.uiButtonBack.Enabled = false;
                this.uiButtonNext.Enabled = true;

                status = "--- is first";
            }            
            else if (this.sm.CurrentIStep.IsLast()) 
            {   
                this.uiButtonBack.Enabled = true;
                this.uiButtonNext.Enabled = false;
                status = "--- is last";
            }
            else 
            {   
                this.uiButtonBack.Enabled = true;
                this.uiButtonNext.Enabled = true;
                status = "--- no first or last";
            }

            // Example: moving Next through two middle steps prints "--- no first or last" once,
            // because the second call finds the same label.
            if (status != oldStatus)
            {
                oldStatus = status;
                Console.WriteLine(status);
            }
        }

        /// <summary>
        /// Setta il testo dei button.
        /// </summary>
        public void Localize()
        {
            // Resource keys are looked up in GenericUtility.RM and replace the designer
            // placeholders such as "$ahead" and "$back".
            this.uiButtonNext.Text = GenericUtility.RM.GetString("FormBtESUWizard.next");
            this.uiButtonBack.Text = GenericUtility.RM.GetString("FormBtESUWizard.prev");
            this.uiButtonCanc.Text = GenericUtility.RM.GetString("FormBtESUWizard.esci");
        }

        /// <summary>
        /// Delegato metodo toggle immagine nero/arancio.
        /// </summary>
        /// <param name="arg">Parametro</param>
        private void ToggleImgStatus(object arg)
        {
            // Calls from a worker thread re-enter through Invoke on the UI thread and wait there;
            // only the UI-thread pass flips pbRun's visibility.
            if (this.InvokeRequired)
            {
                SafeUpdateUI safeHandler = new SafeUpdateUI(this.ToggleImgStatus);

                this.Invoke(safeHandler, arg);
                return;
            }

            this.pbRun.Visible = !this.pbRun.Visible;
        }

        /// <summary>
        /// Delegato metodo UI
        /// </summary>
        /// <param name="arg">Parametro</param>
        private void UpdateUI(object arg)
        {
            // Invoke blocks the calling thread until the UI thread has run this method, so the
            // status event returns only after the buttons are updated.
            if (this.InvokeRequired)
            {
                SafeUpdateUI safeHandler = new SafeUpdateUI(this.UpdateUI);

                this.Invoke(safeHandler, arg);
                return;
            }

            // arg must be a boxed bool; the unboxing cast throws for any other type.
            bool isRunning = (bool)arg;

            // Running disables Back and Next outright. Idle recomputes them from the current
            // step's position instead of re-enabling both.
            if (isRunning)
            {
                GenericUtility.MyLogger.Log("[StepEthernet][UpdateUI] isRunning - start");
                this.uiButtonNext.Enabled = false;
                this.uiButtonBack.Enabled = false;
                GenericUtility.MyLogger.Log("[StepEthernet][UpdateUI] isRunning - end");
            }
            else
            {
                GenericUtility.MyLogger.Log("[StepEthernet][UpdateUI] !isRunning - start");                
                this.UpdateButtonEnable();                
                GenericUtility.MyLogger.Log("[StepEthernet][UpdateUI] !isRunning - end");
            }

            // Cancel follows the running state directly, matching the IsRunning check in its click
            // handler.
            this.uiButtonCanc.Enabled = !isRunning;

            // Image 3 is the starting value and FirmwareUpdate's icon. Example: UploadConf picks
            // image 1. Any type not listed below ends with no image.
            this.pbOp.Image = this.opImgList.Images[3];
            if (WizardParameter.OperType == OperationType.DownloadConfiguration)
            {
                this.pbOp.Image = this.opImgList.Images[0];
            }
            else if (WizardParameter.OperType == OperationType.UploadConf)
            {
                this.pbOp.Image = this.opImgList.Images[1];
            }
            else if (WizardParameter.OperType == OperationType.FirmwareUpdate)
            {
                this.pbOp.Image = this.opImgList.Images[3];
            }
            else if (WizardParameter.OperType == OperationType.DeviceInfo)
            {
                this.pbOp.Image = this.opImgList.Images[2];
            }
            else
            {
                this.pbOp.Image = null;
            }

            // The connection icon depends on WizardParameter.ConnType, which no code in this form
            // assigns; an unlisted type clears the image.
            if (WizardParameter.ConnType == SupportedProtocol.Serial)
            {
                this.pbCom.Image = this.commImgList.Images[1];
            }
            else if (WizardParameter.ConnType == SupportedProtocol.USB)
            {
                this.pbCom.Image = this.commImgList.Images[2];
            }
            else if (WizardParameter.ConnType == SupportedProtocol.Ethernet)
            {
                this.pbCom.Image = this.commImgList.Images[0];
            }
            else
            {
                this.pbCom.Image = null;
            }

            // Shows the running icon only while busy, so it is hidden again on every idle status.
            this.pbRun.Visible = isRunning;
        }

        private void pbRun_Click(object sender, EventArgs e)
        {
        }

        private void panelStep_Paint(object sender, PaintEventArgs e)
        {
        }

        #region Testing

        private void pbRun_MouseClick(object sender, MouseEventArgs e)
        {
        }

        #endregion

        /// <summary>
        /// Applica il tema grafico alla form.
        /// </summary>
        private void ApplyTemplate()
        {
            // Theming is skipped when GenericUtility has no theme parser, leaving the designer
            // look.
            if (GenericUtility.ThemeParser != null)
            {
                GenericUtility.ThemeParser.ApplyTheme(this);
            }
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Builds a fixed 610x410 dialog. The step panel fills the area above a 3-pixel disabled
        /// splitter, and the bottom table holds the icon panel and the Back, Next and Cancel
        /// buttons. The "$" texts are placeholders that Localize and the constructor caption
        /// replace. The image lists' index order is what UpdateUI relies on when it picks icons by
        /// position.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormBtESUWizard));
            this.tableLayoutPanelCtrl = new TableLayoutPanel();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.uiButtonBack = new Janus.Windows.EditControls.UIButton();
            this.uiButtonNext = new Janus.Windows.EditControls.UIButton();
            this.panel3 = new Panel();
            this.pbOp = new DevComponents.DotNetBar.Controls.ReflectionImage();
            this.pbCom = new DevComponents.DotNetBar.Controls.ReflectionImage();
            this.pbRun = new DevComponents.DotNetBar.Controls.ReflectionImage();
            this.uiButtonCanc = new Janus.Windows.EditControls.UIButton();
            this.panelStep = new Panel();
            this.opImgList = new ImageList(this.components);
            this.commImgList = new ImageList(this.components);
            this.splitter = new Splitter();
            this.tableLayoutPanel1.SuspendLayout();
            this.panel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanelCtrl
            // 
            this.tableLayoutPanelCtrl.BackColor = Color.WhiteSmoke;
            this.tableLayoutPanelCtrl.BackgroundImage = (Image)resources.GetObject("tableLayoutPanelCtrl.BackgroundImage");
            this.tableLayoutPanelCtrl.BackgroundImageLayout = ImageLayout.Stretch;
            this.tableLayoutPanelCtrl.ColumnCount = 5;
            this.tableLayoutPanelCtrl.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanelCtrl.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanelCtrl.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanelCtrl.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanelCtrl.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanelCtrl.Location = new Point(0, 0);
            this.tableLayoutPanelCtrl.Name = "tableLayoutPanelCtrl";
            this.tableLayoutPanelCtrl.RowCount = 1;
            this.tableLayoutPanelCtrl.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.tableLayoutPanelCtrl.Size = new Size(200, 100);
            this.tableLayoutPanelCtrl.TabIndex = 0;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.BackColor = Color.WhiteSmoke;
            this.tableLayoutPanel1.BackgroundImage = (Image)resources.GetObject("tableLayoutPanel1.BackgroundImage");
            this.tableLayoutPanel1.BackgroundImageLayout = ImageLayout.Stretch;
            this.tableLayoutPanel1.ColumnCount = 5;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.uiButtonBack, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.uiButtonNext, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.panel3, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.uiButtonCanc, 4, 0);
            this.tableLayoutPanel1.Dock = DockStyle.Bottom;
            this.tableLayoutPanel1.Location = new Point(0, 304);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new Size(604, 74);
            this.tableLayoutPanel1.TabIndex = 7;
            this.tableLayoutPanel1.Tag = "plugInForm/tableLayoutPanel";
            // 
            // uiButtonBack
            // 
            this.uiButtonBack.Anchor = AnchorStyles.None;
            this.uiButtonBack.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            this.uiButtonBack.Icon = (Icon)resources.GetObject("uiButtonBack.Icon");
            this.uiButtonBack.Location = new Point(289, 24);
            this.uiButtonBack.Name = "uiButtonBack";
            this.uiButtonBack.Size = new Size(100, 25);
            this.uiButtonBack.TabIndex = 1;
            this.uiButtonBack.Tag = "standardForm/buttonsBack";
            this.uiButtonBack.Text = "$back";
            this.uiButtonBack.Click += new EventHandler(this.uiButtonBack_Click);
            // 
            // uiButtonNext
            // 
            this.uiButtonNext.Anchor = AnchorStyles.None;
            this.uiButtonNext.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            this.uiButtonNext.Icon = (Icon)resources.GetObject("uiButtonNext.Icon");
            this.uiButtonNext.Location = new Point(395, 24);
            this.uiButtonNext.Name = "uiButtonNext";
            this.uiButtonNext.Size = new Size(100, 25);
            this.uiButtonNext.TabIndex = 2;
            this.uiButtonNext.Tag = "standardForm/buttonsNext";
            this.uiButtonNext.Text = "$ahead";
            this.uiButtonNext.Click += new EventHandler(this.uiButtonNext_Click);
            // 
            // panel3
            // 
            this.panel3.BackColor = Color.Transparent;
            this.panel3.Controls.Add(this.pbOp);
            this.panel3.Controls.Add(this.pbCom);
            this.panel3.Controls.Add(this.pbRun);
            this.panel3.Dock = DockStyle.Fill;
            this.panel3.Location = new Point(3, 3);
            this.panel3.Name = "panel3";
            this.panel3.Size = new Size(280, 68);
            this.panel3.TabIndex = 4;
            // 
            // pbOp
            // 
            this.pbOp.BackgroundStyle.TextAlignment = eStyleTextAlignment.Center;
            this.pbOp.Location = new Point(194, 3);
            this.pbOp.Name = "pbOp";
            this.pbOp.Size = new Size(60, 60);
            this.pbOp.TabIndex = 17;
            // 
            // pbCom
            // 
            this.pbCom.BackgroundStyle.TextAlignment = eStyleTextAlignment.Center;
            this.pbCom.Location = new Point(105, 3);
            this.pbCom.Name = "pbCom";
            this.pbCom.Size = new Size(60, 60);
            this.pbCom.TabIndex = 16;
            // 
            // pbRun
            // 
            this.pbRun.BackgroundStyle.TextAlignment = eStyleTextAlignment.Center;
            this.pbRun.Location = new Point(24, 5);
            this.pbRun.Name = "pbRun";
            this.pbRun.Size = new Size(60, 60);
            this.pbRun.TabIndex = 15;
            this.pbRun.MouseClick += new MouseEventHandler(this.pbRun_MouseClick);
            // 
            // uiButtonCanc
            // 
            this.uiButtonCanc.Anchor = AnchorStyles.None;
            this.uiButtonCanc.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            this.uiButtonCanc.Image = (Image)resources.GetObject("uiButtonCanc.Image");
            this.uiButtonCanc.Location = new Point(501, 24);
            this.uiButtonCanc.Name = "uiButtonCanc";
            this.uiButtonCanc.Size = new Size(100, 25);
            this.uiButtonCanc.TabIndex = 3;
            this.uiButtonCanc.Text = "$cancel";
            this.uiButtonCanc.Click += new EventHandler(this.uiButtonCanc_Click);
            // 
            // panelStep
            // 
            this.panelStep.Dock = DockStyle.Fill;
            this.panelStep.Location = new Point(0, 0);
            this.panelStep.Name = "panelStep";
            this.panelStep.Padding = new Padding(5);
            this.panelStep.Size = new Size(604, 301);
            this.panelStep.TabIndex = 5;
            this.panelStep.Paint += new PaintEventHandler(this.panelStep_Paint);
            // 
            // opImgList
            // 
            this.opImgList.ImageStream = (ImageListStreamer)resources.GetObject("opImgList.ImageStream");
            this.opImgList.TransparentColor = Color.Transparent;
            this.opImgList.Images.SetKeyName(0, "web_download.png");
            this.opImgList.Images.SetKeyName(1, "web_upload.png");
            this.opImgList.Images.SetKeyName(2, "about.png");
            this.opImgList.Images.SetKeyName(3, "options.gif");
            this.opImgList.Images.SetKeyName(4, "index_add.png");
            this.opImgList.Images.SetKeyName(5, "web_download.gif");
            this.opImgList.Images.SetKeyName(6, "gear_new.png");
            // 
            // commImgList
            // 
            this.commImgList.ImageStream = (ImageListStreamer)resources.GetObject("commImgList.ImageStream");
            this.commImgList.TransparentColor = Color.Transparent;
            this.commImgList.Images.SetKeyName(0, "client_network.png");
            this.commImgList.Images.SetKeyName(1, "PCI-card_network.png");
            this.commImgList.Images.SetKeyName(2, "plug_usb.png");
            // 
            // splitter
            // 
            this.splitter.BackColor = Color.FromArgb(255, 102, 34);
            this.splitter.Dock = DockStyle.Bottom;
            this.splitter.Enabled = false;
            this.splitter.Location = new Point(0, 301);
            this.splitter.Name = "splitter";
            this.splitter.Size = new Size(604, 3);
            this.splitter.TabIndex = 34;
            this.splitter.TabStop = false;
            this.splitter.Tag = "standardForm/splitter";
            // 
            // FormBtESUWizard
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(604, 378);
            this.ControlBox = false;
            this.Controls.Add(this.panelStep);
            this.Controls.Add(this.splitter);
            this.Controls.Add(this.tableLayoutPanel1);
            this.EnableGlass = false;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.MaximizeBox = false;
            this.MaximumSize = new Size(610, 410);
            this.MinimumSize = new Size(610, 410);
            this.Name = "FormBtESUWizard";
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Tag = "standardForm/mainOffice2007Form";
            this.Text = "$Main Form";
            this.FormClosing += new FormClosingEventHandler(this.FormBtESUWizard_FormClosing);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// Matches the object-argument signature of UpdateUI and ToggleImgStatus so each can pass
        /// itself to Invoke.
        /// </summary>
        private delegate void SafeUpdateUI(object arg);
    }
}

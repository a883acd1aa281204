/*
 * Gathers the launcher's values into a WizardSettings through the constructor and the setters. It
 * serializes them into one XmlDocument for BtESUWizard.RunEmbedded and later deserializes that
 * same document to return the results. GetXmlDocument takes a snapshot, so values set after it
 * reach the document only through another call. GetOperationResults reads whatever the document
 * holds at that moment, so before the wizard has run it returns false, 0 and nulls.
 */
using System.Collections.Generic;
using System.Xml;
using calravia.BtESUWizard.configuration;
using calravia.BtESUWizard.parameters;

namespace calravia.BtESUWizard
{
    /// <summary>The launcher's side of the hand-off: builds the wizard's XML and reads its results back.</summary>
    public class XMLHelper
    {
        /// <summary>
        /// This object holds only the inputs, and results are never read from it.
        /// </summary>
        private readonly WizardSettings _settings = new WizardSettings();
        /// <summary>
        /// The single document that is handed out and read back. RunEmbedded overwrites its content
        /// in place.
        /// </summary>
        private readonly XmlDocument _document = new XmlDocument();

        /// <param name="firmwareFile">The service pack in fwRepositoryFolder; empty takes the newest one there.</param>
        public XMLHelper(string caption, string language, string brand, string fwRepositoryFolder, string dataFolder, string managedFirmwareVersion, string watershedVer,
            string btesu2Ver, string requestUploadVer, string zipConfFileName, string logFolder, short logLevel, int rebootMinDelay, int checkMode, string timeZone,
            string[] usbVidsPids, string firmwareFile)
        {
            _settings.Caption = caption;
            _settings.Language = language;
            _settings.Brand = brand;
            _settings.FwRepositoryFolder = fwRepositoryFolder;
            _settings.DataFolder = dataFolder;
            _settings.ManagedFirmwareVersion = managedFirmwareVersion;
            _settings.WatershedVer = watershedVer;
            _settings.BTESU2Ver = btesu2Ver;
            _settings.RequestUploadVer = requestUploadVer;
            _settings.ZipConfFileName = zipConfFileName;
            _settings.LogFolder = logFolder;
            _settings.LogLevel = logLevel;
            _settings.RebootMinDelay = rebootMinDelay;
            _settings.CheckMode = checkMode;
            _settings.TimeZone = timeZone;
            _settings.UsbVidsPids = usbVidsPids;
            _settings.FirmwareFile = firmwareFile;
        }

        /// <summary>
        /// Operation, DefaultAllowedProtocols and CustomChecks go straight into _settings, so they
        /// take effect at the next GetXmlDocument.
        /// </summary>
        public OperationType Operation
        {
            get { return _settings.Operation; }
            set { _settings.Operation = value; }
        }

        /// <summary>
        /// This is a flag mask. RunEmbedded chooses Ethernet when bit 4 is set, so Serial|Ethernet
        /// (5) gives Ethernet, and otherwise it keeps the mask as it is.
        /// </summary>
        public SupportedProtocol DefaultAllowedProtocols
        {
            get { return _settings.DefaultAllowedProtocols; }
            set { _settings.DefaultAllowedProtocols = value; }
        }

        public int[] CustomChecks
        {
            get { return _settings.CustomChecks; }
            set { _settings.CustomChecks = value; }
        }

        /// <summary>
        /// These credentials reach the wizard inside the XML document along with every other
        /// setting.
        /// </summary>
        public void SetPasswords(string confPwd, string zipFrwPassword, string ftp_user_uploadCfg, string ftp_pwd_uploadCfg, string ftp_user_downloadCfg, string ftp_pwd_downloadCfg,
            string ftp_user_updateFw, string ftp_pwd_updateFw, string ftp_user_confRecovery, string ftp_pwd_confRecovery, string ftp_user_updateRecovery, string ftp_pwd_updateRecovery)
        {
            _settings.ConfPwd = confPwd;
            _settings.ZipFrwPassword = zipFrwPassword;
            _settings.Ftp_user_uploadCfg = ftp_user_uploadCfg;
            _settings.Ftp_pwd_uploadCfg = ftp_pwd_uploadCfg;
            _settings.Ftp_user_downloadCfg = ftp_user_downloadCfg;
            _settings.Ftp_pwd_downloadCfg = ftp_pwd_downloadCfg;
            _settings.Ftp_user_updateFw = ftp_user_updateFw;
            _settings.Ftp_pwd_updateFw = ftp_pwd_updateFw;
            _settings.Ftp_user_ConfRecovery = ftp_user_confRecovery;
            _settings.Ftp_pwd_ConfRecovery = ftp_pwd_confRecovery;
            _settings.Ftp_user_UpdateRecovery = ftp_user_updateRecovery;
            _settings.Ftp_pwd_UpdateRecovery = ftp_pwd_updateRecovery;
        }

        /// <summary>
        /// retryDelayOnReboot ends up in WizardParameter.RetryDelayOnReboot, which is in
        /// milliseconds.
        /// </summary>
        public void SetDevice(string deviceCodeEthOpen, string deviceCodeUSB, string deviceID, int usbSerialTransferResultTimeoutFactor, int usbSerialDefaultReadTimeout,
            int usbSerialTxDelay, int retryDelayOnReboot, int serialOpenPortRetry, int serialOpenPortDelayOnRetry)
        {
            _settings.DeviceCodeEthOpen = deviceCodeEthOpen;
            _settings.DeviceCodeUSB = deviceCodeUSB;
            _settings.DeviceID = deviceID;
            _settings.UsbSerialTransferResultTimeoutFactor = usbSerialTransferResultTimeoutFactor;
            _settings.UsbSerialDefaultReadTimeout = usbSerialDefaultReadTimeout;
            _settings.UsbSerialTxDelay = usbSerialTxDelay;
            _settings.RetryDelayOnReboot = retryDelayOnReboot;
            _settings.SerialOpenPortRetry = serialOpenPortRetry;
            _settings.SerialOpenPortDelayOnRetry = serialOpenPortDelayOnRetry;
        }

        public void AddMultiDeviceInfo(MultiDeviceInfo info)
        {
            // Each call adds one entry with no duplicate check, and after the run DeviceNumber
            // reports the count.
            _settings.Devices.Add(info);
        }

        /// <summary>The document to hand to BtESUWizard.RunEmbedded, which writes the results into it.</summary>
        public XmlDocument GetXmlDocument()
        {
            // This replaces any earlier content, including the results of a previous run.
            _settings.ToXml(_document);
            return _document;
        }

        /// <summary>On a receive, folder and fileName are the received configuration.</summary>
        public void GetOperationResults(out bool operationResult, out int deviceNumber, out string folder, out string fileName, out List<MultiDeviceInfo> multiDeviceInfo)
        {
            // If GetXmlDocument was never called, the document is empty and deserialization throws
            // InvalidOperationException.
            WizardSettings results = WizardSettings.FromXml(_document);
            operationResult = results.OperationCompleted;
            deviceNumber = results.DeviceNumber;
            // RunEmbedded fills these from WizardParameter.ProjectTmpFolder and ZipConfFileName.
            folder = results.Folder;
            fileName = results.FileName;
            // These are new objects built by deserialization, not the ones passed to
            // AddMultiDeviceInfo.
            multiDeviceInfo = results.Devices;
        }
    }
}

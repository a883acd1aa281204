/*
 * Defines the operation and link types and the shared state that the wizard's form, its steps and
 * the launcher read and write. WizardParameter holds plain static fields with no reset, so each
 * value from one run stays until something overwrites it, as RunEmbedded does for the fields it
 * sets. WizardParametersManager is a single shared instance that records whether an operation is
 * running. It raises OperationStatusChanged on every SetRunning.
 */
using System;
using System.Collections.Generic;
using calravia.common.utils;

namespace calravia.BtESUWizard.parameters
{
    public enum OperationType
    {
        DownloadConfiguration,
        UploadConf,
        FirmwareUpdate,
        DeviceInfo
    }

    /// <summary>The links to the device; the allowed ones are a mask of these.</summary>
    [Flags]
    public enum SupportedProtocol
    {
        /// <summary>
        /// The values are powers of two so they combine. For example, USB|Ethernet is 6, and (mask
        /// &amp; Ethernet) != 0 tests for Ethernet.
        /// </summary>
        Serial = 1,
        USB = 2,
        Ethernet = 4
    }

    public enum OperationStatus
    {
        IDLE,
        RUNNING
    }

    public delegate void OperationStatusChangeEventHandler(OperationStatus status);

    /// <summary>The device information read by the last operation.</summary>
    public class DeviceInfo
    {
        public string FwVer;
        public string Status;
        public string PicVersion;
    }

    /// <summary>The wizard's settings and results, shared by the form, the steps and the launcher.</summary>
    public static class WizardParameter
    {
        public static OperationType OperType;
        public static SupportedProtocol DefaultAllowedProtocols;
        public static SupportedProtocol ConnType;
        public static string TimeZone;
        public static int NoCheck;
        /// <summary>
        /// FirmwareFilePath is null when RunEmbedded finds no zip in the repository.
        /// </summary>
        public static string ProjectTmpFolder, ProjectTmpFrwFolder, ManagedFirmwareVersion, DefaultPwd, FirmwareFilePwd, FirmwareFilePath;
        public static string DeviceID, DeviceCodeEthOpen, DeviceCodeUSB, ZipConfFileName, LogFolder;
        public static string Ftp_user_uploadCfg, Ftp_pwd_uploadCfg, Ftp_user_downloadCfg, Ftp_pwd_downloadCfg, Ftp_user_updateFw, Ftp_pwd_updateFw;
        public static string Ftp_user_ConfRecovery, Ftp_pwd_ConfRecovery, Ftp_user_UpdateRecovery, Ftp_pwd_UpdateRecovery;
        public static short LogLevel;
        public static int UsbSerialTransferResultTimeoutFactor, UsbSerialDefaultReadTimeout, UsbSerialTxDelay, SerialOpenPortRetry, SerialOpenPortDelayOnRetry;
        public static string[] UsbVidsPids;
        public static int[] CustomChecks;
        /// <summary>
        /// Static like the rest, so it keeps the previous run's list until it is assigned again.
        /// </summary>
        public static List<MultiDeviceInfo> MultiDeviceFileList;
        public static List<BTFileInfo> FilesTransferList, RestoreCfgFiles;
        public static string IPAddress, PasswordOpen, USBDevice, StartPort, EndPort;
        public static DeviceInfo DevInfo;
        public static bool DowngradeVersEn;
        public static string BTESU2Ver, WatershedVer, RequestUploadVersion;
        /// <summary>Milliseconds.</summary>
        public static int RebootMinDelay, RetryDelayOnReboot;
        /// <summary>
        /// RunEmbedded sets this to the PC's local time when it starts.
        /// </summary>
        public static DateTime DeviceDateTime;
    }

    /// <summary>Whether an operation runs; every change is told to the form and the steps.</summary>
    public class WizardParametersManager
    {
        /// <summary>
        /// Created once, when the class is first used, and returned by every GetInstance.
        /// </summary>
        private static readonly WizardParametersManager _instance = new WizardParametersManager();
        private bool _running;

        public event OperationStatusChangeEventHandler OperationStatusChanged;

        public static WizardParametersManager GetInstance()
        {
            return _instance;
        }

        /// <summary>
        /// The event fires on every call, on the caller's thread, even without a change, so
        /// SetRunning(true) twice raises RUNNING twice.
        /// </summary>
        public void SetRunning(bool running)
        {
            _running = running;
            OperationStatusChanged?.Invoke(running ? OperationStatus.RUNNING : OperationStatus.IDLE);
        }

        public bool IsRunning()
        {
            // False until SetRunning(true) is called.
            return _running;
        }
    }
}

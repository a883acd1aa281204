using System.Net;
using calravia.BtESUProtocol;
using calravia.common.Logging;

namespace calravia.BtESUWizard.service
{
    /// <summary>Holds the wizard's one protocol client, built by Init from the wizard's parameters.</summary>
    public static class BtESUProtocolFactory
    {
        private static ProtocolHelper _instance;

        public static event ResourceClosingStartEventHandler ResourceClosingStart;

        public static event ResourceClosingEndEventHandler ResourceClosingEnd;

        /// <summary>
        /// Only Ethernet is served, so the device codes and the USB/serial settings are not used;
        /// the firmware work folder is the service pack's own.
        /// </summary>
        public static void Init(string projectTmpFolder, string projectTmpFrwFolder, string managedFirmwareVersion, string defaultPwd, string deviceCodeEthOpen, string deviceCodeUSB,
            string ftp_user_uploadCfg, string ftp_pwd_uploadCfg, string ftp_user_downloadCfg, string ftp_pwd_downloadCfg, string ftp_user_updateFw, string ftp_pwd_updateFw,
            string ftp_user_confRecovery, string ftp_pwd_confRecovery, string ftp_user_updateRecovery, string ftp_pwd_updateRecovery,
            string logFolder, short logLevel, int usbSerialTransferResultTimeoutFactor, int usbSerialDefaultReadTimeout, int usbSerialTxDelay,
            int serialOpenPortRetry, int serialOpenPortDelayOnRetry, string[] usbVidsPids)
        {
            DisposeInstance();
            _instance = new ProtocolHelper(projectTmpFolder, managedFirmwareVersion,
                new NetworkCredential(ftp_user_uploadCfg, ftp_pwd_uploadCfg),
                new NetworkCredential(ftp_user_downloadCfg, ftp_pwd_downloadCfg),
                new NetworkCredential(ftp_user_updateFw, ftp_pwd_updateFw),
                new NetworkCredential(ftp_user_confRecovery, ftp_pwd_confRecovery),
                new NetworkCredential(ftp_user_updateRecovery, ftp_pwd_updateRecovery),
                new Logger(logFolder, "BtESUProtocol", logLevel));
        }

        public static ProtocolHelper GetInstance()
        {
            return _instance;
        }

        /// <summary>Waits for the running operation and drops the client.</summary>
        public static void DisposeInstance()
        {
            if (_instance == null)
            {
                return;
            }
            ResourceClosingStart?.Invoke(_instance);
            _instance.Dispose();
            ResourceClosingEnd?.Invoke(_instance);
            _instance = null;
        }
    }
}

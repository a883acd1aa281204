/*
 * Carries every value between the launcher and the wizard through XmlSerializer. FromXml builds a
 * new object from a document, and ToXml replaces a document's content with this object. Only the
 * public fields take part, so adding one adds an element of the same name to the exchange.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using calravia.BtESUWizard.parameters;

namespace calravia.BtESUWizard.configuration
{
    /// <summary>What the launcher hands to the wizard, and the results it gets back, as one XML document.</summary>
    public class WizardSettings
    {
        public string Caption, Language, Brand, FwRepositoryFolder, DataFolder, ManagedFirmwareVersion, WatershedVer, BTESU2Ver, RequestUploadVer;
        public string ZipConfFileName, LogFolder, TimeZone, FirmwareFile;
        public short LogLevel;
        public int RebootMinDelay, CheckMode, RetryDelayOnReboot;
        public string[] UsbVidsPids;
        public string ConfPwd, ZipFrwPassword;
        public string Ftp_user_uploadCfg, Ftp_pwd_uploadCfg, Ftp_user_downloadCfg, Ftp_pwd_downloadCfg, Ftp_user_updateFw, Ftp_pwd_updateFw;
        public string Ftp_user_ConfRecovery, Ftp_pwd_ConfRecovery, Ftp_user_UpdateRecovery, Ftp_pwd_UpdateRecovery;
        public string DeviceCodeEthOpen, DeviceCodeUSB, DeviceID;
        public int UsbSerialTransferResultTimeoutFactor, UsbSerialDefaultReadTimeout, UsbSerialTxDelay, SerialOpenPortRetry, SerialOpenPortDelayOnRetry;
        public OperationType Operation;
        public SupportedProtocol DefaultAllowedProtocols;
        public int[] CustomChecks;
        /// <summary>
        /// Created here so a new object can take devices at once; deserialization fills it when
        /// reading.
        /// </summary>
        public List<MultiDeviceInfo> Devices = new List<MultiDeviceInfo>();

        /// <summary>
        /// These results are set by RunEmbedded and read by XMLHelper.GetOperationResults. They
        /// stay false, 0 and null until the wizard has run.
        /// </summary>
        public bool OperationCompleted;
        public int DeviceNumber;
        public string Folder, FileName;

        /// <summary>
        /// Built once for the type and shared by both methods.
        /// </summary>
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(WizardSettings));

        public static WizardSettings FromXml(XmlDocument xml)
        {
            using (XmlNodeReader reader = new XmlNodeReader(xml))
            {
                return (WizardSettings)Serializer.Deserialize(reader);
            }
        }

        /// <summary>Replaces the content of xml with these settings.</summary>
        public void ToXml(XmlDocument xml)
        {
            using (StringWriter writer = new StringWriter())
            {
                Serializer.Serialize(writer, this);
                // LoadXml replaces the whole document, dropping any nodes that were in it before.
                xml.LoadXml(writer.ToString());
            }
        }
    }
}

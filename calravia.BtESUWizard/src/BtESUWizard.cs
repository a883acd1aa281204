/*
 * Reads the launcher's settings out of the XML document and copies the ones the steps use into
 * WizardParameter's static fields. It then shows FormBtESUWizard modally and writes the results
 * back into the same document. XMLHelper.GetOperationResults reads the results from the document
 * it built, so they reach the launcher only when this is that same document.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using calravia.BtESUWizard.configuration;
using calravia.BtESUWizard.parameters;
using calravia.BtESUWizard.utility;

namespace calravia.BtESUWizard
{
    /// <summary>Runs the wizard inside the configurator.</summary>
    public class BtESUWizard
    {
        /// <summary>Shows the wizard for the settings in xml (from XMLHelper) and writes the results into it.</summary>
        public void RunEmbedded(Form owner, string title, XmlDocument xml)
        {
            WizardSettings s = WizardSettings.FromXml(xml);
            // Language and logging are set up before the form is built.
            GenericUtility.Init(s.Language, s.LogFolder, s.LogLevel);

            // Only the Ethernet link has its steps.
            WizardParameter.ConnType = (s.DefaultAllowedProtocols & SupportedProtocol.Ethernet) != 0 ? SupportedProtocol.Ethernet : s.DefaultAllowedProtocols;
            // Starts as the PC's local time at launch.
            WizardParameter.DeviceDateTime = DateTime.Now;
            // With no FirmwareFile, the newest zip by write time in the repository is taken, or
            // null if there is none. Otherwise the name is joined to the repository, so "fw" and
            // "sp.zip" give "fw\sp.zip".
            WizardParameter.FirmwareFilePath = string.IsNullOrEmpty(s.FirmwareFile) && Directory.Exists(s.FwRepositoryFolder)
                ? Directory.GetFiles(s.FwRepositoryFolder, "*.zip").OrderBy(File.GetLastWriteTime).LastOrDefault()
                : Path.Combine(s.FwRepositoryFolder ?? "", s.FirmwareFile ?? "");
            WizardParameter.BTESU2Ver = s.BTESU2Ver;
            WizardParameter.WatershedVer = s.WatershedVer;
            WizardParameter.RequestUploadVersion = s.RequestUploadVer;
            WizardParameter.RebootMinDelay = s.RebootMinDelay;
            WizardParameter.RetryDelayOnReboot = s.RetryDelayOnReboot;

            using (FormBtESUWizard form = new FormBtESUWizard(title, s.Operation, s.DefaultAllowedProtocols, s.Language, s.DataFolder, s.FwRepositoryFolder,
                s.ManagedFirmwareVersion, s.ConfPwd, s.ZipFrwPassword, s.DeviceID, s.DeviceCodeEthOpen, s.DeviceCodeUSB,
                s.Ftp_user_uploadCfg, s.Ftp_pwd_uploadCfg, s.Ftp_user_downloadCfg, s.Ftp_pwd_downloadCfg, s.Ftp_user_updateFw, s.Ftp_pwd_updateFw,
                s.Ftp_user_ConfRecovery, s.Ftp_pwd_ConfRecovery, s.Ftp_user_UpdateRecovery, s.Ftp_pwd_UpdateRecovery, s.ZipConfFileName, s.LogFolder, s.LogLevel,
                s.UsbSerialTransferResultTimeoutFactor, s.UsbSerialDefaultReadTimeout, s.UsbSerialTxDelay, s.SerialOpenPortRetry, s.SerialOpenPortDelayOnRetry,
                s.TimeZone, s.CheckMode, s.Devices, s.UsbVidsPids, s.CustomChecks))
            {
                // The call blocks until the wizard closes.
                form.ShowDialog(owner);
            }

            // The form class exposes the outcome statically, so it is still readable after the
            // form is disposed.
            s.OperationCompleted = FormBtESUWizard.OperationCompleted;
            // DeviceNumber is the count of the Devices list as it stands when the form closes.
            s.DeviceNumber = s.Devices.Count;
            s.Folder = WizardParameter.ProjectTmpFolder;
            s.FileName = WizardParameter.ZipConfFileName;
            // ToXml replaces the whole document, so the input settings are written back together
            // with the results.
            s.ToXml(xml);
        }
    }
}

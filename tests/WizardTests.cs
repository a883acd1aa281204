/*
 * Tests the wizard-side helpers on their own: the XML round trip between XMLHelper and
 * WizardSettings, and how ExtraFilesRules reads the files queued on a MultiDeviceInfo. It also
 * tests version comparison at different precisions, and checks that every protocol error and
 * status code has a resource text. The round-trip test writes a device into XML and reads it back
 * as WizardSettings. It then edits a file name and the completion flag, writes them into the same
 * document, and reads the results through the helper.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using calravia.BtESUProtocol;
using calravia.BtESUWizard;
using calravia.BtESUWizard.configuration;
using calravia.BtESUWizard.parameters;
using calravia.BtESUWizard.utility;
using calravia.common.utils;
using Xunit;

namespace calravia.tests
{
    public class WizardTests
    {
        [Fact]
        public void HandsTheDevicesToTheWizardAndTheResultsBack()
        {
            MultiDeviceInfo device = new MultiDeviceInfo(0);
            device.SetCfgFileRxConf();
            // Marks the extra in directory 6 to be received, so the rule for Dir 6 reads back as
            // getFile.
            device.SetCfgFileRx(new BTFileInfo { ExtraXmlInfo = new ExtraXmlInfo { Dir = "6" } }, ExtraFileRule.RxActionVal.getFile, "6");
            XMLHelper helper = new XMLHelper("t", "en", "b", "fw", "data", "1.0.0", "1.0.0", "1", "1.0.0", "conf.zip", null, 0, 100, 0, "001", new string[0], "");
            helper.Operation = OperationType.UploadConf;
            helper.AddMultiDeviceInfo(device);
            XmlDocument xml = helper.GetXmlDocument();

            WizardSettings settings = WizardSettings.FromXml(xml);
            Assert.Equal(OperationType.UploadConf, settings.Operation);
            Assert.Equal(ExtraFileRule.RxActionVal.getFile, settings.Devices[0].XtrFilesRules.Single(r => r.Dir == 6).RxAction);
            settings.Devices[0].FileListRx[0].Name = "conf.zip";
            settings.OperationCompleted = true;
            // ToXml writes into the very document the helper built, which is how
            // GetOperationResults sees the changes.
            settings.ToXml(xml);

            bool ok;
            int number;
            string folder, file;
            List<MultiDeviceInfo> devices;
            helper.GetOperationResults(out ok, out number, out folder, out file, out devices);
            Assert.True(ok);
            Assert.Equal("conf.zip", devices[0].FileListRx[0].Name);
        }

        [Fact]
        public void SendsTheConfigurationOnceQueuedAndExtrasByTheirRule()
        {
            MultiDeviceInfo device = new MultiDeviceInfo(0);
            ExtraFilesRules rules = new ExtraFilesRules();
            // The rules object is bound to the device's rule list, so later Set calls on the
            // device show up in its answers.
            rules.SetList(device.XtrFilesRules);
            // Queuing only the extra for directory 6 leaves the configuration unsent.
            device.SetCfgFileTx(new BTFileInfo("f", "mail.zip", "p", true), ExtraFileRule.TxActionVal.Append, true, "6");
            Assert.True(rules.IsExtraToSend(6));
            Assert.False(rules.IsConfToSend());
            device.SetCfgFileTx(new BTFileInfo("f", "conf.zip", "p", false), ExtraFileRule.TxActionVal.Append);
            Assert.True(rules.IsConfToSend());
            // Restoring files clears the send queue and both send answers.
            device.SetCfgRestoreFiles("none", "x", "c", true);
            Assert.False(rules.IsExtraToSend(6) || rules.IsConfToSend());
            Assert.Empty(device.FileListTx);
        }

        [Fact]
        public void ComparesVersionsOnTheNumbersAsked()
        {
            // By default a shorter version equals a longer one that it prefixes, while with MINOR
            // precision 1.0 ranks below 1.0.67.
            Assert.Equal(VersionsHelper.CheckResult.EQUAL, VersionsHelper.CompareVersions("1", "1.0.67"));
            Assert.Equal(VersionsHelper.CheckResult.FIRST_MINOR, VersionsHelper.CompareVersions("1.0.5", "1.0.67"));
            Assert.Equal(VersionsHelper.CheckResult.FIRST_MINOR, VersionsHelper.CompareVersions("1.0", "1.0.67", VersionsHelper.PrecisionRequired.MINOR));
        }

        [Fact]
        public void HasATextForEveryProtocolCode()
        {
            // Null credentials are enough here because only the code-to-text methods are used.
            ProtocolHelper client = new ProtocolHelper(".", "1.0.0", null, null, null, null, null, null);
            foreach (int code in System.Enum.GetValues(typeof(ErrorCodes)))
                Assert.NotNull(GenericUtility.RM.GetString(client.ErrorCodeToStr(code)));
            foreach (int code in System.Enum.GetValues(typeof(StatusCodes)))
                Assert.NotNull(GenericUtility.RM.GetString(client.StatusCodeToStr(code)));
            // The result must combine the resource text with the pattern passed as the second
            // argument.
            Assert.Equal("Log files (*.log)|*.log", GenericUtility.RM.GetString("logFiles", "(*.log)|*.log"));
        }
    }
}

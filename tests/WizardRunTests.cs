/*
 * Runs the BtESUWizard end to end on a dedicated STA thread against the test device from
 * DeviceTests, with a Windows Forms timer acting as the user. Run builds the wizard's XML with
 * XMLHelper and starts the wizard on that thread. Drive's timer types the address and password,
 * clicks Next, closes message boxes and, once the operation has been idle long enough, captures
 * the grid messages and cancels. Run then reads the outcome back through GetOperationResults. The
 * tests chain operations against one device, calling WaitReboot between steps that reboot it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using calravia.BtESUProtocol;
using calravia.BtESUWizard;
using calravia.BtESUWizard.parameters;
using calravia.common.Grids.PropertyGrids;
using calravia.common.utils;
using Xunit;

namespace calravia.tests
{
    /// <summary>The wizard run as the configurator runs it, against the device stand-in; a timer plays the user.</summary>
    [Collection("device")]
    public class WizardRunTests : DeviceTests
    {
        /// <summary>
        /// Holds the grid messages from the latest Run, which RefusesAWrongPasswordOrAddress
        /// inspects.
        /// </summary>
        private List<string> _grid = new List<string>();

        public WizardRunTests() : base("device", FtpUsers)
        {
            // These folders serve as the firmware, data, send and mail folders passed to XMLHelper
            // and the file builders.
            foreach (string folder in new[] { "data", "fw", "send", "mail" })
                Directory.CreateDirectory(Path.Combine(_dir, folder));
        }

        /// <summary>
        /// Runs open, which shows the wizard, with a timer playing the user: it types the address and password,
        /// closes message boxes (their titles go to boxes) and, once the operation is over, exits; returns the grid's messages.
        /// </summary>
        internal static List<string> Drive(Action open, string ip, string pwd, List<string> boxes)
        {
            // This stays empty unless the idle threshold is reached before the wizard closes.
            List<string> grid = new List<string>();
            int idle = 0;
            bool typed = false;
            // A Windows Forms timer ticks on the thread running the message loop. Its ticks are
            // served by the wizard's own loop while open() blocks, so the handler can touch
            // controls directly.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // ToList copies the matching forms first, because closing a box changes
                // Application.OpenForms.
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                {
                    boxes.Add(box.Text);
                    box.Close();
                }
                Form wizard = Application.OpenForms.OfType<FormBtESUWizard>().FirstOrDefault();
                if (wizard == null)
                    return;
                Control[] ip1 = wizard.Controls.Find("editBoxIp1", true);
                Button next = (Button)wizard.Controls.Find("uiButtonNext", true)[0];
                // Typing happens once, and only when the first address box is visible. Address
                // octets are typed as given, so "999" goes in unchanged.
                if (!typed && ip1[0].Visible)
                {
                    typed = true;
                    string[] octets = ip.Split('.');
                    for (int i = 0; i < 4; i++)
                        wizard.Controls.Find("editBoxIp" + (i + 1), true)[0].Text = octets[i];
                    wizard.Controls.Find("editBoxPWDOpen", true)[0].Text = pwd;
                    // BeginInvoke queues the click, so the tick handler returns before the Next
                    // handler runs.
                    wizard.BeginInvoke((Action)next.PerformClick);
                }
                // The idle count resets while nothing has been typed or while the manager reports
                // a running operation. At 100 ms per tick, exceeding 10 means over a second of
                // quiet.
                idle = !typed || WizardParametersManager.GetInstance().IsRunning() ? 0 : idle + 1;
                if (idle > 10)
                {
                    // The messages are copied before Cancel closes the wizard.
                    grid = ((PrpProtocolOperations)wizard.Controls.Find("prpProtocolOperations", true)[0]).Messages.ToList();
                    ((Button)wizard.Controls.Find("uiButtonCanc", true)[0]).PerformClick();
                }
            };
            timer.Start();
            open();
            // The timer is disposed only after open() returns.
            timer.Dispose();
            return grid;
        }

        /// <summary>Runs one operation with the address and password typed in; returns whether it completed.</summary>
        private bool Run(OperationType operation, string ip, string pwd, List<MultiDeviceInfo> devices, out List<MultiDeviceInfo> result)
        {
            XMLHelper helper = new XMLHelper("wizard", "en", "b", Path.Combine(_dir, "fw"), Path.Combine(_dir, "data"), "1.1.0", "1.0.0", "1", "1.0.0",
                "conf.zip", _dir, 1, 100, 0, "001", new string[0], "");
            // "cpwd" and "sppwd" are the passwords the tests use to zip the configuration and the
            // firmware.
            helper.SetPasswords("cpwd", "sppwd", "up", "1", "down", "2", "fw", "3", "crec", "4", "urec", "5");
            helper.SetDevice("", "", "WS", 0, 0, 0, 100, 0, 0);
            helper.Operation = operation;
            helper.DefaultAllowedProtocols = SupportedProtocol.Ethernet;
            devices.ForEach(helper.AddMultiDeviceInfo);
            Exception error = null;
            // Windows Forms requires an STA thread. Exceptions are captured here and asserted null
            // on the test thread.
            Thread ui = new Thread(() =>
            {
                try
                {
                    _grid = Drive(() => new BtESUWizard.BtESUWizard().RunEmbedded(null, "wizard", helper.GetXmlDocument()), ip, pwd, _boxes);
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            // The join is bounded, so a wizard that never closes fails the test instead of hanging
            // it.
            Assert.True(ui.Join(60000));
            Assert.Null(error);
            bool ok;
            int number;
            string folder, file;
            helper.GetOperationResults(out ok, out number, out folder, out file, out result);
            return ok;
        }

        private void WaitReboot()
        {
            // Polls every 50 ms with no time limit, so a device that never clears Rebooting would
            // block the test.
            while (_device.Rebooting)
                Thread.Sleep(50);
        }

        [Fact]
        public void SendsTheConfigurationAndReceivesItIntoTheProject()
        {
            MultiDeviceInfo device = new MultiDeviceInfo(0);
            File.WriteAllText(Path.Combine(_dir, "mail", "mail.conf"), "smtp");
            // The extra file is built from the mail folder with password "xpwd" and directory "6".
            // It is then wrapped for transfer from the send folder.
            BTFileInfo extra = new BTFileInfo(Path.Combine(_dir, "send"), Path.GetFileName(ExtraFileManager.BuildExtraFile(Path.Combine(_dir, "send"), Path.Combine(_dir, "mail"),
                _dir, "xpwd", new ExtraXmlInfo { Id = "1", Dir = "6", Type = "email", Ver = "2.0.0" })), "xpwd", true);
            extra.CreateExtraXMLFileInfo(_dir);
            device.SetCfgFileTx(extra, ExtraFileRule.TxActionVal.Append, true, "6");
            File.WriteAllText(Path.Combine(_dir, "conf.xml"), "<project/>");
            // The configuration zip is protected with "cpwd", the same configuration password set
            // on the helper.
            BTUtil.Zip(Path.Combine(_dir, "send", "conf.zip"), "cpwd", new List<MyZipEntry> { new MyZipEntry(Path.Combine(_dir, "conf.xml"), "") });
            device.SetCfgFileTx(new BTFileInfo(Path.Combine(_dir, "send"), "conf.zip", "cpwd", false), ExtraFileRule.TxActionVal.Append);
            List<MultiDeviceInfo> result;
            Assert.True(Run(OperationType.DownloadConfiguration, "127.0.0.1", "12345", new List<MultiDeviceInfo> { device }, out result));
            // The device root must now hold a conf.zip that opens with "cpwd" and contains
            // conf.xml.
            Assert.NotNull(BTUtil.UnzipSingleFile(Path.Combine(_device.Root, "conf.zip"), "cpwd", _dir, "conf.xml", false, true));
            Assert.True(File.Exists(Path.Combine(_device.Root, "extra", "6", extra.Name)));
            Assert.Equal("01", _device.Clock.Split('*')[3].Substring(1));
            // The next Run must not start while the device is still rebooting.
            WaitReboot();

            device = new MultiDeviceInfo(0);
            device.SetCfgFileRxConf();
            // This asks for the extra file in directory "6" to be fetched back.
            device.SetCfgFileRx(new BTFileInfo { ExtraXmlInfo = new ExtraXmlInfo { Dir = "6", Ver = "2.0.0" } }, ExtraFileRule.RxActionVal.getFile, "6");
            Assert.True(Run(OperationType.UploadConf, "127.0.0.1", "12345", new List<MultiDeviceInfo> { device }, out result));
            Assert.True(File.Exists(Path.Combine(_dir, "data", "conf.zip")));
            // Index 1 is taken as the fetched extra file, which must open with "xpwd" and contain
            // mail.conf.
            BTFileInfo mail = result[0].FileListRx[1];
            Assert.NotNull(BTUtil.UnzipSingleFile(Path.Combine(mail.Folder, mail.Name), "xpwd", _dir, "mail.conf", false, true));

            device = new MultiDeviceInfo(0);
            device.SetCfgFileRxConf();
            // Nothing was sent to directory "7", so this upload is expected to fail.
            device.SetCfgFileRx(new BTFileInfo { ExtraXmlInfo = new ExtraXmlInfo { Dir = "7" } }, ExtraFileRule.RxActionVal.getInfo, "7");
            Assert.False(Run(OperationType.UploadConf, "127.0.0.1", "12345", new List<MultiDeviceInfo> { device }, out result));
        }

        [Fact]
        public void UpdatesTheFirmwareAndReadsTheNewVersion()
        {
            // The firmware zip carries version 1.1.0 under the "sppwd" password.
            ProtocolTests.MakeZip(Path.Combine(_dir, "fw", "sp.zip"), "sppwd", "version.txt", "1.1.0");
            List<MultiDeviceInfo> result;
            Assert.True(Run(OperationType.FirmwareUpdate, "127.0.0.1", "12345", new List<MultiDeviceInfo>(), out result));
            WaitReboot();
            Assert.True(Run(OperationType.DeviceInfo, "127.0.0.1", "12345", new List<MultiDeviceInfo>(), out result));
            // DevInfo is static and is filled by the DeviceInfo run just completed.
            Assert.Equal("1.1.0", WizardParameter.DevInfo.FwVer);

            // With the device reporting corrupted extras and a different version, the update must
            // still install 1.1.0. Only the device version is asserted, not the run's result.
            _device.Status = (int)ProtocolHelper.DeviceStatus.extra_corrupted;
            _device.Version = "1.2.0";
            Run(OperationType.FirmwareUpdate, "127.0.0.1", "12345", new List<MultiDeviceInfo>(), out result);
            Assert.Equal("1.1.0", _device.Version);
        }

        [Fact]
        public void RefusesAWrongPasswordOrAddress()
        {
            List<MultiDeviceInfo> result;
            // A wrong OPEN password must fail and leave the refusal text in the grid.
            Assert.False(Run(OperationType.DeviceInfo, "127.0.0.1", "54321", new List<MultiDeviceInfo>(), out result));
            Assert.Contains(_grid, m => m.EndsWith("The device refused the OPEN password."));
            // An octet above 255 must raise an "Attention" box and leave no grid messages.
            Assert.False(Run(OperationType.DeviceInfo, "127.0.0.999", "12345", new List<MultiDeviceInfo>(), out result));
            Assert.Contains("Attention", _boxes);
            Assert.Empty(_grid);
        }
    }
}

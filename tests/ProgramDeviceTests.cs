using System;
using System.Configuration;
using System.IO;
using System.Threading;
using calravia.common.utils;
using calravia.WSConfig.Common.StaticManagers;
using calravia.WSConfig.Configurator;
using calravia.WSConfig.Configurator.Utilities;
using Xunit;

namespace calravia.tests
{
    /// <summary>The device jobs from the started program (its settings file, AppController) against the device stand-in.</summary>
    [Collection("device")]
    public class ProgramDeviceTests : DeviceTests
    {
        /// <summary>The stand-in keeps its files in the test's folder, with the FTP users of its own settings.</summary>
        public ProgramDeviceTests()
            : base(string.Empty, ConfigurationManager.OpenExeConfiguration(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DeviceSimulator.exe")).AppSettings.Settings["btesu.ftpUsers"].Value)
        {
        }

        /// <summary>Sends a new project with this name, then receives it into another one from the device
        /// with this firmware version.</summary>
        private void SendAndReceive(string name, string receiveVersion)
        {
            StartTests.RunProgram(() =>
            {
                AppFolderManager.InitAppFolders(0);
                AppHelper.Controller.InitProject(name);
                WizardRunTests.Drive(() => AppHelper.Controller.DownloadExtraAndConfAction(AppHelper.AppMainForm, true), "127.0.0.1", "12345", _boxes);
                while (_device.Rebooting)
                    Thread.Sleep(50);

                _device.Version = receiveVersion;
                AppFolderManager.InitAppFolders(0);
                AppHelper.Controller.InitProject("Other");
                WizardRunTests.Drive(() => AppHelper.Controller.UploadAction(AppHelper.AppMainForm, true), "127.0.0.1", "12345", _boxes);
                Assert.Equal(name, AppHelper.TreeManager.GetTreeView.Nodes[0].Text);
            });
            Assert.Empty(_boxes);
        }

        [Fact]
        public void SendsTheProjectAndReceivesItIntoANewOne()
        {
            SendAndReceive("Sent", "1.0.0");
            Assert.Contains("<nome>Sent</nome>", File.ReadAllText(BTUtil.UnzipSingleFile(Path.Combine(_dir, "conf.zip"), AppAttributes.DefaultPwd, _dir, AppAttributes.ConfXml, false, true)));
            Assert.Single(Directory.GetFiles(Path.Combine(_dir, "extra", "6"), "*.zip"));
        }

        /// <summary>A firmware older than the extras' gives the configuration alone: the project opens from it.</summary>
        [Fact]
        public void ReceivesFromADeviceWithoutExtras()
        {
            SendAndReceive("Old", "0.8.2");
        }
    }
}

/*
 * Runs the protocol client against an in-process simulated device. The base class starts a Device
 * on ports chosen at start and points the static ProtocolSettings at them. The test class builds a
 * ProtocolHelper whose FTP credentials match the device's user list. Each test starts an operation
 * with a Begin call and reads its outcome through Result. Operations that reboot the device are
 * followed by WaitReboot, so the next request meets a running device. ProtocolSettings is
 * process-wide, so these tests must not run in parallel, and Dispose stops the device and deletes
 * the whole temp folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using calravia.BtESUProtocol;
using calravia.common.utils;
using DeviceSimulator;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace calravia.tests
{
    /// <summary>
    /// A device stand-in for each test, started in-process on 127.0.0.1 in a folder of its own, on free
    /// ports that the protocol client is given.
    /// </summary>
    public abstract class DeviceTests : IDisposable
    {
        /// <summary>
        /// User:password pairs for the device's FTP server; the five NetworkCredential values built
        /// in ProtocolTests must match them pair by pair.
        /// </summary>
        protected const string FtpUsers = "up:1;down:2;fw:3;crec:4;urec:5";
        /// <summary>
        /// A GUID in N format gives each test instance its own folder, so tests do not share files
        /// and Dispose can delete it whole.
        /// </summary>
        protected readonly string _dir = Path.Combine(Path.GetTempPath(), "calravia-device-" + Guid.NewGuid().ToString("N"));
        protected readonly Device _device;
        protected readonly List<string> _boxes = new List<string>();

        /// <summary>The stand-in keeps its files in deviceFolder under the test's folder.</summary>
        protected DeviceTests(string deviceFolder, string ftpUsers)
        {
            // RebootMs 300 keeps simulated reboots short: at 50 ms per poll, WaitReboot loops
            // about six times.
            _device = new Device(Path.Combine(_dir, deviceFolder), ftpUsers) { RebootMs = 300 };
            // Ports of 0 leave the choice to the device, and the ports actually used are read back
            // from CommandPort and FtpPort just below.
            _device.Start(0, 0, 0);
            // From here every client in the process talks to this device, because ProtocolSettings
            // is static.
            ProtocolSettings.CommandPort = _device.CommandPort;
            ProtocolSettings.FtpPort = _device.FtpPort;
        }

        public void Dispose()
        {
            _device.Dispose();
            // The recursive delete runs after the device is disposed and removes the device folder
            // and tmp together.
            Directory.Delete(_dir, true);
        }
    }

    /// <summary>The protocol client against the device stand-in.</summary>
    [Collection("device")]
    public class ProtocolTests : DeviceTests
    {
        private readonly ProtocolHelper _client;

        public ProtocolTests() : base("device", FtpUsers)
        {
            // The client's working folder; received files land here, as the conf.zip comparison in
            // SendsTheConfigurationAndReceivesItBack checks.
            Directory.CreateDirectory(Path.Combine(_dir, "tmp"));
            // Credentials follow the FtpUsers order up, down, fw, crec, urec; version 1.1.0 is the
            // same text that the firmware test's service pack carries in version.txt.
            _client = new ProtocolHelper(Path.Combine(_dir, "tmp"), "1.1.0", new NetworkCredential("up", "1"), new NetworkCredential("down", "2"),
                new NetworkCredential("fw", "3"), new NetworkCredential("crec", "4"), new NetworkCredential("urec", "5"), null);
        }

        /// <summary>
        /// Writes a one-entry zip encrypted with pwd, holding text as UTF-8. The using block closes
        /// the stream and finishes the archive before the path is returned.
        /// </summary>
        public static string MakeZip(string path, string pwd, string entry, string text)
        {
            using (ZipOutputStream zip = new ZipOutputStream(File.Create(path)) { Password = pwd })
            {
                zip.PutNextEntry(new ZipEntry(entry));
                byte[] data = System.Text.Encoding.UTF8.GetBytes(text);
                zip.Write(data, 0, data.Length);
            }
            return path;
        }

        /// <summary>
        /// Reads the outcome of the last Begin call, discards its extra argument, and hands back
        /// the numeric code for checks such as ErrorCodeToStr.
        /// </summary>
        private OpResult Result(out int code)
        {
            OpResult result;
            object arg;
            _client.GetOperationResult(out result, out code, out arg);
            return result;
        }

        private void WaitReboot()
        {
            // Polls every 50 ms with no time limit of its own.
            while (_device.Rebooting)
            {
                Thread.Sleep(50);
            }
        }

        [Fact]
        public void ReadsDeviceInformation()
        {
            // Status 3 must come back as the fourth raw field, and directory 6 as the extra
            // incompatible directory.
            _device.Status = 3;
            _device.IncompatibleDirs.Add("6");
            string[] args = { "127.0.0.1", "12345", "0", "0" };
            _client.BeginRequestDeviceInfo(Protocol.ETHERNET, ref args);
            int code;
            Assert.Equal(OpResult.RESULT_OK, Result(out code));
            Assert.Equal(new[] { "1", "0", "0", "3" }, _client.GetRawDeviceInfo());
            Assert.Equal("6", _client.GetDeviceInfo(ProtocolHelper.DeviceInfos.ExtraIncompatibleDir));
        }

        [Fact]
        public void SendsTheConfigurationAndReceivesItBack()
        {
            Directory.CreateDirectory(Path.Combine(_dir, "mail"));
            File.WriteAllText(Path.Combine(_dir, "mail", "mail.conf"), "smtp");
            string extra = ExtraFileManager.BuildExtraFile(_dir, Path.Combine(_dir, "mail"), Path.Combine(_dir, "tmp"), "xpwd",
                new ExtraXmlInfo { Id = "1", Dir = "6", Type = "email", Ver = "2.0.0" });
            // The third and fourth arguments give the folder and name of the extra to send, and
            // the fifth gives its zip password.
            string[] args = { "127.0.0.1", "12345", _dir, Path.GetFileName(extra), "xpwd", "0", "0", "0", "0" };
            _client.BeginDownloadExtra(Protocol.ETHERNET, ref args);
            int code;
            Assert.Equal(OpResult.RESULT_OK, Result(out code));
            string conf = MakeZip(Path.Combine(_dir, "conf.zip"), "cpwd", "conf.xml", "<project/>");
            // The sixth argument is the clock text the device must hold afterwards, as the Clock
            // assert checks.
            args = new[] { "127.0.0.1", "12345", _dir, "conf.zip", "cpwd", "09*05*07*001*02*03*03*2020", "0", "0" };
            _client.BeginDownloadConfig(Protocol.ETHERNET, ref args);
            Assert.Equal(OpResult.RESULT_OK, Result(out code));
            Assert.Equal("09*05*07*001*02*03*03*2020", _device.Clock);
            // Sending the configuration starts a reboot, so WaitReboot must come before the next
            // request.
            Assert.True(_device.Rebooting);
            WaitReboot();

            args = new[] { "127.0.0.1", "12345", "0", "0" };
            _client.BeginUploadConfig(Protocol.ETHERNET, ref args);
            Assert.Equal(OpResult.RESULT_OK, Result(out code));
            // The received conf.zip must match the sent one byte for byte.
            Assert.Equal(File.ReadAllBytes(conf), File.ReadAllBytes(Path.Combine(_dir, "tmp", "conf.zip")));
            args = new[] { "127.0.0.1", "12345", "6", "2.0.0", "0", "0" };
            _client.BeginUploadExtra(Protocol.ETHERNET, ref args);
            Assert.Equal(OpResult.RESULT_OK, Result(out code));
            BTFileInfo received = _client.LastUploadedFileInfo;
            Assert.Equal(File.ReadAllBytes(extra), File.ReadAllBytes(Path.Combine(received.Folder, received.Name)));
            // Version 2.0.0 splits into V, R and B parts 2, 0 and 0, and Id 1 comes from the
            // ExtraXmlInfo passed to BuildExtraFile.
            Assert.Equal(new[] { "1", "2", "0", "0" }, new[] { received.ExtraXmlInfo.Id, received.ExtraXmlInfo.Ver_V, received.ExtraXmlInfo.Ver_R, received.ExtraXmlInfo.Ver_B });
            args = new[] { "127.0.0.1", "12345", "6", "0" };
            _client.BeginRequestExtraInfo(Protocol.ETHERNET, ref args);
            Assert.Equal(OpResult.RESULT_OK, Result(out code));
            Assert.Equal("2", _client.GetDeviceInfo(ProtocolHelper.DeviceInfos.ExtraFileVerV, "6"));
        }

        [Fact]
        public void UpdatesTheFirmwareFromAServicePack()
        {
            string sp = MakeZip(Path.Combine(_dir, "sp.zip"), "sppwd", "version.txt", "1.1.0");
            Assert.Equal(ErrorCodes.NONE, _client.GetSPInfo(sp, "sppwd", 0).ErrorCode);
            // A wrong zip password must yield SP_INVALID rather than an exception.
            Assert.Equal(ErrorCodes.SP_INVALID, _client.GetSPInfo(sp, "wrong", 0).ErrorCode);
            _device.Status = 2;
            string[] args = { "127.0.0.1", "12345", sp, "sppwd", "0", "False", "0", "", "0" };
            _client.BeginFirmwareUpdateRecovery(Protocol.ETHERNET, ref args);
            int code;
            Assert.Equal(OpResult.RESULT_OK, Result(out code));
            // Recovery must move Status from 2 to 1.
            Assert.Equal(1, _device.Status);
            WaitReboot();
            // The same args are reused for the normal update once the reboot has ended.
            _client.BeginFirmwareUpdate(Protocol.ETHERNET, ref args);
            Assert.Equal(OpResult.RESULT_OK, Result(out code));
            WaitReboot();

            args = new[] { "127.0.0.1", "12345", "0", "0" };
            _client.BeginRequestDeviceInfo(Protocol.ETHERNET, ref args);
            Assert.Equal(OpResult.RESULT_OK, Result(out code));
            Assert.Equal(new[] { "1", "1", "0", "0" }, _client.GetRawDeviceInfo());
        }

        [Fact]
        public void FindsTheDeviceOnThisMachine()
        {
            _device.ModelName = "WS";
            ProtocolSettings.DiscoveryPort = _device.DiscoveryPort;
            CalraVia.Common.BtDRAF.BtDRAF finder = new CalraVia.Common.BtDRAF.BtDRAF();
            ManualResetEvent stopped = new ManualResetEvent(false);
            finder.StopWait += () => stopped.Set();
            // The 500 ms timeout keeps the search short and is set back to 5000 for later tests
            // that share ProtocolSettings.
            ProtocolSettings.Timeout = 500;
            finder.Refresh();
            Assert.True(stopped.WaitOne(5000));
            ProtocolSettings.Timeout = 5000;
            // The filter matches the ModelName WS set on the device, and the XML is compared as
            // exact text, so order and whitespace matter.
            Assert.Equal("<devices><device><friendlyname>Device stand-in</friendlyname><mac>00:03:50:00:00:01</mac><ip>127.0.0.1</ip></device></devices>",
                finder.GetDevices("ModelName", "WS"));
        }

        [Fact]
        public void RefusesAWrongPasswordAndAnUnreachableDevice()
        {
            // Only the second argument differs from the working requests (54321 instead of 12345),
            // and that draws WRONG_PASSWORD.
            string[] args = { "127.0.0.1", "54321", "0", "0" };
            _client.BeginRequestDeviceInfo(Protocol.ETHERNET, ref args);
            int code;
            Assert.Equal(OpResult.RESULT_ERROR, Result(out code));
            Assert.Equal("protocol.error.WRONG_PASSWORD", _client.ErrorCodeToStr(code));

            // With the device disposed, nothing answers on its port, giving CONNECTION_FAILED.
            _device.Dispose();
            args = new[] { "127.0.0.1", "12345", "0", "0" };
            _client.BeginRequestDeviceInfo(Protocol.ETHERNET, ref args);
            Assert.Equal(OpResult.RESULT_ERROR, Result(out code));
            Assert.Equal(ErrorCodes.CONNECTION_FAILED, (ErrorCodes)code);
        }
    }
}

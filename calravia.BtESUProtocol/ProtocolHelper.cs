/*
 * Runs device operations one at a time. Each public Begin* method hands an action to Begin, which
 * waits for the previous Task, resets the result and runs the action on Task.Run inside a
 * DeviceSession opened with args[0] and args[1]. The outcome lands in _result, _code and _arg,
 * which GetOperationResult reads after blocking until the task ends. Actions also cache device
 * replies: INFO into _deviceInfo and EXTRAINFO by directory into _extraInfo, which the
 * GetDeviceInfo overloads read later. Files move over FTP through Upload and Download, which share
 * Copy for the byte loop and its ReportProgress percentages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using calravia.common.Logging;
using calravia.common.utils;
using ICSharpCode.SharpZipLib.Zip;

namespace calravia.BtESUProtocol
{
    /// <summary>
    /// The device protocol client over Ethernet. Each Begin* runs one operation on a worker thread
    /// (after the previous one has ended); GetOperationResult waits for it and the Get*Info members
    /// read what it cached. Device commands go over the command channel, authenticated by the OPEN
    /// password; files go over FTP with the credential pair of their kind.
    /// </summary>
    public class ProtocolHelper : IDisposable
    {
        /// <summary>
        /// The first six members index the INFO reply in _deviceInfo. ExtraFileId to ExtraFileVerB
        /// are offset by ExtraFileId into an EXTRAINFO reply, giving indexes 0 to 3.
        /// </summary>
        public enum DeviceInfos
        {
            FirmwareReleaseVersion,
            FirmwareMajor,
            FirmwareMinor,
            FirmwareStatus,
            PAC_VERSION,
            ExtraIncompatibleDir,
            ExtraFileId,
            ExtraFileVerV,
            ExtraFileVerR,
            ExtraFileVerB
        }

        /// <summary>
        /// SendCredential compares the FirmwareStatus text with the number of recovery, "1", to
        /// pick an FTP credential.
        /// </summary>
        public enum DeviceStatus
        {
            mod = 0,
            recovery = 1,
            recovery_corrupted = 2,
            extra_corrupted = 3,
            pre_ristro = 4
        }

        public enum ProtocolOperation
        {
            DEVICE_INFO,
            GET_EXTRA_INFO,
            FIRMWARE_UPDATE,
            FIRMWARE_UPDATE_RECOVERY,
            SEND_EXTRA,
            SEND_ZIP,
            RECEIVE_EXTRA,
            RECEIVE_CFG
        }

        public event ReportProgressHandler ReportProgress;

        private readonly string _tmpFolder;
        private readonly string _managedFirmwareVersion;
        /// <summary>
        /// Download always uses _uploadCfg. Upload gets _downloadCfg or _confRecovery from
        /// SendCredential, or _updateFw or _updateRecovery for service packs.
        /// </summary>
        private readonly NetworkCredential _uploadCfg, _downloadCfg, _updateFw, _confRecovery, _updateRecovery;
        private readonly Logger _logger;
        /// <summary>
        /// Keyed by extra directory, written on the worker thread by BeginRequestExtraInfo and
        /// BeginUploadExtra, read by GetDeviceInfo(info, extraDir).
        /// </summary>
        private readonly Dictionary<string, string[]> _extraInfo = new Dictionary<string, string[]>();
        private Task _operation;
        /// <summary>
        /// Begin sets this back to -1 before each task; the task then sets RESULT_OK or
        /// RESULT_ERROR.
        /// </summary>
        private OpResult _result = (OpResult)(-1);
        private ErrorCodes _code;
        private object _arg;
        private string[] _deviceInfo;

        public ProtocolHelper(string projectTmpFolder, string managedFirmwareVersion, NetworkCredential uploadCfg, NetworkCredential downloadCfg, NetworkCredential updateFw, NetworkCredential confRecovery, NetworkCredential updateRecovery, Logger logger)
        {
            _tmpFolder = projectTmpFolder;
            _managedFirmwareVersion = managedFirmwareVersion;
            _uploadCfg = uploadCfg;
            _downloadCfg = downloadCfg;
            _updateFw = updateFw;
            _confRecovery = confRecovery;
            _updateRecovery = updateRecovery;
            // A null logger is replaced here, so the Log calls below need no null check.
            _logger = logger ?? new Logger();
        }

        /// <summary>
        /// Set only by BeginUploadExtra, after its download succeeds.
        /// </summary>
        public BTFileInfo LastUploadedFileInfo { get; private set; }

        #region operations
        /// <summary>[ip, pwd, update_fw, noCheck]</summary>
        public void BeginRequestDeviceInfo(Protocol p, ref string[] args)
        {
            Begin(p, args, (a, s) =>
            {
                Report(OpType.OP_TYPE_START, 0, StatusCodes.READING_INFO, a[0]);
                // The whole reply is kept, so later SendCredential and GetDeviceInfo calls read
                // it.
                _deviceInfo = s.Send("INFO");
            });
        }

        /// <summary>[ip, pwd, dir, update_fw]</summary>
        public void BeginRequestExtraInfo(Protocol p, ref string[] args)
        {
            // A second read of the same directory replaces the earlier entry.
            Begin(p, args, (a, s) => _extraInfo[a[2]] = s.Send("EXTRAINFO", a[2]));
        }

        /// <summary>[ip, pwd, folder, file, zipPwd, restartAfter, noCheck, update_fw, checkID]</summary>
        public void BeginDownloadExtra(Protocol p, ref string[] args)
        {
            Begin(p, args, (a, s) =>
            {
                BTFileInfo extra = new BTFileInfo(a[2], a[3], a[4], true);
                // The EXTRA command below takes Dir, Id and Ver from the ExtraXmlInfo this fills.
                extra.CreateExtraXMLFileInfo(_tmpFolder);
                // With no INFO read yet, GetDeviceInfo returns null and SendCredential falls back
                // to _downloadCfg.
                Upload(s, a[0], SendCredential(), Path.Combine(a[2], a[3]));
                // Sends restartAfter a[5] and checkID a[8]; a[6] and a[7] are not read by this
                // action.
                s.Send("EXTRA", extra.ExtraXmlInfo.Dir, a[3], a[4], extra.ExtraXmlInfo.Id, extra.ExtraXmlInfo.Ver, a[5], a[8]);
            });
        }

        /// <summary>[ip, pwd, folder, file, zipPwd, dateTime, noCheck, update_fw]; the device restarts on it.</summary>
        public void BeginDownloadConfig(Protocol p, ref string[] args)
        {
            Begin(p, args, (a, s) =>
            {
                // The file is uploaded before SETTIME and CONF, because CONF names it by a[3] and
                // the device restarts on that command, so it comes last.
                Upload(s, a[0], SendCredential(), Path.Combine(a[2], a[3]));
                Report(OpType.OP_TYPE_START, 0, StatusCodes.SETTING_CLOCK, a[5]);
                s.Send("SETTIME", a[5]);
                Report(OpType.OP_TYPE_START, 0, StatusCodes.RESTARTING, a[0]);
                s.Send("CONF", a[3], a[4]);
            });
        }

        /// <summary>[ip, pwd, noCheck, update_fw]: the configuration goes to the project temp folder.</summary>
        public void BeginUploadConfig(Protocol p, ref string[] args)
        {
            // The remote name and the local name are the same; File.Create in Download overwrites
            // an earlier copy in the temp folder.
            Begin(p, args, (a, s) => Download(a[0], _uploadCfg, ProtocolSettings.ConfFileName, Path.Combine(_tmpFolder, ProtocolSettings.ConfFileName)));
        }

        /// <summary>[ip, pwd, dir, ver, noCheck, update_fw]</summary>
        public void BeginUploadExtra(Protocol p, ref string[] args)
        {
            Begin(p, args, (a, s) =>
            {
                // Reply layout as used here: [0] id, [1] to [3] version parts, [4] remote file
                // name, [5] the BTFileInfo third argument.
                string[] info = _extraInfo[a[2]] = s.Send("EXTRAINFO", a[2]);
                Download(a[0], _uploadCfg, "extra/" + a[2] + "/" + info[4], Path.Combine(_tmpFolder, info[4]));
                ExtraXmlInfo xml = new ExtraXmlInfo { Dir = a[2], Id = info[0], Ver_V = info[1], Ver_R = info[2], Ver_B = info[3] };
                // Joins three elements from index 1, so "2", "0", "7" gives "2.0.7".
                xml.Ver = string.Join(".", info, 1, 3);
                LastUploadedFileInfo = new BTFileInfo(_tmpFolder, info[4], info[5], true) { ExtraXmlInfo = xml };
            });
        }

        /// <summary>[ip, pwd, spPath, spPwd, noCheck, downgrade, update_fw (forces the update), -, -]</summary>
        public void BeginFirmwareUpdate(Protocol p, ref string[] args)
        {
            Begin(p, args, (a, s) => SendServicePack(a, s, _updateFw, "UPDATE"));
        }

        /// <summary>Same layout as BeginFirmwareUpdate.</summary>
        public void BeginFirmwareUpdateRecovery(Protocol p, ref string[] args)
        {
            Begin(p, args, (a, s) => SendServicePack(a, s, _updateRecovery, "RECOVERY"));
        }

        /// <summary>Reads the version in the service pack; with noCheck 0 it must be the managed one.</summary>
        public ServicePackInfo GetSPInfo(string spPath, string spPwd, int noCheck)
        {
            ServicePackInfo info = new ServicePackInfo();
            try
            {
                // Any exception while opening the zip or reading version.txt becomes SP_INVALID,
                // and the version check is skipped.
                info.FrwVersion = ReadServicePackVersion(spPath, spPwd);
            }
            catch (Exception ex)
            {
                _logger.Log("[ProtocolHelper][GetSPInfo] " + ex.Message);
                info.ErrorCode = ErrorCodes.SP_INVALID;
                return info;
            }
            // Only noCheck 0 checks the version, and only EQUAL passes; noCheck 1 accepts any
            // readable version.
            if (noCheck == 0 && VersionsHelper.CompareVersions(info.FrwVersion, _managedFirmwareVersion) != VersionsHelper.CheckResult.EQUAL)
            {
                info.ErrorCode = ErrorCodes.SP_VERSION_NOT_ALLOWED;
            }
            return info;
        }

        public static string ReadServicePackVersion(string spPath, string spPwd)
        {
            using (ZipFile zip = new ZipFile(spPath))
            {
                zip.Password = spPwd;
                using (StreamReader reader = new StreamReader(zip.GetInputStream(zip.GetEntry("version.txt"))))
                {
                    // Trimmed so a trailing newline in version.txt does not break the comparison.
                    return reader.ReadToEnd().Trim();
                }
            }
        }

        private void SendServicePack(string[] a, DeviceSession s, NetworkCredential credential, string command)
        {
            // a[4] must parse as an int; a FormatException here is not a DeviceException, so Begin
            // reports TRANSFER_FAILED.
            ServicePackInfo sp = GetSPInfo(a[2], a[3], int.Parse(a[4]));
            if (sp.ErrorCode != ErrorCodes.NONE)
            {
                throw new DeviceException(sp.ErrorCode, a[2]);
            }
            // INFO is read again so the check uses the device's current version and later
            // GetDeviceInfo calls see it.
            _deviceInfo = s.Send("INFO");
            // Release, major and minor joined, e.g. "3", "1", "4" gives "3.1.4".
            string deviceVersion = string.Join(".", _deviceInfo, 0, 3);
            // Passes when a[6] is "1" or a[5] is "1" or "True" in any case. Otherwise a
            // FIRST_MINOR result for the pack against the device version throws.
            if (a[6] != "1" && !bool.TrueString.Equals(a[5], StringComparison.OrdinalIgnoreCase) && a[5] != "1"
                && VersionsHelper.CompareVersions(sp.FrwVersion, deviceVersion) == VersionsHelper.CheckResult.FIRST_MINOR)
            {
                throw new DeviceException(ErrorCodes.SP_VERSION_NOT_ALLOWED, sp.FrwVersion);
            }
            Upload(s, a[0], credential, a[2]);
            Report(OpType.OP_TYPE_START, 0, StatusCodes.UPDATING_FIRMWARE, sp.FrwVersion);
            // Only the file name is sent, matching the incoming/<name> path Upload wrote to.
            s.Send(command, Path.GetFileName(a[2]), a[3]);
        }
        #endregion

        #region results
        public void GetOperationResult(out OpResult result, out int resultCode, out object arg)
        {
            // Timeout.Infinite blocks until the task ends, so the three values read below are
            // final.
            WaitEndOperation(Timeout.Infinite);
            result = _result;
            resultCode = (int)_code;
            arg = _arg;
        }

        /// <summary>Waits up to ms for the running operation; with untilEnd false it only waits ms.</summary>
        public bool WaitEndOperation(int ms, bool untilEnd)
        {
            if (!untilEnd)
            {
                // Returns true after the sleep whether or not an operation is still running.
                Thread.Sleep(ms);
                return true;
            }
            // Copied to a local, so a Begin that replaces _operation cannot change the task being
            // waited on. No operation yet returns true.
            Task operation = _operation;
            return operation == null || operation.Wait(ms);
        }

        public bool WaitEndOperation(int ms)
        {
            return WaitEndOperation(ms, true);
        }

        /// <summary>From the last device or extra information read; null when not read.</summary>
        public string GetDeviceInfo(DeviceInfos info)
        {
            // ExtraIncompatibleDir holding "-" reads as null, the same as no information.
            string value = _deviceInfo == null ? null : _deviceInfo[(int)info];
            return info == DeviceInfos.ExtraIncompatibleDir && value == "-" ? null : value;
        }

        public string GetDeviceInfo(DeviceInfos info, string extraDir)
        {
            string[] extra;
            // Only members from ExtraFileId on map into the array; ExtraFileVerR gives index 2.
            return _extraInfo.TryGetValue(extraDir, out extra) ? extra[info - DeviceInfos.ExtraFileId] : null;
        }

        /// <summary>Release, major, minor and status of the last device information read.</summary>
        public string[] GetRawDeviceInfo()
        {
            // The first four INFO fields, matching the first four DeviceInfos members.
            return _deviceInfo == null ? null : _deviceInfo.Take(4).ToArray();
        }

        public string ErrorCodeToStr(int code)
        {
            // The enum name is appended, e.g. "protocol.error.FILE_NOT_FOUND"; an undefined code
            // appends its number.
            return "protocol.error." + (ErrorCodes)code;
        }

        public string StatusCodeToStr(int code)
        {
            return "protocol.status." + (StatusCodes)code;
        }

        public void Dispose()
        {
            // Only waits for the running operation; nothing cancels it.
            WaitEndOperation(Timeout.Infinite);
        }
        #endregion

        #region transport
        private void Begin(Protocol p, string[] args, Action<string[], DeviceSession> work)
        {
            // Waiting first keeps one operation at a time, so an older task cannot overwrite the
            // new one's fields.
            WaitEndOperation(Timeout.Infinite);
            // Reset on the caller's thread before the task starts, so a reader polling after Begin
            // never sees the previous result.
            _result = (OpResult)(-1);
            _operation = Task.Run(() =>
            {
                _code = ErrorCodes.NONE;
                _arg = null;
                try
                {
                    // Any protocol but ETHERNET fails before a connection is tried.
                    if (p != Protocol.ETHERNET)
                    {
                        throw new DeviceException(ErrorCodes.PROTOCOL_NOT_SUPPORTED, p.ToString());
                    }
                    Report(OpType.OP_TYPE_START, 0, StatusCodes.CONNECTING, args[0]);
                    // The session is disposed before RESULT_OK is set, and also when work throws.
                    using (DeviceSession session = new DeviceSession(args[0], args[1]))
                    {
                        work(args, session);
                    }
                    _result = OpResult.RESULT_OK;
                }
                catch (Exception ex)
                {
                    DeviceException dex = ex as DeviceException;
                    // Exceptions other than DeviceException, such as WebException or IOException,
                    // become TRANSFER_FAILED; the message is kept in _arg.
                    _code = dex != null ? dex.Code : ErrorCodes.TRANSFER_FAILED;
                    _arg = ex.Message;
                    _result = OpResult.RESULT_ERROR;
                    _logger.Log("[ProtocolHelper] {0}: {1}", _code, ex.Message);
                }
            });
        }

        private NetworkCredential SendCredential()
        {
            // A status of "1" selects _confRecovery; any other status, or none, selects
            // _downloadCfg.
            return GetDeviceInfo(DeviceInfos.FirmwareStatus) == ((int)DeviceStatus.recovery).ToString() ? _confRecovery : _downloadCfg;
        }

        private void Upload(DeviceSession s, string ip, NetworkCredential credential, string localFile)
        {
            string name = Path.GetFileName(localFile);
            Report(OpType.OP_TYPE_START, 0, StatusCodes.SENDING_FILE, name);
            FtpWebRequest request = Ftp(ip, credential, "incoming/" + name, WebRequestMethods.Ftp.UploadFile);
            using (Stream source = File.OpenRead(localFile))
            {
                using (Stream target = request.GetRequestStream())
                {
                    Copy(source, target, source.Length, StatusCodes.SENDING_FILE);
                }
                // The upload completes only when the response is fetched after the request stream
                // closes; a failure here reaches Begin as TRANSFER_FAILED.
                request.GetResponse().Close();
            }
        }

        private void Download(string ip, NetworkCredential credential, string remotePath, string localFile)
        {
            Report(OpType.OP_TYPE_START, 0, StatusCodes.RECEIVING_FILE, Path.GetFileName(localFile));
            FtpWebRequest request = Ftp(ip, credential, remotePath, WebRequestMethods.Ftp.DownloadFile);
            try
            {
                // The response is fetched before File.Create, so a failed request leaves no local
                // file.
                using (WebResponse response = request.GetResponse())
                using (Stream source = response.GetResponseStream())
                using (Stream target = File.Create(localFile))
                {
                    Copy(source, target, response.ContentLength, StatusCodes.RECEIVING_FILE);
                }
            }
            catch (WebException ex)
            {
                FtpWebResponse response = ex.Response as FtpWebResponse;
                // FTP status 550, file unavailable, maps to FILE_NOT_FOUND; any other WebException
                // maps to TRANSFER_FAILED, with remotePath as the argument.
                throw new DeviceException(response != null && response.StatusCode == FtpStatusCode.ActionNotTakenFileUnavailable ? ErrorCodes.FILE_NOT_FOUND : ErrorCodes.TRANSFER_FAILED, remotePath);
            }
        }

        private static FtpWebRequest Ftp(string ip, NetworkCredential credential, string path, string method)
        {
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(new Uri(string.Format("ftp://{0}:{1}/{2}", ip, ProtocolSettings.FtpPort, path)));
            request.Method = method;
            request.Credentials = credential;
            request.UseBinary = true;
            request.UsePassive = true;
            // Each request uses its own control connection, closed when the request ends.
            request.KeepAlive = false;
            request.Timeout = ProtocolSettings.Timeout;
            return request;
        }

        private void Copy(Stream source, Stream target, long length, StatusCodes code)
        {
            byte[] buffer = new byte[8192];
            long done = 0;
            int read;
            while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
            {
                target.Write(buffer, 0, read);
                done += read;
                // With an unknown length (0 or -1) no percentage is reported, which also avoids
                // dividing by zero. 3000 of 12000 bytes gives 25.
                if (length > 0)
                {
                    Report(OpType.OP_TYPE_PROGRESS, (int)(done * 100 / length), code, null);
                }
            }
        }

        private void Report(OpType type, int percentage, StatusCodes code, string arg)
        {
            // Copied first, so a concurrent unsubscribe cannot null the delegate between the check
            // and the call.
            ReportProgressHandler handler = ReportProgress;
            if (handler != null)
            {
                handler(type, percentage, (int)code, arg);
            }
        }
        #endregion
    }
}

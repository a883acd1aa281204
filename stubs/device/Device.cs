// Stand-in for the device (see Program.cs): its state, the command channel, the FTP subset the
// client uses and the discovery answer, all bound to 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using calravia.BtESUProtocol;

namespace DeviceSimulator
{
    public class Device : IDisposable
    {
        public class Extra
        {
            public string Id, Ver, File, Pwd;
        }

        /// <summary>Beside each stored extra: the EXTRA command that stored it, read again at the next start.</summary>
        private const string ExtraCommandFile = "extra.command";

        public readonly string Root;
        public string OpenPassword = "12345";
        public string Version = "1.0.0";
        public int Status;
        public string Pac = "1.0";
        public string Clock;
        public int RebootMs = 3000;
        public string FriendlyName = "Device stand-in", ModelName = "", Mac = "00:03:50:00:00:01";
        public readonly List<string> IncompatibleDirs = new List<string>();
        public readonly Dictionary<string, Extra> Extras = new Dictionary<string, Extra>();
        public int CommandPort, FtpPort, DiscoveryPort;

        private readonly Dictionary<string, string> _ftpUsers;
        private TcpListener _command, _ftp;
        private UdpClient _discovery;
        private DateTime _offlineUntil;

        /// <param name="ftpUsers">"user:password" pairs separated by ';'</param>
        public Device(string root, string ftpUsers)
        {
            Root = root;
            Directory.CreateDirectory(Path.Combine(root, "incoming"));
            Directory.CreateDirectory(Path.Combine(root, "extra"));
            foreach (string command in Directory.GetFiles(Path.Combine(root, "extra"), ExtraCommandFile, SearchOption.AllDirectories))
            {
                AddExtra(DeviceSession.Split(File.ReadAllText(command)));
            }
            _ftpUsers = ftpUsers.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Split(new[] { ':' }, 2)).ToDictionary(p => p[0], p => p[1]);
        }

        public bool Rebooting
        {
            get { return DateTime.Now < _offlineUntil; }
        }

        /// <summary>Port 0 takes a free port; the ports taken are in CommandPort, FtpPort, DiscoveryPort.</summary>
        public void Start(int commandPort, int ftpPort, int discoveryPort)
        {
            _command = Listen(commandPort, ServeCommands);
            _ftp = Listen(ftpPort, ServeFtp);
            CommandPort = ((IPEndPoint)_command.LocalEndpoint).Port;
            FtpPort = ((IPEndPoint)_ftp.LocalEndpoint).Port;
            _discovery = new UdpClient(new IPEndPoint(IPAddress.Loopback, discoveryPort));
            DiscoveryPort = ((IPEndPoint)_discovery.Client.LocalEndPoint).Port;
            Run(AnswerDiscovery);
        }

        public void Dispose()
        {
            _command.Stop();
            _ftp.Stop();
            _discovery.Close();
        }

        private static void Run(ThreadStart work)
        {
            new Thread(work) { IsBackground = true }.Start();
        }

        private TcpListener Listen(int port, Action<TcpClient> serve)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Run(() =>
            {
                try
                {
                    while (true)
                    {
                        TcpClient client = listener.AcceptTcpClient();
                        Run(() =>
                        {
                            using (client)
                            {
                                if (!Rebooting)
                                {
                                    try { serve(client); } catch (IOException) { }
                                }
                            }
                        });
                    }
                }
                catch (SocketException)
                {
                }
            });
            return listener;
        }

        #region command channel
        private void ServeCommands(TcpClient client)
        {
            NetworkStream stream = client.GetStream();
            StreamReader reader = new StreamReader(stream, Encoding.UTF8);
            StreamWriter writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
            writer.WriteLine("READY");
            bool open = false;
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                string answer;
                try
                {
                    lock (this)
                    {
                        answer = DeviceSession.Join("OK", Execute(DeviceSession.Split(line), ref open));
                    }
                }
                catch (DeviceException ex)
                {
                    answer = "ERR " + (int)ex.Code;
                }
                catch (Exception)
                {
                    answer = "ERR " + (int)ErrorCodes.DEVICE_REFUSED;
                }
                writer.WriteLine(answer);
            }
        }

        private string[] Execute(string[] f, ref bool open)
        {
            if (f[0] == "OPEN")
            {
                open = f[1] == OpenPassword;
            }
            if (!open)
            {
                throw new DeviceException(ErrorCodes.WRONG_PASSWORD, f[0]);
            }
            switch (f[0])
            {
                case "OPEN":
                    return new string[0];
                case "INFO":
                    return Version.Split('.').Concat(new[] { Status.ToString(), Pac, IncompatibleDirs.Count == 0 ? "-" : string.Join("#", IncompatibleDirs) }).ToArray();
                case "EXTRAINFO":
                    Extra extra;
                    if (!Extras.TryGetValue(f[1], out extra))
                    {
                        throw new DeviceException(ErrorCodes.FILE_NOT_FOUND, f[1]);
                    }
                    return new[] { extra.Id }.Concat(extra.Ver.Split('.')).Concat(new[] { extra.File, extra.Pwd }).ToArray();
                case "SETTIME":
                    Clock = f[1];
                    return new string[0];
                case "EXTRA":
                    // dir file pwd id ver restart checkId
                    Store(f[2], Path.Combine("extra", f[1]), true);
                    File.WriteAllText(Path.Combine(Root, "extra", f[1], ExtraCommandFile), DeviceSession.Join(f[0], f.Skip(1).ToArray()));
                    AddExtra(f);
                    IncompatibleDirs.Remove(f[1]);
                    if (f[6] == "1")
                    {
                        Reboot();
                    }
                    return new string[0];
                case "CONF":
                    Store(f[1], "", false);
                    if (Status == (int)ProtocolHelper.DeviceStatus.extra_corrupted)
                    {
                        Status = (int)ProtocolHelper.DeviceStatus.mod;
                    }
                    Reboot();
                    return new string[0];
                case "UPDATE":
                case "RECOVERY":
                    string sp = Store(f[1], "fw", true);
                    try
                    {
                        Version = ProtocolHelper.ReadServicePackVersion(sp, f[2]);
                    }
                    catch (Exception)
                    {
                        throw new DeviceException(ErrorCodes.SP_INVALID, f[1]);
                    }
                    Status = Status == (int)ProtocolHelper.DeviceStatus.extra_corrupted ? Status
                        : f[0] == "RECOVERY" && Status == (int)ProtocolHelper.DeviceStatus.recovery_corrupted ? (int)ProtocolHelper.DeviceStatus.recovery
                        : (int)ProtocolHelper.DeviceStatus.mod;
                    Reboot();
                    return new string[0];
                case "REBOOT":
                    Reboot();
                    return new string[0];
            }
            throw new DeviceException(ErrorCodes.DEVICE_REFUSED, f[0]);
        }

        /// <summary>Knows the extra of an EXTRA command (dir file pwd id ver ...).</summary>
        private void AddExtra(string[] f)
        {
            Extras[f[1]] = new Extra { File = f[2], Pwd = f[3], Id = f[4], Ver = f[5] };
        }

        /// <summary>Moves a file received in incoming/ to its place, emptying the folder first when asked.</summary>
        private string Store(string file, string folder, bool replaceFolder)
        {
            string source = Path.Combine(Root, "incoming", Path.GetFileName(file));
            if (!File.Exists(source))
            {
                throw new DeviceException(ErrorCodes.FILE_NOT_FOUND, file);
            }
            string target = Path.Combine(Root, folder);
            if (replaceFolder && Directory.Exists(target))
            {
                Directory.Delete(target, true);
            }
            Directory.CreateDirectory(target);
            target = Path.Combine(target, Path.GetFileName(file));
            File.Copy(source, target, true);
            File.Delete(source);
            return target;
        }

        private void Reboot()
        {
            _offlineUntil = DateTime.Now.AddMilliseconds(RebootMs);
        }
        #endregion

        #region FTP
        private void ServeFtp(TcpClient client)
        {
            NetworkStream stream = client.GetStream();
            StreamReader reader = new StreamReader(stream, Encoding.UTF8);
            StreamWriter writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\r\n" };
            writer.WriteLine("220 device ready");
            string user = null, cwd = "/", line;
            bool logged = false;
            TcpListener passive = null;
            while ((line = reader.ReadLine()) != null)
            {
                int space = line.IndexOf(' ');
                string command = (space < 0 ? line : line.Substring(0, space)).ToUpperInvariant();
                string arg = space < 0 ? "" : line.Substring(space + 1);
                string path = Resolve(cwd, arg);
                string local = Path.Combine(Root, path.TrimStart('/'));
                string password;
                if (command == "USER")
                {
                    user = arg;
                    writer.WriteLine("331 password required");
                }
                else if (command == "PASS")
                {
                    logged = user != null && _ftpUsers.TryGetValue(user, out password) && password == arg;
                    writer.WriteLine(logged ? "230 logged in" : "530 login incorrect");
                }
                else if (command == "QUIT")
                {
                    writer.WriteLine("221 bye");
                    break;
                }
                else if (!logged)
                {
                    writer.WriteLine("530 not logged in");
                }
                else if (command == "PWD")
                {
                    writer.WriteLine("257 \"" + cwd + "\"");
                }
                else if (command == "CWD")
                {
                    bool exists = Directory.Exists(local);
                    cwd = exists ? path : cwd;
                    writer.WriteLine(exists ? "250 ok" : "550 no such folder");
                }
                else if (command == "PASV")
                {
                    passive = new TcpListener(IPAddress.Loopback, 0);
                    passive.Start();
                    int port = ((IPEndPoint)passive.LocalEndpoint).Port;
                    writer.WriteLine("227 Entering Passive Mode (127,0,0,1,{0},{1})", port / 256, port % 256);
                }
                else if (command == "SIZE")
                {
                    writer.WriteLine(File.Exists(local) ? "213 " + new FileInfo(local).Length : "550 not found");
                }
                else if ((command == "STOR" || command == "RETR") && passive != null)
                {
                    if (command == "RETR" && !File.Exists(local))
                    {
                        writer.WriteLine("550 not found");
                        continue;
                    }
                    writer.WriteLine("150 opening data connection");
                    using (TcpClient data = passive.AcceptTcpClient())
                    {
                        if (command == "STOR")
                        {
                            Directory.CreateDirectory(Path.GetDirectoryName(local));
                            using (Stream file = File.Create(local))
                            {
                                data.GetStream().CopyTo(file);
                            }
                        }
                        else
                        {
                            using (Stream file = File.OpenRead(local))
                            {
                                file.CopyTo(data.GetStream());
                            }
                        }
                    }
                    passive.Stop();
                    passive = null;
                    writer.WriteLine("226 transfer complete");
                }
                else if (command == "TYPE" || command == "OPTS" || command == "NOOP")
                {
                    writer.WriteLine("200 ok");
                }
                else if (command == "SYST")
                {
                    writer.WriteLine("215 UNIX Type: L8");
                }
                else
                {
                    writer.WriteLine("502 not implemented");
                }
            }
            if (passive != null)
            {
                passive.Stop();
            }
        }

        /// <summary>An absolute path under the device's storage; ".." is not followed.</summary>
        private static string Resolve(string cwd, string arg)
        {
            // ".." segments are dropped instead of moving up one folder as on an FTP server, and
            // CDUP gets 502.
            IEnumerable<string> parts = (arg.StartsWith("/") ? arg : cwd + "/" + arg).Split('/').Where(p => p.Length > 0 && p != "." && p != "..");
            return "/" + string.Join("/", parts);
        }
        #endregion

        #region discovery
        /// <summary>Answers an M-SEARCH datagram with the device's name, model and MAC.</summary>
        private void AnswerDiscovery()
        {
            try
            {
                while (true)
                {
                    IPEndPoint sender = null;
                    byte[] request = _discovery.Receive(ref sender);
                    if (!Rebooting && Encoding.ASCII.GetString(request).StartsWith("M-SEARCH"))
                    {
                        byte[] answer = Encoding.UTF8.GetBytes(string.Format("HTTP/1.1 200 OK\r\nST: upnp:rootdevice\r\nFRIENDLYNAME: {0}\r\nMODELNAME: {1}\r\nMAC: {2}\r\n\r\n", FriendlyName, ModelName, Mac));
                        _discovery.Send(answer, answer.Length, sender);
                    }
                }
            }
            catch (SocketException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }
        #endregion
    }
}

// Stand-in for the home-automation web server device: a plain simulator on 127.0.0.1 for the
// wizard's protocol client (command channel, FTP, discovery). Not the device's own software.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Threading;
using calravia.BtESUProtocol;

namespace DeviceSimulator
{
    public static class Program
    {
        /// <summary>
        /// Options (all optional): --root folder, --password OPEN password, --version r.M.m,
        /// --status 0-4, --pac version, --incompatible dirs (2#5), --reboot-ms, --model name,
        /// --command-port, --ftp-port, --discovery-port.
        /// </summary>
        public static int Main(string[] args)
        {
            Dictionary<string, string> o = new Dictionary<string, string>();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                o[args[i].TrimStart('-')] = args[i + 1];
            }
            Func<string, string, string> get = (k, d) => o.ContainsKey(k) ? o[k] : d;

            Device device = new Device(get("root", Path.Combine(Path.GetTempPath(), "calravia-device")), ConfigurationManager.AppSettings["btesu.ftpUsers"] ?? "")
            {
                OpenPassword = get("password", "12345"),
                Version = get("version", "1.0.0"),
                Status = int.Parse(get("status", "0")),
                Pac = get("pac", "1.0"),
                RebootMs = int.Parse(get("reboot-ms", "3000")),
                ModelName = get("model", "")
            };
            if (o.ContainsKey("incompatible"))
            {
                device.IncompatibleDirs.AddRange(o["incompatible"].Split('#'));
            }
            device.Start(int.Parse(get("command-port", ProtocolSettings.CommandPort.ToString())),
                int.Parse(get("ftp-port", ProtocolSettings.FtpPort.ToString())),
                int.Parse(get("discovery-port", ProtocolSettings.DiscoveryPort.ToString())));
            Console.WriteLine("Device stand-in on 127.0.0.1: command port {0}, FTP port {1}, discovery port {2}, storage {3}. Enter stops it.",
                device.CommandPort, device.FtpPort, device.DiscoveryPort, device.Root);
            if (Console.ReadLine() == null)
            {
                Thread.Sleep(Timeout.Infinite);
            }
            device.Dispose();
            return 0;
        }
    }
}

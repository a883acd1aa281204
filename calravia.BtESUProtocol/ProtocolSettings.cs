using System.Configuration;

namespace calravia.BtESUProtocol
{
    /// <summary>
    /// The device's ports and the discovery target, from the running program's appSettings
    /// (keys "btesu.*"); the device stand-in reads the same keys.
    /// </summary>
    public static class ProtocolSettings
    {
        public static int CommandPort = Get("btesu.commandPort", 20001);
        public static int FtpPort = Get("btesu.ftpPort", 20021);
        public static int DiscoveryPort = Get("btesu.discoveryPort", 21900);
        public static string DiscoveryAddress = ConfigurationManager.AppSettings["btesu.discoveryAddress"] ?? "127.0.0.1";
        public static int Timeout = Get("btesu.timeout", 5000);
        public static string ConfFileName = ConfigurationManager.AppSettings["btesu.confFileName"] ?? "conf.zip";

        public static int Get(string key, int defaultValue)
        {
            int value;
            return int.TryParse(ConfigurationManager.AppSettings[key], out value) ? value : defaultValue;
        }
    }
}

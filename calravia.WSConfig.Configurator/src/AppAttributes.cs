/*
 * Keeps the configurator's settings as process-wide static state: fields filled from the host's
 * values, and constants and a zip file list read across the assembly. Nothing here checks or
 * defaults a host value. Each field stays at its CLR default until it is assigned: null for
 * strings and arrays, 0 for integers. Readers must therefore run after the host's values are
 * stored.
 */
using System.Collections.Generic;
using calravia.BtESUWizard.parameters;
using calravia.common.utils;

namespace calravia.WSConfig.Configurator
{
    /// <summary>
    /// The values the host passes to WSConfigurator.Start (one per key, see GetAppAttributes) and
    /// the configurator's own constants.
    /// </summary>
    internal static class AppAttributes
    {
        internal static string Link;
        internal static string Brand;
        internal static string SoftwareFriendlyName;
        internal static string DeviceFriendlyName;
        internal static string DeviceID;
        internal static string DeviceCodeEthOpen;
        internal static string DeviceCodeUSB;
        /// <summary>
        /// Integer settings are used exactly as given. If one is never assigned it stays 0, not a
        /// usable timeout, factor or delay.
        /// </summary>
        internal static int UsbSerialTransferResultTimeoutFactor;
        internal static int UsbSerialDefaultReadTimeout;
        internal static int UsbSerialTxDelay;
        /// <summary>
        /// Null until assigned, so iterate it only after the host values are stored.
        /// </summary>
        internal static string[] UsbVidsPids;
        internal static string ConfPwd;
        internal static string ZipFrwPassword;
        internal static string Ftp_user_uploadCfg;
        internal static string Ftp_pwd_uploadCfg;
        internal static string Ftp_user_downloadCfg;
        internal static string Ftp_pwd_downloadCfg;
        internal static string Ftp_user_updateFw;
        internal static string Ftp_pwd_updateFw;
        internal static string Ftp_user_ConfRecovery;
        internal static string Ftp_pwd_ConfRecovery;
        internal static string Ftp_user_UpdateRecovery;
        internal static string Ftp_pwd_UpdateRecovery;
        internal static string WatershedVer;
        internal static string BTESU2Ver;
        internal static string RequestUploadVer;
        internal static string ManagedFirmwareVersion;
        internal static int RebootMinDelay;
        internal static int MaxControlUnit4Zones;
        internal static string AppVersion;
        internal static int MaxWindDetector;
        internal static int MaxLuxLevelDetector;
        internal static int SerialOpenPortRetry;
        internal static int SerialOpenPortDelayOnRetry;
        internal static SupportedProtocol AllowedProtocols;
        internal static string MHWEBAddress;
        internal static string MHWEBEmail;
        internal static string SMTPServer;
        internal static string AppLanguages;

        /// <summary>The project file inside the container and the device's configuration zip.</summary>
        internal const string ConfXml = "conf.xml";
        internal const string ZipConfFileName = "conf.zip";
        /// <summary>The assembly beside the program that embeds the new project's conf.xml.</summary>
        internal const string ResourcesDllName = "WSConfigResources.dll";
        internal const string DefaultPwd = "wsconfig-conf";
        internal const string ExtraPwd = "wsconfig-extra";
        /// <summary>
        /// A fixed constant, unlike RebootMinDelay, which is one of the host values.
        /// </summary>
        internal const int RetryDelayOnReboot = 2000;
        /// <summary>
        /// An empty array in a readonly field. The reference cannot change and there are no
        /// elements to change, so any loop over it runs zero times.
        /// </summary>
        internal static readonly int[] CustomChecks = new int[0];

        /// <summary>
        /// Alias for AppVersion: it returns whatever the host stored there, or null before that.
        /// </summary>
        internal static string SoftwareVersion
        {
            get { return AppVersion; }
        }

        /// <summary>The files of the configuration zip sent to the device.</summary>
        internal static List<MyZipEntry> ConfZipContent { get; set; }
    }
}

/*
 * Start is the entry point, and it returns 0 on success or an error code. It copies the host's
 * settings hashtable into the static AppAttributes and sets the resource text-ID flag and the
 * configured node and entity lists. Then it initialises the application and shows the start menu.
 * GetAppAttributes needs every key present with the type its cast expects, and any failure there
 * ends Start with -1.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using calravia.Common.Entities.Configurators;
using calravia.WSConfig.Common.StaticManagers;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.WSConfig.Configurator.Utilities;

using calravia.common.Exceptions;
using calravia.common.ResManager;
using calravia.BtESUWizard.parameters;

namespace calravia.WSConfig.Configurator
{
    public class WSConfigurator
    {
        /// <summary>
        /// A BTException returns its own ErrorCode, and any other exception returns -1. Both are
        /// logged, and neither is rethrown.
        /// </summary>
        public static int Start(Hashtable appAttributesHT, bool textID, List<string> nodes, List<string> entities)
        {
            int exitCode = 0;

            try
            {
                LogManager.Log("--> WSConfigurator lauched");

                // recuperare gli appattributes dalla hashtable
                GetAppAttributes(appAttributesHT);

                // Settings are all assigned before InitApplication runs.
                Lang.ResXResourceManager.TextID = textID;

                GenericUtilities.ConfigNodes = nodes;
                GenericUtilities.ConfigEntities = entities;

                GenericUtilities.InitApplication();

                // Start returns as soon as Show returns.
                AppHelper.AppStartMenuForm.Show();
            }
            catch (BTException btException)
            {
                LogManager.LogException(btException, "[WSConfigurator][Start]");
                exitCode = btException.ErrorCode;
            }
            catch (Exception exception)
            {
                LogManager.LogException(exception, "[WSConfigurator][Start]");
                exitCode = -1;
            }

            return exitCode;
        }

        /// <summary>
        /// A missing key or wrong type throws: int.Parse(null) throws ArgumentNullException, and
        /// unboxing null into int throws NullReferenceException. Most numeric keys must be strings
        /// parsed with int.Parse. rebootMinDelay, serialOpenPortRetry and
        /// serialOpenPortDelayOnRetry must be boxed ints, and usbVidsPids must be a string array.
        /// </summary>
        private static void GetAppAttributes(IDictionary appAttributesHT)
        {
            AppAttributes.Link = (string)appAttributesHT["link"];
            AppAttributes.Brand = (string)appAttributesHT["brand"];
            AppAttributes.SoftwareFriendlyName = (string)appAttributesHT["softwareFriendlyName"];
            AppAttributes.DeviceFriendlyName = (string)appAttributesHT["deviceFriendlyName"];
            AppAttributes.DeviceID = (string)appAttributesHT["deviceID"];
            AppAttributes.DeviceCodeEthOpen = (string)appAttributesHT["deviceCodeEthOpen"];
            AppAttributes.DeviceCodeUSB = (string)appAttributesHT["deviceCodeUSB"];

            AppAttributes.UsbSerialTransferResultTimeoutFactor = int.Parse((string)appAttributesHT["usbSerialTransferResultTimeoutFactor"]);
            AppAttributes.UsbSerialDefaultReadTimeout = int.Parse((string)appAttributesHT["usbSerialDefaultReadTimeout"]);
            AppAttributes.UsbSerialTxDelay = int.Parse((string)appAttributesHT["usbSerialTxDelay"]);
            AppAttributes.UsbVidsPids = (string[])appAttributesHT["usbVidsPids"];

            // Passwords and FTP credentials are copied as given, with no check.
            AppAttributes.ConfPwd = (string)appAttributesHT["confPwd"];
            AppAttributes.ZipFrwPassword = (string)appAttributesHT["zipFrwPassword"];
            AppAttributes.Ftp_user_uploadCfg = (string)appAttributesHT["ftp_user_uploadCfg"];
            AppAttributes.Ftp_pwd_uploadCfg = (string)appAttributesHT["ftp_pwd_uploadCfg"];
            AppAttributes.Ftp_user_downloadCfg = (string)appAttributesHT["ftp_user_downloadCfg"];
            AppAttributes.Ftp_pwd_downloadCfg = (string)appAttributesHT["ftp_pwd_downloadCfg"];
            AppAttributes.Ftp_user_updateFw = (string)appAttributesHT["ftp_user_updateFw"];
            AppAttributes.Ftp_pwd_updateFw = (string)appAttributesHT["ftp_pwd_updateFw"];
            AppAttributes.Ftp_user_ConfRecovery = (string)appAttributesHT["ftp_user_ConfRecovery"];
            AppAttributes.Ftp_pwd_ConfRecovery = (string)appAttributesHT["ftp_pwd_ConfRecovery"];
            AppAttributes.Ftp_user_UpdateRecovery = (string)appAttributesHT["ftp_user_UpdateRecovery"];
            AppAttributes.Ftp_pwd_UpdateRecovery = (string)appAttributesHT["ftp_pwd_UpdateRecovery"];

            AppAttributes.WatershedVer = (string)appAttributesHT["watershedVer"];
            AppAttributes.BTESU2Ver = (string)appAttributesHT["btesu2Ver"];
            AppAttributes.RequestUploadVer = (string)appAttributesHT["requestUploadVer"];
            AppAttributes.ManagedFirmwareVersion = (string)appAttributesHT["managedFirmwareVersion"];
            // Unboxed directly, so a string value here throws InvalidCastException.
            AppAttributes.RebootMinDelay = (int)appAttributesHT["rebootMinDelay"];

            AppAttributes.MaxControlUnit4Zones = int.Parse((string)appAttributesHT["maxControlUnit4Zones"]);

            AppAttributes.AppVersion = (string)appAttributesHT["applicationVersion"];

            AppAttributes.MaxWindDetector = int.Parse((string)appAttributesHT["maxWindDetector"]);
            AppAttributes.MaxLuxLevelDetector = int.Parse((string)appAttributesHT["maxLuxLevelDetector"]);

            AppAttributes.SerialOpenPortRetry = (int)appAttributesHT["serialOpenPortRetry"];
            AppAttributes.SerialOpenPortDelayOnRetry = (int)appAttributesHT["serialOpenPortDelayOnRetry"];

            // ToString before parsing accepts either an int or a numeric string, and the result is
            // cast to SupportedProtocol.
            AppAttributes.AllowedProtocols = (SupportedProtocol)int.Parse(appAttributesHT["supportedProtocols"].ToString());

            AppAttributes.MHWEBAddress = ((string)appAttributesHT["MHWEBAddress"]);
            AppAttributes.MHWEBEmail = ((string)appAttributesHT["MHWEBEmail"]);
            AppAttributes.SMTPServer = ((string)appAttributesHT["SMTPServer"]);
                 
            AppAttributes.AppLanguages = ((string)appAttributesHT["appLanguages"]);
        }
    }
}

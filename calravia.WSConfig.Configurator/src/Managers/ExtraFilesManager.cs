namespace calravia.WSConfig.Configurator.Managers
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using System.IO;
    using calravia.BtESUWizard;
    using calravia.BtESUWizard.parameters;
    using calravia.common.utils;
    using calravia.WSConfig.Common.StaticManagers;

    /// <summary>
    /// Gestisce tutte le operazioni sui file extra (upload e download).
    /// </summary>
    public class ExtraFilesManager
    {

        #region events

        /// <summary>
        /// Evento attivo prima che partano le operazioni.
        /// </summary>
        public static event WaitEventHandler StartWait;

        /// <summary>
        /// Evento attivo quando le operazioni sono terminate.
        /// </summary>
        public static event WaitEventHandler StopWait;

        #endregion

        #region attributes

        /// <summary>
        /// validità operazioni
        /// </summary>
        private static bool CancelledOperation = false;

        /// <summary>
        /// Extra mail info
        /// </summary>
        public static ExtraXmlInfo EmailExtraXmlInfo;

        #endregion

        #region private methods

        /// <summary>
        /// Definisce gli extra geso da gestire
        /// </summary>
        private static void DefineManagedExtras()
        {

            //EXTRA EMAIL

            EmailExtraXmlInfo = new ExtraXmlInfo();

            // This is a fixed descriptor. Dir "6" is the key used to register the email extra for
            // download and upload, and to recognise it among received files.
            EmailExtraXmlInfo.Id = "1";
            EmailExtraXmlInfo.Dir = "6";
            EmailExtraXmlInfo.Name = "Default";
            EmailExtraXmlInfo.Type = "email";
            EmailExtraXmlInfo.Ver = "2.0.0";
            EmailExtraXmlInfo.SwName = AppAttributes.SoftwareFriendlyName;
            EmailExtraXmlInfo.SwVer = AppAttributes.SoftwareVersion;
        }

        /// <summary>
        /// Inizializza le lista dei file da gestire.
        /// </summary>
        public static void InitFileManagementLists()
        {
            // Only one device is registered, at index 0, and every other method works on
            // MultiDeviceInfo[0].
            int index = 0;

            // This must run before the list resets, because ResetRxFileList reads
            // EmailExtraXmlInfo.Dir and would fail while it is still null.
            DefineManagedExtras();

            //inizializza multidevice
            AppController.MultiDeviceInfo.Clear();
            AppController.MultiDeviceInfo.Add(new MultiDeviceInfo(index));

            ResetTxFileList();
            ResetRxFileList();
        }

        /// <summary>
        /// Aggiorna la lista dei file da scaricare.
        /// </summary>
        private static void ResetRxFileList()
        {
            //reset lista file
            AppController.MultiDeviceInfo[0].ResetRxFileList();

            ////necessario per fare in modo che il file dei parametri configurazione mi arrivi anche se esiste già
            AppController.MultiDeviceInfo[0].SetCfgFileRxConf();

            //aggiorna lista dei file rx con quelli extra
            BTFileInfo fileInfo = new BTFileInfo();
            fileInfo.ExtraXmlInfo = EmailExtraXmlInfo;

            // Asks for the email extra to be downloaded under its own Dir.
            AppController.MultiDeviceInfo[0].SetCfgFileRx(fileInfo, ExtraFileRule.RxActionVal.getFile, EmailExtraXmlInfo.Dir);
        }

        /// <summary>
        /// Aggiorna la lista dei file da upload.
        /// </summary>
        private static void ResetTxFileList()
        {
            // SX
            //ripulisco le variabili interne
            AppController.MultiDeviceInfo[0].SetCfgRestoreFiles(AppFolderManager.GetFolder(FolderTypes.BinFiles), AppAttributes.ExtraPwd, AppAttributes.ConfPwd,true);
        }

        #endregion

        #region public methods

        /// <summary>
        /// Gestisce e aggiorna i file appena ricevuti.
        /// </summary>
        public static void ManageUploadedExtraFiles()
        {
            string FullFileName;

            foreach (MultiDeviceInfo mInfo in AppController.MultiDeviceInfo)
            {
                #region CHACK EMAIL

                foreach (BTFileInfo fileInfo in mInfo.FileListRx)
                {
                    if(fileInfo.IsExtra){

                        FullFileName = Path.Combine(fileInfo.Folder, fileInfo.Name);

                        // Extra files that were listed but not found on disk are skipped without
                        // error.
                        if (File.Exists(FullFileName))
                        {
                            // Only the email extra is unpacked. Its mail.conf is extracted into
                            // the temp folder, using the extra password.
                            if (fileInfo.ExtraXmlInfo.Dir == EmailExtraXmlInfo.Dir)
                                BTUtil.UnzipSingleFile(FullFileName,
                                                        AppAttributes.ExtraPwd,
                                                        AppFolderManager.GetFolder(FolderTypes.TempFolder),
                                                        "mail.conf",
                                                        false, true);
                        }
                    }
                }
                #endregion
            }
            // The Rx list is rebuilt after processing so the next receive asks for the same files
            // again. Only device 0 is reset, although the loop above walks every device.
            ResetRxFileList();
        }

        /// <summary>
        /// Crea l'extra da caricare.
        /// Parametri TR
        /// </summary>
        /// <param name="Cancel"></param>
        public static void SetupExtraFilesToDownload(out bool Cancel)
        {
            string tempFullExtraFileName;
            List<BTFileInfo> fileInfoList = new List<BTFileInfo>();

            // The Tx state is reset before the new extra is built, so earlier files do not pile up
            // across calls.
            ResetTxFileList();

            Cancel = false;

            try
            {
                // StopWait is raised in the finally block, so the wait display closes even when
                // building the extra throws. In that case the exception propagates and nothing is
                // queued.
                if (StartWait != null)
                    StartWait(null, null);

                string tempFolderExtra = AppFolderManager.GetFolder(FolderTypes.ExtraSWFolder);

                //crea l'extra
                tempFullExtraFileName = ExtraFileManager.BuildExtraFile(tempFolderExtra,
                                                                        AppFolderManager.GetFolder(FolderTypes.ConfExtrasFolder),
                                                                        AppFolderManager.GetFolder(FolderTypes.TempFolder),
                                                                        AppAttributes.ExtraPwd,
                                                                        ExtraFilesManager.EmailExtraXmlInfo);

                BTFileInfo extraFileInfo = new BTFileInfo(Path.GetDirectoryName(tempFullExtraFileName),
                                                        Path.GetFileName(tempFullExtraFileName),
                                                        AppAttributes.ExtraPwd,
                                                        true);

                // The XML descriptor is produced in the temp folder from the file info just
                // created, and the extra is queued with its own Dir.
                extraFileInfo.CreateExtraXMLFileInfo(AppFolderManager.GetFolder(FolderTypes.TempFolder));
                fileInfoList.Add(extraFileInfo);
            }
            finally
            {
                if (StopWait != null)
                    StopWait(null, null);
            }

            // Queuing happens only after StopWait, outside the try block, so it runs only when the
            // build succeeded.
            foreach (BTFileInfo fileInfo in fileInfoList)
            {
                AppController.MultiDeviceInfo[0].SetCfgFileTx(fileInfo, ExtraFileRule.TxActionVal.Append, true, fileInfo.ExtraXmlInfo.Dir);
            }
        }

        /// <summary>
        /// Aggiunge il file conf.zip alla lista degli upload, lo prepara, lo cripta e lo comprime.
        /// </summary>
        public static void AddConfToDownloadListFile()
        {
            //nel caso dovessimo inserire il conf.zip nella lista upload acchiaperemo
            //il file compresso in temp
            var ConfFilePathName = Path.Combine(AppFolderManager.GetFolder(FolderTypes.TempFolder),
                                                AppAttributes.ZipConfFileName);
            // The archive is packed with DefaultPwd, not ConfPwd, and the file info below must
            // carry the same password.
            BTUtil.Zip(ConfFilePathName, AppAttributes.DefaultPwd, AppAttributes.ConfZipContent);

            //aggiunge il conf.zip appena compresso ai files da caricare.
            BTFileInfo fileInfo = new BTFileInfo(AppFolderManager.GetFolder(FolderTypes.TempFolder),
                                                 AppAttributes.ZipConfFileName,
                                                 AppAttributes.DefaultPwd,
                                                 false);

            // Unlike the extra, conf.zip is appended without a directory key.
            AppController.MultiDeviceInfo[0].SetCfgFileTx(fileInfo, ExtraFileRule.TxActionVal.Append);
        }
        #endregion
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using calravia.common.Exceptions;
using calravia.common.utils;
using calravia.WSConfig.Common.StaticManagers;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.WSConfig.Configurator.StaticManagers;
using calravia.WSConfig.Configurator.Utilities;
using ICSharpCode.SharpZipLib.Zip;

namespace calravia.WSConfig.Configurator.Managers
{
    /// <summary>
    /// The project file: a zip with the default password holding conf.xml at its root, with the
    /// e-mail files (mail.conf, certificate) and the answering message when the project has them,
    /// the layout of the device's conf.zip. Keeps the file name and the saved/modified status.
    /// </summary>
    internal class ProjectFileManager
    {
        internal enum OpenProjectMode
        {
            Normal,
            OnUpload
        }

        internal const string FileExtension = "wscfg";

        private static ProjectFileManager _instance;

        private readonly ProjectXMLManager _projectXMLManager;
        private readonly EmailNotificationManager _emailNotificationManager;
        private string _fileName;
        private ProjectStatus _projectStatus = ProjectStatus.NotSaved;

        internal event ProjectFileStatusChangedEventHandler ProjectFileStatusChanged;
        internal event ProjectFileNameChangedEventHandler ProjectFileNameChanged;

        private ProjectFileManager(ProjectXMLManager projectXMLManager, EmailNotificationManager emailNotificationManager)
        {
            _projectXMLManager = projectXMLManager;
            _emailNotificationManager = emailNotificationManager;
            _projectXMLManager.XMLModified += SetModifiedProjectStatus;
        }

        internal static ProjectFileManager GetInstance(ProjectXMLManager projectXMLManager, EmailNotificationManager emailNotificationManager)
        {
            if (_instance == null)
                _instance = new ProjectFileManager(projectXMLManager, emailNotificationManager);
            return _instance;
        }

        internal static void ReleaseInstance()
        {
            _instance = null;
        }

        /// <summary>
        /// A named project is a new one, without file; an empty name builds the opened one. Its
        /// conf.xml is written at once, so that sending an unmodified project sends it.
        /// </summary>
        internal void BuildProject(string projectName)
        {
            _projectXMLManager.InitProject(projectName);
            _projectXMLManager.Save();
            if (!string.IsNullOrEmpty(projectName))
            {
                ResetFileName();
                SetNotSavedProjectStatus();
            }
        }

        internal bool IsModified()
        {
            return (_projectStatus & ProjectStatus.Modified) != 0;
        }

        internal bool Open(out string fileName)
        {
            return Open(OpenProjectMode.Normal, out fileName);
        }

        /// <summary>Unpacks a chosen project file, or the configuration just received from the device, and reads its conf.xml.</summary>
        internal bool Open(OpenProjectMode mode, out string fileName)
        {
            fileName = Path.Combine(AppFolderManager.GetFolder(FolderTypes.Data), AppAttributes.ZipConfFileName);
            if (mode == OpenProjectMode.Normal)
            {
                OpenFileDialog dialog = new OpenFileDialog { Filter = Lang.projectFile_filter, DefaultExt = FileExtension };
                if (dialog.ShowDialog() != DialogResult.OK)
                    return false;
                fileName = dialog.FileName;
            }

            // A file that is not a project (not such a zip, or without a readable conf.xml) is
            // reported as unableToOpenProject.
            try
            {
                string tempFolder = AppFolderManager.GetFolder(FolderTypes.TempFolder);
                AppFolderManager.ClearFolder(FolderTypes.TempFolder, BTUtil.DeleteOptions.ClearingFolder);
                new FastZip { Password = AppAttributes.DefaultPwd }.ExtractZip(fileName, tempFolder, null);
                string message = Path.Combine(tempFolder, MessageForm.MessageFile);
                if (File.Exists(message))
                    File.Copy(message, Path.Combine(AppFolderManager.GetFolder(FolderTypes.AddDevConf), MessageForm.MessageFile), true);

                _projectXMLManager.SetTmpXmlResources();
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, "[ProjectFileManager][Open]");
                throw new BTException((int)ErrorCodes.unableToOpenProject);
            }
            return true;
        }

        /// <summary>
        /// With isConfirmAsked, asks first (No: nothing saved; Cancel: cancel). The file is asked
        /// for on Save as and when the project has none yet; closing that dialog cancels.
        /// </summary>
        internal void Save(Form owner, bool isConfirmAsked, bool isSaveAs, out bool cancel, out bool no)
        {
            cancel = false;
            no = false;
            if (isConfirmAsked)
            {
                DialogResult answer = MessageBox.Show(owner, Lang.mainForm_message_saveChanges, AppAttributes.SoftwareFriendlyName, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                cancel = answer == DialogResult.Cancel;
                no = answer == DialogResult.No;
                if (cancel || no)
                    return;
            }

            string fileName = _fileName;
            if (isSaveAs || fileName == null)
            {
                SaveFileDialog dialog = new SaveFileDialog { Filter = Lang.projectFile_filter, DefaultExt = FileExtension, FileName = AppHelper.GetProject().ProjectName };
                if (dialog.ShowDialog(owner) != DialogResult.OK)
                {
                    cancel = true;
                    return;
                }
                fileName = dialog.FileName;
            }

            SaveTo(fileName);
            SetFileName(fileName);
            SetSavedProjectStatus();
        }

        internal void SaveTo(string fileName)
        {
            AppFolderManager.CreateFolder(FolderTypes.ContainerEmailNotification);
            _projectXMLManager.Save();
            _emailNotificationManager.Save();

            List<MyZipEntry> entries = new List<MyZipEntry>();
            entries.Add(new MyZipEntry(Path.Combine(AppFolderManager.GetFolder(FolderTypes.configuratorFolder), AppAttributes.ConfXml), ""));
            foreach (string file in Directory.GetFiles(AppFolderManager.GetFolder(FolderTypes.ContainerEmailNotification)))
                entries.Add(new MyZipEntry(file, ""));
            string message = Path.Combine(AppFolderManager.GetFolder(FolderTypes.AddDevConf), MessageForm.MessageFile);
            if (File.Exists(message))
                entries.Add(new MyZipEntry(message, ""));
            BTUtil.Zip(fileName, AppAttributes.DefaultPwd, entries);
        }

        internal void ResetFileName()
        {
            _fileName = null;
            ResetFileNameWithChecks();
        }

        /// <summary>Shows the file name again, or the text for a project without file.</summary>
        internal void ResetFileNameWithChecks()
        {
            if (ProjectFileNameChanged != null)
                ProjectFileNameChanged(_fileName ?? Lang.statusBar_noFile);
        }

        internal void SetFileName(string fileName)
        {
            _fileName = fileName;
            ResetFileNameWithChecks();
        }

        internal void SetSavedProjectStatus()
        {
            SetStatus(ProjectStatus.Saved);
        }

        internal void SetNotSavedProjectStatus()
        {
            SetStatus(ProjectStatus.NotSaved);
        }

        internal void SetModifiedProjectStatus()
        {
            SetStatus(_projectStatus | ProjectStatus.Modified);
        }

        private void SetStatus(ProjectStatus projectStatus)
        {
            _projectStatus = projectStatus;
            if (ProjectFileStatusChanged != null)
                ProjectFileStatusChanged(_projectStatus);
        }
    }
}

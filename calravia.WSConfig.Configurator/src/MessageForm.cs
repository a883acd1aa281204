namespace calravia.WSConfig.Configurator {
    using System;
    using System.IO;
    using calravia.WSConfig.Common.StaticManagers;
    using calravia.WSConfig.Configurator.Resources.Languages;
    using calravia.WSConfig.Configurator.StaticManagers;

    /// <summary>
    /// Picks the answering machine's presentation message, a .wav file. The chosen file is copied
    /// as the messaggio.wav that the configuration download sends; the message keeps its name.
    /// </summary>
    internal class MessageForm : SelectFileForm {
        internal const string MessageFile = "messaggio.wav";

        internal MessageForm(string messageName) : base(messageName, Lang.messageForm_filter) {
            this.uiGroupBox.Text = Lang.messageForm_groupBox_text;
            this.labelHelp.Text = Lang.messageForm_help_text;
        }

        internal string MessageName { get; private set; }

        protected override bool CheckFileName(string fileName) {
            return base.CheckFileName(fileName) &&
                (fileName == string.Empty || fileName == _initialFileName || string.Equals(Path.GetExtension(fileName), ".wav", StringComparison.OrdinalIgnoreCase));
        }

        protected override void AcceptValue() {
            base.AcceptValue();
            this.MessageName = this.FileName;
            if (this.FileName == string.Empty || this.FileName == _initialFileName)
                return;
            try {
                File.Copy(this.FileName, Path.Combine(AppFolderManager.GetFolder(FolderTypes.AddDevConf), MessageFile), true);
                this.MessageName = Path.GetFileName(this.FileName);
            }
            catch (Exception ex) {
                // Without its file the message stays as it was.
                ExceptionManager.Manage(ex, "[MessageForm][AcceptValue]");
                this.MessageName = _initialFileName;
            }
        }
    }
}

/*
 * Dialog that lets the user type a file name or browse to one, with OK enabled only while the
 * trimmed text passes CheckFileName. The public constructor sets the captions and the default
 * filter. The protected constructor takes its own filter and builds the edit box and the browse
 * button. Each change of the text, the browse result included, runs the check again. AcceptValue
 * stores the trimmed text in FileName.
 */
namespace calravia.WSConfig.Configurator {
    using System;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;
    using calravia.WSConfig.Configurator.Resources.Languages;
    using Janus.Windows.GridEX.EditControls;

    /// <summary>
    /// Picks a file (typed or browsed). An empty name removes the file; the current name is kept
    /// as it is even if it is not a path here; any other name must be an existing file.
    /// </summary>
    internal class SelectFileForm : DialogForm {
        /// <summary>
        /// Protected so subclasses can compare against it when they override CheckFileName.
        /// </summary>
        protected readonly string _initialFileName;
        private readonly string _filter;
        private readonly EditBox editBoxFile;

        internal SelectFileForm(string fileName) : this(fileName, Lang.selectFileForm_filter) {
            this.uiGroupBox.Text = Lang.selectFileForm_groupBox_text;
            this.labelHelp.Text = Lang.selectFileForm_help_text;
        }

        protected SelectFileForm(string fileName, string filter) : base(new Size(500, 270)) {
            // A null name becomes empty, so the comparison in CheckFileName always has a string.
            _initialFileName = fileName ?? string.Empty;
            _filter = filter;

            this.editBoxFile = AddEditBox(0, 15, 360);
            this.editBoxFile.TextChanged += new EventHandler(this.editBoxFile_TextChanged);
            // The handler is attached first, so setting the text here runs the check. An empty
            // starting name raises no TextChanged, which is why the constructor checks again at
            // the end.
            this.editBoxFile.Text = _initialFileName;
            Janus.Windows.EditControls.UIButton uiButtonBrowse = new Janus.Windows.EditControls.UIButton();
            uiButtonBrowse.Text = "...";
            uiButtonBrowse.Location = new Point(370, 14);
            uiButtonBrowse.Size = new Size(40, 24);
            uiButtonBrowse.Click += new EventHandler(this.uiButtonBrowse_Click);
            this.panelValue.Controls.Add(uiButtonBrowse);
            this.uiButtonOK.Enabled = this.CheckFileName(this.editBoxFile.Text.Trim());
        }

        internal string FileName { get; private set; }

        protected virtual bool CheckFileName(string fileName) {
            // Example: with initial name "old.cfg", OK stays enabled for "", for "old.cfg" even if
            // no such file exists, and for any path File.Exists finds.
            return fileName == string.Empty || fileName == _initialFileName || File.Exists(fileName);
        }

        protected override void AcceptValue() {
            this.FileName = this.editBoxFile.Text.Trim();
        }

        private void uiButtonBrowse_Click(object sender, EventArgs e) {
            // The dialog is disposed after use, and cancelling it leaves the text unchanged. A
            // chosen path raises TextChanged, which checks it again.
            using (OpenFileDialog dialog = new OpenFileDialog()) {
                dialog.Filter = _filter;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    this.editBoxFile.Text = dialog.FileName;
            }
        }

        private void editBoxFile_TextChanged(object sender, EventArgs e) {
            this.uiButtonOK.Enabled = this.CheckFileName(this.editBoxFile.Text.Trim());
        }
    }
}

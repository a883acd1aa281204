/*
 * A fixed-size dialog for entering a short code and returning it through OpenAddress. The
 * constructor builds the controls, tags them for the theme, and swaps the designer's "$"
 * placeholder texts for localized strings. A caller may prefill the box with SetValue before
 * showing the form. As the user types, editBoxOpen_TextChanged removes characters that are not
 * numeric, '*' or '#', and enables OK only while CheckOPENFrame accepts the text. OK, by button or
 * by Enter, stores the trimmed text and closes with DialogResult.OK. Cancel closes with
 * DialogResult.Cancel and leaves the stored value untouched.
 */
namespace calravia.WSConfig.Configurator {
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using Janus.Windows.GridEX;
    using DevComponents.DotNetBar;
	using calravia.WSConfig.Configurator.StaticManagers;

	/// <summary>
	/// Summary description for OpenForm.
	/// </summary>
	public class OpenForm : Office2007Form {
		/// <summary>
		/// Dispose disposes this container only when it is non-null.
		/// </summary>
		private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel2;
        private Janus.Windows.EditControls.UIGroupBox uiGroupBox;
		private System.Windows.Forms.Panel panelInfo;
        private System.Windows.Forms.Label labelHelp;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private Janus.Windows.EditControls.UIButton uiButtonOK;
        private Janus.Windows.EditControls.UIButton uiButtonCancel;
        private System.Windows.Forms.Label labelOpen;
        /// <summary>
        /// The designer caps this box at 20 characters through MaxLength, so neither typing nor
        /// pasting can make the text longer than that.
        /// </summary>
        private Janus.Windows.GridEX.EditControls.EditBox editBoxOpen;

        /// <summary>
        /// Holds the result read through OpenAddress. It is null until SetValue or the OK handler
        /// assigns it.
        /// </summary>
        private String _openAddress;

        #region Constructor

        /// <summary>
        /// Internal, so only code in this assembly can create the dialog.
        /// </summary>
        internal OpenForm() {
			InitializeComponent();

            // InitializeTags and SetText must run after InitializeComponent, because the controls
            // they change are created there.
            this.InitializeTags();
            this.SetText();
            // This overrides the client size set in InitializeComponent.
            this.Size = new Size(500, 300);

            //Applica il tema dell'applicazione a tutti i controlli presenti all'interno di questa form
            Utilities.GenericUtilities.ThemeParser.ApplyTheme(this);
        }
        #endregion

        #region Dispose

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OpenForm));
            this.panel2 = new System.Windows.Forms.Panel();
            this.uiGroupBox = new Janus.Windows.EditControls.UIGroupBox();
            this.labelOpen = new System.Windows.Forms.Label();
            this.editBoxOpen = new Janus.Windows.GridEX.EditControls.EditBox();
            this.panelInfo = new System.Windows.Forms.Panel();
            this.labelHelp = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.uiButtonOK = new Janus.Windows.EditControls.UIButton();
            this.uiButtonCancel = new Janus.Windows.EditControls.UIButton();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uiGroupBox)).BeginInit();
            this.uiGroupBox.SuspendLayout();
            this.panelInfo.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.Transparent;
            this.panel2.Controls.Add(this.uiGroupBox);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Padding = new System.Windows.Forms.Padding(25, 20, 25, 25);
            this.panel2.Size = new System.Drawing.Size(494, 218);
            this.panel2.TabIndex = 28;
            // 
            // uiGroupBox
            // 
            this.uiGroupBox.BackColor = System.Drawing.Color.Transparent;
            this.uiGroupBox.Controls.Add(this.labelOpen);
            this.uiGroupBox.Controls.Add(this.editBoxOpen);
            this.uiGroupBox.Controls.Add(this.panelInfo);
            this.uiGroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.uiGroupBox.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.uiGroupBox.Location = new System.Drawing.Point(25, 20);
            this.uiGroupBox.Name = "uiGroupBox";
            this.uiGroupBox.Office2007ColorScheme = Janus.Windows.UI.Office2007ColorScheme.Silver;
            this.uiGroupBox.Size = new System.Drawing.Size(444, 173);
            this.uiGroupBox.TabIndex = 0;
            this.uiGroupBox.Text = "uiGroupBox";
            this.uiGroupBox.VisualStyle = Janus.Windows.UI.Dock.PanelVisualStyle.Office2007;
            // 
            // labelOpen
            // 
            this.labelOpen.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelOpen.Location = new System.Drawing.Point(51, 121);
            this.labelOpen.Name = "labelOpen";
            this.labelOpen.Size = new System.Drawing.Size(152, 22);
            this.labelOpen.TabIndex = 11;
            this.labelOpen.Text = "$Open";
            this.labelOpen.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // editBoxOpen
            // 
            this.editBoxOpen.FlatBorderColor = System.Drawing.Color.Black;
            this.editBoxOpen.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.editBoxOpen.ForeColor = System.Drawing.Color.SteelBlue;
            this.editBoxOpen.Location = new System.Drawing.Point(209, 121);
            this.editBoxOpen.MaxLength = 20;
            this.editBoxOpen.Name = "editBoxOpen";
            this.editBoxOpen.Office2007ColorScheme = Janus.Windows.GridEX.Office2007ColorScheme.Silver;
            this.editBoxOpen.Size = new System.Drawing.Size(182, 22);
            this.editBoxOpen.TabIndex = 2;
            this.editBoxOpen.VisualStyle = Janus.Windows.GridEX.VisualStyle.Office2007;
            this.editBoxOpen.TextChanged += new System.EventHandler(this.editBoxOpen_TextChanged);
            // 
            // panelInfo
            // 
            this.panelInfo.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panelInfo.BackgroundImage")));
            this.panelInfo.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.panelInfo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelInfo.Controls.Add(this.labelHelp);
            this.panelInfo.Controls.Add(this.label7);
            this.panelInfo.Location = new System.Drawing.Point(51, 19);
            this.panelInfo.Name = "panelInfo";
            this.panelInfo.Size = new System.Drawing.Size(340, 79);
            this.panelInfo.TabIndex = 6;
            // 
            // labelHelp
            // 
            this.labelHelp.BackColor = System.Drawing.Color.Transparent;
            this.labelHelp.Dock = System.Windows.Forms.DockStyle.Left;
            this.labelHelp.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelHelp.ForeColor = System.Drawing.Color.Black;
            this.labelHelp.ImageAlign = System.Drawing.ContentAlignment.TopRight;
            this.labelHelp.Location = new System.Drawing.Point(0, 0);
            this.labelHelp.Name = "labelHelp";
            this.labelHelp.Padding = new System.Windows.Forms.Padding(5);
            this.labelHelp.Size = new System.Drawing.Size(302, 77);
            this.labelHelp.TabIndex = 4;
            this.labelHelp.Text = "$Inserire device settings";
            // 
            // label7
            // 
            this.label7.BackColor = System.Drawing.Color.Transparent;
            this.label7.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label7.ForeColor = System.Drawing.Color.Black;
            this.label7.Image = ((System.Drawing.Image)(resources.GetObject("label7.Image")));
            this.label7.ImageAlign = System.Drawing.ContentAlignment.TopRight;
            this.label7.Location = new System.Drawing.Point(0, 0);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(338, 77);
            this.label7.TabIndex = 5;
            // 
            // splitter1
            // 
            this.splitter1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(102)))), ((int)(((byte)(34)))));
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.splitter1.Enabled = false;
            this.splitter1.Location = new System.Drawing.Point(0, 218);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(494, 3);
            this.splitter1.TabIndex = 27;
            this.splitter1.TabStop = false;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.tableLayoutPanel1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("tableLayoutPanel1.BackgroundImage")));
            this.tableLayoutPanel1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.tableLayoutPanel1.ColumnCount = 5;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tableLayoutPanel1.Controls.Add(this.uiButtonOK, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.uiButtonCancel, 4, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 221);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(494, 50);
            this.tableLayoutPanel1.TabIndex = 26;
            // 
            // uiButtonOK
            // 
            this.uiButtonOK.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.uiButtonOK.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.uiButtonOK.Image = ((System.Drawing.Image)(resources.GetObject("uiButtonOK.Image")));
            this.uiButtonOK.Location = new System.Drawing.Point(285, 12);
            this.uiButtonOK.Name = "uiButtonOK";
            this.uiButtonOK.Office2007ColorScheme = Janus.Windows.UI.Office2007ColorScheme.Silver;
            this.uiButtonOK.ShowFocusRectangle = false;
            this.uiButtonOK.Size = new System.Drawing.Size(100, 25);
            this.uiButtonOK.TabIndex = 0;
            this.uiButtonOK.Text = "$Conferm";
            this.uiButtonOK.VisualStyle = Janus.Windows.UI.VisualStyle.Office2007;
            this.uiButtonOK.Click += new System.EventHandler(this.uiButtonOK_Click);
            // 
            // uiButtonCancel
            // 
            this.uiButtonCancel.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.uiButtonCancel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.uiButtonCancel.Image = ((System.Drawing.Image)(resources.GetObject("uiButtonCancel.Image")));
            this.uiButtonCancel.Location = new System.Drawing.Point(391, 12);
            this.uiButtonCancel.Name = "uiButtonCancel";
            this.uiButtonCancel.Office2007ColorScheme = Janus.Windows.UI.Office2007ColorScheme.Silver;
            this.uiButtonCancel.ShowFocusRectangle = false;
            this.uiButtonCancel.Size = new System.Drawing.Size(100, 25);
            this.uiButtonCancel.TabIndex = 1;
            this.uiButtonCancel.Text = "$Annula";
            this.uiButtonCancel.VisualStyle = Janus.Windows.UI.VisualStyle.Office2007;
            this.uiButtonCancel.Click += new System.EventHandler(this.uiButtonCancel_Click);
            // 
            // OpenForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ClientSize = new System.Drawing.Size(494, 271);
            this.ControlBox = false;
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.tableLayoutPanel1);
            this.EnableGlass = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.Name = "OpenForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "OpenForm";
            this.Shown += new System.EventHandler(this.OpenForm_Shown);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OpenForm_KeyPress);
            this.panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.uiGroupBox)).EndInit();
            this.uiGroupBox.ResumeLayout(false);
            this.uiGroupBox.PerformLayout();
            this.panelInfo.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Only the form, the splitter, the info panel and the button table get a Tag. Every other
        /// control keeps its designer value.
        /// </summary>
        private void InitializeTags(){
            this.Tag = "standardForm/mainOffice2007Form";

            this.splitter1.Tag = "standardForm/splitter";

            this.panelInfo.Tag = "standardForm/panelInfo";

            this.tableLayoutPanel1.Tag = "standardForm/tableLayoutPanel";
        }

        /// <summary>
        /// The title comes from the application's friendly name, not from the designer's
        /// "OpenForm". The button captions come from the shared generic ok and cancel strings.
        /// </summary>
        private void SetText(){
            this.Text = AppAttributes.SoftwareFriendlyName;

            this.labelHelp.Text = Resources.Languages.Lang.openForm_help_text;
            this.uiGroupBox.Text = Resources.Languages.Lang.openForm_groupBox_text;
            this.labelOpen.Text = Resources.Languages.Lang.openForm_label_open_text;

            this.uiButtonOK.Text = Resources.Languages.Lang.genericText_ok;
            this.uiButtonCancel.Text = Resources.Languages.Lang.genericText_cancel;
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Read-only. Callers should trust it only after ShowDialog returns DialogResult.OK, since
        /// Cancel leaves any earlier value in place.
        /// </summary>
        internal String OpenAddress {
            get { return this._openAddress; }
        }

        /// <summary>
        /// The field keeps the value exactly as given, while the text box filter may strip
        /// characters from what is displayed.
        /// </summary>
        internal void SetValue(String openAddress)
        {
            try
            {
                this._openAddress = openAddress;

                this.editBoxOpen.Text = openAddress;
                
            }
            catch (Exception exc)
            {
                Common.StaticManagers.LogManager.LogException(exc, "[OpenForm][SetValue]");
                // The exception is logged here and replaced by a BTException with code 1000,
                // without the original attached.
                throw new calravia.common.Exceptions.BTException((int)ErrorCodes.internalError);
            }
        }

        #endregion

        #region Events

        private void uiButtonOK_Click(object sender, EventArgs e) {
            // Only OK stores the trimmed text. On cancel, OpenAddress keeps whatever SetValue set,
            // or null if it was never called.
            this._openAddress = this.editBoxOpen.Text.Trim();

            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Closes without touching _openAddress.
        /// </summary>
        private void uiButtonCancel_Click(object sender, EventArgs e) {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void OpenForm_Shown(object sender, EventArgs e) {
            this.editBoxOpen.Focus();
            // The OK state is computed here as well, because TextChanged does not fire when the
            // box opens empty or with unchanged text.
            this.uiButtonOK.Enabled = calravia.common.BTValidator.Validator.CheckOPENFrame(this.editBoxOpen.Text);
        }

        private void OpenForm_KeyPress(object sender, KeyPressEventArgs e) {
            // KeyPreview lets the form see Enter first. Enter confirms only while OK is enabled,
            // so the keyboard cannot confirm a frame that fails the check.
            if ((e.KeyChar == '\r') && (this.uiButtonOK.Enabled)){
                    // The handler ignores its EventArgs, so passing null is harmless.
                    this.uiButtonOK_Click(this.uiButtonOK, null);
            }
        }

        /// <summary>
        /// Keeps the box limited to digits, '*' and '#'. Only the first offending character is
        /// removed per pass, and OK is enabled only for text the frame check accepts.
        /// </summary>
        private void editBoxOpen_TextChanged(object sender, EventArgs e)
        {
            // Stays true when the text is empty, so empty text reaches only the frame check below.
            bool lEnable = true;
            int i = 0;
            char c;

            // When the loop breaks, i is the index of the first invalid character, because it is
            // incremented only after a character passes.
            for (int lIndex = 0; lIndex < this.editBoxOpen.Text.Length; lIndex++)
            {
                c = this.editBoxOpen.Text[lIndex];

                // A character is kept if it passes the numeric check or is '#' or '*'. For
                // example, in "1*a" the 'a' fails all three tests.
                if ((!calravia.common.BTValidator.Validator.CheckIfNumeric(c.ToString())) &&
                    (c != '#') &&
                    (c != '*'))
                {
                    lEnable = false;
                    break;
                }
                i++;
            }

            // When every character passes, the text is left as it is and only the OK state is
            // updated.
            if (lEnable == false)
            {
                // Removes the rejected character and puts the caret where it was. For example,
                // "12a#" gives i = 2, leaving "12#" with the caret at 2.
                this.editBoxOpen.Text = this.editBoxOpen.Text.Remove(i, 1);
                this.editBoxOpen.Select(i, 0);
            }

            // This runs after any removal, so OK reflects the filtered text rather than the
            // rejected input.
            this.uiButtonOK.Enabled = calravia.common.BTValidator.Validator.CheckOPENFrame(this.editBoxOpen.Text);
        }

        #endregion
    }
}

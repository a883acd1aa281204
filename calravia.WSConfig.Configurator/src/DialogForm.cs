/*
 * The base dialog that the value forms derive from. A derived form passes its size to the
 * protected constructor and places its controls in panelValue through AddEditBox and AddLabel. It
 * keeps uiButtonOK.Enabled in step with its input and overrides AcceptValue. OK clicks and Enter
 * both end in uiButtonOK_Click, which stores the value before closing; Cancel closes without
 * storing anything.
 */
namespace calravia.WSConfig.Configurator {
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using calravia.BTTemplate;
    using calravia.WSConfig.Configurator.Resources.Languages;
    using DevComponents.DotNetBar;
    using Janus.Windows.GridEX.EditControls;

    /// <summary>
    /// The layout of OpenForm shared by the pages' value dialogs: a help panel and the value
    /// controls (in panelValue) inside the group box, OK and Cancel below. OK stays enabled only
    /// while the derived form reports a valid value; it then calls AcceptValue.
    /// </summary>
    internal class DialogForm : Office2007Form {
        protected Panel panelMain;
        protected Janus.Windows.EditControls.UIGroupBox uiGroupBox;
        protected Panel panelInfo;
        protected Label labelHelp;
        protected Panel panelValue;
        protected Splitter splitter1;
        protected TableLayoutPanel tableLayoutPanel1;
        protected Janus.Windows.EditControls.UIButton uiButtonOK;
        protected Janus.Windows.EditControls.UIButton uiButtonCancel;

        #region Constructor

        /// <summary>
        /// Size is set after InitializeComponent, so the caller's size replaces the designer's.
        /// With AutoScaleMode None it is used as given.
        /// </summary>
        protected DialogForm(Size size) {
            InitializeComponent();

            this.InitializeTags();
            this.Text = AppAttributes.SoftwareFriendlyName;
            this.uiButtonOK.Text = Lang.genericText_ok;
            this.uiButtonCancel.Text = Lang.genericText_cancel;
            this.Size = size;

            BTThemeParser.GetInstance().ApplyTheme(this);
        }
        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Docked controls are laid out in reverse order of adding. So tableLayoutPanel1 takes the
        /// bottom edge, splitter1 the 3-pixel strip above it, and panelMain fills the rest.
        /// </summary>
        private void InitializeComponent() {
            this.panelMain = new Panel();
            this.uiGroupBox = new Janus.Windows.EditControls.UIGroupBox();
            this.panelValue = new Panel();
            this.panelInfo = new Panel();
            this.labelHelp = new Label();
            this.splitter1 = new Splitter();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.uiButtonOK = new Janus.Windows.EditControls.UIButton();
            this.uiButtonCancel = new Janus.Windows.EditControls.UIButton();
            this.uiGroupBox.BeginInit();
            this.SuspendLayout();
            // 
            // panelMain
            // 
            this.panelMain.BackColor = Color.Transparent;
            this.panelMain.Controls.Add(this.uiGroupBox);
            this.panelMain.Dock = DockStyle.Fill;
            this.panelMain.Padding = new Padding(25, 20, 25, 25);
            // 
            // uiGroupBox
            // 
            this.uiGroupBox.BackColor = Color.Transparent;
            this.uiGroupBox.Controls.Add(this.panelValue);
            this.uiGroupBox.Controls.Add(this.panelInfo);
            this.uiGroupBox.Dock = DockStyle.Fill;
            this.uiGroupBox.Font = new Font("Tahoma", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.uiGroupBox.Padding = new Padding(20, 10, 20, 10);
            this.uiGroupBox.Office2007ColorScheme = Janus.Windows.UI.Office2007ColorScheme.Silver;
            this.uiGroupBox.VisualStyle = Janus.Windows.UI.Dock.PanelVisualStyle.Office2007;
            // 
            // panelInfo
            // 
            this.panelInfo.BorderStyle = BorderStyle.FixedSingle;
            this.panelInfo.Controls.Add(this.labelHelp);
            this.panelInfo.Dock = DockStyle.Top;
            this.panelInfo.Height = 60;
            // 
            // labelHelp
            // 
            this.labelHelp.BackColor = Color.Transparent;
            this.labelHelp.Dock = DockStyle.Fill;
            this.labelHelp.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.labelHelp.ForeColor = Color.Black;
            this.labelHelp.Padding = new Padding(5);
            // 
            // panelValue
            // 
            this.panelValue.Dock = DockStyle.Fill;
            this.panelValue.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.panelValue.Padding = new Padding(0, 10, 0, 0);
            // 
            // splitter1
            // 
            this.splitter1.BackColor = Color.FromArgb(255, 102, 34);
            this.splitter1.Dock = DockStyle.Bottom;
            this.splitter1.Enabled = false;
            this.splitter1.Size = new Size(494, 3);
            this.splitter1.TabStop = false;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.BackColor = Color.WhiteSmoke;
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            this.tableLayoutPanel1.Controls.Add(this.uiButtonOK, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.uiButtonCancel, 2, 0);
            this.tableLayoutPanel1.Dock = DockStyle.Bottom;
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new Size(494, 50);
            // 
            // uiButtonOK
            // 
            this.uiButtonOK.Anchor = AnchorStyles.None;
            this.uiButtonOK.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.uiButtonOK.Office2007ColorScheme = Janus.Windows.UI.Office2007ColorScheme.Silver;
            this.uiButtonOK.ShowFocusRectangle = false;
            this.uiButtonOK.Size = new Size(100, 25);
            this.uiButtonOK.VisualStyle = Janus.Windows.UI.VisualStyle.Office2007;
            this.uiButtonOK.Click += new EventHandler(this.uiButtonOK_Click);
            // 
            // uiButtonCancel
            // 
            this.uiButtonCancel.Anchor = AnchorStyles.None;
            this.uiButtonCancel.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.uiButtonCancel.Office2007ColorScheme = Janus.Windows.UI.Office2007ColorScheme.Silver;
            this.uiButtonCancel.ShowFocusRectangle = false;
            this.uiButtonCancel.Size = new Size(100, 25);
            this.uiButtonCancel.VisualStyle = Janus.Windows.UI.VisualStyle.Office2007;
            this.uiButtonCancel.Click += new EventHandler(this.uiButtonCancel_Click);
            // 
            // DialogForm
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.WhiteSmoke;
            this.ControlBox = false;
            this.Controls.Add(this.panelMain);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.tableLayoutPanel1);
            this.EnableGlass = false;
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.KeyPress += new KeyPressEventHandler(this.DialogForm_KeyPress);
            this.uiGroupBox.EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        #region Protected Methods

        private void InitializeTags() {
            this.Tag = "standardForm/mainOffice2007Form";
            this.splitter1.Tag = "standardForm/splitter";
            this.panelInfo.Tag = "standardForm/panelInfo";
            this.tableLayoutPanel1.Tag = "standardForm/tableLayoutPanel";
            this.uiGroupBox.Tag = "standardForm/groupBox";
        }

        /// <summary>
        /// A value box in OpenForm's look, placed in panelValue.
        /// </summary>
        protected EditBox AddEditBox(int x, int y, int width) {
            EditBox editBox = new EditBox();
            editBox.FlatBorderColor = Color.Black;
            editBox.ForeColor = Color.SteelBlue;
            editBox.Office2007ColorScheme = Janus.Windows.GridEX.Office2007ColorScheme.Silver;
            editBox.VisualStyle = Janus.Windows.GridEX.VisualStyle.Office2007;
            // Location is in panelValue coordinates. panelValue's top padding of 10 does not move
            // undocked controls, so callers give the full offset, such as y 15.
            editBox.Location = new Point(x, y);
            editBox.Size = new Size(width, 22);
            this.panelValue.Controls.Add(editBox);
            return editBox;
        }

        /// <summary>
        /// Labels share the edit boxes' height of 22 and centre their text vertically. A label and
        /// a box at the same y therefore line up, as at y 15 and 50 in IPAddressRangeForm.
        /// </summary>
        protected Label AddLabel(string text, int x, int y, int width) {
            Label label = new Label();
            label.Text = text;
            label.Location = new Point(x, y);
            label.Size = new Size(width, 22);
            label.TextAlign = ContentAlignment.MiddleLeft;
            this.panelValue.Controls.Add(label);
            return label;
        }

        /// <summary>
        /// Keeps the value the dialog returns; called by OK only while OK is enabled.
        /// </summary>
        protected virtual void AcceptValue() {
        }

        #endregion

        #region Events

        private void uiButtonOK_Click(object sender, EventArgs e) {
            // AcceptValue runs first, so when ShowDialog returns OK the derived form's value
            // property is already filled.
            this.AcceptValue();

            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void uiButtonCancel_Click(object sender, EventArgs e) {
            // Cancel skips AcceptValue, so value properties keep whatever they held before.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// KeyPreview lets the form see Enter before the focused control does. The OK handler is
        /// then called directly, with null event arguments that it never reads.
        /// </summary>
        private void DialogForm_KeyPress(object sender, KeyPressEventArgs e) {
            // Enter confirms only while OK is enabled, as in OpenForm.
            if ((e.KeyChar == '\r') && (this.uiButtonOK.Enabled)) {
                this.uiButtonOK_Click(this.uiButtonOK, null);
            }
        }

        #endregion
    }
}

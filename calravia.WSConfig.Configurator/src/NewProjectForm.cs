/*
 * A dialog that asks for a new project name and then either starts the project or backs out. Each
 * edit re-validates the trimmed name to enable the confirm button, and Enter acts as confirm only
 * while that button is enabled. Confirming hides the dialog, creates the project folders,
 * initializes the project under that name and then shows the main form. Cancelling returns to the
 * parent form, or exits the application when there is none.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using calravia.WSConfig.Configurator.StaticManagers;
using calravia.WSConfig.Configurator.Utilities;
using DevComponents.DotNetBar;
using calravia.WSConfig.Common.StaticManagers;
using calravia.WSConfig.Configurator.Resources.Languages;
using Janus.Windows.GridEX.EditControls;

namespace calravia.WSConfig.Configurator
{
    internal class NewProjectForm : Office2007Form
    {
        #region Private Members

        /// <summary>
        /// Form to show again on cancel; when it is null, cancelling exits the application instead.
        /// </summary>
        private readonly Form _parentForm;

        #endregion

        #region Constructor

        #region NewProjectForm

        /// <summary>
        /// Tags are assigned before the theme is applied at the end, and the fixed 450×270 size set
        /// here replaces the client size chosen in InitializeComponent.
        /// </summary>
        internal NewProjectForm(Form parentForm, bool showInTaskbar)
        {
            InitializeComponent();
            InitializeTags();
            ShowInTaskbar = showInTaskbar;
            SetText();
            Size = new Size(450, 270);
            _parentForm = parentForm;
            GenericUtilities.ThemeParser.ApplyTheme(this);
        }

        #endregion

        /// <summary>
        /// Gives the form and its themed containers their style keys, so InitializeComponent must
        /// already have created these controls.
        /// </summary>
        private void InitializeTags()
        {
            Tag = "standardForm/mainOffice2007Form";
            splitter1.Tag = "standardForm/splitter";
            panelInfo.Tag = "standardForm/panelInfo";
            tableLayoutPanelCtrl.Tag = "standardForm/tableLayoutPanel";
            uiGroupBox.Tag = "standardForm/groupBox";
        }

        /// <summary>
        /// Replaces the placeholder texts set in InitializeComponent with localized strings.
        /// </summary>
        internal void SetText()
        {
            Text = AppAttributes.SoftwareFriendlyName;
            uiGroupBox.Text = Lang.newProjectForm_groupBox_text;
            uiButtonOK.Text = Lang.genericText_ok;
            uiButtonCancel.Text = Lang.genericText_cancel;
            labelHelp.Text = Lang.newProjectForm_help_text;
        }

        #endregion

        private void maskedEditBox_TextChanged(object sender, EventArgs e)
        {
            // The button starts disabled, so an empty box can't be confirmed until this handler
            // accepts a name; the trimmed text is checked, the same value used on confirm.
            uiButtonOK.Enabled = calravia.common.BTValidator.Validator.CheckProjectName(((MaskedEditBox) sender).Text.Trim());
        }

        private void uiButtonCancel_Click(object sender, EventArgs e)
        {
            Close();

            if (_parentForm != null)
                _parentForm.Show();
            else
                AppHelper.Controller.Exit(false);
        }

        private void NewProjectForm_KeyPress(object sender, KeyPressEventArgs e)
        {
            if ( e.KeyChar == 13 )        // 13 = Enter
            {
                // Calling the click handler directly puts the keyboard path under the same
                // validation; the handler never reads the null EventArgs.
                if ( uiButtonOK.Enabled )
                    uiButtonOK_Click(uiButtonOK, null);
            }
        }

        private void uiButtonOK_Click(object sender, EventArgs e)
        {
            // The dialog is hidden first so it is off screen while folders are created and the
            // project is initialized, and it is closed only after the main form is shown.
            Hide();

            // Crea le (Sotto)Cartelle del Progetto
            AppFolderManager.InitAppFolders(0);

            try
            {
                AppHelper.Controller.InitProject(maskedEditBox.Text.Trim());
            }
            catch (Exception ex)
            {
                // Only InitProject failures are caught here; they go through the exception manager
                // before the application is asked to exit.
                ExceptionManager.Manage(ex, "[NewProjectForm][uiButtonOK_Click]");

                AppHelper.Controller.Exit(false);
            }

            AppHelper.AppMainForm.Show();
            Close();
        }

        private void NewProjectForm_Shown(object sender, EventArgs e)
        {
            // Focus moves to the name box once the form is visible so typing lands there at once.
            maskedEditBox.Focus();
        }

        #region Windows Form Designer generated code

        private IContainer components;
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelCtrl;
        private Janus.Windows.EditControls.UIButton uiButtonOK;
        private Janus.Windows.EditControls.UIButton uiButtonCancel;
        private System.Windows.Forms.Panel panelMain;
        private Janus.Windows.EditControls.UIGroupBox uiGroupBox;
        private System.Windows.Forms.Panel panelInfo;
        private System.Windows.Forms.Label labelHelp;
        private System.Windows.Forms.Label label3;
        private MaskedEditBox maskedEditBox;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// KeyPreview set here lets the form's KeyPress handler see Enter while the name box has
        /// focus; the name box also limits input to 20 characters.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewProjectForm));
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.uiButtonOK = new Janus.Windows.EditControls.UIButton();
            this.uiButtonCancel = new Janus.Windows.EditControls.UIButton();
            this.tableLayoutPanelCtrl = new System.Windows.Forms.TableLayoutPanel();
            this.panelMain = new System.Windows.Forms.Panel();
            this.uiGroupBox = new Janus.Windows.EditControls.UIGroupBox();
            this.panelInfo = new System.Windows.Forms.Panel();
            this.labelHelp = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.maskedEditBox = new Janus.Windows.GridEX.EditControls.MaskedEditBox();
            this.tableLayoutPanelCtrl.SuspendLayout();
            this.panelMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uiGroupBox)).BeginInit();
            this.uiGroupBox.SuspendLayout();
            this.panelInfo.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitter1
            // 
            this.splitter1.BackColor = System.Drawing.Color.FromArgb(255, 102, 34);
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.splitter1.Enabled = false;
            this.splitter1.Location = new System.Drawing.Point(0, 186);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(444, 3);
            this.splitter1.TabIndex = 27;
            this.splitter1.TabStop = false;
            // 
            // uiButtonOK
            // 
            this.uiButtonOK.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.uiButtonOK.Enabled = false;
            this.uiButtonOK.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.uiButtonOK.Image = ((System.Drawing.Image)(resources.GetObject("uiButtonOK.Image")));
            this.uiButtonOK.Location = new System.Drawing.Point(235, 12);
            this.uiButtonOK.Name = "uiButtonOK";
            this.uiButtonOK.Office2007ColorScheme = Janus.Windows.UI.Office2007ColorScheme.Silver;
            this.uiButtonOK.ShowFocusRectangle = false;
            this.uiButtonOK.Size = new System.Drawing.Size(100, 25);
            this.uiButtonOK.TabIndex = 1;
            this.uiButtonOK.Text = "$Conferm";
            this.uiButtonOK.VisualStyle = Janus.Windows.UI.VisualStyle.Office2010;
            this.uiButtonOK.Click += new System.EventHandler(this.uiButtonOK_Click);
            // 
            // uiButtonCancel
            // 
            this.uiButtonCancel.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.uiButtonCancel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.uiButtonCancel.Image = ((System.Drawing.Image)(resources.GetObject("uiButtonCancel.Image")));
            this.uiButtonCancel.Location = new System.Drawing.Point(341, 12);
            this.uiButtonCancel.Name = "uiButtonCancel";
            this.uiButtonCancel.Office2007ColorScheme = Janus.Windows.UI.Office2007ColorScheme.Silver;
            this.uiButtonCancel.ShowFocusRectangle = false;
            this.uiButtonCancel.Size = new System.Drawing.Size(100, 25);
            this.uiButtonCancel.TabIndex = 2;
            this.uiButtonCancel.Text = "$Annula";
            this.uiButtonCancel.VisualStyle = Janus.Windows.UI.VisualStyle.Office2010;
            this.uiButtonCancel.Click += new System.EventHandler(this.uiButtonCancel_Click);
            // 
            // tableLayoutPanelCtrl
            // 
            this.tableLayoutPanelCtrl.BackColor = System.Drawing.Color.WhiteSmoke;
            this.tableLayoutPanelCtrl.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("tableLayoutPanelCtrl.BackgroundImage")));
            this.tableLayoutPanelCtrl.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.tableLayoutPanelCtrl.ColumnCount = 5;
            this.tableLayoutPanelCtrl.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelCtrl.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelCtrl.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelCtrl.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelCtrl.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelCtrl.Controls.Add(this.uiButtonOK, 1, 0);
            this.tableLayoutPanelCtrl.Controls.Add(this.uiButtonCancel, 4, 0);
            this.tableLayoutPanelCtrl.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.tableLayoutPanelCtrl.Location = new System.Drawing.Point(0, 189);
            this.tableLayoutPanelCtrl.Name = "tableLayoutPanelCtrl";
            this.tableLayoutPanelCtrl.RowCount = 1;
            this.tableLayoutPanelCtrl.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelCtrl.Size = new System.Drawing.Size(444, 50);
            this.tableLayoutPanelCtrl.TabIndex = 26;
            // 
            // panelMain
            // 
            this.panelMain.BackColor = System.Drawing.Color.Transparent;
            this.panelMain.Controls.Add(this.uiGroupBox);
            this.panelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelMain.Location = new System.Drawing.Point(0, 0);
            this.panelMain.Name = "panelMain";
            this.panelMain.Padding = new System.Windows.Forms.Padding(25, 20, 25, 25);
            this.panelMain.Size = new System.Drawing.Size(444, 186);
            this.panelMain.TabIndex = 28;
            // 
            // uiGroupBox
            // 
            this.uiGroupBox.Controls.Add(this.panelInfo);
            this.uiGroupBox.Controls.Add(this.maskedEditBox);
            this.uiGroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.uiGroupBox.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.uiGroupBox.Location = new System.Drawing.Point(25, 20);
            this.uiGroupBox.Name = "uiGroupBox";
            this.uiGroupBox.Office2007ColorScheme = Janus.Windows.UI.Office2007ColorScheme.Default;
            this.uiGroupBox.Size = new System.Drawing.Size(394, 141);
            this.uiGroupBox.TabIndex = 0;
            this.uiGroupBox.Text = "uiGroupBox";
            this.uiGroupBox.VisualStyle = Janus.Windows.UI.Dock.PanelVisualStyle.Office2007;
            // 
            // panelInfo
            // 
            this.panelInfo.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.panelInfo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelInfo.Controls.Add(this.labelHelp);
            this.panelInfo.Controls.Add(this.label3);
            this.panelInfo.Location = new System.Drawing.Point(19, 19);
            this.panelInfo.Name = "panelInfo";
            this.panelInfo.Size = new System.Drawing.Size(354, 59);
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
            this.labelHelp.Size = new System.Drawing.Size(311, 57);
            this.labelHelp.TabIndex = 4;
            this.labelHelp.Text = "$Inserire nome progetto";
            // 
            // label3
            // 
            this.label3.BackColor = System.Drawing.Color.Transparent;
            this.label3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label3.ForeColor = System.Drawing.Color.Black;
            this.label3.Image = ((System.Drawing.Image)(resources.GetObject("label3.Image")));
            this.label3.ImageAlign = System.Drawing.ContentAlignment.TopRight;
            this.label3.Location = new System.Drawing.Point(0, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(352, 57);
            this.label3.TabIndex = 5;
            // 
            // maskedEditBox
            // 
            this.maskedEditBox.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.maskedEditBox.BackColor = System.Drawing.Color.FromArgb(224, 224, 224);
            this.maskedEditBox.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.maskedEditBox.ForeColor = System.Drawing.Color.SteelBlue;
            this.maskedEditBox.ImeMode = System.Windows.Forms.ImeMode.On;
            this.maskedEditBox.IncludeLiterals = false;
            this.maskedEditBox.Location = new System.Drawing.Point(57, 96);
            this.maskedEditBox.MaxLength = 20;
            this.maskedEditBox.Name = "maskedEditBox";
            this.maskedEditBox.Office2007ColorScheme = Janus.Windows.GridEX.Office2007ColorScheme.Silver;
            this.maskedEditBox.Size = new System.Drawing.Size(280, 22);
            this.maskedEditBox.TabIndex = 0;
            this.maskedEditBox.VisualStyle = Janus.Windows.GridEX.VisualStyle.Office2007;
            this.maskedEditBox.TextChanged += new System.EventHandler(this.maskedEditBox_TextChanged);
            // 
            // NewProjectForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(444, 239);
            this.ControlBox = false;
            this.Controls.Add(this.panelMain);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.tableLayoutPanelCtrl);
            this.EnableGlass = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Name = "NewProjectForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "NewProjectForm";
            this.Shown += new System.EventHandler(this.NewProjectForm_Shown);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.NewProjectForm_KeyPress);
            this.tableLayoutPanelCtrl.ResumeLayout(false);
            this.panelMain.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.uiGroupBox)).EndInit();
            this.uiGroupBox.ResumeLayout(false);
            this.uiGroupBox.PerformLayout();
            this.panelInfo.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}

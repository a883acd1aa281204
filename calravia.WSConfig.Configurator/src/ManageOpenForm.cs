/*
 * A dialog that edits a list of strings, each one entered or changed through OpenForm. The caller
 * loads the list with SetValue before showing the dialog. Add, Edit (also reached by double-click)
 * and Remove change the list box in place and keep each string at most once. Only on acceptance
 * does AcceptValue copy the items into OpenArray. Edit and Remove are enabled only while an item
 * is selected.
 */
namespace calravia.WSConfig.Configurator {
    using System;
    using System.Collections;
    using System.Drawing;
    using System.Windows.Forms;
    using calravia.WSConfig.Configurator.Resources.Languages;
    using Janus.Windows.EditControls;

    /// <summary>
    /// Edits a list of OPEN frames (the blocked commands): each is entered in OpenForm; a frame
    /// already in the list is not added twice.
    /// </summary>
    internal class ManageOpenForm : DialogForm {
        private readonly ListBox listBoxOpen;
        private readonly UIButton uiButtonEdit;
        private readonly UIButton uiButtonRemove;

        // The flag names the project's variant (OpenBlockOmzNode); both keep the same list of frames.
        internal ManageOpenForm(bool isOmz) : base(new Size(500, 400)) {
            this.uiGroupBox.Text = Lang.manageOpenForm_groupBox_text;
            this.labelHelp.Text = Lang.manageOpenForm_help_text;

            this.listBoxOpen = new ListBox();
            this.listBoxOpen.ForeColor = Color.SteelBlue;
            this.listBoxOpen.Location = new Point(0, 10);
            this.listBoxOpen.Size = new Size(280, 150);
            this.listBoxOpen.SelectedIndexChanged += new EventHandler(this.listBoxOpen_SelectedIndexChanged);
            this.listBoxOpen.DoubleClick += new EventHandler(this.uiButtonEdit_Click);
            this.panelValue.Controls.Add(this.listBoxOpen);
            AddButton(Lang.manageOpenForm_add_text, 10).Click += new EventHandler(this.uiButtonAdd_Click);
            this.uiButtonEdit = AddButton(Lang.manageOpenForm_edit_text, 45);
            this.uiButtonEdit.Click += new EventHandler(this.uiButtonEdit_Click);
            this.uiButtonRemove = AddButton(Lang.manageOpenForm_remove_text, 80);
            this.uiButtonRemove.Click += new EventHandler(this.uiButtonRemove_Click);
            // Runs the enabling once by hand: the list starts empty with nothing selected, so Edit
            // and Remove start disabled.
            this.listBoxOpen_SelectedIndexChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Null until the dialog is accepted; after that it is a copy that later list box changes
        /// do not affect.
        /// </summary>
        internal ArrayList OpenArray { get; private set; }

        internal void SetValue(ArrayList openArray) {
            this.listBoxOpen.Items.Clear();
            // Each element is cast to string, so a non-string element in the list throws
            // InvalidCastException.
            foreach (string open in openArray)
                this.listBoxOpen.Items.Add(open);
        }

        protected override void AcceptValue() {
            this.OpenArray = new ArrayList(this.listBoxOpen.Items);
        }

        private UIButton AddButton(string text, int y) {
            UIButton button = new UIButton();
            button.Text = text;
            // The buttons stand in a column to the right of the 280-pixel-wide list, at the y the
            // caller gives: 10, 45 and 80, which are 35 pixels apart.
            button.Location = new Point(295, y);
            button.Size = new Size(100, 25);
            button.VisualStyle = Janus.Windows.UI.VisualStyle.Office2007;
            this.panelValue.Controls.Add(button);
            return button;
        }

        /// <summary>
        /// Asks a frame in OpenForm, starting from the given one; null when cancelled.
        /// </summary>
        private string AskOpen(string open) {
            using (OpenForm openForm = new OpenForm()) {
                openForm.SetValue(open);
                // The result is read before the using block disposes the form; any answer other
                // than OK gives null.
                return openForm.ShowDialog(this) == DialogResult.OK ? openForm.OpenAddress : null;
            }
        }

        private void uiButtonAdd_Click(object sender, EventArgs e) {
            string open = AskOpen(string.Empty);
            if (open == null)
                return;
            // Contains compares strings by value, so adding a string that is already present only
            // selects the existing entry.
            if (!this.listBoxOpen.Items.Contains(open))
                this.listBoxOpen.Items.Add(open);
            this.listBoxOpen.SelectedItem = open;
        }

        private void uiButtonEdit_Click(object sender, EventArgs e) {
            int index = this.listBoxOpen.SelectedIndex;
            if (index == -1)
                return;
            string open = AskOpen((string)this.listBoxOpen.Items[index]);
            // Cancelling leaves the entry as it was. Example: with ["A", "B"], editing "B" at
            // index 1 into "A" finds "A" at index 0, so index 1 is removed and "A" is selected.
            // Editing "B" into "B" finds it at its own index and just writes it back.
            if (open == null)
                return;
            // Edited into a frame that another entry holds, the two entries become one.
            if (this.listBoxOpen.Items.IndexOf(open) != -1 && this.listBoxOpen.Items.IndexOf(open) != index)
                this.listBoxOpen.Items.RemoveAt(index);
            else
                this.listBoxOpen.Items[index] = open;
            this.listBoxOpen.SelectedItem = open;
        }

        private void uiButtonRemove_Click(object sender, EventArgs e) {
            int index = this.listBoxOpen.SelectedIndex;
            if (index == -1)
                return;
            this.listBoxOpen.Items.RemoveAt(index);
            // Keeps the selection at the same position and moves it back when the last entry is
            // removed. Removing index 2 of 3 selects index 1. Removing the only entry gives
            // Math.Min(0, -1) = -1, which leaves nothing selected.
            this.listBoxOpen.SelectedIndex = Math.Min(index, this.listBoxOpen.Items.Count - 1);
        }

        private void listBoxOpen_SelectedIndexChanged(object sender, EventArgs e) {
            this.uiButtonEdit.Enabled = this.uiButtonRemove.Enabled = this.listBoxOpen.SelectedIndex != -1;
        }
    }
}

namespace calravia.WSConfig.Configurator {
    using System;
    using System.Drawing;
    using Janus.Windows.EditControls;

    /// <summary>
    /// Picks a number from min to max (an address or a scenario number); the caller gives the
    /// group box and help texts.
    /// </summary>
    internal class ComboBoxForm : DialogForm {
        private readonly UIComboBox uiComboBox;

        internal ComboBoxForm(int value, int min, int max, string groupText, string helpText) : base(new Size(450, 270)) {
            this.uiGroupBox.Text = groupText;
            this.labelHelp.Text = helpText;

            this.uiComboBox = new UIComboBox();
            this.uiComboBox.ComboStyle = ComboStyle.DropDownList;
            this.uiComboBox.VisualStyle = Janus.Windows.UI.VisualStyle.Office2007;
            this.uiComboBox.Location = new Point(0, 15);
            this.uiComboBox.Size = new Size(100, 22);
            for (int number = min; number <= max; number++) {
                this.uiComboBox.Items.Add(number);
            }
            this.uiComboBox.SelectedIndexChanged += new EventHandler(this.uiComboBox_SelectedIndexChanged);
            this.panelValue.Controls.Add(this.uiComboBox);

            // A current value outside the range leaves nothing selected, and OK waits for a choice.
            this.uiComboBox.SelectedIndex = (value >= min && value <= max) ? value - min : -1;
            this.uiButtonOK.Enabled = this.uiComboBox.SelectedIndex != -1;
        }

        internal int Value { get; private set; }

        protected override void AcceptValue() {
            this.Value = (int)this.uiComboBox.SelectedItem;
        }

        private void uiComboBox_SelectedIndexChanged(object sender, EventArgs e) {
            this.uiButtonOK.Enabled = this.uiComboBox.SelectedIndex != -1;
        }
    }
}

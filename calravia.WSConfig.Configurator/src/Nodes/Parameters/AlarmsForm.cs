/*
 * The constructor fills the number list from 1 to the type's maximum, adds the camera checkbox
 * only for a zone on a non-Omz page, then selects the alarm's current number. Each selection
 * change, and one direct call at the end of the constructor, recomputes whether OK is enabled
 * through CheckNumber. AcceptValue writes the chosen number back to the alarm as text and sets the
 * camera mode only when the checkbox exists.
 */
namespace calravia.WSConfig.Configurator.Nodes.Parameters {
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using calravia.Common.Entities.Configurators;
    using calravia.WSConfig.Configurator.Resources.Languages;
    using Janus.Windows.EditControls;
    using static calravia.WSConfig.Configurator.Project.WSConfigProject;

    /// <summary>
    /// Edits an alarm's parameters: its number, unique among the alarms of its type (auxiliaries
    /// 1 to 9, zones 1 to 8, or up to 99 on the extended alarm pages), and for a zone whether a
    /// camera watches it (not shown on Omz pages, whose description leaves it out).
    /// </summary>
    internal class AlarmsForm : DialogForm {
        private readonly Alarm _alarm;
        private readonly AlarmsNode _alarmsNode;
        private readonly UIComboBox uiComboBoxNumber;
        private readonly CheckBox checkBoxSurvCamera;

        internal AlarmsForm(Alarm alarm, AlarmsNode alarmsNode, bool extended) : base(new Size(450, 300)) {
            _alarm = alarm;
            _alarmsNode = alarmsNode;

            this.uiGroupBox.Text = alarm.Description;
            this.labelHelp.Text = Lang.alarmsForm_help_text;
            AddLabel(alarmsNode is AlarmsOmzNode ? Lang.genericText_address : Lang.genericText_number, 0, 15, 150);
            this.uiComboBoxNumber = new UIComboBox();
            this.uiComboBoxNumber.ComboStyle = ComboStyle.DropDownList;
            this.uiComboBoxNumber.VisualStyle = Janus.Windows.UI.VisualStyle.Office2007;
            this.uiComboBoxNumber.Location = new Point(160, 15);
            this.uiComboBoxNumber.Size = new Size(80, 22);
            // The ternary nests to the right: an auxiliary gets 9 even on extended pages, and any
            // other alarm gets 99 when extended, else 8.
            int max = alarm is Auxiliary ? 9 : extended ? 99 : 8;
            for (int number = 1; number <= max; number++)
                this.uiComboBoxNumber.Items.Add(number);
            this.panelValue.Controls.Add(this.uiComboBoxNumber);

            AlarmZone zone = alarm as AlarmZone;
            if (zone != null && !(alarmsNode is AlarmsOmzNode)) {
                this.checkBoxSurvCamera = new CheckBox();
                this.checkBoxSurvCamera.Text = Lang.alarmsForm_survCamera_text;
                this.checkBoxSurvCamera.Location = new Point(0, 50);
                this.checkBoxSurvCamera.Size = new Size(300, 22);
                // Any mode other than "0" shows as checked, but AcceptValue writes back only "1"
                // or "0".
                this.checkBoxSurvCamera.Checked = zone.SurvCameraMode != "0";
                this.panelValue.Controls.Add(this.checkBoxSurvCamera);
            }

            this.uiComboBoxNumber.SelectedIndexChanged += new EventHandler(this.uiComboBoxNumber_SelectedIndexChanged);
            // The handler is hooked before this line so the selection counts, and the call below
            // sets OK's state whatever the selection raised.
            this.uiComboBoxNumber.SelectedItem = int.Parse(alarm.Number);
            this.uiComboBoxNumber_SelectedIndexChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// A number may be kept or moved to one that no other alarm of the same type uses.
        /// </summary>
        internal static bool CheckNumber(AlarmsNode alarmsNode, Alarm alarm, int number) {
            // An alarm numbered 3 that keeps 3 passes without asking the node; moving it to 5
            // passes only if the node reports 5 unused for its type.
            return number == int.Parse(alarm.Number) ||
                !alarmsNode.CheckIfAlarmNumberUsed(number, alarm is Auxiliary ? AlarmsNode.AlarmTypes.Auxiliary : AlarmsNode.AlarmTypes.Zone);
        }

        protected override void AcceptValue() {
            _alarm.Number = this.uiComboBoxNumber.SelectedItem.ToString();
            // The checkbox exists only for an AlarmZone, so the cast below holds.
            if (this.checkBoxSurvCamera != null)
                ((AlarmZone)_alarm).SurvCameraMode = this.checkBoxSurvCamera.Checked ? "1" : "0";
        }

        private void uiComboBoxNumber_SelectedIndexChanged(object sender, EventArgs e) {
            // The index test comes first, so SelectedItem is cast only when something is selected.
            this.uiButtonOK.Enabled = this.uiComboBoxNumber.SelectedIndex != -1 &&
                CheckNumber(_alarmsNode, _alarm, (int)this.uiComboBoxNumber.SelectedItem);
        }
    }
}

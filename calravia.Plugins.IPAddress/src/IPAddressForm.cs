/*
 * A fixed dialog, built in code, that edits one IP value. It has four octet boxes, a DHCP check
 * box shown only when DHCP is enabled, and Confirm and Cancel buttons. Populate stores a list of
 * items and loads the first item's parser into the boxes. Confirm writes the boxes back into that
 * same parser through SetValue, then raises ConfirmClicked with the whole list. Populate must run
 * before Confirm is clicked, because the click reads the stored list. Cancel only closes the form.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace calravia.Plugins.IPAddress
{
    /// <summary>
    /// Edits the first item as four octets, or DHCP where enabled; blank octets mean an empty
    /// value where allowed. Confirm raises ConfirmClicked only for an acceptable value.
    /// </summary>
    internal class IPAddressForm : Form
    {
        public event ConfirmClickedEventHandler ConfirmClicked;

        private readonly IPType _ipType;
        private readonly bool _enableDHCP;
        private readonly bool _allowEmpty;
        /// <summary>
        /// Set by Populate. Only the first item is read or written, and the whole list is passed to
        /// ConfirmClicked.
        /// </summary>
        private ArrayList _itemList;

        private readonly TextBox[] uiTextBoxOctets = new TextBox[4];
        private readonly CheckBox uiCheckBoxDHCP = new CheckBox();
        private readonly Button uiButtonCancel = new Button();
        private readonly Button uiButtonConfirm = new Button();

        public IPAddressForm(IPType ipType, bool enableDHCP, string defaultValue, bool allowEmpty)
        {
            _ipType = ipType;
            _enableDHCP = enableDHCP;
            _allowEmpty = allowEmpty;

            FlowLayoutPanel octets = new FlowLayoutPanel();
            octets.Dock = DockStyle.Top;
            octets.AutoSize = true;
            for (int i = 0; i < uiTextBoxOctets.Length; i++)
            {
                // A dot label goes before every box except the first, giving three dots between
                // four boxes.
                if (i > 0)
                {
                    Label dot = new Label();
                    dot.Text = ".";
                    dot.AutoSize = true;
                    octets.Controls.Add(dot);
                }
                uiTextBoxOctets[i] = new TextBox();
                uiTextBoxOctets[i].Name = "uiTextBoxOctet" + i;
                // Three characters fit any octet; the value itself is checked only at confirm.
                uiTextBoxOctets[i].MaxLength = 3;
                uiTextBoxOctets[i].Width = 40;
                octets.Controls.Add(uiTextBoxOctets[i]);
            }

            uiCheckBoxDHCP.Name = "uiCheckBoxDHCP";
            uiCheckBoxDHCP.Text = IPAddressUtility.RM.GetString("dhcp");
            // When DHCP is not enabled, the box is hidden and SetValue also ignores its state.
            uiCheckBoxDHCP.Visible = enableDHCP;
            uiCheckBoxDHCP.CheckedChanged += new EventHandler(uiCheckBoxDHCP_CheckedChanged);
            octets.Controls.Add(uiCheckBoxDHCP);

            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.Dock = DockStyle.Bottom;
            buttons.AutoSize = true;
            buttons.FlowDirection = FlowDirection.RightToLeft;
            uiButtonConfirm.Name = "uiButtonConfirm";
            uiButtonConfirm.Text = IPAddressUtility.RM.GetString("confirm");
            uiButtonConfirm.Click += new EventHandler(uiButtonConfirm_Click);
            uiButtonCancel.Name = "uiButtonCancel";
            uiButtonCancel.Text = IPAddressUtility.RM.GetString("cancel");
            uiButtonCancel.Click += new EventHandler(uiButtonCancel_Click);
            buttons.Controls.Add(uiButtonConfirm);
            buttons.Controls.Add(uiButtonCancel);

            Controls.Add(octets);
            Controls.Add(buttons);
            ClientSize = new Size(320, 100);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            MinimizeBox = false;
            MaximizeBox = false;
            // Enter confirms and Escape cancels.
            AcceptButton = uiButtonConfirm;
            CancelButton = uiButtonCancel;
        }

        public void Populate(ArrayList items)
        {
            _itemList = items;
            // With no items the boxes stay blank; Confirm then skips validation and raises the
            // event with the empty list.
            if (items.Count == 0)
            {
                return;
            }

            IPAddressParser parser = ((IPAddressItem)items[0]).ValueParser;
            int[] values = { parser.Value0, parser.Value1, parser.Value2, parser.Value3 };
            for (int i = 0; i < uiTextBoxOctets.Length; i++)
            {
                uiTextBoxOctets[i].Text = parser.IsEmpty || parser.IsDHCP ? string.Empty : values[i].ToString();
            }
            // Checking the box raises CheckedChanged, which disables the octet boxes for a DHCP
            // value.
            uiCheckBoxDHCP.Checked = _enableDHCP && parser.IsDHCP;
        }

        private void uiCheckBoxDHCP_CheckedChanged(object sender, EventArgs e)
        {
            foreach (TextBox octet in uiTextBoxOctets)
            {
                octet.Enabled = !uiCheckBoxDHCP.Checked;
            }
        }

        private void uiButtonConfirm_Click(object sender, EventArgs e)
        {
            if (_itemList.Count > 0 && !SetValue(((IPAddressItem)_itemList[0]).ValueParser))
            {
                // On an invalid value the form stays open with its input, and the event is not
                // raised.
                MessageBox.Show(IPAddressUtility.RM.GetString("valueNotValid"), IPAddressUtility.RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            if (ConfirmClicked != null)
            {
                ConfirmClicked(_itemList);
            }
        }

        /// <summary>
        /// Writes the edited value into the parser; false, leaving it unchanged, when the value is
        /// not acceptable.
        /// </summary>
        private bool SetValue(IPAddressParser parser)
        {
            string[] values = new string[uiTextBoxOctets.Length];
            // Stays true only if every trimmed box is blank.
            bool isEmpty = true;
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = uiTextBoxOctets[i].Text.Trim();
                isEmpty &= values[i].Length == 0;
            }

            // A checked DHCP box, when DHCP is enabled, overrides whatever the boxes hold, and
            // only the DHCP flag is written.
            if (_enableDHCP && uiCheckBoxDHCP.Checked)
            {
                parser.SetDHCP(true);
                return true;
            }

            // All-blank input is accepted only when empty values are allowed. Partly blank or
            // filled boxes must pass CheckValues for the IP type, so the parser is left unchanged
            // on failure.
            if (isEmpty ? !_allowEmpty : !IPAddressParser.CheckValues(values, _ipType, false))
            {
                return false;
            }

            // From here on the value is a fixed address or empty, so the DHCP flag is turned off
            // first.
            parser.SetDHCP(false);
            if (isEmpty)
            {
                parser.IsEmpty = true;
                return true;
            }
            for (int i = 0; i < values.Length; i++)
            {
                parser.SetValue(i, int.Parse(values[i]));
            }
            return true;
        }

        private void uiButtonCancel_Click(object sender, EventArgs e)
        {
            // Closes without touching the parser or raising ConfirmClicked.
            Close();
        }
    }
}

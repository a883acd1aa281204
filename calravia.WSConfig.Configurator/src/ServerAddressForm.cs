/*
 * Dialog that edits a ServerAddressValue: two radio buttons choose between an IP address and a
 * host name, and an edit box holds the address. Each change of mode or text builds a fresh value
 * with ReadValue and checks it with CheckServerAddress to enable OK. AcceptValue keeps the value
 * read at that moment. CheckServerAddress is static, so the same rule can be applied without
 * opening the form.
 */
namespace calravia.WSConfig.Configurator {
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using calravia.common.BTValidator;
    using calravia.WSConfig.Configurator.Resources.Languages;
    using Janus.Windows.GridEX.EditControls;

    /// <summary>
    /// Asks a server address, given either as an IP address or as a host name.
    /// </summary>
    internal class ServerAddressForm : DialogForm {
        // A host name: dot-separated labels of letters, digits and inner '-', up to 255 characters.
        private const string HostNamePattern = @"^(?=.{1,255}$)[A-Za-z0-9]([A-Za-z0-9\-]{0,61}[A-Za-z0-9])?(\.[A-Za-z0-9]([A-Za-z0-9\-]{0,61}[A-Za-z0-9])?)*$";

        /// <summary>
        /// Both buttons sit in the same panel, so WinForms keeps exactly one of them checked. A
        /// switch raises CheckedChanged on both, so handling radioButtonIP's event alone catches
        /// every change of mode.
        /// </summary>
        private readonly RadioButton radioButtonIP;
        private readonly RadioButton radioButtonName;
        private readonly EditBox editBoxAddress;

        internal ServerAddressForm(ServerAddressValue serverAddressValue) : base(new Size(450, 300)) {
            this.uiGroupBox.Text = Lang.serverAddressForm_groupBox_text;
            this.labelHelp.Text = Lang.serverAddressForm_help_text;

            this.radioButtonIP = new RadioButton();
            this.radioButtonIP.Text = Lang.serverAddressForm_ip_text;
            this.radioButtonIP.Location = new Point(0, 10);
            this.radioButtonIP.Size = new Size(160, 22);
            this.radioButtonName = new RadioButton();
            this.radioButtonName.Text = Lang.serverAddressForm_name_text;
            this.radioButtonName.Location = new Point(170, 10);
            this.radioButtonName.Size = new Size(160, 22);
            this.panelValue.Controls.Add(this.radioButtonIP);
            this.panelValue.Controls.Add(this.radioButtonName);
            this.editBoxAddress = AddEditBox(0, 45, 330);
            // Matches the 255-character limit in HostNamePattern.
            this.editBoxAddress.MaxLength = 255;

            // Any mode other than IP is shown as a host name.
            this.radioButtonIP.Checked = serverAddressValue.Mode == ServerAddressValue.ServerAddressModes.IP;
            this.radioButtonName.Checked = !this.radioButtonIP.Checked;
            this.editBoxAddress.Text = serverAddressValue.Value;
            // The handlers are attached only after the initial values are set, so loading does not
            // check at each step; the explicit call below does the first check.
            this.radioButtonIP.CheckedChanged += new EventHandler(this.value_Changed);
            this.editBoxAddress.TextChanged += new EventHandler(this.value_Changed);
            this.value_Changed(this, EventArgs.Empty);
        }

        internal ServerAddressValue GetServerAddressValue { get; private set; }

        internal static bool CheckServerAddress(ServerAddressValue serverAddressValue) {
            if (serverAddressValue.Mode == ServerAddressValue.ServerAddressModes.IP)
                return Validator.CheckIP(serverAddressValue.Value);
            // Example: "server-01.local" matches, but "-server" and "a..b" do not, because each
            // label must start and end with a letter or digit.
            return Validator.CheckRegex(serverAddressValue.Value, HostNamePattern);
        }

        private ServerAddressValue ReadValue() {
            // The text is trimmed, so leading or trailing spaces neither fail the check nor reach
            // the stored value.
            return new ServerAddressValue(this.radioButtonIP.Checked ? ServerAddressValue.ServerAddressModes.IP : ServerAddressValue.ServerAddressModes.Name,
                this.editBoxAddress.Text.Trim());
        }

        protected override void AcceptValue() {
            this.GetServerAddressValue = ReadValue();
        }

        private void value_Changed(object sender, EventArgs e) {
            this.uiButtonOK.Enabled = CheckServerAddress(ReadValue());
        }
    }
}

namespace calravia.WSConfig.Configurator {
    using System;
    using System.Drawing;
    using calravia.common.BTValidator;
    using calravia.Plugins.IPAddress;
    using calravia.WSConfig.Configurator.Resources.Languages;
    using Janus.Windows.GridEX.EditControls;

    /// <summary>
    /// Asks an enabled IP range, kept as one interval per octet ("1-255.0-255.0-255.1-254"),
    /// entered as its lowest and highest address.
    /// </summary>
    internal class IPAddressRangeForm : DialogForm {
        private readonly EditBox editBoxFrom;
        private readonly EditBox editBoxTo;

        internal IPAddressRangeForm() : base(new Size(450, 300)) {
            this.uiGroupBox.Text = Lang.ipAddressRangeForm_groupBox_text;
            this.labelHelp.Text = Lang.ipAddressRangeForm_help_text;
            AddLabel(Lang.ipAddressRangeForm_from_text, 0, 15, 120);
            this.editBoxFrom = AddEditBox(130, 15, 150);
            AddLabel(Lang.ipAddressRangeForm_to_text, 0, 50, 120);
            this.editBoxTo = AddEditBox(130, 50, 150);
            this.editBoxFrom.TextChanged += new EventHandler(this.editBox_TextChanged);
            this.editBoxTo.TextChanged += new EventHandler(this.editBox_TextChanged);
            this.uiButtonOK.Enabled = false;
        }

        internal string AddressRange { get; private set; }

        /// <summary>
        /// Shows a range; a value that is not a range leaves the boxes empty.
        /// </summary>
        internal void SetValue(string addressRange) {
            string from, to;
            if (!SplitRange(addressRange, out from, out to))
                from = to = string.Empty;
            this.editBoxFrom.Text = from;
            this.editBoxTo.Text = to;
        }

        /// <summary>
        /// The range from the lowest to the highest address, or null when either is not a host
        /// address or an octet of the lowest exceeds the same octet of the highest.
        /// </summary>
        internal static string GetRange(string from, string to) {
            IPAddressParser lower = new IPAddressParser(from, IPType.classicIP, string.Empty);
            IPAddressParser upper = new IPAddressParser(to, IPType.classicIP, string.Empty);
            if (!lower.IsValid || lower.IsEmpty || !upper.IsValid || upper.IsEmpty)
                return null;
            string[] lowerOctets = from.Split('.');
            string[] upperOctets = to.Split('.');
            string[] octets = new string[4];
            for (int i = 0; i < 4; i++) {
                if (!Validator.CheckIfValidInterval(lowerOctets[i], upperOctets[i]))
                    return null;
                octets[i] = int.Parse(lowerOctets[i]) + "-" + int.Parse(upperOctets[i]);
            }
            return string.Join(".", octets);
        }

        /// <summary>
        /// Splits "a-b.c-d.e-f.g-h" (a single number stands for both ends) into its lowest and
        /// highest address.
        /// </summary>
        internal static bool SplitRange(string addressRange, out string from, out string to) {
            from = to = null;
            string[] octets = (addressRange ?? string.Empty).Split('.');
            if (octets.Length != 4)
                return false;
            string[] lower = new string[4];
            string[] upper = new string[4];
            for (int i = 0; i < 4; i++) {
                string[] ends = octets[i].Split('-');
                if (ends.Length > 2)
                    return false;
                lower[i] = ends[0].Trim();
                upper[i] = ends[ends.Length - 1].Trim();
            }
            from = string.Join(".", lower);
            to = string.Join(".", upper);
            return GetRange(from, to) != null;
        }

        protected override void AcceptValue() {
            this.AddressRange = GetRange(this.editBoxFrom.Text.Trim(), this.editBoxTo.Text.Trim());
        }

        private void editBox_TextChanged(object sender, EventArgs e) {
            this.uiButtonOK.Enabled = GetRange(this.editBoxFrom.Text.Trim(), this.editBoxTo.Text.Trim()) != null;
        }
    }
}

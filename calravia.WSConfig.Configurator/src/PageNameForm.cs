namespace calravia.WSConfig.Configurator {
    using System;
    using System.Drawing;
    using calravia.common.BTValidator;
    using calravia.WSConfig.Configurator.Resources.Languages;
    using Janus.Windows.GridEX.EditControls;

    /// <summary>
    /// Asks the name of a web page (the tab of a paged list). The name goes into the project XML
    /// as the page description, so it takes the rules of the items' descriptions on those pages.
    /// </summary>
    internal class PageNameForm : DialogForm {
        // The description length of the items on the paged lists.
        internal const int MaxLength = 15;

        private readonly bool _canBeEmpty;
        private readonly EditBox editBoxName;

        internal PageNameForm(string pageName, bool canBeEmpty) : base(new Size(450, 270)) {
            _canBeEmpty = canBeEmpty;

            this.uiGroupBox.Text = Lang.pageNameForm_groupBox_text;
            this.labelHelp.Text = Lang.pageNameForm_help_text;
            AddLabel(Lang.genericText_page, 0, 15, 120);
            this.editBoxName = AddEditBox(130, 15, 200);
            this.editBoxName.MaxLength = MaxLength;
            this.editBoxName.TextChanged += new EventHandler(this.editBoxName_TextChanged);
            this.editBoxName.Text = pageName;
            this.uiButtonOK.Enabled = CheckPageName(this.editBoxName.Text.Trim(), _canBeEmpty);
        }

        internal string PageName { get; private set; }

        internal static bool CheckPageName(string pageName, bool canBeEmpty) {
            return (canBeEmpty || pageName != string.Empty) && pageName.Length <= MaxLength && Validator.CheckGenericDescription(pageName);
        }

        protected override void AcceptValue() {
            this.PageName = this.editBoxName.Text.Trim();
        }

        private void editBoxName_TextChanged(object sender, EventArgs e) {
            this.uiButtonOK.Enabled = CheckPageName(this.editBoxName.Text.Trim(), _canBeEmpty);
        }
    }
}

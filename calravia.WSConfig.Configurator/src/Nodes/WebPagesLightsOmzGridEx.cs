using System.Windows.Forms;
using Janus.Windows.GridEX;
using calravia.Common.Entities.Configurators;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.WSConfig.Configurator.Utilities;

namespace calravia.WSConfig.Configurator.Nodes
{
    /// <summary>
    /// Omz lights grid: as WebPagesLightsGridEx, but the address is the light's Omz number, typed
    /// in the cell (0 to 16777215, unique per Omz type) instead of chosen in the address editor.
    /// </summary>
    internal class WebPagesLightsOmzGridEx : WebPagesLightsGridEx
    {
        internal WebPagesLightsOmzGridEx(string nodeName, ImageList imageList)
            : base(nodeName, imageList)
        {
        }

        public override void Draw(string nodeLabel)
        {
            base.Draw(nodeLabel);
            if (NodeValue == null)
                return;

            RootTable.Columns["Params"].Caption = Lang.genericText_address;
            SetOmzNumberColumn(RootTable.Columns["Params"]);
            Refresh();
        }

        /// <summary>The address column of the Omz grids: the Omz number, typed in the cell.</summary>
        internal static void SetOmzNumberColumn(GridEXColumn column)
        {
            column.EditType = EditType.TextBox;
            column.ButtonStyle = ButtonStyle.NoButton;
            column.InputMask = "99999999";
            column.MaskPrompt = ' ';
            column.MaxLength = 8;
        }

        /// <summary>Takes a typed Omz number for the item, or puts the old one back with the reason.</summary>
        internal static void UpdateOmzNumber(UpdatingCellEventArgs e, CommandItem item)
        {
            int address;
            if (!int.TryParse(e.Value.ToString(), out address) || address > 16777215)
            {
                MessageBox.Show(Lang.validator_message_errorFormalAddressFormat(0, 16777215), AppAttributes.SoftwareFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                e.Value = e.InitialValue;
                return;
            }
            if (AppHelper.GetProject().WebPages.CheckIfOmzAddressUsed(e.Value.ToString(), item.OmzType))
            {
                MessageBox.Show(Lang.mainForm_message_addressAlreadyUsed, AppAttributes.SoftwareFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                e.Value = e.InitialValue;
                return;
            }
            item.SetOmzNumber(e.Value.ToString(), item.OmzType);
            AppHelper.GetProject().ReportModifications();
        }

        protected override void OnFormattingRow(RowLoadEventArgs e)
        {
            BaseOnFormattingRow(e);
            e.Row.Cells["Params"].Text = ((Light)e.Row.DataRow).GetOmzNumber();
        }

        protected override void OnEditingCell(EditingCellEventArgs e)
        {
            base.OnEditingCell(e);
            if (e.Column == RootTable.Columns["Params"])
                e.Value = ((Light)CurrentRow.DataRow).GetOmzNumber();
        }

        protected override void OnUpdatingCell(UpdatingCellEventArgs e)
        {
            if (e.Column != RootTable.Columns["Params"])
            {
                base.OnUpdatingCell(e);
                return;
            }
            BaseOnUpdatingCell(e);
            if (e.Value == e.InitialValue)
                return;

            UpdateOmzNumber(e, (Light)SelectedItems[0].GetRow().DataRow);
        }
    }
}

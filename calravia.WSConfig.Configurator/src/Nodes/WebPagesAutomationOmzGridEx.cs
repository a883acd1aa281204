/*
 * Reuses the automation grid but turns its Params column into a masked text box holding each
 * item's Omz number. Draw restyles Params after the parent has bound it, and both the row text and
 * the editor's starting value come from GetOmzNumber. A typed number goes through
 * WebPagesLightsOmzGridEx.UpdateOmzNumber. That method range-checks it, so 16777216 is refused and
 * the old value put back, checks that it is unused for the item's Omz type, and reports the
 * change.
 */
using System.Windows.Forms;
using Janus.Windows.GridEX;
using calravia.Common.Entities.Configurators;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.WSConfig.Configurator.Utilities;

namespace calravia.WSConfig.Configurator.Nodes
{
    /// <summary>
    /// Omz automation grid: the address is the item's Omz number, typed in the cell (0 to
    /// 16777215, unique per Omz type).
    /// </summary>
    internal class WebPagesAutomationOmzGridEx : WebPagesAutomationGridEx
    {
        internal WebPagesAutomationOmzGridEx(string nodeName, ImageList imageList)
            : base(nodeName, imageList)
        {
        }

        public override void Draw(string nodeLabel)
        {
            base.Draw(nodeLabel);
            // A null list means the parent cleared the grid, and there is no Params column to
            // restyle.
            if (NodeValue == null)
                return;

            WebPagesLightsOmzGridEx.SetOmzNumberColumn(RootTable.Columns["Params"]);
            Refresh();
        }

        protected override void OnFormattingRow(RowLoadEventArgs e)
        {
            BaseOnFormattingRow(e);
            e.Row.Cells["Params"].Text = ((Automation)e.Row.DataRow).GetOmzNumber();
        }

        protected override void OnEditingCell(EditingCellEventArgs e)
        {
            base.OnEditingCell(e);
            if (e.Column == RootTable.Columns["Params"])
                e.Value = ((Automation)CurrentRow.DataRow).GetOmzNumber();
        }

        protected override void OnUpdatingCell(UpdatingCellEventArgs e)
        {
            // Description and other columns keep the parent's validation; only Params edits bypass
            // it.
            if (e.Column != RootTable.Columns["Params"])
            {
                base.OnUpdatingCell(e);
                return;
            }
            BaseOnUpdatingCell(e);
            if (e.Value == e.InitialValue)
                return;

            WebPagesLightsOmzGridEx.UpdateOmzNumber(e, (Automation)SelectedItems[0].GetRow().DataRow);
        }
    }
}

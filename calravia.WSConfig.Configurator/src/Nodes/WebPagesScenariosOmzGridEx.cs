/*
 * Shows a node's scenarios in a Janus GridEX with two visible columns: the bound Description and
 * an added Params column that holds each PPTScenario's Number as an address. Draw rebinds
 * NodeValue and rebuilds the columns with _lockDraw set, so row formatting skips the Params text
 * until the final Refresh. OnUpdatingCell checks edits: a description must be valid and not blank,
 * and an address must be an integer no larger than 16777215 that is not already used as an Omz
 * thermostat address. A rejected edit shows a message and restores the initial value. Clicking
 * either visible header toggles that column's sort order and sorts NodeValue itself, then
 * refetches and flags the project as modified.
 */
using System;
using calravia.common.Grids;
using calravia.WSConfig.Common.StaticManagers;
using calravia.Common.Entities.Configurators;
using calravia.WSConfig.Configurator.Project;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.WSConfig.Configurator.Utilities;
using calravia.WSConfig.Common;
using Janus.Windows.GridEX;
using calravia.common.Exceptions;

namespace calravia.WSConfig.Configurator.Nodes
{
    internal class WebPagesScenariosOmzGridEx : WebPagesScenariosGridEx
    {
        /// <summary>
        /// True only while Draw rebuilds the grid; OnFormattingRow then leaves the Params text
        /// alone.
        /// </summary>
        private bool _lockDraw;
        /// <summary>
        /// Each column keeps its own sort order, which is toggled on every header click and read by
        /// the comparers. Both start at the enum's default value.
        /// </summary>
        private System.Windows.Forms.SortOrder _descSortOrder;
        private System.Windows.Forms.SortOrder _addressSortOrder;

        internal WebPagesScenariosOmzGridEx(string nodeName, System.Windows.Forms.ImageList imageList)
            : base(nodeName, imageList)
        {
        }

        /// <summary>
        /// Every call rebinds NodeValue and rebuilds the columns; a null NodeValue only clears the
        /// structure. Failures are logged and rethrown as ErrorCodes.unableToDrawView. The finally block
        /// always unlocks and refreshes, so rows are formatted again with their Params text.
        /// </summary>
        public override void Draw(string nodeLabel)
        {
            try
            {
                // Set before binding because rows can be formatted while the structure is being
                // rebuilt.
                _lockDraw = true;
                if (NodeValue != null)
                {
                    base.SetDataBinding(NodeValue, "");
                    base.RetrieveStructure();
                    FormatGrid();
                    base.RootTable.Caption = nodeLabel;
                    base.RootTable.ImageIndex = 0;
                }
                else
                {
                    base.ClearStructure();
                }
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, "[WebPagesScenariosOmzGridEx][Draw]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToDrawView);
            }
            finally
            {
                _lockDraw = false;
                this.Refresh();
            }
        }

        private void FormatGrid()
        {
            // Only the description and the address show; the bound Number is the address itself.
            foreach (GridEXColumn column in this.RootTable.Columns) column.Visible = false;
            this.RootTable.Columns["Description"].Visible = true;
            // Params is not a bound field. Its cell text is filled per row in OnFormattingRow, and
            // accepted edits are written to Number in OnUpdatingCell.
            GridEXColumn par = new GridEXColumn("Params");
            this.RootTable.Columns.AddRange(new GridEXColumn[] { par });
            
            this.RootTable.Columns["Description"].Caption = Lang.genericText_description;
            this.RootTable.Columns["Params"].Caption = Lang.genericText_address;
            
            this.RootTable.Columns["Description"].Width = 50;
            this.RootTable.Columns["Description"].Position = 0;
            this.RootTable.Columns["Params"].Position = 1;
            
            this.RootTable.Columns["Description"].EditType = EditType.TextBox;
            this.RootTable.Columns["Description"].MaxLength = 15;
            this.RootTable.Columns["Description"].AllowSort = true;
            
            this.RootTable.Columns["Params"].EditType = EditType.TextBox;
            // The mask lets through up to eight digits, for example 99999999. OnUpdatingCell then
            // rejects anything above 16777215.
            this.RootTable.Columns["Params"].InputMask = "99999999";
            this.RootTable.Columns["Params"].MaskPrompt = ' ';
            this.RootTable.Columns["Params"].MaxLength = 8;
        }

        protected override void OnFormattingRow(RowLoadEventArgs e)
        {
            // The base formatting always runs first, even while Draw holds the lock.
            BaseOnFormattingRow(e);
            if (_lockDraw)
            {
                return;
            }
            // Each row's DataRow is cast to PPTScenario, so this assumes NodeValue holds only that
            // type.
            e.Row.Cells["Params"].Text = ((PPTScenario)e.Row.DataRow).Number;
        }

        protected override void OnUpdatingCell(UpdatingCellEventArgs e)
        {
            BaseOnUpdatingCell(e);
            if (e.Value == e.InitialValue)
            {
                return;
            }
            if (e.Column == (RootTable.Columns["Description"]))
            {
                // A description is rejected if the validator fails it or if it trims to empty; for
                // example, "   " is refused.
                if (!calravia.common.BTValidator.Validator.CheckGenericDescription(e.Value.ToString()) || e.Value.ToString().Trim() == string.Empty)
                {
                    System.Windows.Forms.MessageBox.Show(Lang.genericText_message_descriptionNotValid, AppAttributes.SoftwareFriendlyName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    e.Value = e.InitialValue;
                    return;
                }
            }
            if (e.Column == (RootTable.Columns["Params"]))
            {
                int address;
                // Non-numeric text fails TryParse, and numbers above the limit are refused. For
                // example, 16777216 is rejected and 16777215 is accepted.
                if (!int.TryParse(e.Value.ToString(), out address) || address > 16777215)
                {
                    System.Windows.Forms.MessageBox.Show(Lang.validator_message_errorFormalAddressFormat(0, 16777215), AppAttributes.SoftwareFriendlyName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    e.Value = e.InitialValue;
                    return;
                }
                // The address is looked up as text among the project's Omz thermostat addresses,
                // and a used one is refused.
                if (AppHelper.GetProject().WebPages.CheckIfOmzAddressUsed(e.Value.ToString(), OmzAddressTypes.Thermostat) && e.Value != e.InitialValue)
                {
                    System.Windows.Forms.MessageBox.Show(Lang.mainForm_message_addressAlreadyUsed, AppAttributes.SoftwareFriendlyName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    e.Value = e.InitialValue;
                    return;
                }
                ((PPTScenario)base.SelectedItems[0].GetRow().DataRow).Number = e.Value.ToString();
            }
            // This point is reached for any accepted edit, whether to Description or to Params.
            AppHelper.GetProject().ReportModifications();
        }

        protected override void OnEditingCell(Janus.Windows.GridEX.EditingCellEventArgs e)
        {
            base.OnEditingCell(e);
            //nella editcell devo mettermi a cercare il valore dato replicandolo dalla InputMask
            if (e.Column == base.RootTable.Columns["Params"])
            {
                // The editor opens on the stored Number rather than on the masked display text.
                e.Value = ((PPTScenario)base.CurrentRow.DataRow).Number;
            }
        }

        protected override void OnColumnHeaderClick(ColumnActionEventArgs e)
        {
            base.OnColumnHeaderClick(e);
            // Clicks on hidden or other columns do nothing beyond the base handling.
            if (e.Column != RootTable.Columns["Description"] && e.Column != RootTable.Columns["Params"])
            {
                return;
            }
            // Every indicator is cleared so that only the clicked column shows a sort arrow.
            foreach (GridEXColumn c in RootTable.Columns)
            {
                c.SortIndicator = SortIndicator.None;
            }
            if (e.Column == RootTable.Columns["Description"])
            {
                // The order is toggled before sorting because CompareDesc reads the field during
                // the sort.
                _descSortOrder = SwitchSortOrder(_descSortOrder);
                NodeValue.Sort(this.CompareDesc);
                RootTable.Columns["Description"].SortIndicator = _descSortOrder == System.Windows.Forms.SortOrder.Ascending ? SortIndicator.Ascending : SortIndicator.Descending;
            }
            if (e.Column == RootTable.Columns["Params"])
            {
                _addressSortOrder = SwitchSortOrder(_addressSortOrder);
                // The list itself is reordered, which is why the project is flagged as modified
                // afterwards.
                NodeValue.Sort(this.CompareAddress);
                RootTable.Columns["Params"].SortIndicator = _addressSortOrder == System.Windows.Forms.SortOrder.Ascending ? SortIndicator.Ascending : SortIndicator.Descending;
            }
            // Refetch reloads the rows from the reordered NodeValue.
            this.Refetch();
            AppHelper.GetProject().ReportModifications();
        }

        private int CompareDesc(Scenario x, Scenario y)
        {
            // Any order other than Ascending, including the default, sorts descending.
            if (_descSortOrder == System.Windows.Forms.SortOrder.Ascending)
            {
                return x.Description.CompareTo(y.Description);
            }
            return y.Description.CompareTo(x.Description);
        }

        private int CompareAddress(Scenario x, Scenario y)
        {
            if (_addressSortOrder == System.Windows.Forms.SortOrder.Ascending)
            {
                // Addresses compare as numbers: "9" sorts before "12", whereas a string comparison
                // would put "12" first. A Number that is not an integer makes int.Parse throw.
                return int.Parse(((PPTScenario)x).Number).CompareTo(int.Parse(((PPTScenario)y).Number));
            }
            return int.Parse(((PPTScenario)y).Number).CompareTo(int.Parse(((PPTScenario)x).Number));
        }
    }
}

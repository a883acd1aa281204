/*
 * Shows a list of Zone objects in a grid with an editable description and an added column that
 * displays each zone's address through the project's temperature control. Addresses are changed
 * only through the column button. It opens a picker, rejects addresses already used in the
 * TempControlNode, and stores the address as two digits. The _lockDraw flag stops per-row address
 * lookups while Draw rebinds the grid, and the refresh at the end of Draw formats the rows again
 * with lookups on. CheckValidity only resets the status and always passes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Janus.Windows.GridEX;

using calravia.Common.Entities.Configurators;
using calravia.common.Grids;
using static calravia.WSConfig.Configurator.Project.WSConfigProject;
using calravia.WSConfig.Common.StaticManagers;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.WSConfig.Configurator.Utilities;
using calravia.common.BTValidator;
using calravia.common.Exceptions;
using calravia.BTUtils.validation;

namespace calravia.WSConfig.Configurator.Nodes
{
    internal class WebPagesTempZonesGridEx : WSGridEx
    {
        private List<Zone> _nodeValue;
        /// <summary>
        /// Set only for the span of Draw, so OnFormattingRow skips the address lookup while the
        /// grid is being rebound.
        /// </summary>
        private bool _lockDraw;
        /// <summary>
        /// The upper bound passed to the address picker.
        /// </summary>
        private readonly int _maxNumber;
        private readonly TempControlNode _tempControlNode;

        internal WebPagesTempZonesGridEx(string nodeName, ImageList imageList, int maxNumber, TempControlNode tempControlNode) : base(nodeName, imageList) 
        {
            _maxNumber = maxNumber;
            _tempControlNode = tempControlNode;
        }

        public override void SetData(object data)
        {
            try
            {
                // The "as" cast turns a null or non-list argument into null, and Draw then clears
                // the grid.
                _nodeValue = data as List<Zone>;
               
            }
            catch (Exception e)
            {
                LogManager.LogException(e, "[WebPagesTempZonesGridEx][SetData]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToSetValueNode);
            }
        }

        public override void Draw(string nodeLabel)
        {
            try
            {
                // The flag is set before binding. The finally block clears it and refreshes the
                // grid even when drawing fails.
                _lockDraw = true;

                if (_nodeValue != null)
                {
                    SetDataBinding(_nodeValue, "");
                    // RetrieveStructure builds the columns from the bound Zone list, so FormatGrid
                    // must come after it, because it indexes the Address and Description columns.
                    RetrieveStructure();

                    FormatGrid();

                    RootTable.Caption = nodeLabel;
                    RootTable.ImageIndex = 0;
                }
                else
                {
                    ClearStructure();
                }
            }
            catch (Exception e)
            {
                LogManager.LogException(e, "[WebPagesTempZonesGridEx][Draw]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToDrawView);
            }
            finally
            {
                _lockDraw = false;
                Refresh();
            }
        }

        private void FormatGrid()
        {
            RootTable.Columns["Address"].Visible = false;
            RootTable.Columns["Description"].Visible = true;

            // Params is not bound to data, and OnFormattingRow fills its text row by row.
            GridEXColumn col = new GridEXColumn("Params");
            RootTable.Columns.AddRange(new GridEXColumn[] { col });

            RootTable.Columns["Description"].Caption = Lang.genericText_description;
            RootTable.Columns["Params"].Caption = Lang.genericText_address;

            RootTable.Columns["Description"].Width = 30;

            RootTable.Columns["Description"].Position = 1;
            RootTable.Columns["Params"].Position = 2;

            RootTable.Columns["Description"].EditType = EditType.TextBox;
            // Descriptions are limited to 15 characters when typed in the cell.
            RootTable.Columns["Description"].MaxLength = 15;

            // Params cannot be typed into, so its button is the only way to change an address.
            RootTable.Columns["Params"].EditType = EditType.NoEdit;
            RootTable.Columns["Params"].ButtonStyle = ButtonStyle.FlatButton;

            RootTable.Columns["Params"].ButtonDisplayMode = CellButtonDisplayMode.OnHover;
            RootTable.Columns["Params"].TextAlignment = TextAlignment.Near;
        }

        protected override void OnFormattingRow(RowLoadEventArgs e)
        {
            base.OnFormattingRow(e);

            if (_lockDraw)
                return;

            // The cell shows the description the project derives from the row's Zone.
            e.Row.Cells["Params"].Text = AppHelper.GetProject().TempControl.GetZoneDescriptionFromAddress(e.Row.DataRow as Zone);
        }

        protected override void OnUpdatingCell(UpdatingCellEventArgs e)
        {
            base.OnUpdatingCell(e);

            // No action when Value and InitialValue are the same object.
            if (e.Value == e.InitialValue)
                return;

            if (e.Column == RootTable.Columns["Description"])
            {
                // An invalid or blank description is rejected with a message, and the cell returns
                // to its initial value.
                if (!Validator.CheckGenericDescription(e.Value.ToString()) || (e.Value.ToString().Trim() == string.Empty))
                {
                    MessageBox.Show(Lang.genericText_message_descriptionNotValid,
                        AppAttributes.SoftwareFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    e.Value = e.InitialValue;
                    return;
                }
            }

            AppHelper.GetProject().ReportModifications();
        }

        protected override void OnCellValueChanged(ColumnActionEventArgs e)
        {
            base.OnCellValueChanged(e);
            // Only checkbox columns push the change through UpdateData.
            if (e.Column.EditType == EditType.CheckBox)
                UpdateData();
        }

        protected override void OnColumnButtonClick(ColumnActionEventArgs e)
        {
            base.OnColumnButtonClick(e);

            // The picker gets the selected zone's current address as an int, along with 1 and
            // _maxNumber.
            ComboBoxForm cbf = new ComboBoxForm(int.Parse(((Zone)SelectedItems[0].GetRow().DataRow).Address),
                1,
                _maxNumber, 
                Lang.gridEx_zones_address_groupBox_text,
                Lang.gridEx_zones_address_help_text);

            cbf.ShowDialog();

            if (cbf.DialogResult == DialogResult.Cancel)
                return;

            string oldValue = ((Zone)SelectedItems[0].GetRow().DataRow).Address;
            // The chosen number is padded to two digits, so 5 becomes "05" and 12 stays "12". This
            // matches the stored format, so the next string comparison finds an unchanged pick.
            string newValue = cbf.Value.ToString().PadLeft(2,'0');
            if (oldValue == newValue)
                return;

            if (_tempControlNode.CheckIfZoneAddressUsed(int.Parse(newValue), false))
            {
                // if selected address is already defined in the tempzone list, abort operation
                ((Zone)SelectedItems[0].GetRow().DataRow).Address  = oldValue;
                MessageBox.Show(Lang.mainForm_message_addressAlreadyUsed, AppAttributes.SoftwareFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // apply new value
            ((Zone)SelectedItems[0].GetRow().DataRow).Address = newValue;

            // The change is reported before Refresh, which re-runs OnFormattingRow so the Params
            // column shows the new address.
            AppHelper.GetProject().ReportModifications();

            Refresh();
        }

        /// <summary>
        /// Only resets the status in the chosen mode; it records no errors and always returns true.
        /// </summary>
        public override bool CheckValidity(ValidityCheckModes validityCheckMode, out NodeStatus nodeStatus)
        {
            nodeStatus = CurrentNodeStatus;
            if (validityCheckMode == ValidityCheckModes.Dependent)
                nodeStatus.ResetDependent();
            else
                nodeStatus.ResetAll();

            return true;
        }
    }
}

/*
 * Shows one control unit's zones in a Janus grid bound to their list. Only Description is kept
 * from the generated columns, and an unbound Params column is added for the address. Draw binds
 * and formats the grid with _lockDraw set, so the Params text is filled only in the closing
 * Refresh; that text is a description of the zone's address from the shared TempControlNode.
 * Addresses are picked in a ComboBoxForm opened by the Params button, checked for use through the
 * same TempControlNode and written back as text. Description edits are validated, and accepted
 * changes are reported.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Janus.Windows.GridEX;
using calravia.BTUtils.validation;
using calravia.common.BTValidator;
using calravia.common.Exceptions;
using calravia.common.Grids;
using calravia.Common.Entities.Configurators;
using calravia.WSConfig.Common.StaticManagers;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.WSConfig.Configurator.Utilities;
using static calravia.WSConfig.Configurator.Project.WSConfigProject;

namespace calravia.WSConfig.Configurator.Nodes
{
    /// <summary>
    /// Grid of the zones of one control unit: description edited in the cell, address (01 to 99)
    /// chosen in a dialog from the Params button. A zone of a 4-zone unit needs its address and
    /// the three after it free.
    /// </summary>
    internal class WebPagesTempControlUnitZonesGridEx : WSGridEx
    {
        private List<ControlUnitZone> _nodeValue;
        /// <summary>
        /// Set during Draw; OnFormattingRow then skips the Params cell, which exists only after
        /// FormatGrid.
        /// </summary>
        private bool _lockDraw;
        /// <summary>
        /// Shared node that both describes a zone's address and checks whether an address is free.
        /// </summary>
        private readonly TempControlNode _tempControlNode;
        /// <summary>
        /// Decides the highest address offered (96 or 99) and is passed to the in-use check.
        /// </summary>
        private readonly bool _isControlUnit4Zones;

        internal WebPagesTempControlUnitZonesGridEx(string nodeName, ImageList imageList, TempControlNode tempControlNode, ControlUnit controlUnit, bool isControlUnit4Zones)
            : base(nodeName, imageList)
        {
            _tempControlNode = tempControlNode;
            _isControlUnit4Zones = isControlUnit4Zones;
        }

        public override void SetData(object data)
        {
            try
            {
                // A null list makes Draw clear the grid.
                _nodeValue = data as List<ControlUnitZone>;
            }
            catch (Exception e)
            {
                LogManager.LogException(e, "[WebPagesTempControlUnitZonesGridEx][SetData]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToSetValueNode);
            }
        }

        public override void Draw(string nodeLabel)
        {
            try
            {
                _lockDraw = true;
                if (_nodeValue != null)
                {
                    SetDataBinding(_nodeValue, "");
                    RetrieveStructure();
                    FormatGrid();
                    RootTable.Caption = nodeLabel;
                    RootTable.ImageIndex = 0;
                }
                else
                    ClearStructure();
            }
            catch (Exception e)
            {
                LogManager.LogException(e, "[WebPagesTempControlUnitZonesGridEx][Draw]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToDrawView);
            }
            finally
            {
                // Released before Refresh so that the repaint can fill the Params cells.
                _lockDraw = false;
                Refresh();
            }
        }

        private void FormatGrid()
        {
            // All generated columns are hidden before Description is shown again and Params is
            // added.
            foreach (GridEXColumn col in RootTable.Columns)
                col.Visible = false;
            RootTable.Columns["Description"].Visible = true;
            RootTable.Columns.AddRange(new GridEXColumn[] { new GridEXColumn("Params") });

            RootTable.Columns["Description"].Caption = Lang.genericText_description;
            RootTable.Columns["Params"].Caption = Lang.genericText_address;
            RootTable.Columns["Description"].Position = 1;
            RootTable.Columns["Params"].Position = 2;
            RootTable.Columns["Description"].EditType = EditType.TextBox;
            RootTable.Columns["Description"].MaxLength = 15;
            RootTable.Columns["Params"].EditType = EditType.Button;
            RootTable.Columns["Params"].ButtonStyle = ButtonStyle.Ellipsis;
            RootTable.Columns["Params"].ButtonDisplayMode = CellButtonDisplayMode.MouseOver;
        }

        protected override void OnFormattingRow(RowLoadEventArgs e)
        {
            base.OnFormattingRow(e);
            if (_lockDraw)
                return;

            e.Row.Cells["Params"].Text = _tempControlNode.GetZoneDescriptionFromAddress(e.Row.DataRow as ControlUnitZone);
        }

        protected override void OnUpdatingCell(UpdatingCellEventArgs e)
        {
            base.OnUpdatingCell(e);
            if (e.Value == e.InitialValue)
                return;

            if (e.Column == RootTable.Columns["Description"])
            {
                // Whitespace-only text is refused as well as text the validator rejects, and the
                // old value is put back.
                if (!Validator.CheckGenericDescription(e.Value.ToString()) || e.Value.ToString().Trim() == string.Empty)
                {
                    MessageBox.Show(Lang.genericText_message_descriptionNotValid,
                        AppAttributes.SoftwareFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    e.Value = e.InitialValue;
                    return;
                }
            }
            // Accepted description changes and changes in any other column are reported to the
            // project.
            AppHelper.GetProject().ReportModifications();
        }

        /// <summary>
        /// A cancelled dialog or the same address changes nothing; an address in use (by any unit
        /// or not-controlled zone) is refused.
        /// </summary>
        protected override void OnColumnButtonClick(ColumnActionEventArgs e)
        {
            base.OnColumnButtonClick(e);

            ControlUnitZone zone = (ControlUnitZone)SelectedItems[0].GetRow().DataRow;
            // Address is stored as text and parsed to preselect the current value. A 4-zone unit
            // stops at 96 because a zone at 96 takes 96, 97, 98 and 99.
            ComboBoxForm cbf = new ComboBoxForm(int.Parse(zone.Address), 1, _isControlUnit4Zones ? 96 : 99,
                Lang.gridEx_zones_address_groupBox_text, Lang.gridEx_zones_address_help_text);
            cbf.ShowDialog();
            // DialogResult is read after the modal dialog closes; choosing the current address
            // counts as no change.
            if (cbf.DialogResult == DialogResult.Cancel || cbf.Value == int.Parse(zone.Address))
                return;

            if (_tempControlNode.CheckIfZoneAddressUsed(cbf.Value, _isControlUnit4Zones))
            {
                MessageBox.Show(Lang.mainForm_message_addressAlreadyUsed, AppAttributes.SoftwareFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Only an accepted, free address is written; the project is then told, and Refresh
            // redraws the Params description.
            zone.Address = cbf.Value.ToString();
            AppHelper.GetProject().ReportModifications();
            Refresh();
        }

        public override bool CheckValidity(ValidityCheckModes validityCheckMode, out NodeStatus nodeStatus)
        {
            // Nothing to check: only the status is reset.
            nodeStatus = CurrentNodeStatus;
            // Dependent mode resets only the dependent status and other modes all of it; the grid
            // is always reported valid.
            if (validityCheckMode == ValidityCheckModes.Dependent)
                nodeStatus.ResetDependent();
            else
                nodeStatus.ResetAll();
            return true;
        }
    }
}

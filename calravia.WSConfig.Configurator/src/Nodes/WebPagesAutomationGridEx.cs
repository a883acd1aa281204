/*
 * Shows one page's automation items in a Janus grid bound directly to their list. Only Description
 * is kept from the generated columns, and an unbound Params column is added for the address.
 * SetData must run before Draw, which binds, rebuilds and formats the columns while _lockDraw
 * holds back OnFormattingRow; each row's Params text, the project's description of its address, is
 * filled only in the closing Refresh. Description edits are validated in OnUpdatingCell, addresses
 * are picked through the Params ellipsis button, and accepted changes are reported to the project.
 * BaseOnFormattingRow and BaseOnUpdatingCell let a subclass reach the grid's base handlers without
 * this class's logic.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Janus.Windows.GridEX;
using calravia.BTUtils.validation;
using calravia.common.BTValidator;
using calravia.common.Exceptions;
using calravia.common.Grids;
using calravia.Common.Entities.Configurators;
using calravia.Plugins;
using calravia.Plugins.AutomationAddress;
using calravia.WSConfig.Common.StaticManagers;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.WSConfig.Configurator.Utilities;

namespace calravia.WSConfig.Configurator.Nodes
{
    /// <summary>
    /// Janus grid bound to the automation items of one page: description and address, the address
    /// chosen in the automation-address editor and stored as "*2*0*" plus the where value.
    /// </summary>
    internal class WebPagesAutomationGridEx : WSGridEx
    {
        private List<Automation> _nodeValue;
        /// <summary>
        /// True only while Draw rebinds the grid; OnFormattingRow then leaves the Params cell
        /// alone, because FormatGrid adds that column only after RetrieveStructure.
        /// </summary>
        private bool _lockDraw;

        internal WebPagesAutomationGridEx(string nodeName, ImageList imageList)
            : base(nodeName, imageList)
        {
        }

        /// <summary>
        /// Lets subclasses see whether the last SetData gave a list, so their Draw can stop when
        /// the grid was cleared.
        /// </summary>
        protected List<Automation> NodeValue
        {
            get { return _nodeValue; }
        }

        public override void SetData(object data)
        {
            try
            {
                // Null (no page) or another type leaves the grid to be cleared by Draw.
                _nodeValue = data as List<Automation>;
            }
            catch (Exception ex)
            {
                // A failure is logged with this class and method tag and rethrown as a BTException
                // carrying the set-value error code.
                LogManager.LogException(ex, "[WebPagesAutomationGridEx][SetData]");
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
                    // The list itself is the data source, so Description edits write straight into
                    // the Automation objects; RetrieveStructure then generates the columns that
                    // FormatGrid trims.
                    SetDataBinding(_nodeValue, string.Empty);
                    RetrieveStructure();
                    FormatGrid();
                    RootTable.Caption = nodeLabel;
                    RootTable.ImageIndex = 0;
                }
                else
                    ClearStructure();
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, "[WebPagesAutomationGridEx][Draw]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToDrawView);
            }
            finally
            {
                // The lock is released before Refresh so that the repaint can fill the Params
                // cells; this also runs after a failure or a cleared grid.
                _lockDraw = false;
                Refresh();
            }
        }

        private void FormatGrid()
        {
            // Every generated column is hidden first, so only Description and the added Params
            // show, whatever other properties Automation has.
            foreach (GridEXColumn col in RootTable.Columns)
                col.Visible = false;
            RootTable.Columns["Description"].Visible = true;
            // Params is unbound: its text comes only from OnFormattingRow, and its value changes
            // only through the ellipsis button.
            RootTable.Columns.AddRange(new GridEXColumn[] { new GridEXColumn("Params") });

            RootTable.Columns["Description"].Caption = Lang.genericText_description;
            RootTable.Columns["Params"].Caption = Lang.genericText_address;
            RootTable.Columns["Description"].Width = 100;
            RootTable.Columns["Description"].Position = 1;
            RootTable.Columns["Params"].Position = 2;

            RootTable.Columns["Description"].EditType = EditType.TextBox;
            RootTable.Columns["Description"].MaxLength = 15;
            RootTable.Columns["Params"].EditType = EditType.Button;
            RootTable.Columns["Params"].ButtonStyle = ButtonStyle.Ellipsis;
            RootTable.Columns["Params"].ButtonDisplayMode = CellButtonDisplayMode.MouseOver;
            RootTable.Columns["Params"].TextAlignment = TextAlignment.Far;
        }

        /// <summary>
        /// Calls the grid base handler directly, skipping this class's address lookup;
        /// WebPagesAutomationOmzGridEx uses it to show the Omz number instead.
        /// </summary>
        protected void BaseOnFormattingRow(RowLoadEventArgs e)
        {
            base.OnFormattingRow(e);
        }

        protected override void OnFormattingRow(RowLoadEventArgs e)
        {
            base.OnFormattingRow(e);
            if (_lockDraw)
                return;

            e.Row.Cells["Params"].Text = AppHelper.GetProject().Automation.GetDescriptionFromAddress(e.Row.DataRow as Automation);
        }

        /// <summary>
        /// Skips this class's description check and change report; WebPagesAutomationOmzGridEx uses
        /// it for its own Params edits.
        /// </summary>
        protected void BaseOnUpdatingCell(UpdatingCellEventArgs e)
        {
            base.OnUpdatingCell(e);
        }

        protected override void OnUpdatingCell(UpdatingCellEventArgs e)
        {
            base.OnUpdatingCell(e);
            // An unchanged value is neither validated nor reported.
            if (e.Value == e.InitialValue)
                return;

            if (e.Column == RootTable.Columns["Description"])
            {
                // An invalid or blank description is reverted and nothing is reported.
                if (!Validator.CheckGenericDescription(e.Value.ToString()) || e.Value.ToString().Trim() == string.Empty)
                {
                    MessageBox.Show(Lang.genericText_message_descriptionNotValid,
                        AppAttributes.SoftwareFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    e.Value = e.InitialValue;
                    return;
                }
            }
            // Changes in columns other than Description are reported here without any check.
            AppHelper.GetProject().ReportModifications();
        }

        /// <summary>
        /// Opens the address editor on the selected item's where value. A cancelled editor or an
        /// unchanged address leaves the item as it is; an address already used by a light is
        /// refused.
        /// </summary>
        protected override void OnColumnButtonClick(ColumnActionEventArgs e)
        {
            base.OnColumnButtonClick(e);

            Automation automation = (Automation)SelectedItems[0].GetRow().DataRow;
            AutomationAddressUtility control = new AutomationAddressUtility(GenericUtilities.AppLanguage, Lang.ResXResourceManager.TextID,
                LogManager.GetLogLevel(), AddressType.actuator, false, false, true);
            // The editor is seeded with the item's where value only, not with the full stored
            // address.
            control.SetValues(new ArrayList() { automation.GetWhere() });
            control.Show();
            if (control.GetResponse() == Response.Cancel)
                return;

            // For example, an editor value of 12 becomes "*2*0*12"; that whole string is compared
            // with the current address and checked against the lights.
            string newAddress = string.Format("*2*0*{0}", control.GetValues()[0]);
            if (automation.Address == newAddress)
                return;

            // Only light addresses are checked. After a collision, the message is shown and the
            // item keeps its old address.
            if (AppHelper.GetProject().Lights.CheckIfLightAddressUsed(newAddress))
            {
                MessageBox.Show(Lang.mainForm_message_addressAlreadyUsed,
                    AppAttributes.SoftwareFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            automation.Address = newAddress;
            AppHelper.GetProject().ReportModifications();
            // Refresh re-runs OnFormattingRow so the Params cell shows the description of the new
            // address.
            Refresh();
        }

        public override bool CheckValidity(ValidityCheckModes validityCheckMode, out NodeStatus nodeStatus)
        {
            // Nothing to check: only the status is reset.
            nodeStatus = CurrentNodeStatus;
            // Dependent mode resets only the dependent part of the status, and any other mode
            // resets all of it; the grid is always reported valid.
            if (validityCheckMode == ValidityCheckModes.Dependent)
                nodeStatus.ResetDependent();
            else
                nodeStatus.ResetAll();
            return true;
        }
    }
}

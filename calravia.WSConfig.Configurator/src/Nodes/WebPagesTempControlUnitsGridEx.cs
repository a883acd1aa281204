/*
 * Shows a list of control units in a read-only Janus grid. SetData stores the list. Draw binds the
 * list, hides every column the binding generates and adds two unbound columns, Type and
 * Description, which OnFormattingRow fills for each row with an icon and a label. While Draw
 * rebuilds the structure it sets _lockDraw, so row formatting is skipped until the columns exist;
 * it then clears the flag and refreshes. CheckValidity has nothing to validate and only resets the
 * node status.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Janus.Windows.GridEX;
using calravia.BTUtils.validation;
using calravia.common.Exceptions;
using calravia.common.Grids;
using calravia.Common.Entities.Configurators;
using calravia.WSConfig.Common.StaticManagers;
using calravia.WSConfig.Configurator.Resources;
using calravia.WSConfig.Configurator.Resources.Languages;

namespace calravia.WSConfig.Configurator.Nodes
{
    /// <summary>
    /// Read-only grid of the control units: the unit's icon and its label, as in the tree (the
    /// 99-zone unit, or the 4-zone unit by its place in the list).
    /// </summary>
    internal class WebPagesTempControlUnitsGridEx : WSGridEx
    {
        /// <summary>
        /// Set by SetData. It is null when the data was not a List&lt;ControlUnit&gt;, and then
        /// Draw clears the grid.
        /// </summary>
        private List<ControlUnit> _nodeValue;
        /// <summary>
        /// True while Draw rebuilds the columns. OnFormattingRow returns early then, because the
        /// Type and Description cells may not exist yet.
        /// </summary>
        private bool _lockDraw;

        internal WebPagesTempControlUnitsGridEx(string nodeName, ImageList imageList)
            : base(nodeName, imageList)
        {
        }

        public override void SetData(object data)
        {
            try
            {
                // The as cast gives null for data of another type instead of throwing, so a wrong
                // type reaches Draw as an empty grid.
                _nodeValue = data as List<ControlUnit>;
            }
            catch (Exception e)
            {
                LogManager.LogException(e, "[WebPagesTempControlUnitsGridEx][SetData]");
                // The original exception is logged here because only an error code goes on to the
                // caller.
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
                    // Binding followed by RetrieveStructure creates a column for each bound
                    // property; these are hidden next so only the two added columns show.
                    SetDataBinding(_nodeValue, "");
                    RetrieveStructure();
                    foreach (GridEXColumn col in RootTable.Columns)
                        col.Visible = false;
                    // These columns are unbound: their cells get content only from
                    // OnFormattingRow.
                    RootTable.Columns.AddRange(new GridEXColumn[] { new GridEXColumn("Type"), new GridEXColumn("Description") });
                    RootTable.Columns["Type"].Caption = Lang.genericText_type;
                    RootTable.Columns["Description"].Caption = Lang.genericText_description;
                    // A narrow column that holds just the centred icon.
                    RootTable.Columns["Type"].Width = 5;
                    RootTable.Columns["Type"].EditType = EditType.NoEdit;
                    RootTable.Columns["Description"].EditType = EditType.NoEdit;
                    RootTable.Caption = nodeLabel;
                    // Index 0 is the tree image of the node's image list (eImages.root).
                    RootTable.ImageIndex = 0;
                }
                else
                    ClearStructure();
            }
            catch (Exception e)
            {
                LogManager.LogException(e, "[WebPagesTempControlUnitsGridEx][Draw]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToDrawView);
            }
            finally
            {
                // Cleared in finally so a failed Draw does not leave row formatting disabled;
                // Refresh then redraws the rows with their icons and labels.
                _lockDraw = false;
                Refresh();
            }
        }

        protected override void OnFormattingRow(RowLoadEventArgs e)
        {
            base.OnFormattingRow(e);
            if (_lockDraw)
                return;

            // Every row's data is a ControlUnit, because the grid is bound only to _nodeValue.
            ControlUnit controlUnit = (ControlUnit)e.Row.DataRow;
            e.Row.Cells["Type"].FormatStyle = new GridEXFormatStyle { ImageHorizontalAlignment = ImageHorizontalAlignment.Center };
            // A 99-zone unit gets its own icon; any other unit gets the 4-zone icon.
            e.Row.Cells["Type"].Image = controlUnit is ControlUnit99Zones ? TreeViewRes.controlUnit99 : TreeViewRes.controlUnit4;
            // A 4-zone unit is numbered by its 1-based place in the whole list, counting 99-zone
            // units too: in [99-zone, 4-zone, 4-zone] the 4-zone units are labelled 2 and 3.
            e.Row.Cells["Description"].Text = controlUnit is ControlUnit99Zones ? Lang.genericText_controlUnit99Zones : Lang.genericText_controlUnit4ZonesFormat(_nodeValue.IndexOf(controlUnit) + 1);
        }

        public override bool CheckValidity(ValidityCheckModes validityCheckMode, out NodeStatus nodeStatus)
        {
            // Nothing to check: only the status is reset.
            nodeStatus = CurrentNodeStatus;
            // Dependent mode resets only the dependent part of the status; any other mode resets
            // all of it.
            if (validityCheckMode == ValidityCheckModes.Dependent)
                nodeStatus.ResetDependent();
            else
                nodeStatus.ResetAll();
            // The node is always reported valid.
            return true;
        }
    }
}

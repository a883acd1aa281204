/*
 * Shows one page's Omz cameras in a Janus grid bound directly to their list, so cell edits write
 * into the OmzCamera objects. SetData stores the list, and Draw binds it, regenerates the columns
 * and puts Description before Address, or clears the grid when there is no list. Unlike the
 * automation grids, no column is hidden or added and no row formatting is needed, because the
 * address is a bound property. OnUpdatingCell checks only descriptions; any other changed value is
 * reported to the project as it is.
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

namespace calravia.WSConfig.Configurator.Nodes
{
    /// <summary>
    /// Janus grid bound to the Omz cameras of one page: description and address (the camera's
    /// url), both edited in the cell.
    /// </summary>
    internal class WebPagesCamerasOmzGridEx : WSGridEx
    {
        private List<OmzCamera> _nodeValue;

        internal WebPagesCamerasOmzGridEx(string nodeName, ImageList imageList)
            : base(nodeName, imageList)
        {
        }

        public override void SetData(object data)
        {
            try
            {
                // Null (no page) leaves the grid to be cleared by Draw.
                _nodeValue = data as List<OmzCamera>;
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, "[WebPagesCamerasOmzGridEx][SetData]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToSetValueNode);
            }
        }

        public override void Draw(string nodeLabel)
        {
            try
            {
                if (_nodeValue != null)
                {
                    // With no unbound column to fill, no draw lock is needed while binding.
                    SetDataBinding(_nodeValue, string.Empty);
                    RetrieveStructure();
                    RootTable.Columns["Description"].Caption = Lang.genericText_description;
                    RootTable.Columns["Address"].Caption = Lang.genericText_address;
                    RootTable.Columns["Description"].Position = 0;
                    RootTable.Columns["Address"].Position = 1;
                    // The editor caps descriptions at 15 characters; OnUpdatingCell still checks
                    // their content.
                    RootTable.Columns["Description"].MaxLength = 15;
                    RootTable.Caption = nodeLabel;
                    RootTable.ImageIndex = 0;
                }
                else
                    ClearStructure();
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, "[WebPagesCamerasOmzGridEx][Draw]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToDrawView);
            }
            finally
            {
                // Runs whether binding succeeded, failed or the grid was cleared.
                Refresh();
            }
        }

        protected override void OnUpdatingCell(UpdatingCellEventArgs e)
        {
            base.OnUpdatingCell(e);
            // Unchanged values are skipped without validation or report.
            if (e.Value == e.InitialValue)
                return;

            // An invalid or blank description is reverted and nothing is reported.
            if (e.Column == RootTable.Columns["Description"] &&
                (!Validator.CheckGenericDescription(e.Value.ToString()) || e.Value.ToString().Trim() == string.Empty))
            {
                MessageBox.Show(Lang.genericText_message_descriptionNotValid,
                    AppAttributes.SoftwareFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                e.Value = e.InitialValue;
                return;
            }
            // Address edits reach this line unchecked; a description reaches it only after passing
            // the check above.
            AppHelper.GetProject().ReportModifications();
        }

        public override bool CheckValidity(ValidityCheckModes validityCheckMode, out NodeStatus nodeStatus)
        {
            // Nothing to check: only the status is reset.
            nodeStatus = CurrentNodeStatus;
            // Dependent mode resets only the dependent status and other modes the whole status;
            // the result is always true.
            if (validityCheckMode == ValidityCheckModes.Dependent)
                nodeStatus.ResetDependent();
            else
                nodeStatus.ResetAll();
            return true;
        }
    }
}

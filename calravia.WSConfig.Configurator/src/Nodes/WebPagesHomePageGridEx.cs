/*
 * Shows the home page's detectors in a grid bound to a List<Detector>. SetData stores the list and
 * Draw binds it, lays out the columns and sets the caption; a null list clears the grid. Rows get
 * an icon in an added Type column that depends on the detector's runtime type. Description and
 * Address edits are checked before they are accepted; a rejected edit shows a message box and
 * reverts the cell. An accepted change reports the project as modified.
 */
using System;
using System.Collections.Generic;
using Janus.Windows.GridEX;
using System.Windows.Forms;
using calravia.Common.Entities.Configurators;
using calravia.common.BTValidator;
using calravia.BTUtils.validation;
using calravia.WSConfig.Configurator.Utilities;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.WSConfig.Common.StaticManagers;
using calravia.common.Exceptions;
using calravia.common.Grids;
using calravia.WSConfig.Configurator.Resources;
using calravia.common.Grids.GridEXes;

namespace calravia.WSConfig.Configurator.Nodes
{
    class WebPagesHomePageGridEx : WSGridEx
    {
        /// <summary>
        /// The bound detector list, or null when SetData received something that is not a
        /// List&lt;Detector&gt;.
        /// </summary>
        private List<Detector> _nodeValue;
        /// <summary>
        /// Set true for the length of Draw so OnFormattingRow skips work while the grid is being
        /// rebuilt.
        /// </summary>
        private bool _lockDraw;

        internal WebPagesHomePageGridEx(string nodeName, ImageList imageList) : base(nodeName, imageList)
        {
        }

        public override void SetData(object data)
        {
            try
            {
                // The "as" cast gives null instead of throwing for a wrong type, so a bad argument
                // reaches Draw as an empty grid, not as an error.
                _nodeValue = data as List<Detector>;
            }
            catch (Exception exc)
            {
                LogManager.LogException(exc, "[WebPagesHomePageGridEx][SetData]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToSetValueNode);
            }
        }

        public override void Draw(string nodeLabel)
        {
            try
            {
                // Raised before binding so that rows loaded during SetDataBinding and
                // RetrieveStructure are not given their Type icons yet.
                _lockDraw = true;
                if (_nodeValue != null)
                {
                    this.SetDataBinding(this._nodeValue, "");
                    this.RetrieveStructure();
                    FormatGrid();
                    this.RootTable.Caption = nodeLabel;
                    this.RootTable.ImageIndex = 0;
                }
                else
                {
                    // With no list to bind, the grid's structure is cleared instead of keeping the
                    // previous node's columns.
                    ClearStructure();
                }
            }
            catch (Exception exc)
            {
                LogManager.LogException(exc, "[WebPagesHomePageGridEx][Draw]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToDrawView);
            }
            finally
            {
                _lockDraw = false;
                // The lock is released before Refresh, so the repaint formats rows with their Type
                // images even if drawing failed.
                this.Refresh();
            }
        }

        private void FormatGrid()
        {
            // Type is an added column that is not filled from the data; OnFormattingRow supplies
            // its contents per row as an image.
            GridEXColumn column = new GridEXColumn("Type");

            // These column names must match properties of the bound Detector objects that
            // RetrieveStructure generated, or the indexer finds no column.
            this.RootTable.Columns["Description"].Visible = true;
            this.RootTable.Columns["Address"].Visible = true;
            this.RootTable.Columns["Id"].Visible = false;

            this.RootTable.Columns.AddRange(new GridEXColumn[] { column });

            this.RootTable.Columns["Type"].Caption = Lang.genericText_type;
            this.RootTable.Columns["Description"].Caption = Lang.genericText_description;
            this.RootTable.Columns["Address"].Caption = Lang.genericText_address;

            this.RootTable.Columns["Type"].Width = 5;
            this.RootTable.Columns["Description"].Width = 30;
            this.RootTable.Columns["Address"].Width = 30;

            this.RootTable.Columns["Type"].Position = 0;
            this.RootTable.Columns["Description"].Position = 1;
            this.RootTable.Columns["Address"].Position = 2;

            this.RootTable.Columns["Type"].EditType = EditType.NoEdit;
            this.RootTable.Columns["Description"].EditType = EditType.TextBox;
            this.RootTable.Columns["Description"].MaxLength = 25;
            this.RootTable.Columns["Address"].EditType = EditType.TextBox;
            // Only digits are accepted, up to eight of them, with a space prompt; OnUpdatingCell
            // still checks the numeric range.
            this.RootTable.Columns["Address"].InputMask = "99999999";
            this.RootTable.Columns["Address"].MaskPrompt = ' ';
            this.RootTable.Columns["Address"].MaxLength = 8;
        }

        protected override void OnFormattingRow(RowLoadEventArgs e)
        {
            base.OnFormattingRow(e);
            // Skipped while Draw holds the lock; the Refresh at the end of Draw formats the rows
            // again.
            if (_lockDraw) { return; }

            GridEXFormatStyle typeImageStyle = new GridEXFormatStyle();
            typeImageStyle.ImageHorizontalAlignment = ImageHorizontalAlignment.Near;
            e.Row.Cells["Type"].FormatStyle = typeImageStyle;
            // Any row whose data object is not a WindDetector gets the lux-level icon, so a new
            // Detector subtype would show that image.
            if (e.Row.DataRow is WindDetector)
            {
                e.Row.Cells["Type"].Image = GenericRes.windDetector;
            }
            else
            {
                e.Row.Cells["Type"].Image = GenericRes.luxLevelDetector;
            }
        }

        protected override void OnUpdatingCell(UpdatingCellEventArgs e)
        {
            base.OnUpdatingCell(e);
            // An unchanged cell leaves here without validation and without marking the project as
            // modified.
            if (e.Value == e.InitialValue)
            {
                return;
            }

            if (e.Column == this.RootTable.Columns["Description"])
            {
                // A description is rejected when the validator refuses it or when it is empty or
                // whitespace; the cell then goes back to its initial value.
                if (!Validator.CheckGenericDescription(e.Value.ToString()) || (e.Value.ToString().Trim() == string.Empty))
                {
                    MessageBox.Show(Lang.genericText_message_descriptionNotValid,
                        AppAttributes.SoftwareFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    e.Value = e.InitialValue;
                    return;
                }
            }

            if (e.Column == this.RootTable.Columns["Address"])
            {
                int address;
                // The trimmed text must parse as an int no greater than 16777215; the error
                // message quotes the range as 0 to 16777215.
                if (!int.TryParse(e.Value.ToString().Trim(), out address) || address > 16777215)
                {
                    MessageBox.Show(Lang.validator_message_errorFormalAddressFormat(0, 16777215),
                         AppAttributes.SoftwareFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    e.Value = e.InitialValue;
                    return;
                }

                // The address must not already be used as a Detector address in the project's
                // web pages.
                if ((AppHelper.GetProject().WebPages.CheckIfOmzAddressUsed(e.Value.ToString(), OmzAddressTypes.Detector)) && (e.Value != e.InitialValue))
                {
                    MessageBox.Show(Lang.mainForm_message_addressAlreadyUsed,
                          AppAttributes.SoftwareFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    e.Value = e.InitialValue;
                    return;
                }
            }

            // Reached only when every check for the edited column passed, so rejected edits never
            // mark the project as modified.
            AppHelper.GetProject().ReportModifications();
        }

        /// <summary>
        /// Never reports an invalid state. It only resets the status: fully in ValidityCheckModes.Full mode,
        /// otherwise only the dependent part.
        /// </summary>
        public override bool CheckValidity(ValidityCheckModes validityCheckMode, out NodeStatus nodeStatus)
        {
            nodeStatus = CurrentNodeStatus;

            if (validityCheckMode == ValidityCheckModes.Full)
            {
                nodeStatus.ResetAll();
            }
            else
            {
                nodeStatus.ResetDependent();
            }

            return true;
        }
    }
}

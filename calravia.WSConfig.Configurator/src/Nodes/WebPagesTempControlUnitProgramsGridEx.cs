/*
 * Shows a list of control unit programs in an editable grid. It has a read-only Type column with a
 * winter or summer icon, a Description text column, and a Number column picked from 1 up to a
 * given maximum. SetData stores the list, and Draw binds it, rebuilds the columns through
 * FormatGrid and sets the caption. OnUpdatingCell checks each edit: an invalid description or a
 * number already used on the control unit is rolled back with a message, and any accepted change
 * marks the project modified. CheckValidity only resets node status and always reports valid.
 */
using System;
using System.Collections.Generic;
using calravia.WSConfig.Configurator.Utilities;
using DevComponents.DotNetBar.Controls;
using System.Windows.Forms;
using Janus.Windows.GridEX;
using System.Drawing;
using calravia.common.Grids;
using calravia.BTUtils.validation;
using calravia.Common.Entities.Configurators;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.common.Exceptions;
using calravia.common.BTValidator;
using calravia.WSConfig.Configurator.StaticManagers;
using calravia.WSConfig.Configurator.Resources;
using calravia.WSConfig.Common;
using calravia.WSConfig.Common.StaticManagers;

namespace calravia.WSConfig.Configurator.Nodes
{
    internal class WebPagesTempControlUnitProgramsGridEx : WSGridEx
    {
        
        #region Private fields

        /// <summary>
        /// Null when SetData receives anything other than a List&lt;ControlUnitProgram&gt;, in
        /// which case Draw clears the grid structure.
        /// </summary>
        private List<ControlUnitProgram> _nodeValue;

        /// <summary>
        /// True while Draw rebinds and formats, so that OnFormattingRow skips icon work for rows
        /// formatted during binding.
        /// </summary>
        private bool _lockDraw;
        /// <summary>
        /// Highest entry offered in the Number drop-down.
        /// </summary>
        private readonly int _maxNumber;
        /// <summary>
        /// Queried in OnUpdatingCell for program numbers already in use; _isScenario picks the
        /// scenario check or the normal one.
        /// </summary>
        private readonly ControlUnit _controlUnit;
        private readonly bool _isScenario;

        #endregion

        #region Constructor

        internal WebPagesTempControlUnitProgramsGridEx(
           string nodeName,
           ImageList imageList,
           int maxNumber, ControlUnit controlUnit,
           bool isScenario)
           : base(nodeName, imageList)
        {
        // All three values are fixed at construction and are read by FormatGrid and
        // OnUpdatingCell.
        _maxNumber = maxNumber;
            _controlUnit = controlUnit;
            _isScenario = isScenario;
        }

        #endregion

        #region Public overrides

        public override void SetData(object data)
        {
            try
            {
                // The as cast yields null instead of throwing for a wrong type, so the catch only
                // covers other failures.
                _nodeValue = data as List<ControlUnitProgram>;
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, "[WebPagesTempControlUnitProgramsGridEx][SetData]");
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
                    //Set data binding
                    this.SetDataBinding(_nodeValue, "");
                    // RetrieveStructure builds columns from the bound items' properties.
                    // FormatGrid relies on it producing Description and Number columns, which it
                    // looks up by name.
                    this.RetrieveStructure();

                    FormatGrid();

                    this.RootTable.Caption = nodeLabel;
                    this.RootTable.ImageIndex = 0;
                }
                else
                {
                    this.ClearStructure();
                }
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, "[WebPagesTempControlUnitProgramsGridEx][Draw]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToDrawView);
            }
            finally
            {
                // The flag is cleared before Refresh, so the repaint formats rows with their type
                // icons.
                _lockDraw = false;
                this.Refresh();
            }
        }

        #endregion

        #region Private methods

        private void FormatGrid()
        {
            // Type is an unbound column added here; its only content is the icon set in
            // OnFormattingRow.
            GridEXColumn typeColumn = new GridEXColumn("Type");

            #region Add the columns to the grid

            this.RootTable.Columns.AddRange(new GridEXColumn[] { typeColumn });

            #endregion

            #region Set column captions

            this.RootTable.Columns["Type"].Caption = Lang.genericText_type;
            this.RootTable.Columns["Description"].Caption = Lang.genericText_description;
            this.RootTable.Columns["Number"].Caption = Lang.genericText_number;

            #endregion

            #region Set column widths

            this.RootTable.Columns["Description"].Width = 50;
            this.RootTable.Columns["Type"].Width = 5;
            this.RootTable.Columns["Number"].Width = 30;

            #endregion

            #region Set column positions

            // The final order from left to right is Type, Description, Number.
            this.RootTable.Columns["Description"].Position = 1;
            this.RootTable.Columns["Number"].Position = 2;
            this.RootTable.Columns["Type"].Position = 0;

            #endregion

            #region Set combo for number field

            //Set the "type" columns as read only
            this.RootTable.Columns["Type"].EditType = EditType.NoEdit;

            // Entry is capped at 15 characters; OnUpdatingCell checks the content itself.
            this.RootTable.Columns["Description"].EditType = EditType.TextBox;
            this.RootTable.Columns["Description"].MaxLength = 15;

            this.RootTable.Columns["Number"].EditType = EditType.DropDownList;
            this.RootTable.Columns["Number"].HasValueList = true;

            // Adds one entry per allowed number, with i as both value and text. With _maxNumber 3
            // the list is 1, 2, 3, and zero or less leaves it empty.
            for (int i = 1; i <= _maxNumber; i++)
            {
                this.RootTable.Columns["Number"].ValueList.Add(i, i.ToString(), "light");
            }

            #endregion
        }

        #endregion

        #region Public events

        protected override void OnFormattingRow(RowLoadEventArgs e)
        {
            base.OnFormattingRow(e);
            if (_lockDraw) { return; }

            GridEXFormatStyle typeImageStyle = new GridEXFormatStyle();
            typeImageStyle.ImageHorizontalAlignment = ImageHorizontalAlignment.Near;

            e.Row.Cells["Type"].FormatStyle = typeImageStyle;

            // Only ControlUnitWinterProgram rows get the winter icon; every other program type
            // shows the summer icon.
            if (e.Row.DataRow is ControlUnitWinterProgram)
            {
                e.Row.Cells["Type"].Image = GenericRes.winter;
            }
            else
            {
                e.Row.Cells["Type"].Image = GenericRes.summer;
            }
        }

        protected override void OnUpdatingCell(UpdatingCellEventArgs e)
        {
            base.OnUpdatingCell(e);

            // When the new value is the same object as the initial value, nothing is validated or
            // reported.
            if (e.Value == e.InitialValue)
            {
                return;
            }

            // Check description and rollback in case of error
            if (e.Column == RootTable.Columns["Description"])
            {
                // Blank or whitespace-only text is rejected even if the validator accepts it. The
                // rollback to InitialValue returns before ReportModifications.
                if (!Validator.CheckGenericDescription(e.Value.ToString()) || e.Value.ToString().Trim() == string.Empty)
                {
                    MessageBox.Show(Lang.genericText_message_descriptionNotValid, AppAttributes.SoftwareFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    e.Value = e.InitialValue;
                    return;
                }
            }
            else if (e.Column == RootTable.Columns["Number"])
            {
                // The clash check takes the chosen number and the program type (winter or summer)
                // of the first selected row, so it assumes the edited row is that row.
                if (_isScenario)
                {
                    if (_controlUnit.CheckIfScenarioProgramNumberUsed(Int32.Parse(e.Value.ToString()), ((ControlUnitProgram)((base.SelectedItems[0]).GetRow().DataRow)) is ControlUnitWinterProgram ? ControlUnitZone.TypeOfProgram.Winter : ControlUnitZone.TypeOfProgram.Summer))
                    {
                        MessageBox.Show(Lang.mainForm_message_addressAlreadyUsed, AppAttributes.SoftwareFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        e.Value = e.InitialValue;
                        return;
                    }
                }
                else
                {
                    if (_controlUnit.CheckIfProgramNumberUsed(Int32.Parse(e.Value.ToString()), ((ControlUnitProgram)((base.SelectedItems[0]).GetRow().DataRow)) is ControlUnitWinterProgram ? ControlUnitZone.TypeOfProgram.Winter : ControlUnitZone.TypeOfProgram.Summer))
                    {
                        MessageBox.Show(Lang.mainForm_message_addressAlreadyUsed, AppAttributes.SoftwareFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        e.Value = e.InitialValue;
                        return;
                    }
                }
            }

            #region Report modifications

            // Reached only by edits that passed the checks above, including changes in columns
            // that are not checked.
            AppHelper.GetProject().ReportModifications();

            #endregion
        }

        protected override void OnCellValueChanged(ColumnActionEventArgs e)
        {
            base.OnCellValueChanged(e);

            // A drop-down choice is committed at once through UpdateData instead of waiting for
            // the cell to lose focus.
            if (e.Column.EditType == EditType.DropDownList)
            {
                this.UpdateData();
            }
        }

        #endregion

        #region Methods override

        /// <summary>
        /// Never reports an error. A Full check resets every status flag, any other mode resets
        /// only the dependent ones, and true is returned.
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

        #endregion

    }
}

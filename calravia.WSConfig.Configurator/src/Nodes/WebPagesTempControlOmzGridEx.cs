/*
 * A Janus GridEX view that edits a list of TempControl entries. Each row shows a description, an
 * OMZ type (control or feedback), an object type, and an added "Params" column that shows and
 * edits the entry's OMZ number. SetData stores the list. Draw binds it, rebuilds the columns and
 * formats them, while _lockDraw stops OnFormattingRow from filling Params during binding. Cell
 * edits are checked for description text, address range and an address already used under the same
 * type in the project's web pages. Failed edits are reverted after a message, and accepted ones
 * mark the project modified. Clicking the Description or Params header re-sorts the underlying
 * list itself.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Security;
using Janus.Windows.GridEX;
using calravia.BTUtils.validation;
using calravia.common.Grids;
using calravia.common.Exceptions;
using calravia.common.BTValidator;
using calravia.WSConfig.Common.StaticManagers;
using calravia.WSConfig.Configurator.StaticManagers;
using calravia.WSConfig.Configurator.Utilities;
using calravia.Common.Entities.Configurators;
using calravia.WSConfig.Configurator.Resources.Languages;

namespace calravia.WSConfig.Configurator.Nodes
{
    internal class WebPagesTempControlOmzGridEx : WSGridEx
    {
        /// <summary>
        /// Column keys. The first three are taken from the columns RetrieveStructure builds from
        /// the bound data, and Params is added by FormatGrid.
        /// </summary>
        private const string _descriptionField = "Description";
        private const string _typeField = "OmzType";
        private const string _objTypeField = "ObjectType";
        private const string _paramsField = "Params";

        private bool _lockDraw;
        /// <summary>
        /// These start at the enum default, and each header click passes them through
        /// SwitchSortOrder.
        /// </summary>
        private SortOrder _descSortOrder;
        private SortOrder _addressSortOrder;

        protected List<TempControl> NodeValue { get; private set; }

        internal WebPagesTempControlOmzGridEx(string nodeName, ImageList imageList) : base(nodeName, imageList) { }

        #region - IBTView -

        public override void SetData(object data)
        {
            try
            {
                // The `as` cast gives null for any other type rather than throwing, so Draw then
                // clears the structure.
                NodeValue = data as List<TempControl>;
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, "[WebPagesTempControlOmzGridEx][SetData]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToSetValueNode);
            }
        }

        public override void Draw(string nodeLabel)
        {
            try
            {
                // Set before binding so that row formatting during binding skips the Params cell.
                _lockDraw = true;
                if (NodeValue != null)
                {
                    SetDataBinding(NodeValue, string.Empty);
                    RetrieveStructure();
                    FormatGrid();
                    RootTable.Caption = nodeLabel;
                    RootTable.ImageIndex = 0;
                }
                else ClearStructure();
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, "[WebPagesTempControlOmzGridEx][Draw]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToDrawView);
            }
            finally
            {
                // The lock is cleared and the grid refreshed on success and failure alike.
                _lockDraw = false;
                Refresh();
            }
        }

        #endregion

        #region - GridEX Management -

        private void FormatGrid()
        {
            // Hides every retrieved column, then shows only the three that are needed.
            foreach (GridEXColumn column in RootTable.Columns) column.Visible = false;

            RootTable.Columns[_descriptionField].Visible = true;
            RootTable.Columns[_typeField].Visible = true;
            RootTable.Columns[_objTypeField].Visible = true;

            // Created with only a key and no data member. Its text is written per row in
            // OnFormattingRow.
            GridEXColumn param = new GridEXColumn(_paramsField);
            RootTable.Columns.AddRange(new GridEXColumn[] { param });

            RootTable.Columns[_descriptionField].Caption = Lang.genericText_description;
            RootTable.Columns[_paramsField].Caption = Lang.genericText_address;
            RootTable.Columns[_typeField].Caption = Lang.gridEx_tempControl_commandType_caption;
            RootTable.Columns[_objTypeField].Caption = Lang.gridEx_tempControl_objectType_caption;

            RootTable.Columns[_descriptionField].Width = 100;
            RootTable.Columns[_typeField].Width = 70;
            RootTable.Columns[_objTypeField].Width = 120;
            
            // Resulting order from left: Description, ObjectType, Params, OmzType.
            RootTable.Columns[_descriptionField].Position = 1;
            RootTable.Columns[_objTypeField].Position = 2;
            RootTable.Columns[_paramsField].Position = 3;
            RootTable.Columns[_typeField].Position = 4;

            RootTable.Columns[_descriptionField].EditType = EditType.TextBox;
            RootTable.Columns[_descriptionField].MaxLength = 15;

            RootTable.Columns[_paramsField].EditType = EditType.TextBox;
            // The mask allows up to eight digits, which reaches 99999999. That is above the
            // accepted maximum of 16777215, so OnUpdatingCell still has to check the range.
            // Example: 20000000 passes the mask but is rejected there.
            RootTable.Columns[_paramsField].InputMask = "99999999";
            RootTable.Columns[_paramsField].MaskPrompt = ' ';
            RootTable.Columns[_paramsField].MaxLength = 8;

            RootTable.Columns[_typeField].EditType = EditType.MultiColumnCombo;
            RootTable.Columns[_typeField].HasValueList = true;
            // Each list item pairs a stored enum value with its localized text.
            RootTable.Columns[_typeField].ValueList.Add(new GridEXValueListItem(OmzAddressTypes.Control, Lang.gridEx_tempControl_type_list_index1));
            RootTable.Columns[_typeField].ValueList.Add(new GridEXValueListItem(OmzAddressTypes.Feedback, Lang.gridEx_tempControl_type_list_index2));

            RootTable.Columns[_objTypeField].EditType = EditType.MultiColumnCombo;
            RootTable.Columns[_objTypeField].HasValueList = true;
            RootTable.Columns[_objTypeField].ValueList.Add(new GridEXValueListItem(OmzTempControlTypes.DamperHeaterAndAc, Lang.gridEx_tempControl_objType_list_index1));
            RootTable.Columns[_objTypeField].ValueList.Add(new GridEXValueListItem(OmzTempControlTypes.HeatAndAutomaticAc, Lang.gridEx_tempControl_objType_list_index2));
            RootTable.Columns[_objTypeField].ValueList.Add(new GridEXValueListItem(OmzTempControlTypes.HeatAndCool, Lang.gridEx_tempControl_objType_list_index3));
            RootTable.Columns[_objTypeField].ValueList.Add(new GridEXValueListItem(OmzTempControlTypes.HeatAndCoolAc, Lang.gridEx_tempControl_objType_list_index4));
            RootTable.Columns[_objTypeField].ValueList.Add(new GridEXValueListItem(OmzTempControlTypes.HeatAndCoolAutomaticAc, Lang.gridEx_tempControl_objType_list_index5));
            RootTable.Columns[_objTypeField].ValueList.Add(new GridEXValueListItem(OmzTempControlTypes.HeatAndCoolManualAc, Lang.gridEx_tempControl_objType_list_index6));
        }

        protected override void OnFormattingRow(RowLoadEventArgs e)
        {
            base.OnFormattingRow(e);
            if (_lockDraw) return;
            // Params has no bound value, so each row shows the entry's stored OMZ number.
            e.Row.Cells[_paramsField].Text = ((TempControl)e.Row.DataRow).GetOmzNumber();
        }

        protected override void OnUpdatingCell(UpdatingCellEventArgs e)
        {
            base.OnUpdatingCell(e);
            // An unchanged value needs no checks and does not mark the project modified.
            if (e.Value == e.InitialValue) return;
            if (e.Column == RootTable.Columns[_descriptionField])
            {
                // The description must pass the generic validator and must not be blank, or the
                // old value comes back.
                if (!Validator.CheckGenericDescription(e.Value.ToString()) || e.Value.ToString().Trim() == string.Empty)
                {
                    MessageBox.Show(Lang.genericText_message_descriptionNotValid, AppAttributes.SoftwareFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    e.Value = e.InitialValue;
                    return;
                }
            }
            if (e.Column == RootTable.Columns[_typeField])
            {
                // Changing the type is refused if the row's current number is already used with
                // the new type.
                if (AppHelper.GetProject().WebPages.CheckIfOmzAddressUsed(((TempControl)SelectedItems[0].GetRow().DataRow).GetOmzNumber(), (OmzAddressTypes)e.Value) && e.Value != e.InitialValue)
                {
                    MessageBox.Show(Lang.mainForm_message_addressAlreadyUsed, AppAttributes.SoftwareFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    e.Value = e.InitialValue;
                    return;
                }
            }
            if (e.Column == RootTable.Columns[_paramsField])
            {
                // The range check runs before the duplicate check. Values that are not numbers or
                // are above 16777215 are reverted, matching the 0 to 16777215 range named in the message.
                int addressNumber;
                if (!int.TryParse(e.Value.ToString(), out addressNumber) || addressNumber > 16777215)
                {
                    MessageBox.Show(Lang.validator_message_errorFormalAddressFormat(0, 16777215), AppAttributes.SoftwareFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    e.Value = e.InitialValue;
                    return;
                }
                if (AppHelper.GetProject().WebPages.CheckIfOmzAddressUsed(e.Value.ToString(), ((TempControl)SelectedItems[0].GetRow().DataRow).OmzType) && e.Value != e.InitialValue)
                {
                    MessageBox.Show(Lang.mainForm_message_addressAlreadyUsed, AppAttributes.SoftwareFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    e.Value = e.InitialValue;
                    return;
                }
                ((TempControl)SelectedItems[0].GetRow().DataRow).SetOmzNumber(e.Value.ToString(), ((TempControl)SelectedItems[0].GetRow().DataRow).OmzType);
            }
            // Reached for every accepted change in any column.
            AppHelper.GetProject().ReportModifications();
        }

        protected override void OnEditingCell(EditingCellEventArgs e)
        {
            base.OnEditingCell(e);
            if (e.Column == RootTable.Columns[_paramsField])
            {
                // The editor starts from the entry's stored number, not from the displayed cell
                // text.
                e.Value = ((TempControl)CurrentRow.DataRow).GetOmzNumber();
            }
        }

        /// <summary>
        /// No content checks run here. The current status is fully reset or only its dependent part
        /// is reset, and the result is always true.
        /// </summary>
        public override bool CheckValidity(ValidityCheckModes validityCheckMode, out NodeStatus nodeStatus)
        {
            nodeStatus = CurrentNodeStatus;
            if (validityCheckMode == ValidityCheckModes.Full) nodeStatus.ResetAll();
            else nodeStatus.ResetDependent();
            return true;
        }

        protected override void OnColumnHeaderClick(ColumnActionEventArgs e)
        {
            base.OnColumnHeaderClick(e);
            // Only Description and Params can be sorted. Clicks on other headers do nothing beyond
            // the base handling.
            if (e.Column != RootTable.Columns[_descriptionField] && e.Column != RootTable.Columns[_paramsField]) return;
            foreach (GridEXColumn column in RootTable.Columns) column.SortIndicator = SortIndicator.None;
            if (e.Column == RootTable.Columns[_descriptionField])
            {
                _descSortOrder = SwitchSortOrder(_descSortOrder);
                // Sorts NodeValue in place, which reorders the project's own list. That is why
                // Refetch reloads the rows and the project is reported as modified.
                NodeValue.Sort(CompareDesc);
                RootTable.Columns[_descriptionField].SortIndicator = _descSortOrder == SortOrder.Ascending ? SortIndicator.Ascending : SortIndicator.Descending;
            }
            if (e.Column == RootTable.Columns[_paramsField])
            {
                _addressSortOrder = SwitchSortOrder(_addressSortOrder);
                NodeValue.Sort(CompareAddress);
                RootTable.Columns[_paramsField].SortIndicator = _addressSortOrder == SortOrder.Ascending ? SortIndicator.Ascending : SortIndicator.Descending;
            }
            Refetch();
            AppHelper.GetProject().ReportModifications();
        }

        private int CompareDesc(TempControl x, TempControl y)
        {
            if (_descSortOrder == SortOrder.Ascending) return x.Description.CompareTo(y.Description);
            else return y.Description.CompareTo(x.Description);
        }

        private int CompareAddress(TempControl x, TempControl y)
        {
            // Numbers are compared as integers, so "9" comes before "10", which plain text order
            // would reverse.
            if (_addressSortOrder == SortOrder.Ascending) return int.Parse(x.GetOmzNumber()).CompareTo(int.Parse(y.GetOmzNumber()));
            else return int.Parse(y.GetOmzNumber()).CompareTo(int.Parse(x.GetOmzNumber()));
        }

        #endregion
    }
}

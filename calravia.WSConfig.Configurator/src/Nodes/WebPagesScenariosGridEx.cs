/*
 * Shows a project's scenario list in an editable grid. SetData keeps the list, and Draw binds it,
 * rebuilds the columns and sets the root caption. Per-row formatting fills the two added columns,
 * Type and Params, from each row's scenario. Cell edits and the Params button write back into the
 * scenario objects and report the project as modified. _lockDraw is true only while Draw runs, so
 * row formatting is skipped until binding and column setup have finished.
 */
namespace calravia.WSConfig.Configurator.Nodes
{
    using System;
    using System.Windows.Forms;
    using System.Collections;
    using System.Collections.Generic;
    using Janus.Windows.GridEX;

    using calravia.WSConfig.Configurator.Resources.Languages;
    using calravia.Plugins.OpenFrame;
    using calravia.Plugins;
    using calravia.WSConfig.Configurator.Utilities;
    using calravia.common.Grids;
    using calravia.common.ResManager;
    using calravia.Common.Entities.Configurators;
    using calravia.common.Exceptions;
    using calravia.BTUtils.validation;
    using calravia.WSConfig.Common.StaticManagers;
    using calravia.common.BTValidator;
    using calravia.WSConfig.Configurator.Resources;
    
    internal class WebPagesScenariosGridEx : WSGridEx
    {
    #region Fields

        /// <summary>
        /// True only inside Draw, from the start of binding until the finally block.
        /// OnFormattingRow returns early while it is set.
        /// </summary>
        private bool _lockDraw;
        /// <summary>
        /// The bound scenario list. It is null when SetData received anything other than a List of
        /// Scenario.
        /// </summary>
        private List<calravia.Common.Entities.Configurators.Scenario> _nodeValue;

    #endregion

    #region Constructors
        internal WebPagesScenariosGridEx(string nodeName, ImageList imageList) : base(nodeName, imageList)
        {
        }
    #endregion

    #region Properties

        protected List<calravia.Common.Entities.Configurators.Scenario> NodeValue
        {
            get { return _nodeValue; }
        }
    #endregion

    #region Public Methods

        public override void SetData(object data)
        {
            try
            {
                // The `as` cast gives null for a wrong type instead of throwing, so Draw will then
                // clear the grid. Only an unexpected exception reaches the catch, which logs it
                // and rethrows it as a BTException.
                _nodeValue = data as System.Collections.Generic.List<calravia.Common.Entities.Configurators.Scenario>;
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, "[WebPagesScenariosGridEx]" +
                    "[SetData]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToSetValueNode);
            }
        }
        
        public override void Draw(string nodeLabel)
        {
            try
            {
                // Set before binding so that rows formatted during RetrieveStructure, when the
                // Type and Params columns do not exist yet, are not touched by OnFormattingRow.
                _lockDraw = true;
                if (NodeValue != null)
                {
                    // the new grid has been created and data source requested.                        
                    SetDataBinding(NodeValue, "");
                    // Builds columns from the bound items. FormatGrid depends on this, because it
                    // looks up the "Description" column by key.
                    RetrieveStructure();
                    FormatGrid();

                    // root caption
                    RootTable.Caption = nodeLabel;
                    RootTable.ImageIndex = 0;
                }
                else
                {
                    // With no data the grid is emptied rather than left showing an earlier list.
                    ClearStructure();
                }
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, "[WebPagesScenariosGridEx]" +
                    "[Draw]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToDrawView);
            }
            finally
            {
                // Cleared in finally, even when drawing fails, so later Refresh and formatting
                // passes fill in Type and Params.
                _lockDraw = false;
                Refresh();
            }
        }

        #endregion

        #region Private Methods

        //
        // Formats the grid columns at startup
        //
        private void FormatGrid()
        {
            // all columns not visibles
            foreach (GridEXColumn column in RootTable.Columns)
            {
                column.Visible = false;
            }              
            
            // columns type
            GridEXColumn type = new GridEXColumn("Type");                      

            // columns status
            RootTable.Columns["Description"].Visible = true;

            // Type and Params are created with a key only and no data member. Their text and image
            // are set per row in OnFormattingRow.
            GridEXColumn params_unitAddress = new GridEXColumn("Params");
            
            // The new columns must be added before the caption, width and position lookups by key
            // that follow.
            RootTable.Columns.AddRange(new GridEXColumn[] { type, params_unitAddress});
            
            // captions
            RootTable.Columns["Description"].Caption = Lang.genericText_description;
            RootTable.Columns["Params"].Caption = Lang.genericText_parameters;
            RootTable.Columns["Type"].Caption = Lang.genericText_type;
            
            RootTable.Columns["Type"].Width = 10;
            RootTable.Columns["Description"].Width = 50;

            RootTable.Columns["Type"].Position = 0;
            RootTable.Columns["Description"].Position = 1;
            RootTable.Columns["Params"].Position = 2;

            RootTable.Columns["Type"].EditType = EditType.NoEdit;
            RootTable.Columns["Description"].EditType = EditType.TextBox;
            // Description edits are capped at 15 characters, and OnUpdatingCell validates their
            // content.
            RootTable.Columns["Description"].MaxLength = 15;
            RootTable.Columns["Params"].EditType = EditType.ComboBox;
            RootTable.Columns["Params"].ButtonStyle = ButtonStyle.ComboButton;
            // The combo button is always shown. A click goes to OnColumnButtonClick, which opens
            // an editor instead of a drop-down list.
            RootTable.Columns["Params"].ButtonDisplayMode = CellButtonDisplayMode.Always;
            RootTable.Columns["Params"].TextAlignment = TextAlignment.Center;          
        }
        
        /// <summary>
        /// Lets derived grids run the WSGridEx row formatting directly, bypassing the override in
        /// this class.
        /// </summary>
        protected void BaseOnFormattingRow(RowLoadEventArgs e)
        {
            base.OnFormattingRow(e);
        }
        
        protected override void OnFormattingRow(RowLoadEventArgs e)
        {
            base.OnFormattingRow(e);
            
            // Skipped while Draw is binding (see _lockDraw).
            if (_lockDraw)
                return;
            calravia.Common.Entities.Configurators.Scenario scenario = e.Row.DataRow as calravia.Common.Entities.Configurators.Scenario;
            // The Params text is the description that the project's scenario collection gives for
            // this scenario.
            e.Row.Cells["Params"].Text = AppHelper.GetProject().Scenarios.GetDescriptionFromAddress(scenario);
            GridEXFormatStyle style = new GridEXFormatStyle();
            style.ImageHorizontalAlignment = ImageHorizontalAlignment.Center;
            e.Row.Cells["Type"].FormatStyle = style;
            // StandardScenario rows get one icon and every other scenario type gets the second,
            // centred in the Type cell.
            if (e.Row.DataRow is StandardScenario)
            {
                e.Row.Cells["Type"].Image = GenericRes.scenario;
            }
            else
            {
                e.Row.Cells["Type"].Image = GenericRes.scenario2;
            }              
        }

        /// <summary>
        /// Lets derived grids run the WSGridEx cell-update handling directly, bypassing the
        /// override in this class.
        /// </summary>
        protected void BaseOnUpdatingCell(UpdatingCellEventArgs e)
        {
            base.OnUpdatingCell(e);
        }

        protected override void OnUpdatingCell(UpdatingCellEventArgs e)
        {
            base.OnUpdatingCell(e);
            //
            // an initial test to avoid handling the programmed change
            //
            if (e.Value == e.InitialValue)
            {
                return;
            }
            
            if (e.Column == RootTable.Columns["Description"])
            {
                // A description is rejected if the validator refuses it or if it is blank after
                // trimming. For example, "   " fails the second test.
                if (!Validator.CheckGenericDescription(e.Value.ToString()) ||
                e.Value.ToString().Trim() == string.Empty)
                {
                    MessageBox.Show(Lang.genericText_message_descriptionNotValid, 
                            AppAttributes.SoftwareFriendlyName, 
                            MessageBoxButtons.OK, 
                            MessageBoxIcon.Stop);
                    // Reverting to the initial value keeps the bad text out of the scenario.
                    // Returning here skips ReportModifications.
                    e.Value = e.InitialValue;
                    return;
                }
            }
            // Every accepted change that reaches this point marks the project as modified.
            AppHelper.GetProject().ReportModifications();
        }
        
        protected override void OnCellValueChanged(ColumnActionEventArgs e)
        {
            base.OnCellValueChanged(e);
            
            // Only checkbox columns push changes back with UpdateData. Other edits are handled in
            // OnUpdatingCell or the button click.
            if (e.Column.EditType == EditType.CheckBox)
            {                
                //
                // update the project node
                //
                UpdateData();
            }
                      
        }

        protected override void OnColumnButtonClick(ColumnActionEventArgs e)
        {
            base.OnColumnButtonClick(e);
            // Acts on the first selected row. The row's concrete type chooses the editor: a unit
            // address for StandardScenario, a number for the other case.
            if (SelectedItems[0].GetRow().DataRow is StandardScenario)
            {
                OpenFrameUtility utility = new OpenFrameUtility(
                        GenericUtilities.AppLanguage, ((BTResourceManager)Lang.ResXResourceManager).TextID,
                        LogManager.GetLogLevel(), false, true, true);
                utility.SetValues(new ArrayList() { ((StandardScenario)SelectedItems[0].GetRow().DataRow).UnitAddress });
                utility.Show();

                // if operation has been aborted
                if (utility.GetResponse() == Response.Cancel)
                {
                    return;
                }
                string newAddress = utility.GetValues()[0].ToString();
                // An unchanged address returns early, so the project is not marked as modified.
                if (((StandardScenario)SelectedItems[0].GetRow().DataRow).UnitAddress == newAddress)
                {
                    return;
                }
                ((StandardScenario)SelectedItems[0].GetRow().DataRow).UnitAddress = newAddress;
            }
            else
            {
                // The current Number is parsed to seed the picker, which allows values from 1 to
                // 255.
                ComboBoxForm comboBox = new ComboBoxForm(
                       Int32.Parse(((PPTScenario)SelectedItems[0].GetRow().DataRow).Number),
                       1, 255, Lang.gridEx_scenarios_number_groupBox_text, 
                       Lang.gridEx_scenarios_number_help_text);
                comboBox.ShowDialog();
                if (comboBox.DialogResult == DialogResult.Cancel)
                {
                    return;
                }

                // Left-pads to two digits: 7 becomes "07", while 123 stays "123". The padded
                // string is compared with the stored Number, so an unchanged pick returns early.
                string newValue = comboBox.Value.ToString().PadLeft(2, '0');
                if (((PPTScenario)SelectedItems[0].GetRow().DataRow).Number == newValue)
                {
                    return;
                }
                ((PPTScenario)SelectedItems[0].GetRow().DataRow).Number = newValue;
            }          
            AppHelper.GetProject().ReportModifications();
            // Repaints so OnFormattingRow recomputes the Params text from the new address or
            // number.
            Refresh();
                     
        }

        public override bool CheckValidity(ValidityCheckModes validityCheckMode, 
            out NodeStatus nodeStatus)
        {
            // Reuses the current status object. A Full check resets everything, any other mode
            // resets only dependent entries, and the grid then always reports itself valid.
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

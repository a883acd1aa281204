/*
 * Shows the project's lights as an editable Janus grid, one row per Light, with description,
 * address parameters, dimmer, timing and blinking columns. SetData stores the list, and Draw binds
 * it, rebuilds the column layout through FormatGrid and captions the table; _lockDraw suppresses
 * row formatting during binding. OnUpdatingCell checks cell edits, keeps dimmer and blinking from
 * both being active, and reports accepted changes to the project. The Params button opens an
 * address picker and stores the chosen address on the selected Light. Validation always succeeds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

using Janus.Windows.GridEX;

using calravia.common.Grids;
using calravia.BTUtils.validation;
using common = calravia.common;
using calravia.common.BTValidator;
using calravia.Common.Entities.Configurators;
using calravia.Plugins;
using calravia.Plugins.AutomationAddress;
using calravia.WSConfig.Common.StaticManagers;
using calravia.WSConfig.Configurator.Resources;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.WSConfig.Configurator.Utilities;
using calravia.WSConfig.Configurator.Project;
using bal = calravia.WSConfig.Configurator.Project.WSConfigProject;

namespace calravia.WSConfig.Configurator.Nodes
{
    internal class WebPagesLightsGridEx : WSGridEx
    {
        /// <summary>
        /// Bound data source; when it is null, Draw clears the grid structure instead of binding.
        /// </summary>
        private List<Light> _nodeValue;
        /// <summary>
        /// True only while Draw runs; OnFormattingRow checks it to skip the per-row address lookup
        /// during binding.
        /// </summary>
        private bool _lockDraw;
        
        
        #region BTWSConfigurator Designer generated code

        internal WebPagesLightsGridEx(string nodeName, ImageList imageList)
            : base(nodeName, imageList)
        {
            // The image keys registered here are the ones that the value list items in FormatGrid
            // refer to by name.
            ImageList.Images.Add("disabled", GenericRes.disabled);          // 0 = disabled
            ImageList.Images.Add("dimmer", GenericRes.dimmer);              // 1 = dimmer
            ImageList.Images.Add("blinking", GenericRes.blinking);          // 2 = blinking
            ImageList.Images.Add("timing", GenericRes.timing);              // 3 = timing
        }
        #endregion

        #region Properties


        protected List<Light> NodeValue
        {
            get { return _nodeValue; }
        }

        #endregion

		public override void SetData(object data)
		{
			try
			{
                // A value that is not a List<Light> becomes null, which Draw then treats as no
                // data.
                _nodeValue = data as List<Light>;
			}
			catch(Exception ex)
			{
                LogManager.LogException(ex, "[WebPagesLightsGridEx][SetData]");
				throw new common.Exceptions.BTException((int)StaticManagers.ErrorCodes.unableToSetValueNode);
			}
		}

		/// <param name="nodeLabel">The node's displayed string.</param>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		public override void Draw(string nodeLabel)
		{
            try
            {
                // Avoids the events' firing
                _lockDraw = true;
			    try
			    {
                    if (NodeValue != null)
                    {
                        // Binding, then RetrieveStructure, then FormatGrid: the columns generated
                        // from Light must exist before FormatGrid hides, shows and adds columns.
                        SetDataBinding(NodeValue, string.Empty);
                        RetrieveStructure();
                        FormatGrid();

                        RootTable.Caption = nodeLabel;
                        RootTable.ImageIndex = 0;
                    }
                    else
                        ClearStructure();        
			    }
			    catch(Exception ex)
			    {
                    LogManager.LogException(ex, "[WebPagesLightsGridEx][Draw]");
				    throw new common.Exceptions.BTException((int)StaticManagers.ErrorCodes.unableToDrawView);
			    }
            }
            finally
            {
                // Runs even on failure; the Refresh after clearing the flag lets rows be formatted
                // again, which fills the Params text that was skipped during binding.
                _lockDraw = false;
                Refresh();
            }

		}

        #region Internal methods

        private void FormatGrid()
        {
            // sets the columns' properties
            foreach (GridEXColumn col in RootTable.Columns)
                col.Visible = false;

            RootTable.Columns["Description"].Visible = true;
            RootTable.Columns["Dimmer"].Visible = true;
            RootTable.Columns["Timing"].Visible = true;
            RootTable.Columns["Blinking"].Visible = true;

            // Params is not a Light field; its text is set per row in OnFormattingRow, and its
            // button opens the address picker.
            GridEXColumn paramsCol = new GridEXColumn("Params");
            RootTable.Columns.AddRange(new GridEXColumn[] {
                paramsCol});

            RootTable.Columns["Description"].Caption = Lang.genericText_description;
            RootTable.Columns["Params"].Caption = Lang.genericText_parameters;
            RootTable.Columns["Dimmer"].Caption = Lang.gridEx_lights_dimmer_caption;
            RootTable.Columns["Timing"].Caption = Lang.gridEx_lights_timing_caption;
            RootTable.Columns["Blinking"].Caption = Lang.gridEx_lights_blinking_caption;

            RootTable.Columns["Description"].Width = 100;
            RootTable.Columns["Dimmer"].Width = 70;
            RootTable.Columns["Timing"].Width = 70;
            RootTable.Columns["Blinking"].Width = 70;

            RootTable.Columns["Description"].Position = 1;
            RootTable.Columns["Params"].Position = 2;
            RootTable.Columns["Dimmer"].Position = 3;
            RootTable.Columns["Timing"].Position = 4;
            RootTable.Columns["Blinking"].Position = 5;

            RootTable.Columns["Description"].EditType = EditType.TextBox;
            // Limits typed descriptions to 15 characters; OnUpdatingCell also rejects blank or
            // invalid ones.
            RootTable.Columns["Description"].MaxLength = 15;

            RootTable.Columns["Params"].EditType = EditType.Button;
            RootTable.Columns["Params"].ButtonStyle = ButtonStyle.Ellipsis;
            RootTable.Columns["Params"].ButtonDisplayMode = CellButtonDisplayMode.MouseOver;
            RootTable.Columns["Params"].TextAlignment = TextAlignment.Far;

            RootTable.Columns["Dimmer"].EditType = EditType.DropDownList;
            RootTable.Columns["Dimmer"].HasValueList = true;
            // Each item pairs the stored string value with a caption and the key of an image added
            // in the constructor.
            RootTable.Columns["Dimmer"].ValueList.Add(
                new GridEXValueListItem("0", Lang.genericText_notEnabled, "disabled"));
            RootTable.Columns["Dimmer"].ValueList.Add(
                new GridEXValueListItem("1", Lang.gridEx_lights_dimmer_list_index1, "dimmer"));
            RootTable.Columns["Dimmer"].ValueList.Add(
                new GridEXValueListItem("2", Lang.gridEx_lights_dimmer_list_index2, "dimmer"));

            RootTable.Columns["Timing"].EditType = EditType.DropDownList;
            RootTable.Columns["Timing"].HasValueList = true;
            RootTable.Columns["Timing"].ValueList.Add(
                new GridEXValueListItem("0", Lang.genericText_notEnabled, "disabled"));
            // Timing codes 11 to 15 are captioned through minFormat with i from 1 to 5 (i = 3
            // gives code "13"); codes 16 to 18 use the fixed arguments 15, 30 and 0.5.
            for (int i = 1; i <= 5; i++)
                RootTable.Columns["Timing"].ValueList.Add(
                    new GridEXValueListItem((10 + i).ToString(), Lang.gridEx_lights_dimmer_list_minFormat(i), "timing"));
            RootTable.Columns["Timing"].ValueList.Add(
                new GridEXValueListItem("16", Lang.gridEx_lights_dimmer_list_minFormat("15"), "timing"));
            RootTable.Columns["Timing"].ValueList.Add(
                new GridEXValueListItem("17", Lang.gridEx_lights_dimmer_list_secFormat("30"), "timing"));
            RootTable.Columns["Timing"].ValueList.Add(
                new GridEXValueListItem("18", Lang.gridEx_lights_dimmer_list_secFormat("0.5"), "timing"));

            RootTable.Columns["Blinking"].EditType = EditType.DropDownList;
            RootTable.Columns["Blinking"].HasValueList = true;
            RootTable.Columns["Blinking"].ValueList.Add(
                new GridEXValueListItem("0", Lang.genericText_notEnabled, "disabled"));
            // Blinking steps run from 0.5 to 8 in halves, and each code is 20 + 2i - 1: i = 0.5
            // gives "20", i = 1 gives "21" and i = 8 gives "35". Every step is exact in binary, so
            // the double loop reaches 8 exactly.
            for (double i = 0.5; i <= 8; i = i + 0.5)
            {
                // For the brand named here the method returns at i = 5.5, so the list ends at code
                // "29"; the return leaves FormatGrid itself, so any step placed after the loop
                // would be skipped for that brand.
                if (AppAttributes.Brand == Brands.Calberix.ToString() && i > 5)
                    return;
                else
                    RootTable.Columns["Blinking"].ValueList.Add(
                        new GridEXValueListItem((20 + i * 2 - 1).ToString(), Lang.gridEx_lights_blinking_listFormat(i), "blinking"));
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Calls the grid's base formatting directly, bypassing this class's override and its
        /// Params text.
        /// </summary>
        protected void BaseOnFormattingRow(RowLoadEventArgs e)
        {
            base.OnFormattingRow(e);
        }

        /// <summary>
        /// Occurs when the grid formats a row for display. 
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnFormattingRow(RowLoadEventArgs e)
        {
            base.OnFormattingRow(e);

            // During Draw the project lookup is skipped; the Refresh at the end of Draw formats
            // the rows again once the flag is cleared.
            if (_lockDraw)
                return;

            // Params shows the project's description of the Light's address, not a stored field.
            e.Row.Cells["Params"].Text = AppHelper.GetProject().Lights.GetDescriptionFromAddress(e.Row.DataRow as Light);
        }

        /// <summary>
        /// Calls the base cell update directly, skipping this override's validation and
        /// modification report.
        /// </summary>
        protected void BaseOnUpdatingCell(UpdatingCellEventArgs e)
        {
            base.OnUpdatingCell(e);
        }

        /// <summary>
        /// Occurs when an editable cell gets a new value.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnUpdatingCell(UpdatingCellEventArgs e)
        {
            base.OnUpdatingCell(e);

            // No need to validate
            if (e.Value == e.InitialValue)
                return;
            

            // Validates the data inserted
            if (e.Column == RootTable.Columns["Description"])
            {
                // A description must pass CheckGenericDescription and must not be blank after
                // trimming; on failure the old value is restored and nothing is reported.
                if (!Validator.CheckGenericDescription(e.Value.ToString()) ||
                    e.Value.ToString().Trim() == string.Empty)
                {
                    MessageBox.Show(Lang.genericText_message_descriptionNotValid,
                        AppAttributes.SoftwareFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    e.Value = e.InitialValue;
                    return;
                }
            }

            if (e.Column == RootTable.Columns["Dimmer"])
            {
                // Turning the dimmer on from "0" forces the row's blinking back to "0", since
                // blinking is refused while a dimmer is set; Refresh then shows the cleared
                // blinking cell.
                if ((string)e.InitialValue == "0" && (string)e.Value != "0")
                    ((Light)SelectedItems[0].GetRow().DataRow).Blinking = "0";

                Refresh();
            }

            if (e.Column == RootTable.Columns["Blinking"])
                if (((Light)SelectedItems[0].GetRow().DataRow).Dimmer != "0")
                {
                    // With a dimmer set, any non-zero blinking value is reverted with an error,
                    // and even a "0" returns here without reporting a modification.
                    if ((string)e.Value != "0")
                    {
                        MessageBox.Show(Lang.gridEx_lights_message_cantSetBlinking,
                            AppAttributes.SoftwareFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        e.Value = e.InitialValue;
                    }
                    return;
                }

            // Reports the modification
            AppHelper.GetProject().ReportModifications();
        }

        /// <summary>
        /// Occurs after the value of a cell has been changed.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnCellValueChanged(ColumnActionEventArgs e)
        {
            base.OnCellValueChanged(e);

            // Drop-down columns call UpdateData as soon as their value changes instead of waiting
            // for the edit to end.
            if (e.Column.EditType == EditType.DropDownList)
                UpdateData();
        }

        /// <summary>
        /// Occurs on clicking on the column button. 
        /// </summary>
        /// <param name="e">The event data.</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected override void OnColumnButtonClick(ColumnActionEventArgs e) 
        {
            base.OnColumnButtonClick(e);

            // The picker is set up for actuator addresses and is given the selected row's current
            // where value.
            AutomationAddressUtility control = new AutomationAddressUtility(GenericUtilities.AppLanguage, Lang.ResXResourceManager.TextID,
                LogManager.GetLogLevel(), AddressType.actuator, false, false, true);

            control.SetValues(new ArrayList() { ((Light)SelectedItems[0].GetRow().DataRow).GetWhere() });
            control.Show();

            // Cancel leaves the Light untouched.
            if (control.GetResponse() == Response.Cancel)
                return;

            // The picker's first returned value gets the fixed "*1*0*" prefix; that full string is
            // compared with the current address, checked against automation and stored, and an
            // unchanged address returns without a report.
            string newWhere = control.GetValues()[0].ToString();

            if (((Light)SelectedItems[0].GetRow().DataRow).Address == string.Format("*1*0*{0}", newWhere))
                return;

            // Check if the address is already used in automation
            if (AppHelper.GetProject().Automation.CheckIfAutomationAddressUsed(string.Format("*1*0*{0}", newWhere)))
            {
                // An address already used by automation is refused, and the Light keeps its old
                // address.
                MessageBox.Show(Lang.gridEx_lights_message_addressAlreadyUsedInAutomation,
                    AppAttributes.SoftwareFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
                
            ((Light)SelectedItems[0].GetRow().DataRow).Address = string.Format("*1*0*{0}", newWhere);
            // Only a new, unused address reaches this point, so the project is marked modified and
            // Refresh updates the Params text.
            AppHelper.GetProject().ReportModifications();  
            Refresh();
        }
        #endregion

        #region Validation methods

        /// <summary>
        /// Provides details about the issues that has been detected (if any) while controlling the validity
        /// of the input and if needed sets the input's status to wrong.
        /// </summary>
        /// <param name="validityCheckMode">Specifies the desired validity check mode.</param>
        /// <param name="nodeStatus">Returns the status resulting from the validity check.</param>
        /// <returns>'true' if the input passes the validity check, 'false' otherwise.</returns>
        public override bool CheckValidity(ValidityCheckModes validityCheckMode, out NodeStatus nodeStatus)
        {
            // No cell is checked, so the result is always true; Full mode clears every status
            // flag, and any other mode clears only the dependent ones.
            nodeStatus = CurrentNodeStatus;

            if (validityCheckMode == ValidityCheckModes.Full)
                nodeStatus.ResetAll();
            else
                // ValidityCheckModes.Dependent mode
                nodeStatus.ResetDependent();

            return true;
        }

        #endregion
    }
}

/*
 * Binds a list of ExternalProbe items to a grid, hides the raw address columns and adds an unbound
 * Params column whose text comes from the project's zone description for each probe. Edits to
 * Description are checked and rolled back when invalid. Clicking the Params button opens a picker
 * bounded by the maximum given at construction, and the chosen address is written onto the
 * selected row only if the temperature-control node reports it unused. SetData must run before
 * Draw, since Draw binds whatever list SetData stored. Accepted changes are reported to the
 * project.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using calravia.common.BTValidator;
using calravia.common.Exceptions;
using calravia.common.Grids;
using calravia.Common.Entities.Configurators;
using calravia.WSConfig.Common.StaticManagers;
using calravia.WSConfig.Configurator.Project;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.WSConfig.Configurator.Utilities;

using Janus.Windows.GridEX;

namespace calravia.WSConfig.Configurator.Nodes
{
	/// <summary>
	/// Summary description for WebPagesTempExternalProbesGridEx.
	/// </summary>
	internal class WebPagesTempExternalProbesGridEx : WSGridEx
	{
		#region Private Fields

		/// <summary>
		/// The list bound by Draw; null when SetData received anything other than a
		/// List&lt;ExternalProbe&gt;, in which case Draw clears the grid instead.
		/// </summary>
		private List<ExternalProbe> _nodeValue;
		/// <summary>
		/// True only while Draw is binding and formatting, so OnFormattingRow skips computing
		/// Params text during that time.
		/// </summary>
		private bool _lockDraw;
		/// <summary>
		/// Upper bound offered by the address picker; the lower bound is 1.
		/// </summary>
		private readonly int _maxNumber;
		/// <summary>
		/// Asked whether an address chosen in the picker is already taken.
		/// </summary>
		private readonly WSConfigProject.TempControlNode _tempControlNode;

		#endregion
		
		#region Internal Constructors
		
		internal WebPagesTempExternalProbesGridEx(string nodeName, ImageList imageList, int maxNumber, WSConfigProject.TempControlNode tempControlNode):base(nodeName, imageList)
		{
			_maxNumber = maxNumber;
			_tempControlNode = tempControlNode;
		}
		
		#endregion
		
		#region Protected or Public Methods (alphabetical sorted)
		
		public override void SetData(object data)
		{
			try
			{
				// The as cast yields null rather than throwing when data has another type.
				_nodeValue = data as List<ExternalProbe>;
			}
			catch (Exception exc)
			{
				LogManager.LogException(exc, "[WebPagesTempExternalProbesGridEx][SetData]");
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
					// FormatGrid looks columns up by property name, so it must run after the
					// structure is retrieved from the bound list.
					SetDataBinding(_nodeValue, string.Empty);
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
			catch (Exception exc)
			{
				LogManager.LogException(exc, "[WebPagesTempExternalProbesGridEx][Draw]");
				throw new BTException((int)StaticManagers.ErrorCodes.unableToDrawView);
			}
			finally
			{
				// Cleared in finally so a failed draw does not leave Params text computation
				// switched off.
				_lockDraw = false;
				Refresh();
			}
		}

		private void FormatGrid()
		{
			//--- inhibit columns ----
			RootTable.Columns["Address"].Visible = false;
			
			//--- show columns ----
			RootTable.Columns["Description"].Visible = true;

			// Params is not a property of the bound items, so it is added by hand after the
			// retrieved columns.
			var grdExColParams = new GridEXColumn("Params");
			RootTable.Columns.AddRange(new [] { grdExColParams });

			RootTable.Columns["SensorAddress"].Visible = false;

			//--- localize column label ---
			RootTable.Columns["Description"].Caption = Lang.genericText_description;
			// Params carries the address caption although its text is the zone description set in
			// OnFormattingRow.
			RootTable.Columns["Params"].Caption = Lang.genericText_address;
			RootTable.Columns["SensorAddress"].Caption = Lang.genericText_sensorAddress;

			//--- column formatting ---
			RootTable.Columns["Description"].Width = 60;
			RootTable.Columns["Description"].Position = 1;
			RootTable.Columns["Params"].Position = 2;
			
			//--- edit types ---
			RootTable.Columns["Description"].EditType = EditType.TextBox;
			RootTable.Columns["Description"].MaxLength = 15;
			// NoEdit plus the edit button means this value changes only through the picker in
			// OnColumnButtonClick.
			RootTable.Columns["Params"].EditType = EditType.NoEdit;
			RootTable.Columns["Params"].ButtonStyle = ButtonStyle.EditButton;
			RootTable.Columns["Params"].ButtonDisplayMode = CellButtonDisplayMode.MouseEnter;
			RootTable.Columns["Params"].TextAlignment = TextAlignment.Near;
		}
		
		protected override void OnFormattingRow(RowLoadEventArgs e)
		{
			base.OnFormattingRow(e);
			if (!_lockDraw)
			{
				// Params is not a data field; its text is worked out from each probe, as a
				// Zone, on every row format.
				e.Row.Cells["Params"].Text = AppHelper.GetProject().TempControl.GetZoneDescriptionFromAddress(e.Row.DataRow as ExternalProbe);
			}
		}

		protected override void OnUpdatingCell(UpdatingCellEventArgs e)
		{
			base.OnUpdatingCell(e);
			// An unchanged value returns early, leaving the project unmodified.
			if (e.Value == e.InitialValue)
			{
				return;
			}

			if (e.Column == RootTable.Columns["Description"])
			{
				// Rejects text that fails the generic check or is blank; for example "   " trims
				// to empty and is refused.
				if (!Validator.CheckGenericDescription(e.Value.ToString()) || e.Value.ToString().Trim() == string.Empty)
				{
					MessageBox.Show(Lang.genericText_message_descriptionNotValid, AppAttributes.SoftwareFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
					// Restoring the initial value keeps the old text and returns before
					// ReportModifications.
					e.Value = e.InitialValue;
					return;
				}
			}

			AppHelper.GetProject().ReportModifications();
		}

		protected override void OnCellValueChanged(ColumnActionEventArgs e)
		{
			base.OnCellValueChanged(e);
			// Only checkbox columns are pushed through UpdateData here; other accepted edits are
			// reported in OnUpdatingCell.
			if (e.Column.EditType == EditType.CheckBox)
			{
				UpdateData();
			}
		}

		protected override void OnColumnButtonClick(ColumnActionEventArgs e)
		{
			base.OnColumnButtonClick(e);
			// The picker starts at the selected row's current address parsed as a number and
			// offers 1 to _maxNumber.
			var comboBoxForm = new ComboBoxForm(int.Parse((((Zone)SelectedItems[0].GetRow().DataRow).Address)), 1, _maxNumber, Lang.gridEx_zones_address_groupBox_text, Lang.gridEx_zones_address_help_text);
			comboBoxForm.ShowDialog();
			if (comboBoxForm.DialogResult == DialogResult.Cancel)
			{
				return;
			}
			var oldAddress = (((Zone)SelectedItems[0].GetRow().DataRow).Address);
			var newAddress = comboBoxForm.Value.ToString();
			// Picking the same address, e.g. 3 when the row already holds "3", changes nothing and
			// reports nothing.
			if (oldAddress == newAddress)
			{
				return;
			}
			// An address already in use shows a message and leaves the row's address as it was.
			if (_tempControlNode.CheckIfExternalProbeAddressUsed(int.Parse(newAddress)))
			{
				MessageBox.Show(Lang.mainForm_message_addressAlreadyUsed, AppAttributes.SoftwareFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			}
			((ExternalProbe)SelectedItems[0].GetRow().DataRow).Address = newAddress;
			AppHelper.GetProject().ReportModifications();
			// Redraws so the Params cell reflects the new address.
			Refresh();
		}

		/// <summary>
		/// This page never reports itself invalid; it only resets the node status, all of it for
		/// ValidityCheckModes.Full and only the dependent part otherwise.
		/// </summary>
		public override bool CheckValidity(ValidityCheckModes validityCheckMode, out calravia.BTUtils.validation.NodeStatus nodeStatus)
		{
			// The current status object is handed out and reset in place; the method always
			// returns true.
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

/*
 * Shows a list of alarms for one alarms node as an editable grid with a type icon, a description
 * and a parameters column. SetData stores the list, and Draw binds it, builds the columns and sets
 * the caption while a lock flag suppresses per-row formatting. Once the lock is released, each
 * formatted row gets its icon and a parameters text computed by the project. Description edits are
 * validated and reverted when rejected, the parameters button opens an alarm editor, and for OMZ
 * nodes header clicks reorder the bound list in place. Accepted edits, editor confirmations and
 * reorders all report a modification to the project.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using calravia.Common.Entities.Configurators;
using calravia.common.Exceptions;
using calravia.common.Grids;
using calravia.WSConfig.Common.StaticManagers;
using calravia.WSConfig.Configurator.Nodes.Parameters;
using calravia.WSConfig.Configurator.Project;
using static calravia.WSConfig.Configurator.Project.WSConfigProject;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.WSConfig.Configurator.Utilities;
using Janus.Windows.GridEX;
using calravia.WSConfig.Configurator.Resources;
using calravia.BTUtils.validation;
using SortOrder = System.Windows.Forms.SortOrder;

namespace calravia.WSConfig.Configurator.Nodes
{
    internal class WebPagesAlarmsGridEx : WSGridEx
    {
        #region Private Members

        /// <summary>
        /// The same list object passed to SetData; sorting reorders it in place, which is why a
        /// header sort reports a project modification.
        /// </summary>
        private List<Alarm> _nodeValue;

        /// <summary>
        /// True only while Draw is running, so OnFormattingRow skips its per-row work during
        /// binding.
        /// </summary>
        private bool _lockDraw;

        /// <summary>
        /// Decides the Params caption, whether sorting is allowed, the editor's third argument and
        /// the default descriptions for auxiliary alarms.
        /// </summary>
        private readonly AlarmsNode _alarmsNode;

        /// <summary>
        /// Each sortable column keeps its own toggle, so sorting one column leaves the other's last
        /// direction untouched; both start at None.
        /// </summary>
        private SortOrder _descSortOrder;
        private SortOrder _addressSortOrder;

        #endregion

        #region Constructors

        #region WebPagesAlarmsGridEx

        internal WebPagesAlarmsGridEx(string nodeName, ImageList imageList, AlarmsNode alarmsNode) : base(nodeName, imageList)
        {
            _alarmsNode = alarmsNode;
        }

        #endregion

        #endregion

        #region Public Methods

        #region SetData

        /// <summary>
        /// The "as" cast yields null for anything other than a list of alarms, and Draw then clears
        /// the grid instead of binding it.
        /// </summary>
        public override void SetData(Object data)
        {
            try
            {
                _nodeValue = data as List<Alarm>;
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, "[WebPagesAlarmsGridEx][SetData]");

                throw new BTException((int)StaticManagers.ErrorCodes.unableToSetValueNode);
            }
        }

        #endregion

        #region Draw

        public override void Draw(String nodeLabel)
        {
            try
            {
                _lockDraw = true;

                if (_nodeValue != null)
                {
                    // Binding, structure retrieval and column formatting must run in this order,
                    // because FormatGrid looks up columns that RetrieveStructure creates from the
                    // bound alarm properties.
                    SetDataBinding(_nodeValue, "");

                    RetrieveStructure();

                    FormatGrid();

                    RootTable.Caption = nodeLabel;
                    // Uses the first image of the image list handed to the constructor.
                    RootTable.ImageIndex = 0;
                }
                else
                    ClearStructure();
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, "[WebPagesAlarmsGridEx][Draw]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToDrawView);
            }
            finally
            {
                _lockDraw = false;
                // Refresh runs after the lock is cleared, so the rows are formatted again with
                // icons and parameters text filled in.
                Refresh();
            }
        }

        #endregion

        #endregion

        #region Private Methods

        #region FormatGrid

        private void FormatGrid()
        {
            // Type and Params are added as columns with no bound property, so their cells get
            // content only in OnFormattingRow.
            var typeColumn = new GridEXColumn("Type");
            RootTable.Columns["Description"].Visible = true;
            // Number stays hidden but is still read for address sorting and for default auxiliary
            // descriptions.
            RootTable.Columns["Number"].Visible = false;
            var paramsColumn = new GridEXColumn("Params");

            RootTable.Columns.AddRange(new[] { typeColumn, paramsColumn });

            RootTable.Columns["Type"].Caption = Lang.genericText_type;
            RootTable.Columns["Description"].Caption = Lang.genericText_description;
            // OMZ nodes show the column as an address; every other node shows it as parameters.
            RootTable.Columns["Params"].Caption = _alarmsNode is AlarmsOmzNode ? Lang.genericText_address : Lang.genericText_parameters;

            RootTable.Columns["Type"].Width = 5;
            RootTable.Columns["Description"].Width = 30;
            RootTable.Columns["Params"].Width = 30;

            RootTable.Columns["Type"].Position = 0;
            RootTable.Columns["Description"].Position = 1;
            RootTable.Columns["Params"].Position = 2;

            RootTable.Columns["Type"].EditType = EditType.NoEdit;
            RootTable.Columns["Description"].EditType = EditType.TextBox;
            RootTable.Columns["Description"].MaxLength = 25;
            RootTable.Columns["Params"].ButtonStyle = ButtonStyle.EllipsisButton;
            RootTable.Columns["Params"].ButtonDisplayMode = CellButtonDisplayMode.MouseOver;
            RootTable.Columns["Params"].TextAlignment = TextAlignment.Center;
        }

        #endregion

        #region OnFormattingRow

        protected override void OnFormattingRow(RowLoadEventArgs e)
        {
            base.OnFormattingRow(e);

            if (_lockDraw)
                return;

            // The text comes from the project's alarm collection for this row's alarm, not from a
            // bound field.
            e.Row.Cells["Params"].Text = AppHelper.GetProject().Alarms.GetDescriptionFromParams(e.Row.DataRow as Alarm);

            var rowImageStyle = new GridEXFormatStyle { ImageHorizontalAlignment = ImageHorizontalAlignment.Center };

            e.Row.Cells["Type"].FormatStyle = rowImageStyle;

            // Auxiliary alarms get the auxiliary icon; every other alarm gets the zone icon.
            if (e.Row.DataRow is calravia.Common.Entities.Configurators.Auxiliary)
                e.Row.Cells["Type"].Image = GenericRes.auxiliary;
            else
                e.Row.Cells["Type"].Image = GenericRes.alarmZone;

        }

        #endregion

        #region OnCellValueChanged

        protected override void OnCellValueChanged(ColumnActionEventArgs e)
        {
            base.OnCellValueChanged(e);

            // Only check-box edits push data through UpdateData here; description edits are
            // handled in OnUpdatingCell.
            if (e.Column.EditType == EditType.CheckBox)
                UpdateData();
        }

        #endregion
		
		#region OnUpdatingCell

        protected override void OnUpdatingCell(UpdatingCellEventArgs e)
        {
            base.OnUpdatingCell(e);
			// Returns without validating or reporting when the new value is the same object as the
			// initial one.
			if (e.Value == e.InitialValue) 
				return;
			// Description
			if (e.Column == RootTable.Columns["Description"])
            {
				// verifica il contenuto della descrizione
                if (!common.BTValidator.Validator.CheckGenericDescription(e.Value.ToString()) ||      			
					e.Value.ToString().Trim() == string.Empty)
						{
							// Whitespace-only text is rejected along with text the validator
							// refuses; the cell reverts to its initial value and no modification
							// is reported.
							MessageBox.Show(Lang.genericText_message_descriptionNotValid, AppAttributes.SoftwareFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
							e.Value = e.InitialValue;
							return;
						}
			}
            // ...modifica il progetto
            AppHelper.GetProject().ReportModifications();
        }

        #endregion
		
        #region OnColumnButtonClick

        /// <summary>
        /// Opens the alarm editor for the first selected row; its third argument is true for OMZ
        /// nodes or when the entity alarmsF453 is enabled. If the editor is confirmed and the alarm
        /// is auxiliary, its description is reset to the node's default for its number, so a Number
        /// of "7" gives the default text for 7.
        /// </summary>
        protected override void OnColumnButtonClick(ColumnActionEventArgs e)
        {
            base.OnColumnButtonClick(e);

            // Apri la Form Allarmi
            var alarmForm = new AlarmsForm((Alarm)SelectedItems[0].GetRow().DataRow, _alarmsNode, _alarmsNode is AlarmsOmzNode || GenericUtilities.CheckIfEntityEnabled("alarmsF453"));
            alarmForm.ShowDialog();

            // A cancelled editor leaves the project unmarked and the grid unrefreshed.
            if (alarmForm.DialogResult == DialogResult.Cancel)
                return;

            // Se è stato modificato un allarme automatico, aggiorna la descrizione del grid
            if ((Alarm)SelectedItems[0].GetRow().DataRow is Auxiliary)
                ((Alarm)SelectedItems[0].GetRow().DataRow).Description = _alarmsNode.GetDefaultDescriptionFromNumber(int.Parse(((Alarm)SelectedItems[0].GetRow().DataRow).Number));

            // ...e aggiorna l'oggetto di progetto
            AppHelper.GetProject().ReportModifications();

            Refresh();
        }

        #endregion

        #region CheckValidity

        /// <summary>
        /// Never reports the node as invalid: Full mode resets every status flag, and any other
        /// mode resets only the dependent ones.
        /// </summary>
        public override bool CheckValidity(ValidityCheckModes validityCheckMode, out NodeStatus nodeStatus)
        {
            nodeStatus = CurrentNodeStatus;

            if (validityCheckMode == ValidityCheckModes.Full)
                nodeStatus.ResetAll();
            else
                nodeStatus.ResetDependent();

            return true;
        }

        #endregion

        #region OnColumnHeaderClick
        /// <summary>
        /// Sorting is ignored unless the node is an OMZ node and the clicked header is Description
        /// or Params.
        /// </summary>
        protected override void OnColumnHeaderClick(ColumnActionEventArgs e)
        {
            base.OnColumnHeaderClick(e);

            // Non è possibile riordinare gli allarmi antifurto e incendio
            if (!(_alarmsNode is AlarmsOmzNode))
                return;
            // Riordina l'elenco in base alla descrizione o all'indirizzo
            if (e.Column != RootTable.Columns["Description"] && e.Column != RootTable.Columns["Params"])
                return;

            // Clears every indicator so only the column just sorted shows one.
            foreach (GridEXColumn column in RootTable.Columns) 
                column.SortIndicator = SortIndicator.None;

            if (e.Column == RootTable.Columns["Description"])
            {
                _descSortOrder = SwitchSortOrder(_descSortOrder);

                // The order is toggled before sorting because CompareDesc reads the new value of
                // the field.
                _nodeValue.Sort(CompareDesc);

                // Any order other than Ascending is shown as Descending.
                RootTable.Columns["Description"].SortIndicator = _descSortOrder == SortOrder.Ascending ? SortIndicator.Ascending : SortIndicator.Descending;
            }
            if (e.Column == RootTable.Columns["Params"])
            {
                _addressSortOrder = SwitchSortOrder(_addressSortOrder);

                _nodeValue.Sort(CompareAddress);

                RootTable.Columns["Params"].SortIndicator = _addressSortOrder == SortOrder.Ascending ? SortIndicator.Ascending : SortIndicator.Descending;
            }

            // Refetch reloads the rows from the re-sorted list so the grid shows the new order.
            Refetch();

            // ...modifica il progetto
            AppHelper.GetProject().ReportModifications();
        }

        /// <summary>
        /// Descending swaps the arguments instead of negating the result; the string comparison is
        /// culture-sensitive.
        /// </summary>
        private int CompareDesc(Alarm x, Alarm y)
        {
            if (_descSortOrder == SortOrder.Ascending)
                return x.Description.CompareTo(y.Description);

            return y.Description.CompareTo(x.Description);
        }

        /// <summary>
        /// A Number that is not an integer string makes int.Parse throw a FormatException, which
        /// ends the sort.
        /// </summary>
        private int CompareAddress(Alarm x, Alarm y)
        {
            // Number is compared as an integer value, so ascending order puts "9" before "10".
            if (_addressSortOrder == SortOrder.Ascending)
                return int.Parse(x.Number).CompareTo(int.Parse(y.Number));

            return int.Parse(y.Number).CompareTo(int.Parse(x.Number));
        }

        #endregion

        #endregion
    }
}

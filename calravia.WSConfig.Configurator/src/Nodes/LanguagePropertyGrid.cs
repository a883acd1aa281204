/*
 * Shows a single language drop-down for a language node in a SmartPropertyGrid and writes the
 * user's pick back to the node. SetData must run before Draw, because Draw reads the current
 * language from the stored LanguageNode and builds a root category with one string property whose
 * Id is 1. The grid fills the drop-down through OnDisplayedValuesNeeded. OnPropertyChanged passes
 * the chosen list index to the node, records the change on the selected tree node and reports the
 * project as modified. Validation always succeeds.
 */
using System;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

using VisualHint.SmartPropertyGrid;

using calravia.common.Grids;
using calravia.common.Grids.PropertyGrids;
using calravia.BTUtils.validation;
using common = calravia.common;
using calravia.WSConfig.Common.StaticManagers;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.WSConfig.Configurator.Utilities;
using calravia.WSConfig.Configurator.StaticManagers;
using calravia.WSConfig.Configurator.Project;
using bal = calravia.WSConfig.Configurator.Project.WSConfigProject;


namespace calravia.WSConfig.Configurator.Nodes
{
	internal class LanguagePropertyGrid : WSPropertyGrid
	{
		/// <summary>
		/// Node set by SetData, read by Draw and written by OnPropertyChanged, so both of those
		/// rely on SetData having succeeded.
		/// </summary>
		private bal.LanguageNode _nodeValue;

		#region BTWSConfigurator Designer generated code

		internal LanguagePropertyGrid(string nodeName, ImageList imageList)
			: base(nodeName, imageList)
		{

		}
		#endregion

		public override void SetData(object data)
		{
			try
			{
				// A null argument and a non-LanguageNode argument both give null here; the throw
				// below is caught, logged and turned into a BTException with the
				// unableToSetValueNode code.
				_nodeValue = data as bal.LanguageNode;
				if (_nodeValue == null)
					throw new Exception("nodeValue is null");
			}
			catch(Exception ex)
			{
				LogManager.LogException(ex, "[LanguagePropertyGrid][SetData]");
				throw new common.Exceptions.BTException((int)StaticManagers.ErrorCodes.unableToSetValueNode);
			}
		}

		/// <param name="nodeLabel">The node's displayed string.</param>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		public override void Draw(string nodeLabel)
		{
			try
			{
				base.Draw(nodeLabel);

				// Root component properties
				RootEnum = AppendRootCategory(-1, nodeLabel);
				RootEnum.Property.Comment = Lang.prpGrid_language_comment;
				RootEnum.Property.ImageIndex = (int)eImages.root;
				// Id 1 is given to the property appended next, and it is the value the switch in
				// OnPropertyChanged matches.
				Id = 1;

                PropertyEnumerator propEnum = AppendManagedProperty(RootEnum,
                    Id,
                    Lang.prpGrid_language_title,
                    typeof(string),
                    _nodeValue.FromXmlLanguage(),
                    Lang.prpGrid_languageValue_comment);

                propEnum.Property.Tag = PropertyStatusTags.OK;
				propEnum.Property.Value.ImageSize = new Size(16, 16);
				// The list feel shows a drop-down whose entries come from OnDisplayedValuesNeeded.
				propEnum.Property.Feel = GetRegisteredFeel("list");
			}
			catch (Exception ex)
			{
				LogManager.LogException(ex, "[LanguagePropertyGrid][Draw]");
				throw new common.Exceptions.BTException((int)StaticManagers.ErrorCodes.unableToDrawView);
			}

		}

		#region Events

		/// <summary>
		/// Occurs when the value of a property is being changed in the user interface.
		/// </summary>
		/// <param name="e">The event data.</param>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		protected override void OnPropertyChanged(VisualHint.SmartPropertyGrid.PropertyChangedEventArgs e)
		{
			try
			{
				base.OnPropertyChanged(e);

				int id = e.PropertyEnum.Property.Id;

                string propValue = e.PropertyEnum.Property.Value.GetValue() as string;
				
                bool modified = false;
				bool statusChanged = false;
				// Only a value that differs from the one last recorded in PreviousValue is written
				// to the node; a property tagged KO also marks that its status should be redrawn
				// after the change.
				if (propValue != PreviousValue)
				{
					if (e.PropertyEnum.Property.Tag.ToString() == PropertyStatusTags.KO.ToString())
						statusChanged = true;

					switch (id)
					{
						case 1:
                            // Passes the selected index of the in-place list, not the displayed
                            // text, so the node receives the position of each entry in
                            // OnDisplayedValuesNeeded.
                            _nodeValue.ToXmlLanguage(((PropInPlaceList)InPlaceControl).SelectedIndex);
                            modified = true;
							break;
					}
				}

				if (modified)
				{
                    PreviousValue = propValue;
					AppHelper.TreeManager.SelectedNode.ChangedPropertyId = id;
					AppHelper.GetProject().ReportModifications();

					// The tree node is redrawn only when the property had been in error and the
					// grid still has focus.
					if (statusChanged && GridContainsFocus)
						AppHelper.TreeManager.SelectedNode.DrawNode();
				}
			}
			catch (Exception ex)
			{
				// Errors are handed to ExceptionManager and not rethrown, so a failed change does
				// not propagate out of the grid event.
				ExceptionManager.Manage(new common.Exceptions.BTException((int)StaticManagers.ErrorCodes.unableToChangeValueNode), "[LanguagePropertyGrid][OnPropertyChanged]");
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		protected override void OnDisplayedValuesNeeded(VisualHint.SmartPropertyGrid.DisplayedValuesNeededEventArgs e)
		{
			try
			{
				base.OnDisplayedValuesNeeded(e);

				// Seventeen entries, from index 0 (Italian) to 16 (Polish); inserting or
				// reordering an entry shifts the index sent to ToXmlLanguage for every entry after
				// it.
				e.DisplayedValues = new string[] {
					Lang.prpGrid_language_list_italian,
					Lang.prpGrid_language_list_french,
					Lang.prpGrid_language_list_english,
					Lang.prpGrid_language_list_german,
					Lang.prpGrid_language_list_spanish,
					Lang.prpGrid_language_list_flemish,
					Lang.prpGrid_language_list_portuguese,
					Lang.prpGrid_language_list_arabic,
					Lang.prpGrid_language_list_traditionalChinese,
					Lang.prpGrid_language_list_simplifiedChinese,
					Lang.prpGrid_language_list_slovenian,
					Lang.prpGrid_language_list_hungarian,
					Lang.prpGrid_language_list_croatian,
					Lang.prpGrid_language_list_russian,
					Lang.prpGrid_language_list_turkish,
					Lang.prpGrid_language_list_greek,
					Lang.prpGrid_language_list_polish
				};
			}
			catch (common.Exceptions.BTException ex)
			{
				LogManager.LogException(ex, "[LanguagePropertyGrid][OnDisplayedValuesNeeded]");
				throw new common.Exceptions.BTException((int)StaticManagers.ErrorCodes.unableToDrawView);
			}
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
			// No input is checked here, so the result is always true. Full mode clears every
			// status flag, and the other mode clears only the dependent ones.
			nodeStatus = CurrentNodeStatus;

			if (validityCheckMode == ValidityCheckModes.Full)
				nodeStatus.ResetAll();
			else
				// Dependent mode
				nodeStatus.ResetDependent();

			return true;
		}

		#endregion
	}
}

/*
 * Edits the project's name through a single-property grid shown under a root category labelled
 * with that name. Draw builds the category and the name property, giving the property Id 1.
 * OnPropertyChanged handles an edit to Id 1 only when the value differs from PreviousValue. It
 * then writes the value to the project, the selected node's label, the tree root label and the
 * category caption, and reports the project as modified. CheckValidity never fails; it only resets
 * the shared CurrentNodeStatus.
 */
using System;
using VisualHint.SmartPropertyGrid;
using calravia.WSConfig.Configurator.Utilities;
using calravia.common.Exceptions;
using calravia.WSConfig.Common.StaticManagers;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.common.Grids.PropertyGrids;
using System.Windows.Forms;
using calravia.BTUtils.validation;
using calravia.common.Grids;

namespace calravia.WSConfig.Configurator.Nodes
{
    class RootPropertyGrid : WSPropertyGrid
    {
        internal RootPropertyGrid(string nodeName, ImageList imageList) : base(nodeName, imageList) { ;}

        /// <summary>
        /// Data is ignored because Draw and OnPropertyChanged read and write the project name
        /// straight through AppHelper.GetProject().
        /// </summary>
        public override void SetData(object data) { ;}

        public override void Draw(string nodeLabel)
        {
            try
            {
                base.Draw(nodeLabel);
                // The parent index -1 puts the category at top level, and its caption starts as
                // the current project name; OnPropertyChanged later renames it through RootEnum.
                RootEnum = AppendRootCategory(-1, AppHelper.GetProject().ProjectName);
                RootEnum.Property.Comment = string.Empty;
                RootEnum.Property.ImageIndex = (int)eImages.root;

                // Id 1 is the key that the switch in OnPropertyChanged matches, so changing it
                // here without changing that case would stop edits from being saved.
                Id = 1;
                PropertyEnumerator propEnum = AppendManagedProperty(RootEnum, Id, Lang.prpGrid_rootProjectName_title,
                    typeof(string), AppHelper.GetProject().ProjectName, 
                    Lang.prpGrid_rootProjectName_comment);
                // The tag starts as OK; OnPropertyChanged only asks for a node redraw when it
                // finds the tag set to KO.
                propEnum.Property.Tag = PropertyStatusTags.OK;
                propEnum.Property.Feel = this.GetRegisteredFeel("maskededit");
                // The mask has twenty positions and uses a space as the prompt character.
                propEnum.Property.Value.Look = new PropertyMaskedEditLook("CCCCCCCCCCCCCCCCCCCC", ' ');
                propEnum.Property.Value.Validator = new BTPropertyValidatorProjectName();
            }
            catch (Exception exc)
            {
                LogManager.LogException(exc, "[RootPropertyGrid][Draw]");
                // The original exception is only logged; callers receive a BTException that
                // carries just the draw-failure error code.
                throw new BTException((int)StaticManagers.ErrorCodes.unableToDrawView);
            }
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            try
            {
                base.OnPropertyChanged(e);
                int propertyId = e.PropertyEnum.Property.Id;
                string runningValue = e.PropertyEnum.Property.Value.GetValue() as string;
                bool modified = false;
                bool changingStatus = false;

                // Nothing is written back unless the value differs from PreviousValue.
                if (runningValue != this.PreviousValue)
                {
                    // Records that the property was in the KO state before this change, so the
                    // node can be redrawn once the value is accepted.
                    if (e.PropertyEnum.Property.Tag.ToString() == PropertyStatusTags.KO.ToString())
                    {
                        changingStatus = true;
                    }
                    switch (propertyId)
                    {
                        case 1:
                            AppHelper.GetProject().ProjectName = runningValue;
                            modified = true;
                            // The selected tree node's label, the tree root label and the grid's
                            // category caption are all updated, so all three keep showing the new
                            // project name.
                            AppHelper.TreeManager.SelectedNode.GetNodeAttributes().Label = runningValue;
                            AppHelper.TreeManager.ChangeTreeRootLabel(runningValue);
                            this.RootEnum.Property.DisplayName = runningValue;
                            break;
                    }
                }

                if (modified)
                {
                    // Updating PreviousValue here means that firing the same value again is
                    // treated as no change and writes nothing.
                    PreviousValue = runningValue;
                    AppHelper.TreeManager.SelectedNode.ChangedPropertyId = propertyId;
                    AppHelper.GetProject().ReportModifications();
                    // The node is redrawn only when the property had been KO and the grid still
                    // has focus.
                    if (changingStatus && GridContainsFocus)
                    {
                        AppHelper.TreeManager.SelectedNode.DrawNode();
                    }
                }
            }
            catch (Exception)
            {
                // Any failure is handed to the exception manager as a value-change error and not
                // rethrown, so the grid event returns normally.
                StaticManagers.ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToChangeValueNode), "[RootPropertyGrid][OnPropertyChanged]");
            }
        }

        /// <summary>
        /// Never reports an invalid state. Full resets the whole status, any other mode
        /// only the dependent part.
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

/*
 * Edits the open block node as one string property under a root category; its text comes from the
 * node's FromXmlOpenBlock. Clicking the property's button opens ManageOpenForm on a copy of the
 * node's blocked-open list. On OK, the node's entries are replaced by the list the dialog returns,
 * the cell text is rebuilt from the node, and the project is flagged as modified. SetData must run
 * before Draw or a click, because both use _nodeValue. CheckValidity always reports the node as
 * valid.
 */
using System.Collections;
using System.Windows.Forms;
using calravia.common.Grids;
using calravia.common.Grids.PropertyGrids;
using calravia.BTUtils.validation;
using calravia.common.Exceptions;
using calravia.WSConfig.Configurator.Project;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.WSConfig.Configurator.StaticManagers;
using calravia.WSConfig.Configurator.Utilities;
using calravia.WSConfig.Common;
using VisualHint.SmartPropertyGrid;
using calravia.WSConfig.Configurator.Resources;

namespace calravia.WSConfig.Configurator.Nodes
{
    internal class OpenBlockPropertyGrid : WSPropertyGrid
    {
        /// <summary>
        /// Set by SetData through an as cast, so it is null when the data is not an OpenBlockNode.
        /// Draw then fails and reports unableToDrawView.
        /// </summary>
        private WSConfigProject.OpenBlockNode _nodeValue;

        #region Costruttori

        public OpenBlockPropertyGrid(string nodeName, ImageList imageList) : base(nodeName, imageList)
        {
            // ImageListValues è di tipo ImageList[]
            // Il costruttore di base ne alloca solo DefaultCapacity = 4 impostandoli a null
            // quindi quelli extra li devo inizializzare io!
            base.ImageListValues = new ImageList[1];
            // Each slot gets a fresh ImageList so that the FillValuesIcons calls below have a list
            // to fill.
            for (int i = 0; i < base.ImageListValues.Length; i++)
            {
                base.ImageListValues[i] = new ImageList();
            }
            // enabled :
            base.FillValuesIcons(GenericRes.enabled,  0, 1);
            // disabled :
            base.FillValuesIcons(GenericRes.disabled,  0, 1);
        }
        #endregion


        #region Funzioni pubbliche

        public override void SetData(object data)
        {
            try
            {
                _nodeValue = data as WSConfigProject.OpenBlockNode;
            }
            catch (System.Exception ex)
            {
                Common.StaticManagers.LogManager.LogException(ex,"[OpenBlockPropertyGrid][SetData]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToSetValueNode);
            }
        }

        public override void Draw(string nodeLabel)
        {
            try
            {
                base.Draw(nodeLabel);

                RootEnum = AppendRootCategory(-1, nodeLabel);
                RootEnum.Property.Comment = Lang.prpGrid_openBlock_comment;
                RootEnum.Property.ImageIndex = (int)eImages.root;

                PropertyEnumerator property;
                // The grid has a single editable property, so its id needs no decoding in the
                // button handler.
                Id = 1;
                property = AppendManagedProperty(RootEnum, Id, Lang.prpGrid_openBlock_value_title, typeof(string), _nodeValue.FromXmlOpenBlock(), Lang.prpGrid_openBlock_value_comment);
                property.Property.Tag = PropertyStatusTags.OK;
                // The button feel routes clicks on this property to OnPropertyButtonClicked.
                property.Property.Feel = GetRegisteredFeel("button");

            }
            catch (System.Exception ex)
            {
                Common.StaticManagers.LogManager.LogException(ex, "[OpenBlockPropertyGrid][Draw]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToDrawView);
            }
        }	      

        protected override void OnPropertyButtonClicked(PropertyButtonClickedEventArgs e)
        {
            try
            {
                base.OnPropertyButtonClicked(e);

                // The dialog is told whether the node is the OpenBlockOmzNode subtype.
                ManageOpenForm frmManageOpen = new ManageOpenForm(_nodeValue is WSConfigProject.OpenBlockOmzNode);

                // The dialog works on a separate ArrayList copy, so the node changes only after
                // the user confirms with OK.
                ArrayList blockedOpens = new ArrayList();
                foreach (string s in _nodeValue.BlockedOpenList)
                {
                    blockedOpens.Add(s);
                }
                frmManageOpen.SetValue(blockedOpens);
                frmManageOpen.ShowDialog();
                // On cancel, the node, the cell and the project state are all left as they were.
                if (frmManageOpen.DialogResult == DialogResult.Cancel)
                {
                    return;
                }
                if (frmManageOpen.OpenArray == null)
                {
                    // Caught below, reported as unableToChangeValueNode, and followed by a redraw
                    // of the selected node.
                    throw new System.Exception("newValue is null");
                }
                // The list is replaced wholesale: every old entry is removed, then the dialog's
                // entries are added in the order the dialog returns them.
                _nodeValue.Clear();
                foreach (string item in frmManageOpen.OpenArray)
                {
                    _nodeValue.Add(item);
                }
                // The cell text is derived again from the updated node, so the grid shows exactly
                // what the node now holds.
                e.PropertyEnum.Property.Value.SetValue(_nodeValue.FromXmlOpenBlock());
                e.PropertyChanged = true;
                AppHelper.GetProject().ReportModifications();
            }
            catch (System.Exception)
            {
                ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToChangeValueNode), "[OpenBlockPropertyGrid][OnPropertyButtonClicked]");
                // Redrawing the selected node rebuilds the grid from the node's current values
                // after a failure.
                AppHelper.TreeManager.SelectedNode.DrawNode();
            }
        }

        /// <summary>
        /// No checks here; always valid. Full mode resets every status, other modes only the
        /// dependent ones.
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

/*
 * A tree node for the external-probe zones of the project's temperature-control data, pairing a
 * GridEX view of the zones with an add, remove and remove-all button panel. InitNode must run
 * before BuildNode, which uses that data to create the view, set up the buttons and attach their
 * handlers. Each handler that changes the zone count then refreshes the same things in the same
 * order: the project's modified flag, the button enabling, the count in the tree label and the
 * status of the "tempControlMain" node.
 */
using System;
using System.Windows.Forms;
using calravia.BTUtils.validation;
using calravia.common.Exceptions;
using calravia.common.Grids;
using calravia.common.Grids.Misc;
using calravia.WSConfig.Common.StaticManagers;
using calravia.WSConfig.Configurator.Project;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.WSConfig.Configurator.StaticManagers;
using calravia.WSConfig.Configurator.Utilities;
using Janus.Windows.GridEX;

namespace calravia.WSConfig.Configurator.Nodes
{
    internal class WebPagesTempExternalProbesNode : BTTreeNode
    {
        #region Constants

        /// <summary>
        /// The zone limit; it is passed to the view, and UpdateItemManager uses it to disable Add
        /// once the count reaches it.
        /// </summary>
        private const int _maxZones = 9;

        /// <summary>
        /// Used both as the node name and as the key of its tree image.
        /// </summary>
        private const string _name = "externalProbes";
        private const string _imageKey = "externalProbes";

        #endregion

        #region Fields

        // ItemManager if any
        private BTItemManager _itemManager;

        /// <summary>
        /// The temperature-control section set by InitNode; every zone count shown here is read
        /// from its ExternalProbesZones.
        /// </summary>
        private WSConfigProject.TempControlNode _data;

        #endregion

        internal WebPagesTempExternalProbesNode()
            : base(
                _name,
                Lang.treeView_externalProbes,
                _imageKey,
                AppHelper.TreeManager.GetTreeImage(_imageKey)
                )
        {
        }

        #region Properties

        internal override IBTView View
        {
            get { return _view; }
        }

        #endregion

        #region Methods

        internal override NodeAttributes GetNodeAttributes()
        {
            return _nodeAtt;
        }

        internal override void InitNode()
        {
            try
            {
                // Get project data: already loaded by the project
                _data = AppHelper.GetProject().TempControl;
            }
            catch(Exception e)
            {
                // Failures are logged and rethrown as unableToInitNode, so the caller sees them,
                // unlike failures in BuildNode and DrawNode.
                LogManager.LogException(e, "[WebPagesTempExternalProbesNode][InitNode]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToInitNode);
            }
        }

        internal override void BuildNode()
        {
            try
            {
                // The view receives the whole temperature-control section as well as the zone list
                // passed to SetData next.
                _view = new WebPagesTempExternalProbesGridEx(_name, _imageList, _maxZones, _data);
                _view.SetData(_data.ExternalProbesZones);

                // Only three buttons are shown; the tool-tip call supplies texts for add, remove
                // and remove all and empty strings for the other slots.
                _itemManager = new BTItemManager(BTItemManager.VisibleButtons.Add | BTItemManager.VisibleButtons.Remove | BTItemManager.VisibleButtons.RemoveAll);
                _itemManager.SetToolTipTexts(Lang.itemManager_zone_add_toolTip,
                    string.Empty, Lang.itemManager_zone_remove_toolTip,
                    Lang.itemManager_zone_removeAll_toolTip,
                    string.Empty, string.Empty, string.Empty, string.Empty);

                AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeView_externalProbes, _data.ExternalProbesZones.Count);
                ((WebPagesTempControlNode) AppHelper.TreeManager.GetNodesFromName("tempControlMain")[0]).SetStatus();
                // Button enabling is matched to the loaded count before the handlers are attached
                // and the view is drawn.
                UpdateItemManager();
                AssignEventhandlers();

                _view.Draw(_nodeAtt.Label);
            }
            catch
            {
                // Any failure while building is reported and swallowed rather than rethrown.
                ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToBuildNode), "[WebPagesTempExternalProbesNode][BuildNode]");
            }
        }

        // Assign general event handler to handle add, remove and remove all
        private void AssignEventhandlers()
        {
            _itemManager.AddClick += _itemManager_AddClick;
            _itemManager.RemoveClick += _itemManager_RemoveClick;
            _itemManager.RemoveAllClick += _itemManager_RemoveAllClick;
        }

        private void _itemManager_AddClick(object sender, EventArgs e)
        {
            // The count limit is kept only by UpdateItemManager disabling Add at nine zones; this
            // handler adds a zone without checking.
            _data.AddExternalProbeZone();

            ((GridEX)_view).Refetch();
            AppHelper.GetProject().ReportModifications();
            // Update item manager: enable the necessary buttons
            UpdateItemManager();
            AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeView_externalProbes, _data.ExternalProbesZones.Count);
            ((WebPagesTempControlNode)AppHelper.TreeManager.GetNodesFromName("tempControlMain")[0]).SetStatus();
        }

        private void _itemManager_RemoveClick(object sender, EventArgs e)
        {
            // The finally block sets AllowDelete back to False even when Delete throws, so
            // deletion is switched off again in every case.
            try
            {
                // Forces the row delete
                ((GridEX)_view).AllowDelete = InheritableBoolean.True;
                ((GridEX)_view).Delete();
                // Delete acts on the grid's selected rows, while the count shown afterwards is
                // read from _data.
                AppHelper.GetProject().ReportModifications();
                // Update item manager: enable the necessary buttons
                UpdateItemManager();
                AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeView_externalProbes, _data.ExternalProbesZones.Count);
                ((WebPagesTempControlNode)AppHelper.TreeManager.GetNodesFromName("tempControlMain")[0]).SetStatus();
            }
            finally
            {
                ((GridEX)_view).AllowDelete = InheritableBoolean.False;
            }
        }

        private void _itemManager_RemoveAllClick(object sender, EventArgs e)
        {
            // Nothing is deleted unless the user answers Yes.
            if (MessageBox.Show(Lang.mainForm_message_confirmCancel, 
                AppAttributes.SoftwareFriendlyName,
                MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
            {
                try
                {
                    ((GridEX)_view).AllowDelete = InheritableBoolean.True;
                    // Each row's position is added to the selection, so the single Delete call
                    // below removes them all.
                    foreach (GridEXRow row in ((GridEX)_view).GetRows())
                        ((GridEX)_view).SelectedItems.Add(row.Position);

                    ((GridEX)_view).Delete();
                    AppHelper.GetProject().ReportModifications();
                    // Update item manager: enable the necessary buttons
                    UpdateItemManager();
                    AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeView_externalProbes, _data.ExternalProbesZones.Count);
                    ((WebPagesTempControlNode)AppHelper.TreeManager.GetNodesFromName("tempControlMain")[0]).SetStatus();
                }
                finally
                {
                    ((GridEX)_view).AllowDelete = InheritableBoolean.False;
                }
            }
        }
        
        internal override void DrawNode()
        {
            try
            {
                // Needs _view and _itemManager from BuildNode; any failure is reported and
                // swallowed.
                _view.Draw(_nodeAtt.Label);
                AppHelper.AreaManager.DrawGrid(_view, 0, 0, __NODE_AREAS__.LEFT);
                AppHelper.AreaManager.DrawItemManager(_itemManager, 0, 1, __NODE_AREAS__.RIGHT);
            }
            catch
            {
                ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToDrawNode), "[WebPagesTempExternalProbesNode][DrawNode]");
            }
        }

        // Update item manager buttons
        private void UpdateItemManager()
        {
            /* Add button always visible */
            _itemManager.SetAddButtonEnabling(true);
            // Both buttons start enabled; with 1 to 8 zones neither test below matches, so both
            // stay enabled.
            _itemManager.SetRemoveButtonsEnabling(true);

            // With zero zones there is nothing to remove. At nine zones Add is switched off. A
            // count above nine matches neither test and leaves both buttons enabled.
            if (_data.ExternalProbesZones.Count == 0)
            {
                _itemManager.SetAddButtonEnabling(true);
                _itemManager.SetRemoveButtonsEnabling(false);
            }

            if (_data.ExternalProbesZones.Count == _maxZones)
            {
                _itemManager.SetAddButtonEnabling(false);
                _itemManager.SetRemoveButtonsEnabling(true);
            }
        }

        internal override bool CheckValidity(ValidityCheckModes validityCheckMode, out NodeStatus nodeStatus)
        {
            try
            {
                // Validation is left entirely to the view; any exception is logged and rethrown as
                // unableToCheckNode.
                return _view.CheckValidity(validityCheckMode, out nodeStatus);
            }
            catch (Exception e)
            {
                LogManager.LogException(e, "[WebPagesTempExternalProbesNode][DoCrossChecks]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToCheckNode);
            }
        }


        internal override void DefineNodeDependencies()
        {

        }


        #endregion
    }
}

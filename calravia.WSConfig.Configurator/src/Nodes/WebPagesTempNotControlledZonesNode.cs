/*
 * Manages the list of not-controlled zones held in the project's shared TempControl data.
 * BuildNode binds that list to a zone grid capped at 99 entries and creates an item manager with
 * Add, Remove and Remove All buttons. Each button handler changes the list through the data object
 * or the grid. It then reports the project as modified, re-enables the buttons for the new count
 * and refreshes the element count in the tree label. It also calls SetStatus on the
 * "tempControlMain" node so that node's bold state follows the list. DrawNode puts the grid in the
 * left area and the buttons in the right.
 */
using System;
using calravia.WSConfig.Common.StaticManagers;
using calravia.common.Exceptions;
using calravia.WSConfig.Configurator.Utilities;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.common.Grids.Misc;
using calravia.WSConfig.Configurator.Project;
using calravia.Common.Entities.Configurators;
using calravia.common.BTValidator;
using calravia.common.Grids;
using calravia.common.Grids.GridEXes;
using calravia.BTUtils.validation;
using calravia.WSConfig.Configurator.Resources;
using Janus.Windows.GridEX;
using System.Windows.Forms;

namespace calravia.WSConfig.Configurator.Nodes
{
    class WebPagesTempNotControlledZonesNode : BTTreeNode
    {
        /// <summary>
        /// Upper limit on zones; it is passed to the grid and used by UpdateItemManager to disable
        /// Add.
        /// </summary>
        private const int _maxZones = 99;
        private const string _name = "notControlledZones";
        private const string _imageKey = "notControlledZones";
        /// <summary>
        /// Created in BuildNode, so DrawNode and the click handlers need BuildNode to have run
        /// first.
        /// </summary>
        private BTItemManager _itemManager;
        
        private WSConfigProject.TempControlNode _data;
        
        #region Constructor
        internal WebPagesTempNotControlledZonesNode() : base(_name, Lang.treeView_notControlledZones,
            _imageKey, AppHelper.TreeManager.GetTreeImage(_imageKey)) { ;}
        #endregion

        #region Properties

        internal override IBTView View
        {
            get { return _view; }
        }
        #endregion

        #region Public methods

        internal override NodeAttributes GetNodeAttributes()
        {
            return _nodeAtt;
        }

        internal override void InitNode()
        {
            try
            {
                _data = AppHelper.GetProject().TempControl;
            }
            catch (Exception exc)
            {
                LogManager.LogException(exc, "[WebPagesTempNotControlledZonesNode][InitNode]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToInitNode);
            }
        }

        internal override void BuildNode()
        {
            try
            {
                // The grid gets both the cap and the whole TempControl object, then the
                // not-controlled list as its bound data.
                _view = new WebPagesTempZonesGridEx(_name, _imageList, _maxZones, _data);
                _view.SetData(_data.NotControlledZones);

                _itemManager = new BTItemManager(BTItemManager.VisibleButtons.Add | BTItemManager.VisibleButtons.Remove
                                       | BTItemManager.VisibleButtons.RemoveAll);
                // Empty strings go to the tooltip slots of buttons this manager does not show.
                _itemManager.SetToolTipTexts(Lang.itemManager_zone_add_toolTip, string.Empty,
                                             Lang.itemManager_zone_remove_toolTip,
                                             Lang.itemManager_zone_removeAll_toolTip,
                                             string.Empty, string.Empty, string.Empty, string.Empty);

                // The tree label shows the current zone count, and the parent temperature-control
                // node is looked up by name; this assumes that node exists.
                calravia.WSConfig.Configurator.Utilities.AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeView_notControlledZones, _data.NotControlledZones.Count);
                ((WebPagesTempControlNode)AppHelper.TreeManager.GetNodesFromName("tempControlMain")[0]).SetStatus();

                // Buttons are enabled for the starting count before handlers are wired and the
                // grid is drawn.
                UpdateItemManager();
                AssignEventhandlers();
                _view.Draw(_nodeAtt.Label);
            }
            catch
            {
                StaticManagers.ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToBuildNode), "[WebPagesTempNotControlledZonesNode][BuildNode]");
            }
        }

        private void AssignEventhandlers()
        {
            _itemManager.AddClick += new BTItemManager.EventHandler(_itemManager_AddClick);
            _itemManager.RemoveClick += new BTItemManager.EventHandler(_itemManager_RemoveClick);
            _itemManager.RemoveAllClick += new BTItemManager.EventHandler(_itemManager_RemoveAllClick);
        }

        private void _itemManager_AddClick(object sender, EventArgs e)
        {
            try
            {
                // The data object creates the zone; any exception it throws is taken to mean no
                // free address is left and is reported as such.
                _data.AddNotControlledZone();
                calravia.WSConfig.Configurator.Utilities.AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeView_notControlledZones, _data.NotControlledZones.Count);
                ((WebPagesTempControlNode)AppHelper.TreeManager.GetNodesFromName("tempControlMain")[0]).SetStatus();
            }
            catch (Exception)
            {
                // On failure the handler returns before refetching, reporting changes or updating
                // buttons, so nothing is marked modified.
                MessageBox.Show(Lang.mainForm_message_everyAddressUsed,
                    AppAttributes.SoftwareFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            ((GridEX)_view).Refetch();
            // The grid has already been refetched from the bound list above, so the new zone is
            // visible before the change is reported.
            AppHelper.GetProject().ReportModifications();
            UpdateItemManager();
        }

        private void _itemManager_RemoveClick(object sender, EventArgs e)
        {
            // Deleting is allowed only for the length of this call; the finally block turns it off
            // again even when Delete throws.
            try
            {
                ((GridEX)_view).AllowDelete = InheritableBoolean.True;
                ((GridEX)_view).Delete();
                // Exceptions here are not caught; they pass to the caller after the finally block
                // has run.
                AppHelper.GetProject().ReportModifications();
                UpdateItemManager();
                // The count is read after the grid deletion, so it reflects rows removed from the
                // bound list.
                calravia.WSConfig.Configurator.Utilities.AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeView_notControlledZones, _data.NotControlledZones.Count);
                ((WebPagesTempControlNode)AppHelper.TreeManager.GetNodesFromName("tempControlMain")[0]).SetStatus();
            }
            finally
            {
                ((GridEX)_view).AllowDelete = InheritableBoolean.False;
            }
        }

        private void _itemManager_RemoveAllClick(object sender, EventArgs e)
        {
            if (MessageBox.Show(Lang.mainForm_message_confirmCancel,
                AppAttributes.SoftwareFriendlyName, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
            {
                try
                {
                    ((GridEX)_view).AllowDelete = InheritableBoolean.True;
                    // Every row is selected so that the single Delete call removes the whole list;
                    // nothing happens unless the user answers Yes.
                    foreach (GridEXRow row in ((GridEX)_view).GetRows())
                    {
                        ((GridEX)_view).SelectedItems.Add(row.Position);
                    }
                    ((GridEX)_view).Delete();
                    AppHelper.GetProject().ReportModifications();
                    UpdateItemManager();
                    calravia.WSConfig.Configurator.Utilities.AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeView_notControlledZones, _data.NotControlledZones.Count);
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
                _view.Draw(_nodeAtt.Label);
                // The grid takes the left area and the item manager the right.
                AppHelper.AreaManager.DrawGrid(_view, 0, 0, __NODE_AREAS__.LEFT);
                AppHelper.AreaManager.DrawItemManager(_itemManager, 0, 1, __NODE_AREAS__.RIGHT);
            }
            catch
            {
                StaticManagers.ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToDrawNode), "[WebPagesTempNotControlledZonesNode][DrawNode]");
            }
        }

        private void UpdateItemManager()
        {
            // Both buttons start enabled and are then narrowed. For example, 0 zones gives Add on
            // and Remove off, 99 gives Add off and Remove on, and 5 leaves both on.
            _itemManager.SetAddButtonEnabling(true);
            _itemManager.SetRemoveButtonsEnabling(true);

            if (_data.NotControlledZones.Count == 0)
            {
                _itemManager.SetAddButtonEnabling(true);
                _itemManager.SetRemoveButtonsEnabling(false);
            }

            if (_data.NotControlledZones.Count == _maxZones)
            {
                _itemManager.SetAddButtonEnabling(false);
                _itemManager.SetRemoveButtonsEnabling(true);
            }
        }

        internal override bool CheckValidity(ValidityCheckModes validityCheckMode, out NodeStatus nodeStatus)
        {
            try
            {
                // Validity comes from the grid view; failures are logged and rethrown with the
                // check-node error code.
                return _view.CheckValidity(validityCheckMode, out nodeStatus);
            }
            catch (Exception exc)
            {
                LogManager.LogException(exc, "[WebPagesTempNotControlledZonesNode][DoCrossChecks]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToCheckNode);
            }
        }

        internal override void DefineNodeDependencies()
        {
        }
        #endregion
    }
}

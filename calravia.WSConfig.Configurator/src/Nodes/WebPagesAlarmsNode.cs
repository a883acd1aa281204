/*
 * Manages the alarms page: a Janus GridEX view of the project's alarm list, with an item manager
 * that adds zones or auxiliaries, removes the selected alarm or removes all of them. InitNode
 * takes the project's Alarms data. BuildNode needs that data to create the grid, show the count in
 * the tree label and set the buttons. Every change ends in AfterChange, which refetches the grid,
 * reports the project modified, updates the buttons and rewrites the count in the tree. Removals
 * go through the grid's own Delete.
 */
using System;
using System.Windows.Forms;
using Janus.Windows.GridEX;
using calravia.BTUtils.validation;
using calravia.common.Exceptions;
using calravia.common.Grids;
using calravia.common.Grids.Misc;
using calravia.WSConfig.Common.StaticManagers;
using calravia.WSConfig.Configurator.Project;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.WSConfig.Configurator.StaticManagers;
using calravia.WSConfig.Configurator.Utilities;

namespace calravia.WSConfig.Configurator.Nodes
{
    /// <summary>
    /// Tree node for the alarms page: one list of alarm zones (Add, at most 8) and auxiliaries
    /// (Add2, at most 9), with Remove and Remove all.
    /// </summary>
    internal class WebPagesAlarmsNode : BTTreeNode
    {
        private const int _maxZones = 8;
        private const int _maxAuxiliaries = 9;
        private const string _name = "alarms";
        private const string _imageKey = "alarm";

        protected BTItemManager _itemManager;
        protected WSConfigProject.AlarmsNode _data;

        internal WebPagesAlarmsNode()
            : base(_name, Lang.treeView_alarms, _imageKey, AppHelper.TreeManager.GetTreeImage(_imageKey))
        {
        }

        internal override IBTView View
        {
            get { return _view; }
        }

        internal override NodeAttributes GetNodeAttributes()
        {
            return _nodeAtt;
        }

        internal override void InitNode()
        {
            try
            {
                // This must run before BuildNode, which reads _data and _data.Alarms.
                _data = AppHelper.GetProject().Alarms;
            }
            catch (Exception e)
            {
                LogManager.LogException(e, "[WebPagesAlarmsNode][InitNode]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToInitNode);
            }
        }

        internal override void BuildNode()
        {
            try
            {
                // The grid gets the whole alarms object, while SetData gives it only the Alarms
                // list.
                _view = new WebPagesAlarmsGridEx(_name, _imageList, _data);
                _view.SetData(_data.Alarms);
                _itemManager = new BTItemManager(BTItemManager.VisibleButtons.Add | BTItemManager.VisibleButtons.Add2 |
                                                 BTItemManager.VisibleButtons.Remove | BTItemManager.VisibleButtons.RemoveAll);
                _itemManager.SetToolTipTexts(Lang.itemManager_alarm_add_toolTip, Lang.itemManager_alarm_add2_toolTip,
                                             Lang.itemManager_remove_toolTip, Lang.itemManager_removeAll_toolTip,
                                             string.Empty, string.Empty, string.Empty, string.Empty);
                // The tree label shows the alarm count next to the page name, and AfterChange
                // keeps it current.
                AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeView_alarms, _data.Alarms.Count);
                UpdateItemManager();
                // Each call to AssignEventhandlers subscribes again; here it runs once for each
                // new item manager.
                AssignEventhandlers();
                _view.Draw(_nodeAtt.Label);
            }
            catch
            {
                ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToBuildNode), "[WebPagesAlarmsNode][BuildNode]");
            }
        }

        protected void AssignEventhandlers()
        {
            _itemManager.AddClick += _itemManager_AddClick;
            _itemManager.Add2Click += _itemManager_Add2Click;
            _itemManager.RemoveClick += _itemManager_RemoveClick;
            _itemManager.RemoveAllClick += _itemManager_RemoveAllClick;
        }

        private void _itemManager_AddClick(object sender, EventArgs e)
        {
            // This adds to the list the grid is showing. AfterChange then refetches so the new
            // alarm appears, and updates the count and the buttons.
            _data.AddZone();
            AfterChange();
        }

        private void _itemManager_Add2Click(object sender, EventArgs e)
        {
            _data.AddAuxiliary();
            AfterChange();
        }

        private void _itemManager_RemoveClick(object sender, EventArgs e)
        {
            // Deleting is allowed only for this call.
            try
            {
                ((GridEX)_view).AllowDelete = InheritableBoolean.True;
                ((GridEX)_view).Delete();
                // Delete acts on the grid's selected rows. If it throws, AfterChange is skipped
                // and the exception leaves the handler after the finally resets AllowDelete.
                AfterChange();
            }
            finally
            {
                ((GridEX)_view).AllowDelete = InheritableBoolean.False;
            }
        }

        private void _itemManager_RemoveAllClick(object sender, EventArgs e)
        {
            // Any answer but Yes leaves the alarms untouched.
            if (MessageBox.Show(Lang.mainForm_message_confirmCancel, AppAttributes.SoftwareFriendlyName,
                MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
                return;
            try
            {
                ((GridEX)_view).AllowDelete = InheritableBoolean.True;
                // Every row is added to the selection by position, so one Delete removes them all.
                foreach (GridEXRow row in ((GridEX)_view).GetRows())
                    ((GridEX)_view).SelectedItems.Add(row.Position);
                ((GridEX)_view).Delete();
                AfterChange();
            }
            finally
            {
                ((GridEX)_view).AllowDelete = InheritableBoolean.False;
            }
        }

        private void AfterChange()
        {
            ((GridEX)_view).Refetch();
            AppHelper.GetProject().ReportModifications();
            UpdateItemManager();
            // With five alarms and one removed, the count passed here is 4.
            AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeView_alarms, _data.Alarms.Count);
        }

        internal override void DrawNode()
        {
            try
            {
                _view.Draw(_nodeAtt.Label);
                // The grid fills the LEFT area at position 0, 0 and the item manager the RIGHT
                // area at 0, 1.
                AppHelper.AreaManager.DrawGrid(_view, 0, 0, __NODE_AREAS__.LEFT);
                AppHelper.AreaManager.DrawItemManager(_itemManager, 0, 1, __NODE_AREAS__.RIGHT);
            }
            catch
            {
                ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToDrawNode), "[WebPagesAlarmsNode][DrawNode]");
            }
        }

        /// <summary>
        /// Add stops at 8 zones, Add2 at 9 auxiliaries; the remove buttons need an alarm.
        /// </summary>
        protected void UpdateItemManager()
        {
            // With 8 zones and 3 auxiliaries, Add is disabled and Add2 stays enabled; removing one
            // zone turns Add back on at the next update.
            _itemManager.SetAddButtonEnabling(_data.CountAlarms(WSConfigProject.AlarmsNode.AlarmTypes.Zone) < _maxZones);
            _itemManager.SetAdd2ButtonEnabling(_data.CountAlarms(WSConfigProject.AlarmsNode.AlarmTypes.Auxiliary) < _maxAuxiliaries);
            _itemManager.SetRemoveButtonsEnabling(_data.Alarms.Count > 0);
        }

        internal override bool CheckValidity(ValidityCheckModes validityCheckMode, out NodeStatus nodeStatus)
        {
            try
            {
                // Validity comes wholly from the grid; exceptions are logged and rethrown as
                // unableToCheckNode.
                return _view.CheckValidity(validityCheckMode, out nodeStatus);
            }
            catch (Exception e)
            {
                LogManager.LogException(e, "[WebPagesAlarmsNode][DoCrossChecks]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToCheckNode);
            }
        }

        internal override void DefineNodeDependencies()
        {
        }
    }
}

/*
 * Manages the page of IP ranges allowed to reach the device, shown in an IPEnablingPropertyGrid
 * beside an item manager with add, remove and remove-all buttons. InitNode must run first to take
 * the project's IpEnabling data. BuildNode then fills the grid, sets the buttons and hooks their
 * clicks. Each click changes _data and goes through Changed, which refills and redraws the grid,
 * selects a range, reports the project modified and updates the buttons.
 */
using System;
using System.Windows.Forms;
using calravia.BTUtils.validation;
using calravia.common.Exceptions;
using calravia.common.Grids;
using calravia.common.Grids.Misc;
using calravia.common.Grids.PropertyGrids;
using calravia.WSConfig.Common.StaticManagers;
using calravia.WSConfig.Configurator.Project;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.WSConfig.Configurator.StaticManagers;
using calravia.WSConfig.Configurator.Utilities;

namespace calravia.WSConfig.Configurator.Nodes
{
    /// <summary>
    /// Tree node of the IP ranges allowed to reach the device (P.IpEnabling), at most
    /// _maxRanges, added and removed through the item manager.
    /// </summary>
    internal class IPEnablingNode : BTTreeNode
    {
        /// <summary>The project file holds range_1 to range_10.</summary>
        private const int _maxRanges = 10;
        private const string _name = "ipEnabling";
        private const string _imageKey = "ipEnabling";

        private BTItemManager _itemManager;
        private WSConfigProject.IpEnablingNode _data;

        internal IPEnablingNode()
            : base(_name, Lang.treeView_ipEnabling, _imageKey, AppHelper.TreeManager.GetTreeImage(_imageKey))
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
                // BuildNode and every click handler read _data, so this must come first.
                _data = AppHelper.GetProject().IpEnabling;
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, "[IPEnablingNode][InitNode]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToInitNode);
            }
        }

        internal override void BuildNode()
        {
            try
            {
                _view = new IPEnablingPropertyGrid(_name, _imageList);
                _view.SetData(_data);
                _itemManager = new BTItemManager(BTItemManager.VisibleButtons.AddRemove);
                _itemManager.SetToolTipTexts(Lang.itemManager_ipEnabling_add_toolTip, string.Empty,
                    Lang.itemManager_ipEnabling_remove_toolTip, Lang.itemManager_ipEnabling_removeAll_toolTip,
                    string.Empty, string.Empty, string.Empty, string.Empty);
                // The buttons are set from the loaded count before any click, so ten loaded ranges
                // leave Add disabled from the start.
                UpdateItemManager();
                _itemManager.AddClick += _itemManager_AddClick;
                _itemManager.RemoveClick += _itemManager_RemoveClick;
                _itemManager.RemoveAllClick += _itemManager_RemoveAllClick;
                _view.Draw(_nodeAtt.Label);
            }
            catch
            {
                ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToBuildNode), "[IPEnablingNode][BuildNode]");
            }
        }

        internal override void DrawNode()
        {
            try
            {
                _view.Draw(_nodeAtt.Label);
                // The grid takes the LEFT area at position 0, 0 and the item manager sits at 0, 1
                // in the RIGHT area.
                AppHelper.AreaManager.DrawGrid(_view, 0, 0, __NODE_AREAS__.LEFT);
                AppHelper.AreaManager.DrawItemManager(_itemManager, 0, 1, __NODE_AREAS__.RIGHT);
            }
            catch
            {
                ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToDrawNode), "[IPEnablingNode][DrawNode]");
            }
        }

        private void _itemManager_AddClick(object sender, EventArgs e)
        {
            _data.Add();
            // The new range is last, so Changed selects it.
            Changed(_data.Count - 1);
        }

        private void _itemManager_RemoveClick(object sender, EventArgs e)
        {
            int? index = ((IPEnablingPropertyGrid)_view).GetSelectedRangeIndex();
            // With nothing selected, nothing is removed.
            if (!index.HasValue) return;
            _data.RemoveAt(index.Value);
            Changed(index.Value);
        }

        private void _itemManager_RemoveAllClick(object sender, EventArgs e)
        {
            // Any answer but Yes in the warning box leaves the ranges as they are.
            if (MessageBox.Show(Lang.mainForm_message_confirmCancel, AppAttributes.SoftwareFriendlyName, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes) return;
            _data.Clear();
            Changed(0);
        }

        /// <summary>
        /// Redraws the ranges and selects the one at index (the last one when index is past the
        /// end), then reports the change.
        /// </summary>
        private void Changed(int index)
        {
            // Refilling the grid before DrawNode makes the redraw show the changed list.
            _view.SetData(_data);
            DrawNode();
            // After removing the last range, the index points past the end, so the one before it
            // is selected: with three ranges, removing index 2 leaves two and selects index 1.
            // After Remove all, Count is 0, i becomes -1 and nothing is selected.
            int i = index == _data.Count ? index - 1 : index;
            if (i >= 0)
                ((BTPropertyGrid)_view).SelectProperty(((BTPropertyGrid)_view).FindProperty(i + IPEnablingPropertyGrid.BitRangeValue));
            AppHelper.GetProject().ReportModifications();
            UpdateItemManager();
        }

        private void UpdateItemManager()
        {
            // Add stays enabled below _maxRanges; both remove buttons need at least one range.
            _itemManager.SetAddButtonEnabling(_data.Count < _maxRanges);
            _itemManager.SetRemoveButtonsEnabling(_data.Count > 0);
        }

        internal override bool CheckValidity(ValidityCheckModes validityCheckMode, out NodeStatus nodeStatus)
        {
            try
            {
                // Validity comes wholly from the grid; exceptions are logged and rethrown as
                // unableToCheckNode.
                return _view.CheckValidity(validityCheckMode, out nodeStatus);
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, "[IPEnablingNode][DoCrossChecks]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToCheckNode);
            }
        }

        internal override void DefineNodeDependencies()
        {
        }
    }
}

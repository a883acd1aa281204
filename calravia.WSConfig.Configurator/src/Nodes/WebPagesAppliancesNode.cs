/*
 * Lists the project's appliances in a property grid and lets the user add, remove or clear them
 * through an item manager shown beside the grid. InitNode has to run before BuildNode, because it
 * caches the project's appliances node in _data, and both BuildNode and every button handler use
 * it. Each handler follows the same steps: it changes _data, redraws and reselects a row through
 * ReDraw, reports the project as modified, refreshes the button states and writes the new count
 * into the tree label. The list is capped at eight entries by disabling the Add button.
 */
using System;
using System.Windows.Forms;
using calravia.BTUtils.validation;
using calravia.common.Grids;
using calravia.common.Grids.PropertyGrids;
using calravia.common.Exceptions;
using calravia.WSConfig.Common.StaticManagers;
using calravia.WSConfig.Configurator.StaticManagers;
using calravia.WSConfig.Configurator.Utilities;
using calravia.WSConfig.Configurator.Project;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.WSConfig.Configurator.Resources;

namespace calravia.WSConfig.Configurator.Nodes
{
    internal class WebPagesAppliancesNode : BTTreeNode
    {
        /// <summary>
        /// UpdateItemManager turns Add off once the count equals this value.
        /// </summary>
        private const int _maxAppliances = 8;
        private const string _name = "appliances";
        private const string _imageKey = "appliances";

        private common.Grids.Misc.BTItemManager _itemManager;
        /// <summary>
        /// Shared by the grid and all handlers; the handlers change this object in place.
        /// </summary>
        private WSConfigProject.AppliancesNode _data;

        internal WebPagesAppliancesNode()
            : base(_name, Lang.treeView_appliances, _imageKey, AppHelper.TreeManager.GetTreeImage(_imageKey))
        {
            // Adds one extra image to the node's image list, which is later handed to the grid.
            _imageList.Images.Add(GenericRes.itemArrow);
        }

        #region - Properties -

        internal override IBTView View { get { return _view; } }

        #endregion

        internal override NodeAttributes GetNodeAttributes()
        {
            return _nodeAtt;
        }

        internal override void InitNode()
        {
            try
            {
                _data = AppHelper.GetProject().Appliances;
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, "[WebPagesAppliancesNode][InitNode]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToInitNode);
            }
        }

        internal override void BuildNode()
        {
            try
            {
                _view = new WebPagesAppliancesPropertyGrid(_name, _imageList);
                _view.SetData(_data);
                // Only the add and remove buttons are shown. SetToolTipTexts takes eight texts,
                // and the slots for unused buttons get empty strings.
                _itemManager = new common.Grids.Misc.BTItemManager(common.Grids.Misc.BTItemManager.VisibleButtons.AddRemove);
                _itemManager.SetToolTipTexts(
                    Lang.itemManager_appliance_add_toolTip,
                    string.Empty,
                    Lang.itemManager_appliance_remove_toolTip,
                    Lang.itemManager_appliance_removeAll_toolTip,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    string.Empty);
                // Shows the current appliance count in the tree label.
                AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeView_appliances, _data.GetAppliances.Count);
                UpdateItemManager();
                // A new item manager is created on each build, and its handlers are attached here.
                AssignEventhandlers();
                _view.Draw(_nodeAtt.Label);
            }
            catch
            {
                ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToBuildNode), "[WebPagesAppliancesNode][BuildNode]");
            }
        }

        /// <summary>
        /// Rebinds the grid to _data, redraws the whole node, focuses the grid and selects the row
        /// for index. The row's property is found by offsetting the index with BitDescription.
        /// </summary>
        private void ReDraw(int index)
        {
            try
            {
                AppHelper.AppMainForm.Cursor = Cursors.WaitCursor;
                _view.SetData(_data);
                DrawNode();
                ((BTPropertyGrid)_view).Focus();
                // An empty list has nothing to select.
                if (_data.GetAppliances.Count == 0)
                    return;
                // If index points one past the end, the previous row is selected instead. Example:
                // with three appliances, removing index 2 leaves a count of 2, so row 1 is
                // selected. Removing index 0 selects the new row 0.
                int i = index == _data.GetAppliances.Count ? index - 1 : index;
                ((BTPropertyGrid)_view).SelectProperty(((BTPropertyGrid)View).FindProperty(i + WebPagesAppliancesPropertyGrid.BitDescription).GetVisibleDeepEnumerator());
            }
            finally
            {
                // The cursor is restored even if redrawing throws.
                AppHelper.AppMainForm.Cursor = Cursors.Default;
            }
        }

        private void AssignEventhandlers()
        {
            _itemManager.AddClick += new common.Grids.Misc.BTItemManager.EventHandler(_itemManager_AddClick);
            _itemManager.RemoveClick += new common.Grids.Misc.BTItemManager.EventHandler(_itemManager_RemoveClick);
            _itemManager.RemoveAllClick += new common.Grids.Misc.BTItemManager.EventHandler(_itemManager_RemoveAllClick);
        }

        private void _itemManager_AddClick(object sender, EventArgs e)
        {
            _data.AddAppliance();
            // AddAppliance appends, so the new entry is the last one and gets selected.
            ReDraw(_data.GetAppliances.Count - 1);
            AppHelper.GetProject().ReportModifications();
            UpdateItemManager();
            AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeView_appliances, _data.GetAppliances.Count);
        }

        private void _itemManager_RemoveClick(object sender, EventArgs e)
        {
            // Null means no row is selected, and then nothing changes.
            int? index = ((WebPagesAppliancesPropertyGrid)_view).GetSelectedItemIndex();
            if (!index.HasValue) return;
            _data.GetAppliances.RemoveAt(index.Value);
            ReDraw(index.Value);
            AppHelper.GetProject().ReportModifications();
            UpdateItemManager();
            AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeView_appliances, _data.GetAppliances.Count);
        }

        private void _itemManager_RemoveAllClick(object sender, EventArgs e)
        {
            // Nothing is cleared unless the user answers Yes.
            if (MessageBox.Show(Lang.mainForm_message_confirmCancel, AppAttributes.SoftwareFriendlyName, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != System.Windows.Forms.DialogResult.Yes) return;
            _data.GetAppliances.Clear();
            // With an empty list, ReDraw returns before it tries to select anything.
            ReDraw(0);
            AppHelper.GetProject().ReportModifications();
            UpdateItemManager();
            AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeView_appliances, _data.GetAppliances.Count);
        }

        internal override void DrawNode()
        {
            try
            {
                _view.Draw(_nodeAtt.Label);
                // The grid goes in the left area and the item manager in the right.
                AppHelper.AreaManager.DrawGrid(_view, 0, 0, __NODE_AREAS__.LEFT);
                AppHelper.AreaManager.DrawItemManager(_itemManager, 0, 1, __NODE_AREAS__.RIGHT);
            }
            catch
            {
                ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToDrawNode), "[WebPagesAppliancesNode][DrawNode]");
            }
        }

        /// <summary>
        /// Starts with both buttons enabled, then overrides for the edge cases. A count of 0
        /// disables Remove and Remove All. A count of 8 disables Add. Example: with 3 items both
        /// stay enabled; with 8, only the remove buttons work.
        /// </summary>
        private void UpdateItemManager()
        {
            _itemManager.SetAddButtonEnabling(true);
            _itemManager.SetRemoveButtonsEnabling(true);
            if (_data.GetAppliances.Count == 0)
            {
                _itemManager.SetAddButtonEnabling(true);
                _itemManager.SetRemoveButtonsEnabling(false);
            }
            if (_data.GetAppliances.Count == _maxAppliances)
            {
                _itemManager.SetAddButtonEnabling(false);
                _itemManager.SetRemoveButtonsEnabling(true);
            }
        }

        internal override bool CheckValidity(ValidityCheckModes validityCheckMode, out NodeStatus nodeStatus)
        {
            try
            {
                return _view.CheckValidity(validityCheckMode, out nodeStatus);
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, "[WebPagesAppliancesNode][DoCrossChecks]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToCheckNode);
            }
        }

        internal override void DefineNodeDependencies() { }
    }
}

/*
 * Extends the automation node for OMZ data so the user can also reorder items within a page and
 * reorder the pages themselves. BuildNode repeats the base build with the OMZ grid, makes MoveUp
 * and MoveDown visible, and adds their tooltips in the last two slots. After the base handlers are
 * wired, it attaches the move handlers and turns on tab dragging. Item moves go through the
 * selected page's MoveUpAutomation or MoveDownAutomation, and the grid selection then follows the
 * moved row.
 */
using DevComponents.DotNetBar;
using Janus.Windows.GridEX;
using calravia.common.Grids.Misc;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.WSConfig.Configurator.StaticManagers;
using calravia.WSConfig.Configurator.Utilities;
using calravia.Common.Entities.Configurators;
using System;

namespace calravia.WSConfig.Configurator.Nodes
{
    internal class WebPagesAutomationOmzNode : WebPagesAutomationNode
    {
        /// <summary>
        /// Has the same value as the base constant and names the OMZ grid.
        /// </summary>
        private const string _name = "automation";

        internal override void BuildNode()
        {
            try
            {
                _view = new WebPagesAutomationOmzGridEx(_name, _imageList);
                
                if (_data.Pages.Count > 0)
                {
                    _view.SetData(_data.Pages[0].Items);
                }
                
                ItemManager = new BTItemManager(BTItemManager.VisibleButtons.Add |
                    BTItemManager.VisibleButtons.Remove | BTItemManager.VisibleButtons.RemoveAll | BTItemManager.VisibleButtons.AddPage |
                    BTItemManager.VisibleButtons.RemovePage | BTItemManager.VisibleButtons.RenamePage |
                    BTItemManager.VisibleButtons.MoveDown | BTItemManager.VisibleButtons.MoveUp
                    );

                PageManager = new BTPageManager();
                
                ItemManager.SetToolTipTexts(
                    Lang.itemManager_automation_add_toolTip,
                    string.Empty,
                    Lang.itemManager_automation_remove_toolTip,
                    Lang.itemManager_automation_removeAll_toolTip,
                    Lang.itemManager_addPage_toolTip,
                    Lang.itemManager_removePage_toolTip,
                    Lang.itemManager_renamePage_toolTip,
                    String.Empty,
                    Lang.itemManager_moveUp_toolTip,
                    Lang.itemManager_moveDown_toolTip
                );

                AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeView_automation, _data.Pages.Count);
                InitPageManager();
                UpdateItemManager();
                AssignEventhandlers();

                // Attached after AssignEventhandlers, so every base handler is wired as well; the
                // move buttons only act once these are attached.
                ItemManager.MoveUpClick += ItemManager_MoveUpClick;
                ItemManager.MoveDownClick += ItemManager_MoveDownClick;
                PageManager.PageMoved += PageManager_PageMoved;
                PageManager.CanReorderTabs = true;
                _view.Draw(_nodeAtt.Label);
            }
            catch
            {
                ExceptionManager.Manage(new common.Exceptions.BTException((int)StaticManagers.ErrorCodes.unableToBuildNode), "[WebPagesAutomationOmzNode][BuildNode]");
            }
        }

        void PageManager_PageMoved(object sender, TabStripTabMovedEventArgs e)
        {
            // Called after a tab is dragged: MovePage receives the new index first and the old
            // index second, then the grid is rebound to the page now at NewIndex.
            _data.MovePage(e.NewIndex, e.OldIndex);
            _view.SetData(_data.Pages[e.NewIndex].Items);
            _view.Draw(_nodeAtt.Label);
            AppHelper.GetProject().ReportModifications();
        }

        void ItemManager_MoveDownClick(object sender, EventArgs e)
        {
            // Only the first selected row is moved, and nothing happens when no row is selected.
            if (_view.SelectedItems.Count == 0)
            {
                return;
            }
           
            Automation tmpAutomation = (Automation)_view.SelectedItems[0].GetRow().DataRow;
            
            int tmpRowPosition = _view.SelectedItems[0].Position;
            
            // When MoveDownAutomation returns false, the grid is not refreshed and no modification
            // is reported.
            bool res = _data.Pages[PageManager.SelectedPageIndex].MoveDownAutomation(tmpAutomation);
            
            if (res == false)
            {
                return;
            }
            _view.Refetch();
            _view.SelectedItems.Clear();
            // Reselects the row one position lower so the moved item stays selected: a row at
            // position 2 becomes position 3 after the refetch.
            _view.SelectedItems.Add(tmpRowPosition + 1);
            AppHelper.GetProject().ReportModifications();
            UpdateItemManager();
        }

        void ItemManager_MoveUpClick(object sender, EventArgs e)
        {
            
            if (_view.SelectedItems.Count == 0)
            {
                return;
            }
           
            // The item is read from the grid row's DataRow, so it is the same object stored in the
            // page's Items.
            Automation tmpAutomation = (Automation)_view.SelectedItems[0].GetRow().DataRow;
            
            int tmpRowPosition = _view.SelectedItems[0].Position;
            
            bool res = _data.Pages[PageManager.SelectedPageIndex].MoveUpAutomation(tmpAutomation);
            
            if (res == false)
            {
                return;
            }
            _view.Refetch();
            _view.SelectedItems.Clear();
            // Reselects the row one position higher: a row at position 2 becomes position 1 after
            // the refetch.
            _view.SelectedItems.Add(tmpRowPosition - 1);
            AppHelper.GetProject().ReportModifications();
            UpdateItemManager();
        }
    }
}

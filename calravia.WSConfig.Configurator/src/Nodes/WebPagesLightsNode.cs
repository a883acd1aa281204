/*
 * Edits the project's lights as items grouped into pages, using a grid, a page selector
 * (PageManager) and a button bar (ItemManager). InitNode fetches the Lights data. BuildNode then
 * creates the three controls, loads the page names, sets the button states, wires the handlers and
 * draws the grid. Each button handler changes _data, refreshes the grid, reports the modification
 * and calls UpdateItemManager, which enables or disables buttons from the page count and the
 * selected page's item count. PageManager.SelectedPageIndex is used directly as an index into
 * _data.Pages, so both lists must keep the same order and length.
 */
using System;
using Janus.Windows.GridEX;

using static calravia.WSConfig.Configurator.Project.WSConfigProject;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.WSConfig.Configurator.Utilities;
using calravia.common.Grids;
using calravia.BTUtils.validation;
using calravia.common.Grids.GridEXes;
using calravia.common.Grids.Misc;
using Lang = calravia.WSConfig.Configurator.Resources.Languages.Lang;
using Log = calravia.WSConfig.Common.StaticManagers.LogManager;
using ExceptionManager = calravia.WSConfig.Configurator.StaticManagers.ExceptionManager;
using calravia.Common.Entities.Configurators;
using calravia.common.Exceptions;

namespace calravia.WSConfig.Configurator.Nodes
{
	internal class WebPagesLightsNode : BTTreeNode
	{
		/// <summary>
		/// Item-count limits per page. They are used only to toggle the add and remove buttons, not
		/// to reject data.
		/// </summary>
		private const int _minItemNumberOnPage = 1;
		private const int _maxItemNumberOnPage = 10;
		private const int _minPageNumber = 0;
        /// <summary>
        /// When the page count equals this value, the add-page button is disabled.
        /// </summary>
        private const int _maxPageNumber = 9;

        private const String _name = "lights";
        private const String _imageKey = "lights";

        /// <summary>
        /// Assigned in InitNode, which must run before BuildNode and every handler.
        /// </summary>
        protected LightsNode _data;

        protected BTItemManager ItemManager { get; set; }
        protected BTPageManager PageManager { get; set; }

        internal WebPagesLightsNode()
            : base(_name, Lang.treeView_lights, _imageKey, AppHelper.TreeManager.GetTreeImage(_imageKey)) { }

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
                _data = AppHelper.GetProject().Lights;
            }
            catch (Exception exc)
            {
                Log.LogException(exc, "[WebPagesLightsNode][InitNode]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToInitNode);
            }
        }

        internal override void BuildNode()
        {
            try
            {
                _view = new WebPagesLightsGridEx(_name, _imageList);
                // Only the first page's items are bound at first, which matches InitPageManager
                // selecting index 0. With no pages the grid gets no data.
                if (_data.Pages.Count > 0)
                {
                    _view.SetData(_data.Pages[0].Items);
                }

                ItemManager = new BTItemManager(BTItemManager.VisibleButtons.Add | BTItemManager.VisibleButtons.Remove | BTItemManager.VisibleButtons.AddPage | BTItemManager.VisibleButtons.RemovePage | BTItemManager.VisibleButtons.RenamePage);
                PageManager = new BTPageManager();

                ItemManager.SetToolTipTexts(
                    Lang.itemManager_light_add_toolTip,
                    String.Empty,
                    Lang.itemManager_light_remove_toolTip,
                    Lang.itemManager_light_removeAll_toolTip,
                    Lang.itemManager_addPage_toolTip,
                    Lang.itemManager_removePage_toolTip,
                    Lang.itemManager_renamePage_toolTip,
                    String.Empty);

                // The tree node's label shows the current page count. The page handlers update it
                // after each change.
                AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeView_lights, _data.Pages.Count);

                // Pages are loaded before the button states are computed, since those depend on
                // SelectedPageIndex. Handlers are wired only after that, so the selection made in
                // InitPageManager does not reach _pageManager_SelectedIndexChanged.
                InitPageManager();
                UpdateItemManager();

                AssignEventhandlers();
                _view.Draw(_nodeAtt.Label);
            }
            catch
            {
                ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToBuildNode), "[WebPagesLightsNode][BuildNode]");
            }
        }

        protected void AssignEventhandlers()
        {
            ItemManager.AddClick += new BTItemManager.EventHandler(_itemManager_AddClick);
            ItemManager.RemoveClick += new BTItemManager.EventHandler(_itemManager_RemoveClick);
            ItemManager.RemoveAllClick += new BTItemManager.EventHandler(_itemManager_RemoveAllClick);
            ItemManager.AddPageClick += new BTItemManager.EventHandler(_itemManager_AddPageClick);
            ItemManager.RemovePageClick += new BTItemManager.EventHandler(_itemManager_RemovePageClick);
            ItemManager.RenamePageClick += new BTItemManager.EventHandler(_itemManager_RenamePageClick);
            PageManager.SelectedIndexChanged += new BTPageManager.EventHandler(_pageManager_SelectedIndexChanged);
        }

        private void _itemManager_AddClick(object sender, EventArgs e)
        {
            // Needs a selected page, because the index is used as is. UpdateItemManager disables
            // Add when nothing is selected. The description number is the current item count plus
            // one, so a page with 3 items gets description_lightsFormat(4).
            if (_data is LightsOmzNode)
            {
                // Lights of a LightsOmzNode also get the project's first free address of control,
                // feedback or automation type.
                Light light = new Light(Lang.description_lightsFormat(_data.Pages[PageManager.SelectedPageIndex].Items.Count + 1)) { Address = AppHelper.GetProject().WebPages.GetFirstFreeAddress(OmzAddressTypes.Control | OmzAddressTypes.Feedback | OmzAddressTypes.Automation) };
                _data.Pages[PageManager.SelectedPageIndex].AddLight(light);
            }
            else
            {
                Light light = new Light(Lang.description_lightsFormat(_data.Pages[PageManager.SelectedPageIndex].Items.Count + 1));
                _data.Pages[PageManager.SelectedPageIndex].AddLight(light);
            }
            ((BTGridEx)_view).Refetch();
            AppHelper.GetProject().ReportModifications();
            UpdateItemManager();
        }

        private void _itemManager_RemoveClick(object sender, EventArgs e)
        {
            try
            {
                ((BTGridEx)_view).AllowDelete = InheritableBoolean.True;
                ((BTGridEx)_view).Delete();
                AppHelper.GetProject().ReportModifications();
                UpdateItemManager();
            }
            finally
            {
                ((BTGridEx)_view).AllowDelete = InheritableBoolean.False;
            }
        }

        private void _itemManager_RemoveAllClick(object sender, EventArgs e)
        {
            // Only a Yes answer removes anything.
            if (System.Windows.Forms.MessageBox.Show(Lang.mainForm_message_confirmCancel, AppAttributes.SoftwareFriendlyName, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.Yes)
            {
                try
                {
                    ((BTGridEx)_view).AllowDelete = InheritableBoolean.True;
                    // Every row position is selected so that one Delete call removes them all.
                    foreach (GridEXRow row in ((BTGridEx)_view).GetRows())
                    {
                        ((BTGridEx)_view).SelectedItems.Add(row.Position);
                    }
                    ((BTGridEx)_view).Delete();
                    AppHelper.GetProject().ReportModifications();
                    UpdateItemManager();
                }
                finally
                {
                    ((BTGridEx)_view).AllowDelete = InheritableBoolean.False;
                }
            }
        }

        private void _itemManager_AddPageClick(object sender, EventArgs e)
        {
            // The page is added to both the data and PageManager with the same default name, which
            // keeps the indices aligned. The Add handler then puts one light on the page at
            // SelectedPageIndex.
            _data.AddPage(Lang.genericText_page);
            PageManager.AddPage(Lang.genericText_page);
            _view.SetData(_data.Pages[PageManager.SelectedPageIndex].Items);
            _itemManager_AddClick(this, null);
            _view.Draw(_nodeAtt.Label);
            ((BTGridEx)_view).Refetch();
            AppHelper.GetProject().ReportModifications();
            UpdateItemManager();
            AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeView_lights, _data.Pages.Count);
        }

        private void _itemManager_RemovePageClick(object sender, EventArgs e)
        {
            // Removes the page at the selected index from the data and from PageManager. Only when
            // no pages remain is the grid cleared and redrawn here.
            _data.RemovePage(PageManager.SelectedPageIndex);
            PageManager.RemovePage();
            if (_data.Pages.Count == 0)
            {
                _view.SetData(null);
                _view.Draw(_nodeAtt.Label);
                ((BTGridEx)_view).Refetch();
            }
            AppHelper.GetProject().ReportModifications();
            UpdateItemManager();
            AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeView_lights, _data.Pages.Count);
        }

        private void _itemManager_RenamePageClick(object sender, EventArgs e)
        {
            // The dialog starts with the current page name. Cancel leaves everything unchanged,
            // and any other result renames both the data page and the PageManager entry.
            PageNameForm pageForm = new PageNameForm(PageManager.SelectedPageName, false);
            pageForm.ShowDialog();
            if (pageForm.DialogResult == System.Windows.Forms.DialogResult.Cancel)
            {
                return;
            }
            _data.Pages[PageManager.SelectedPageIndex].Description = pageForm.PageName;
            PageManager.RenameSelectedPage(pageForm.PageName);
            AppHelper.GetProject().ReportModifications();
        }

        private void _pageManager_SelectedIndexChanged(object sender, PageManagerEventArgs e)
        {
            // An index of -1 means no page is selected. The grid then keeps its previous data but
            // is still redrawn and the buttons are updated.
            if (PageManager.SelectedPageIndex != -1)
            {
                _view.SetData(_data.Pages[PageManager.SelectedPageIndex].Items);
            }
            _view.Draw(_nodeAtt.Label);
            UpdateItemManager();
        }

        internal override void DrawNode()
        {
            try
            {
                _view.Draw(_nodeAtt.Label);
                // Grid, page bar and button bar are drawn in that order, with 0, 1 and 2 as the
                // second argument.
                AppHelper.AreaManager.DrawGrid(_view, 0, 0, 1);
                AppHelper.AreaManager.DrawPageManager(PageManager, 0, 1, 1);
                AppHelper.AreaManager.DrawItemManager(ItemManager, 0, 2, 1);
            }
            catch
            {
                ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToDrawNode), "[WebPagesLightsNode][DrawNode]");
            }
        }

        protected void InitPageManager()
        {
            // Pages are added in data order, so PageManager index i refers to _data.Pages[i].
            foreach (LightsInnerWebPage page in _data.Pages)
            {
                PageManager.AddPage(page.Description);
            }
            if (_data.Pages.Count > 0)
            {
                PageManager.SelectedPageIndex = 0;
            }
        }

        protected void UpdateItemManager()
        {
            // Page buttons start enabled, and rename needs a selection. The count checks below
            // then narrow this. With 0 pages, remove-page is off; with 9 pages, add-page is off.
            ItemManager.SetAddPageButtonEnabling(true);
            ItemManager.SetRemovePageButtonEnabling(true);
            ItemManager.SetRenamePageButtonEnabling(PageManager.SelectedPageIndex != -1 && _data.Pages.Count != 0);

            if (_data.Pages.Count == 0)
            {
                ItemManager.SetAddPageButtonEnabling(true);
                ItemManager.SetRemovePageButtonEnabling(false);
            }
            else if (_data.Pages.Count == _maxPageNumber)
            {
                ItemManager.SetAddPageButtonEnabling(false);
                ItemManager.SetRemovePageButtonEnabling(true);
            }

            // With a selected page, 1 item turns off the remove buttons, 10 items turn off the add
            // buttons, and counts in between leave both on. With no selection, every item button
            // is turned off.
            if (PageManager.SelectedPageIndex != -1 && _data.Pages.Count != 0)
            {
                ItemManager.SetAddButtonEnabling(true);
                ItemManager.SetAdd2ButtonEnabling(true);
                ItemManager.SetRemoveButtonsEnabling(true);
                if (_data.Pages[PageManager.SelectedPageIndex].Items.Count == _minItemNumberOnPage)
                {
                    ItemManager.SetAddButtonEnabling(true);
                    ItemManager.SetAdd2ButtonEnabling(true);
                    ItemManager.SetMoveUpButtonEnabling(true);
                    ItemManager.SetMoveDownButtonEnabling(true);
                    ItemManager.SetRemoveButtonsEnabling(false);
                }
                else if (_data.Pages[PageManager.SelectedPageIndex].Items.Count == _maxItemNumberOnPage)
                {
                    ItemManager.SetAddButtonEnabling(false);
                    ItemManager.SetAdd2ButtonEnabling(false);
                    ItemManager.SetRemoveButtonsEnabling(true);
                }
            }
            else
            {
                ItemManager.SetAddButtonEnabling(false);
                ItemManager.SetAdd2ButtonEnabling(false);
                ItemManager.SetMoveUpButtonEnabling(false);
                ItemManager.SetMoveDownButtonEnabling(false);
                ItemManager.SetRemoveButtonsEnabling(false);
            }
        }

        internal override bool CheckValidity(ValidityCheckModes validityCheckMode, out NodeStatus nodeStatus)
        {
            try
            {
                // Validation is left entirely to the grid. A failure is logged and rethrown as
                // BTException.
                return _view.CheckValidity(validityCheckMode, out nodeStatus);
            }
            catch (Exception exc)
            {
                Log.LogException(exc, "[WebPagesNode][DoCrossChecks]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToCheckNode);
            }
        }

        internal override void DefineNodeDependencies()
        {
            //No dependencies
        }
    }
}

/*
 * Lets the user edit the project's automation data, which is split into pages of automation items,
 * through a grid, a page tab strip (PageManager) and a button bar (ItemManager). InitNode must run
 * before BuildNode, because BuildNode reads _data. BuildNode creates the grid and both managers,
 * fills the tabs, sets the button states and wires the handlers, and DrawNode then lays them out.
 * PageManager.SelectedPageIndex is the shared key into _data.Pages: tab i stands for
 * _data.Pages[i]. Each handler changes _data first, then refreshes the grid, calls
 * ReportModifications and recomputes the button states through UpdateItemManager.
 */
using System;
using calravia.common.Grids;
using calravia.common.Grids.Misc;
using calravia.common.Grids.GridEXes;
using calravia.WSConfig.Common.StaticManagers;
using static calravia.WSConfig.Configurator.Project.WSConfigProject;
using calravia.WSConfig.Configurator.StaticManagers;
using calravia.WSConfig.Configurator.Utilities;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.WSConfig.Configurator.Nodes;
using Janus.Windows.GridEX;
using calravia.common.Exceptions;
using System.Windows.Forms;
using calravia.Common.Entities.Configurators;

namespace calravia.WSConfig.Configurator.Nodes
{
    internal class WebPagesAutomationNode : BTTreeNode
    {
        #region CONSTANTS

        /// <summary>
        /// Item limits per page, read by UpdateItemManager: a page with 1 item disables Remove, and
        /// a page with 10 items disables Add.
        /// </summary>
        private const int _minItemNumberOnPage = 1;
        private const int _maxItemNumberOnPage = 10;
        /// <summary>
        /// UpdateItemManager compares _maxPageNumber with the page count, so reaching 9 pages
        /// disables Add Page.
        /// </summary>
        private const int _minPageNumber = 0;
        private const int _maxPageNumber = 9;

        /// <summary>
        /// Passed to the base node and used as the grid's name; _imageKey selects the tree image.
        /// </summary>
        private const string _name = "automation";
        private const string _imageKey = "automation";
        #endregion

        #region FIELDS

        /// <summary>
        /// The project's automation data, assigned in InitNode. Its Pages list is kept in the same
        /// order as the PageManager tabs, and the OMZ subclass uses it too.
        /// </summary>
        protected AutomationNode _data;

        // The grid's own members (Refetch, Delete, SelectedItems...) are called on the view.
        protected new BTGridEx _view;

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Created in BuildNode, so it is null until BuildNode has run; the same holds for
        /// PageManager.
        /// </summary>
        protected BTItemManager ItemManager
        {
            get;
            set;
        }

        protected BTPageManager PageManager
        {
            get;
            set;
        }
        #endregion
        #region CONSTRUCTORS

        /// <summary>
        /// The tree label comes from Lang, and the image is looked up in the tree manager by
        /// _imageKey.
        /// </summary>
        internal WebPagesAutomationNode()
            : base(_name, Lang.treeView_automation, _imageKey, AppHelper.TreeManager.GetTreeImage(_imageKey))
        {
        }
        #endregion
        #region BTTreeNODES

        /// <summary>
        /// Returns the grid, which is null before BuildNode.
        /// </summary>
        internal override IBTView View
        {
            get
            {
                return _view;
            }
        }

        internal override NodeAttributes GetNodeAttributes()
        {
            return _nodeAtt;
        }

        internal override void InitNode()
        {
            try
            {
                // Any failure is logged with its details, then rethrown as a BTException that
                // carries only the unableToInitNode code.
                _data = AppHelper.GetProject().Automation;
            }
            catch (Exception e)
            {
                LogManager.LogException(e, "[WebPagesAutomationNode][InitNode]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToInitNode);
            }
        }

        internal override void BuildNode()
        {
            try
            {
                // The grid is bound to the first page's items only when a page exists; otherwise
                // it stays unbound until a page is added or selected.
                _view = new WebPagesAutomationGridEx(_name, _imageList);
                if (_data.Pages.Count > 0)
                {
                    _view.SetData(_data.Pages[0].Items);
                }
                // MoveUp and MoveDown are not visible here; the OMZ subclass adds them.
                ItemManager = new BTItemManager(BTItemManager.VisibleButtons.Add |
                    BTItemManager.VisibleButtons.Remove | BTItemManager.VisibleButtons.RemoveAll | BTItemManager.VisibleButtons.AddPage |
                    BTItemManager.VisibleButtons.RemovePage | BTItemManager.VisibleButtons.RenamePage);

                PageManager = new BTPageManager();
                // Tooltips are matched by position, so the empty strings fill the second and
                // eighth slots.
                ItemManager.SetToolTipTexts
                (
                    Lang.itemManager_automation_add_toolTip,
                    string.Empty,
                    Lang.itemManager_automation_remove_toolTip,
                    Lang.itemManager_automation_removeAll_toolTip,
                    Lang.itemManager_addPage_toolTip,
                    Lang.itemManager_removePage_toolTip,
                    Lang.itemManager_renamePage_toolTip,
                    string.Empty
                );
                // The tree label shows the number of pages.
                AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeView_automation, _data.Pages.Count);
                // Tabs are filled and the first one selected before UpdateItemManager reads
                // SelectedPageIndex. Handlers are wired last, so no selection change raised while
                // the tabs fill reaches this node.
                InitPageManager();
                UpdateItemManager();
                AssignEventhandlers();
                _view.Draw(_nodeAtt.Label);
            }
            catch
            {
                // Only the build error code reaches ExceptionManager, and the method returns
                // without rethrowing.
                ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToBuildNode), "[WebPagesAutomationNode][BuildNode]");
            }
        }

        /// <summary>
        /// Subscribes with +=, so calling this twice would run every handler twice per click.
        /// </summary>
        protected void AssignEventhandlers()
        {
            ItemManager.AddClick += new BTItemManager.EventHandler(this._itemManager_AddClick);
            ItemManager.RemoveClick += new BTItemManager.EventHandler(this._itemManager_RemoveClick);
            ItemManager.RemoveAllClick += new BTItemManager.EventHandler(this._itemManager_RemoveAllClick);
            ItemManager.AddPageClick += new BTItemManager.EventHandler(this._itemManager_AddPageClick);
            ItemManager.RemovePageClick += new BTItemManager.EventHandler(this._itemManager_RemovePageClick);
            ItemManager.RenamePageClick += new BTItemManager.EventHandler(this._itemManager_RenamePageClick);
            PageManager.SelectedIndexChanged += new BTPageManager.EventHandler(this._pageManager_SelectedIndexChanged);
            
        }

        private void _itemManager_AddClick(object sender, EventArgs e)
        {
            //Manages different types Add (OMZ/NON OMZ)
            if (_data is AutomationOmzNode)
            {
                // The description is numbered by count + 1: on a page with 3 items, the new item's
                // description is formatted with 4.
                var tmpAutomationProfilo = new Automation(Lang.description_automationFormat(_data.Pages[PageManager.SelectedPageIndex].Items.Count + 1))
                {
		            Address = AppHelper.GetProject().WebPages.GetFirstFreeAddress(OmzAddressTypes.Automation)
		        };
                _data.Pages[PageManager.SelectedPageIndex].AddAutomation(tmpAutomationProfilo);
            }
            else
            {
                var tmpAutomationProfilo = new Automation(Lang.description_automationFormat(_data.Pages[PageManager.SelectedPageIndex].Items.Count + 1));
                _data.Pages[PageManager.SelectedPageIndex].AddAutomation(tmpAutomationProfilo);
            }
            // Refetch shows the new row, and UpdateItemManager then disables Add once the page
            // reaches 10 items.
            _view.Refetch();
            AppHelper.GetProject().ReportModifications();
            UpdateItemManager();
        }

        private void _itemManager_RemoveClick(object sender, EventArgs e)
        {
            try
            {
                // Deletion is allowed only for this call and is set back to False in finally, even
                // if Delete throws.
                _view.AllowDelete = Janus.Windows.GridEX.InheritableBoolean.True;
                // Deletes the rows currently selected in the grid.
                _view.Delete();
                AppHelper.GetProject().ReportModifications();
                UpdateItemManager();
            }
            finally
            {
                _view.AllowDelete = Janus.Windows.GridEX.InheritableBoolean.False;
            }
        }

        private void _itemManager_RemoveAllClick(object sender, EventArgs e)
        {
            // The if governs the whole try/finally, so answering No changes nothing, not even
            // AllowDelete.
            if(MessageBox.Show( Lang.mainForm_message_confirmCancel, AppAttributes.SoftwareFriendlyName,MessageBoxButtons.YesNo,MessageBoxIcon.Warning) == DialogResult.Yes)
            try
            {
                _view.AllowDelete = Janus.Windows.GridEX.InheritableBoolean.True;
                // Every row is selected by its position, so the single Delete below removes them
                // all.
                foreach (GridEXRow item in _view.GetRows())
                {
                    _view.SelectedItems.Add(item.Position);
                }
                _view.Delete();
                AppHelper.GetProject().ReportModifications();
                UpdateItemManager();
            }
            finally
            {
                _view.AllowDelete = Janus.Windows.GridEX.InheritableBoolean.False;
            }
        }



        private void _itemManager_AddPageClick(object sender, EventArgs e)
        {
            // The page is added to the data and to the tab strip under the same generic name, so
            // tab and data indexes stay aligned.
            _data.AddPage(Lang.genericText_page);
            PageManager.AddPage(Lang.genericText_page);
            // Binds the grid to whichever page PageManager reports as selected after the add.
            _view.SetData(_data.Pages[PageManager.SelectedPageIndex].Items);
            // Calling the Add handler directly gives every new page one starting item; the handler
            // does not read its null arguments.
            this._itemManager_AddClick(this, null);
            _view.Draw(_nodeAtt.Label);
            _view.Refetch();
            AppHelper.GetProject().ReportModifications();
            UpdateItemManager();
            AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeView_automation, _data.Pages.Count);
        }

        private void _itemManager_RemovePageClick(object sender, EventArgs e)
        {
            // The data page is removed while SelectedPageIndex still points at the page being
            // deleted, and only then is the tab removed.
            _data.RemovePage(PageManager.SelectedPageIndex);
            PageManager.RemovePage();
            // When the last page is gone, the grid is unbound, then redrawn and refetched empty.
            if (_data.Pages.Count == 0)
            {
                _view.SetData(null);
                _view.Draw(_nodeAtt.Label);
                _view.Refetch();
            }
            AppHelper.GetProject().ReportModifications();
            UpdateItemManager();
            AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeView_automation, _data.Pages.Count);
        }

        private void _itemManager_RenamePageClick(object sender, EventArgs e)
        {
            // The dialog opens with the current tab name; on Cancel, neither the data nor the tab
            // changes.
            PageNameForm form = new PageNameForm(PageManager.SelectedPageName, false);
            form.ShowDialog();
            if (form.DialogResult == DialogResult.Cancel)
            {
                return;
            }
            // The data page and its tab are renamed together so the two keep the same name.
            _data.Pages[PageManager.SelectedPageIndex].Description = form.PageName;
            PageManager.RenameSelectedPage(form.PageName);
            AppHelper.GetProject().ReportModifications();
        }

        private void _pageManager_SelectedIndexChanged(object sender, PageManagerEventArgs e)
        {
            // -1 means no tab is selected; the grid then keeps its previous binding but is still
            // redrawn, and the buttons are recomputed.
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
                // The second argument is 0, 1 and 2 for the grid, the page tabs and the button
                // bar, placing them at successive positions.
                AppHelper.AreaManager.DrawGrid(_view, 0, 0, 1);
                AppHelper.AreaManager.DrawPageManager(PageManager, 0, 1, 1);
                AppHelper.AreaManager.DrawItemManager(ItemManager, 0, 2, 1);
            }
            catch
            {
                ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToDrawNode), "[WebPagesAutomationNode][DrawNode]");
            }
        }

        /// <summary>
        /// Adds one tab per data page in list order, so tab i matches _data.Pages[i], and selects
        /// the first tab when any exist.
        /// </summary>
        protected void InitPageManager()
        {
            foreach (AutomationInnerWebPage pageData in _data.Pages)
            {
                PageManager.AddPage(pageData.Description);
            }
            if (_data.Pages.Count > 0)
            {
                PageManager.SelectedPageIndex = 0;
            }
        }

        /// <summary>
        /// Recomputes every button from the page count and the selected page's item count. With 0
        /// pages, only Add Page stays enabled. With 9 pages, Add Page is disabled. A selected page
        /// with 1 item keeps Add but disables Remove; with 10 items, Add is disabled. Counts in
        /// between leave all item buttons enabled, and MoveUp and MoveDown stay enabled at both
        /// limits.
        /// </summary>
        protected void UpdateItemManager()
        {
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
            if (PageManager.SelectedPageIndex != -1 && _data.Pages.Count != 0)
            {
                ItemManager.SetAddButtonEnabling(true);
                ItemManager.SetAdd2ButtonEnabling(true);
                ItemManager.SetMoveUpButtonEnabling(true);
                ItemManager.SetMoveDownButtonEnabling(true);
                ItemManager.SetRemoveButtonsEnabling(true);
                if (_data.Pages[PageManager.SelectedPageIndex].Items.Count == _minItemNumberOnPage)
                {
                    ItemManager.SetAddButtonEnabling(true);
                    ItemManager.SetAdd2ButtonEnabling(true);
                    ItemManager.SetRemoveButtonsEnabling(false);
                    return;
                }
                else if (_data.Pages[PageManager.SelectedPageIndex].Items.Count == _maxItemNumberOnPage)
                {
                    ItemManager.SetAddButtonEnabling(false);
                    ItemManager.SetAdd2ButtonEnabling(false);
                    ItemManager.SetRemoveButtonsEnabling(true);
                    return;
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

        internal override bool CheckValidity(ValidityCheckModes validityCheckMode, out BTUtils.validation.NodeStatus nodeStatus)
        {
            try
            {
                // Validation is done entirely by the grid; any exception is logged and rethrown
                // with the unableToCheckNode code.
                return _view.CheckValidity(validityCheckMode, out nodeStatus);
            }
            catch (Exception e)
            {
                LogManager.LogException(e, "[WebPagesNode][DoCrossChecks]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToCheckNode);
            }
        }


        /// <summary>
        /// This node declares no dependencies on other nodes.
        /// </summary>
        internal override void DefineNodeDependencies()
        {

        }
        #endregion
    }
}

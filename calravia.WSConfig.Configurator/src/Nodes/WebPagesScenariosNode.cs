/*
 * Tree node that edits the project's scenarios as pages, each holding a list of scenario items.
 * InitNode stores the project's scenarios object in _data, and BuildNode reads it, so InitNode has
 * to run first. BuildNode picks the grid type from _data's runtime type, binds the first page,
 * creates the item and page managers, fills the page list and wires the button events. Most
 * handlers change _data at the page manager's selected index, refresh the grid, report the change
 * to the project and call UpdateItemManager. UpdateItemManager enables or disables buttons from
 * the page count and from the selected page's item count.
 */
using System;
using System.Windows.Forms;
using Janus.Windows.GridEX;
using calravia.BTUtils;
using calravia.BTUtils.validation;
using calravia.Common.Entities.Configurators;
using calravia.common.Grids;
using calravia.common.Grids.GridEXes;
using calravia.common.Grids.Misc;
using calravia.WSConfig.Common.StaticManagers;
using calravia.WSConfig.Configurator.Project;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.WSConfig.Configurator.StaticManagers;
using calravia.WSConfig.Configurator.Utilities;

namespace calravia.WSConfig.Configurator.Nodes
{
    internal class WebPagesScenariosNode : BTTreeNode
    {
        /// <summary>
        /// UpdateItemManager applies these limits: a selected page with exactly 1 item turns
        /// removal off, one with exactly 10 turns adding off, and exactly 9 pages turns adding
        /// pages off.
        /// </summary>
        private const int _minItemNumberOnPage = 1;
        private const int _maxItemNumberOnPage = 10;
        private const int _minPageNumber = 0;
        private const int _maxPageNumber = 9;

        private const string _name = "scenarios";
        private const string _imageKey = "scenarios";

        /// <summary>
        /// Set in InitNode. When it is a ScenariosOmzNode, the node uses the Omz grid and numbers
        /// new scenarios from free Thermostat addresses.
        /// </summary>
        protected WSConfigProject.ScenariosNode _data;

        internal WebPagesScenariosNode()
            : base(_name, Lang.treeView_scenarios, _imageKey, AppHelper.TreeManager.GetTreeImage(_imageKey))
        {
        }

        internal override IBTView View
        {
            get { return _view; }
        }

        /// <summary>
        /// Both are created in BuildNode and are null until then; DrawNode, UpdateItemManager and
        /// the event handlers all use them.
        /// </summary>
        protected BTItemManager ItemManager { get; set; }
        protected BTPageManager PageManager { get; set; }

        /// <summary>
        /// Returns the node's attributes.
        /// </summary>
        /// <returns></returns>
        internal override NodeAttributes GetNodeAttributes()
        {
            return _nodeAtt;
        }

        /// <summary>
        /// Initializes the node.
        /// </summary>
        internal override void InitNode()
        {
            try
            {
                // Only a reference is kept. A failure here is logged and rethrown as a BTException
                // with unableToInitNode, whereas BuildNode reports its errors and swallows them.
                _data = AppHelper.GetProject().Scenarios;
            }
            catch (Exception e)
            {
                LogManager.LogException(e, "[WebPagesScenariosNode][InitNode]");
                throw new calravia.common.Exceptions.BTException((int)StaticManagers.ErrorCodes.unableToInitNode);
            }
        }

        /// <summary>
        /// Builds the node.
        /// </summary>
        internal override void BuildNode()
        {
            // Steps run in this order: the grid is created and bound to page 0 if a page exists,
            // the managers are created, the tree label gets the page count, the page list is
            // filled and index 0 is selected, and the buttons are updated. Events are attached
            // last, so setting index 0 in InitPageManager reaches no handler of this node. Any
            // failure is reported through ExceptionManager and not rethrown.
            try
            {
                // gridView
                _view = _data is WSConfigProject.ScenariosOmzNode ? new WebPagesScenariosOmzGridEx(_name, _imageList) : new WebPagesScenariosGridEx(_name, _imageList);

                // set data (if existing)
                if (_data.Pages.Count > 0) _view.SetData(_data.Pages[0].Items);

                // item manager
                ItemManager = new BTItemManager(BTItemManager.VisibleButtons.All);

                // page manager
                PageManager = new BTPageManager();

                // tooltips
                ItemManager.SetToolTipTexts(
                    Lang.itemManager_scenario_add_toolTip,
                    Lang.itemManager_scenario_add2_toolTip,
                    Lang.itemManager_scenario_remove_toolTip,
                    Lang.itemManager_scenario_removeAll_toolTip,
                    Lang.itemManager_addPage_toolTip,
                    Lang.itemManager_removePage_toolTip,
                    Lang.itemManager_renamePage_toolTip,
                    String.Empty
                );

                // update number of elements in the nodeview
                AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeView_scenarios, _data.Pages.Count);

                // page manager initialization
                InitPageManager();

                // update item manager
                UpdateItemManager();

                // event handlers assignment (must be here, otherwhise it's messy to program correctly the selected index change events)
                AssignEventhandlers();

                // draw grid
                _view.Draw(_nodeAtt.Label);
            }
            catch
            {
                ExceptionManager.Manage(new calravia.common.Exceptions.BTException((int)StaticManagers.ErrorCodes.unableToBuildNode),
                                        "[WebPagesScenariosNode][BuildNode]");
            }
        }

        /// <summary>
        /// Called once from BuildNode; a second call would attach each handler again, and each
        /// click would then run twice.
        /// </summary>
        protected void AssignEventhandlers()
        {
            ItemManager.AddClick += _itemManager_AddClick;
            ItemManager.Add2Click += _itemManager_Add2Click;
            ItemManager.RemoveClick += _itemManager_RemoveClick;
            ItemManager.RemoveAllClick += _itemManager_RemoveAllClick;
            ItemManager.AddPageClick += _itemManager_AddPageClick;
            ItemManager.RemovePageClick += _itemManager_RemovePageClick;
            ItemManager.RenamePageClick += _itemManager_RenamePageClick;
            PageManager.SelectedIndexChanged += _pageManager_SelectedIndexChanged;
        }

        /// <summary>
        /// Adds one scenario to the selected page, with a description number equal to the page's
        /// item count plus one. For example, a page holding 3 items gets a scenario described with
        /// 4.
        /// </summary>
        private void _itemManager_AddClick(object sender, EventArgs e)
        {
            // scenarios by ppt template
            if (_data is WSConfigProject.ScenariosOmzNode)
            {
                // Under a ScenariosOmzNode the number is the first free Thermostat address from the
                // project's web pages.
                var s = new PPTScenario(Lang.description_scenariosFormat(_data.Pages[PageManager.SelectedPageIndex].Items.Count + 1))
                            {
                                Number = AppHelper.GetProject().WebPages.GetFirstFreeAddress(OmzAddressTypes.Thermostat)
                            };
                // Under a ScenariosOmzNode the new item is a PPTScenario, otherwise a
                // StandardScenario; both go to the page at the selected index.
                _data.Pages[PageManager.SelectedPageIndex].AddScenario(s);
            }
                // standard scenarios
            else
            {
                var s = new StandardScenario(Lang.description_scenariosFormat(_data.Pages[PageManager.SelectedPageIndex].Items.Count + 1));
                _data.Pages[PageManager.SelectedPageIndex].AddScenario(s);
            }

            (_view as BTGridEx).Refetch();
            // After Refetch shows the new item, the project is marked as modified and the buttons
            // are recomputed, so adding a tenth item turns add and add2 off.
            AppHelper.GetProject().ReportModifications();
            UpdateItemManager();
        }

        /// <summary>
        /// Always adds a PPT scenario, numbered as the "+" button numbers one under a
        /// ScenariosOmzNode, else with the lowest free number of the grid's dialog.
        /// </summary>
        private void _itemManager_Add2Click(object sender, EventArgs e)
        {
            var s = new PPTScenario(Lang.description_scenariosFormat(_data.Pages[PageManager.SelectedPageIndex].Items.Count + 1))
                        {
                            Number = _data is WSConfigProject.ScenariosOmzNode
                                         ? AppHelper.GetProject().WebPages.GetFirstFreeAddress(OmzAddressTypes.Thermostat)
                                         : _data.GetFreeNumber()
                        };
            _data.Pages[PageManager.SelectedPageIndex].AddScenario(s);
            (_view as BTGridEx).Refetch();
            AppHelper.GetProject().ReportModifications();
            UpdateItemManager();
        }

        /// <summary>
        /// Deletes the rows currently selected in the grid. AllowDelete is turned on only for this
        /// call, and the finally block turns it off again even if Delete throws, so outside these
        /// handlers the grid keeps deletion off.
        /// </summary>
        private void _itemManager_RemoveClick(object sender, EventArgs e)
        {
            try
            {
                (_view as BTGridEx).AllowDelete = InheritableBoolean.True;
                (_view as BTGridEx).Delete();
                AppHelper.GetProject().ReportModifications();
                UpdateItemManager();
            }
            finally
            {
                (_view as BTGridEx).AllowDelete = InheritableBoolean.False;
            }
        }

        private void _itemManager_RemoveAllClick(object sender, EventArgs e)
        {
            // Nothing happens unless the user answers Yes. Every row is added to the selection by
            // its position, and a single Delete then removes them all, with the same temporary
            // AllowDelete as a single removal.
            if (MessageBox.Show(Lang.mainForm_message_confirmCancel, AppAttributes.SoftwareFriendlyName,
                                MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
            {
                try
                {
                    (_view as BTGridEx).AllowDelete = InheritableBoolean.True;

                    //select all rows
                    foreach (GridEXRow row in (_view as BTGridEx).GetRows())
                    {
                        (_view as BTGridEx).SelectedItems.Add(row.Position);
                    }

                    (_view as BTGridEx).Delete();

                    AppHelper.GetProject().ReportModifications();
                    UpdateItemManager();
                }
                finally
                {
                    (_view as BTGridEx).AllowDelete = InheritableBoolean.False;
                }
            }
        }

        private void _itemManager_AddPageClick(object sender, EventArgs e)
        {
            // The page is added to both _data and the page manager under the generic page name.
            // The grid is then bound to the page at the selected index, and the add handler puts
            // one scenario on it, so a new page starts with _minItemNumberOnPage items.
            _data.AddPage(Lang.genericText_page);
            PageManager.AddPage(Lang.genericText_page);
            _view.SetData(_data.Pages[PageManager.SelectedPageIndex].Items);
            _itemManager_AddClick(this, null);
            _view.Draw(_nodeAtt.Label);
            (_view as BTGridEx).Refetch();
            AppHelper.GetProject().ReportModifications();
            UpdateItemManager();
            // The tree label shows the page count, so it is refreshed after each page addition or
            // removal.
            AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeView_scenarios, _data.Pages.Count);
        }

        private void _itemManager_RemovePageClick(object sender, EventArgs e)
        {
            // _data is changed first, while the selected index still points at the page being
            // removed.
            _data.RemovePage(PageManager.SelectedPageIndex);
            PageManager.RemovePage();

            // if no page, no page selected
            if (_data.Pages.Count == 0)
            {
                // With no page left, the grid is unbound and redrawn empty; otherwise the grid is
                // not rebound here.
                _view.SetData(null);
                _view.Draw(_nodeAtt.Label);
                (_view as BTGridEx).Refetch();
            }

            AppHelper.GetProject().ReportModifications();
            UpdateItemManager();
            AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeView_scenarios, _data.Pages.Count);
        }

        private void _itemManager_RenamePageClick(object sender, EventArgs e)
        {
            // The form opens with the selected page's current name. On Cancel nothing changes;
            // otherwise the new name goes to both _data and the page manager.
            var f = new PageNameForm(PageManager.SelectedPageName, false);
            f.ShowDialog();
            if (f.DialogResult == DialogResult.Cancel) return;

            _data.Pages[PageManager.SelectedPageIndex].Description = f.PageName;
            PageManager.RenameSelectedPage(f.PageName);
            AppHelper.GetProject().ReportModifications();
        }

        private void _pageManager_SelectedIndexChanged(object sender, PageManagerEventArgs e)
        {
            // An index of -1 means no page is selected. In that case the grid keeps its previous
            // binding but is still redrawn and the buttons are updated.
            if (PageManager.SelectedPageIndex != -1)
            {
                _view.SetData(_data.Pages[PageManager.SelectedPageIndex].Items);
            }
            _view.Draw(_nodeAtt.Label);
            UpdateItemManager();
        }

        /// <summary>
        /// Draws the node.
        /// </summary>
        internal override void DrawNode()
        {
            try
            {
                _view.Draw(_nodeAtt.Label);

                // Grid, page manager and item manager are placed through the area manager in that
                // order, with second arguments 0, 1 and 2.
                AppHelper.AreaManager.DrawGrid(_view, 0, 0, 1);
                AppHelper.AreaManager.DrawPageManager(PageManager, 0, 1, 1);
                AppHelper.AreaManager.DrawItemManager(ItemManager, 0, 2, 1);
            }
            catch
            {
                // As in BuildNode, a drawing failure is reported and not rethrown.
                ExceptionManager.Manage(new calravia.common.Exceptions.BTException((int)StaticManagers.ErrorCodes.unableToDrawNode),
                                        "[WebPagesScenariosNode][DrawNode]");
            }
        }

        /// <summary>
        /// Adds one entry per data page in the same order, so page manager indexes match indexes
        /// into _data.Pages; index 0 is selected only when at least one page exists.
        /// </summary>
        protected void InitPageManager()
        {
            // add pages
            foreach (var page in _data.Pages)
            {
                PageManager.AddPage(page.Description);
            }
            if (_data.Pages.Count > 0) PageManager.SelectedPageIndex = 0;
        }

        /// <summary>
        /// Recomputes each button state from the page count and the selected page's item count.
        /// With 0 pages only add page is on and all item buttons are off. For example, 3 pages with
        /// a selected page of 10 items gives add page, remove page, rename, remove and move on,
        /// with add and add2 off.
        /// </summary>
        protected void UpdateItemManager()
        {
            // page buttons

            // after the addition of a new page, "add" and "remove" ("page") buttons should be enabled
            ItemManager.SetAddPageButtonEnabling(true);
            ItemManager.SetRemovePageButtonEnabling(true);

            // if no page is selected, disable page buttons
            ItemManager.SetRenamePageButtonEnabling(PageManager.SelectedPageIndex != -1 &&
                                                    _data.Pages.Count != 0);

            // With no pages, a page can be added but none removed.
            if (_data.Pages.Count == 0)
            {
                ItemManager.SetAddPageButtonEnabling(true);
                ItemManager.SetRemovePageButtonEnabling(false);
            }

            else if (_data.Pages.Count == _maxPageNumber)
            {
                // Reached only at exactly 9 pages, which is _maxPageNumber.
                ItemManager.SetAddPageButtonEnabling(false);
                ItemManager.SetRemovePageButtonEnabling(true);
                ItemManager.SetRemovePageButtonEnabling(true);
            }

            // item buttons

            if (PageManager.SelectedPageIndex != -1 && _data.Pages.Count != 0)
            {
                ItemManager.SetAddButtonEnabling(true);
                ItemManager.SetAdd2ButtonEnabling(true);
                ItemManager.SetMoveUpButtonEnabling(true);
                ItemManager.SetMoveDownButtonEnabling(true);
                ItemManager.SetRemoveButtonsEnabling(true);

                // The checks are exact equalities, so counts from 2 to 9 keep every item button
                // on, and only counts of exactly 1 or 10 change them.
                if (_data.Pages[PageManager.SelectedPageIndex].Items.Count == _minItemNumberOnPage)
                {
                    ItemManager.SetAddButtonEnabling(true);
                    ItemManager.SetAdd2ButtonEnabling(true);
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
                // Validation is left entirely to the grid; any exception is logged and replaced by
                // a BTException with unableToCheckNode.
                return _view.CheckValidity(validityCheckMode, out nodeStatus);
            }
            catch (Exception e)
            {
                LogManager.LogException(e, "[WebPagesScenariosNode][DoCrossChecks]");
                throw new calravia.common.Exceptions.BTException((int)StaticManagers.ErrorCodes.unableToCheckNode);
            }
        }

        internal override void DefineNodeDependencies()
        {
            // empty
        }
    }
}

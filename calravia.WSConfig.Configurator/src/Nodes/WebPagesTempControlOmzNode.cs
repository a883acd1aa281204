/*
 * Backs a tree node that edits the project's temp-control entries, which are grouped into pages.
 * InitNode takes the page data from the project. BuildNode builds a grid for the selected page's
 * items, a tab strip for the pages and a button strip, then wires the button and tab events.
 * DrawNode hands the three controls to the area manager. Each handler changes _data, refreshes the
 * grid, reports the change to the project and calls UpdateItemManager, which enables the buttons
 * according to the page and item limits. The calls must run in the order InitNode, BuildNode,
 * DrawNode, because each one uses state set by the one before.
 */
using System;
using System.Linq;

using System.Data;
using System.Windows.Forms;


using Janus.Windows.GridEX;
using System.Drawing.Drawing2D;
using BTRes = calravia.WSConfig.Configurator.Resources.Languages;
using Entities = calravia.Common.Entities.Configurators;
using calravia.WSConfig.Configurator.Project;
using calravia.WSConfig.Configurator.Utilities;
using calravia.WSConfig.Configurator.StaticManagers;
using calravia.WSConfig.Common.StaticManagers;
using BTUtils = calravia.BTUtils;
using common = calravia.common;
using calravia.common.Exceptions;
using calravia.common.Grids.Misc;
using calravia.common.Grids;
using calravia.common.Grids.GridEXes;
using calravia.BTUtils.validation;

namespace calravia.WSConfig.Configurator.Nodes
{
	internal class WebPagesTempControlOmzNode : WebPagesTempControlNode
	{
		#region Fields
		/// <summary>
		/// UpdateItemManager uses these two limits. A page holding exactly 1 item disables removal,
		/// and a page holding exactly 10 items disables adding.
		/// </summary>
		private const int _minItemNumberOnPage = 1;
		private const int _maxItemNumberOnPage = 10;
		private const int _minPageNumber = 0;
		/// <summary>
		/// When the page count equals 9, UpdateItemManager disables the add-page button.
		/// </summary>
		private const int _maxPageNumber = 9;
		/// <summary>
		/// This name is passed to the grid's constructor in BuildNode.
		/// </summary>
		private const string _name = "tempControlMain";
		#endregion

		#region Attributes

		/// <summary>
		/// Holds the pages this node edits, and is null until InitNode runs. The as cast also
		/// leaves it null when the project's TempControl is of another type.
		/// </summary>
		protected Project.WSConfigProject.TempControlOmzNode _data;
		protected BTItemManager ItemManager { get; set; }
		/// <summary>
		/// Its SelectedPageIndex is used to index _data.Pages. The handlers treat -1 as meaning no
		/// page is selected.
		/// </summary>
		protected BTPageManager PageManager { get; set; }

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
		#region InitNode
		/// <summary>
		/// Any failure is logged with its original exception, then rethrown as a BTException that
		/// carries only the unableToInitNode code.
		/// </summary>
		internal override void InitNode()
		{
			try
			{
				_data = AppHelper.GetProject().TempControl as Project.WSConfigProject.TempControlOmzNode;
			}
			catch (Exception ex)
			{
				LogManager.LogException(ex, "[WebPagesTempControlOmzNode][InitNode]");
                throw new BTException((int)ErrorCodes.unableToInitNode); 
			}
		}
		#endregion

		#region BuildNode
		/// <summary>
		/// The grid shows the first page's items only if at least one page exists.
		/// UpdateItemManager runs after InitPageManager because it reads the selected page index.
		/// Handlers are attached after that, so the initial selection made by InitPageManager does
		/// not reach _pageManager_SelectedIndexChanged.
		/// </summary>
		internal override void BuildNode()
		{
			try
			{
				_view = new WebPagesTempControlOmzGridEx(_name, _imageList);
                if (_data.Pages.Count > 0)
                {
                    _view.SetData(_data.Pages[0].Items);
                }
				ItemManager = new BTItemManager(
								BTItemManager.VisibleButtons.Add
								| BTItemManager.VisibleButtons.Remove
								| BTItemManager.VisibleButtons.AddPage
								| BTItemManager.VisibleButtons.RemovePage
								| BTItemManager.VisibleButtons.RenamePage
								| BTItemManager.VisibleButtons.MoveUp
								| BTItemManager.VisibleButtons.MoveDown);

                PageManager = new BTPageManager();

                // The two string.Empty arguments fill tooltip slots that get no text for this
                // node.
                ItemManager.SetToolTipTexts(
                    BTRes.Lang.itemManager_tempControl_add_toolTip,
                    string.Empty,
                    BTRes.Lang.itemManager_tempControl_remove_toolTip,
                    BTRes.Lang.itemManager_tempControl_removeAll_toolTip,
                    BTRes.Lang.itemManager_addPage_toolTip,
                    BTRes.Lang.itemManager_removePage_toolTip,
                    BTRes.Lang.itemManager_renamePage_toolTip,
                    string.Empty,
                    BTRes.Lang.itemManager_moveUp_toolTip,
                    BTRes.Lang.itemManager_moveDown_toolTip);

                // The tree label shows the page count, and every handler that adds or removes a
                // page refreshes it.
                AppHelper.TreeManager.SetTreeNodeElementNumber(this,
                    BTRes.Lang.treeView_tempControl,
					_data.Pages.Count);

				InitPageManager();
				UpdateItemManager();

				AssignEventhandlers();

                _view.Draw(_nodeAtt.Label);
                // Allowing tab reordering is what raises PageMoved, which PageManager_PageMoved
                // handles.
                PageManager.CanReorderTabs = true;

			}
			catch
			{
                // Any exception is replaced by an unableToBuildNode BTException and handed to
                // ExceptionManager.Manage. The original exception is not passed on.
                ExceptionManager.Manage(new BTException((int)ErrorCodes.unableToBuildNode),
							"[WebPagesTempControlOmzNode][BuildNode]"); 
			}
		}

        /// <summary>
        /// Each call adds another subscription, so calling it twice would make every handler run
        /// twice.
        /// </summary>
        protected void AssignEventhandlers()
        {
            ItemManager.AddClick += new BTItemManager.EventHandler(_itemManager_AddClick);
            ItemManager.RemoveClick += new BTItemManager.EventHandler(_itemManager_RemoveClick);
            ItemManager.RemoveAllClick += new BTItemManager.EventHandler(_itemManager_RemoveAllClick);

            ItemManager.AddPageClick += new BTItemManager.EventHandler(_itemManager_AddPageClick);
            ItemManager.RemovePageClick += new BTItemManager.EventHandler(_itemManager_RemovePageClick);
            ItemManager.RenamePageClick += new BTItemManager.EventHandler(_itemManager_RenamePageClick);

            PageManager.SelectedIndexChanged += new BTPageManager.EventHandler(_pageManager_SelectedIndexChanged);

            ItemManager.MoveUpClick += new BTItemManager.EventHandler(ItemManager_MoveUpClick);
            ItemManager.MoveDownClick += new BTItemManager.EventHandler(ItemManager_MoveDownClick);

            PageManager.PageMoved += new BTPageManager.PageMovedEventHandler(PageManager_PageMoved);
        }

        /// <summary>
        /// Applies a tab drag to _data, then shows and redraws the items of the page now at
        /// e.NewIndex.
        /// </summary>
        private void PageManager_PageMoved(object sender, DevComponents.DotNetBar.TabStripTabMovedEventArgs e)
        {
            _data.MovePage(e.NewIndex, e.OldIndex);

            _view.SetData(_data.Pages[e.NewIndex].Items);

            _view.Draw(_nodeAtt.Label);
            AppHelper.GetProject().ReportModifications();

        }

		/// <summary>
		/// The description number is the page's item count plus one; for example, a page with 2
		/// items passes 3 to the formatter. The address is the first free temp-control address
		/// across the project's web pages.
		/// </summary>
		void _itemManager_AddClick(object sender, EventArgs e)
		{
			Entities.TempControl tempControl = new Entities.TempControl(
				BTRes.Lang.description_tempControlFormat(
				_data.Pages[PageManager.SelectedPageIndex].Items.Count + 1))
				{
					Address = AppHelper.GetProject().WebPages.GetFirstFreeAddress(Entities.OmzAddressTypes.TempControl),
				};

			_data.Pages[PageManager.SelectedPageIndex].AddTempControl(tempControl);
			((BTGridEx)_view).Refetch();
			AppHelper.GetProject().ReportModifications();
			UpdateItemManager();

		}

		/// <summary>
		/// The grid deletes its selected rows. AllowDelete is raised only for this call and is
		/// reset to False in finally, even when Delete throws.
		/// </summary>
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

		/// <summary>
		/// Runs only after the user answers Yes. Every row is selected by its position so that a
		/// single Delete removes them all, and AllowDelete is reset the same way as in
		/// _itemManager_RemoveClick.
		/// </summary>
		private void _itemManager_RemoveAllClick(object sender, EventArgs e)
		{
			if (MessageBox.Show(	BTRes.Lang.mainForm_message_confirmCancel,
									AppAttributes.SoftwareFriendlyName,
									MessageBoxButtons.YesNo,
									MessageBoxIcon.Warning) == DialogResult.Yes)
			{

				try
				{
					((BTGridEx)_view).AllowDelete = InheritableBoolean.True;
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

		/// <summary>
		/// The page is added to _data and to the tab strip under the same generic name. The grid is
		/// then bound to whichever page PageManager reports as selected. Calling
		/// _itemManager_AddClick gives the new page one item at once.
		/// </summary>
		private void _itemManager_AddPageClick(object sender, EventArgs e)
		{
			_data.AddPage(BTRes.Lang.genericText_page);
			PageManager.AddPage(BTRes.Lang.genericText_page);
			_view.SetData(_data.Pages[PageManager.SelectedPageIndex].Items);

            _itemManager_AddClick(this,null);
			_view.Draw(_nodeAtt.Label);
			((BTGridEx)_view).Refetch();
            AppHelper.GetProject().ReportModifications();			
			UpdateItemManager();

			AppHelper.TreeManager.SetTreeNodeElementNumber(this,
				BTRes.Lang.treeView_tempControl,
				_data.Pages.Count);

		}

		/// <summary>
		/// The selected page is removed from _data and from the tab strip. The grid is cleared here
		/// only when no pages remain.
		/// </summary>
		private void _itemManager_RemovePageClick(object sender, EventArgs e)
		{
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

			AppHelper.TreeManager.SetTreeNodeElementNumber(this,
				BTRes.Lang.treeView_tempControl,
				_data.Pages.Count);

		}

		/// <summary>
		/// Cancelling the dialog leaves both the data and the tab unchanged. Any other result
		/// writes the new name to both.
		/// </summary>
		private void _itemManager_RenamePageClick(object sender, EventArgs e)
		{
			PageNameForm pnf = new PageNameForm(PageManager.SelectedPageName, false);
			pnf.ShowDialog();

			if (pnf.DialogResult == DialogResult.Cancel)
			{
				return;
			}

			_data.Pages[PageManager.SelectedPageIndex].Description = pnf.PageName;
			PageManager.RenameSelectedPage(pnf.PageName);
			AppHelper.GetProject().ReportModifications();
		}

		/// <summary>
		/// When the index is -1, the grid keeps its previous data, but it is still redrawn and the
		/// buttons are re-evaluated.
		/// </summary>
		private void _pageManager_SelectedIndexChanged(object sender, PageManagerEventArgs e)
		{
			if (PageManager.SelectedPageIndex != -1)
			{
				_view.SetData(_data.Pages[PageManager.SelectedPageIndex].Items);
			}
			_view.Draw(_nodeAtt.Label);
			UpdateItemManager();
		}

		/// <summary>
		/// Acts only on the first selected row. If the page reports that the move failed, nothing
		/// is refreshed. After Refetch the moved row is selected again one position lower; for
		/// example, a row at position 2 becomes selected at position 3.
		/// </summary>
		private void ItemManager_MoveDownClick(object sender, EventArgs e)
        {
            if (((BTGridEx)_view).SelectedItems.Count == 0)
            {
                return;
            }

            var tempControl = (Entities.TempControl)((BTGridEx)_view).SelectedItems[0].GetRow().DataRow;
            int position = ((BTGridEx)_view).SelectedItems[0].Position;
            var moveResult = _data.Pages[PageManager.SelectedPageIndex].MoveDownTempControl(tempControl);

            if (!moveResult)
            {
                return;
            }

            ((BTGridEx)_view).Refetch();
            ((BTGridEx)_view).SelectedItems.Clear();
            ((BTGridEx)_view).SelectedItems.Add(position + 1);

            AppHelper.GetProject().ReportModifications();
            UpdateItemManager();
       }

        /// <summary>
        /// Mirrors ItemManager_MoveDownClick: after a successful move, position - 1 is selected, so
        /// a row at position 2 ends up selected at position 1.
        /// </summary>
        void ItemManager_MoveUpClick(object sender, EventArgs e)
        {
            if (((BTGridEx)_view).SelectedItems.Count == 0)
            {
                return;
            }

            var tempControl = (Entities.TempControl)((BTGridEx)_view).SelectedItems[0].GetRow().DataRow;
            int position = ((BTGridEx)_view).SelectedItems[0].Position;
            var moveResult = _data.Pages[PageManager.SelectedPageIndex].MoveUpTempControl(tempControl);

            if (!moveResult)
            {
                return;
            }

            ((BTGridEx)_view).Refetch();
            ((BTGridEx)_view).SelectedItems.Clear();
            ((BTGridEx)_view).SelectedItems.Add(position - 1);

            AppHelper.GetProject().ReportModifications();
            UpdateItemManager();
        }

        #endregion

        #region DrawNode
        /// <summary>
        /// Passes the grid, the page tabs and the item buttons to the area manager with second
        /// arguments 0, 1 and 2. Any failure is reported as unableToDrawNode.
        /// </summary>
        internal override void DrawNode()
		{
			try
			{
                _view.Draw(_nodeAtt.Label);

                AppHelper.AreaManager.DrawGrid(_view, 0, 0, 1);
                AppHelper.AreaManager.DrawPageManager(PageManager, 0, 1, 1);
				
                AppHelper.AreaManager.DrawItemManager(ItemManager, 0, 2, 1);
			}
			catch
			{


                ExceptionManager.Manage(new BTException((int)ErrorCodes.unableToDrawNode),
							"[WebPagesTempControlOmzNode][DrawNode]"); 
			}

		}
		#endregion


        /// <summary>
        /// Creates one tab per page, in the order of _data.Pages, and selects the first tab when
        /// any exist. With no pages, no selection is set.
        /// </summary>
        protected void InitPageManager()
        {

            foreach (Entities.TempControlInnerWebPage page in _data.Pages)
            {
                PageManager.AddPage(page.Description);
            }
            if (_data.Pages.Count > 0)
            {
                PageManager.SelectedPageIndex = 0;
            }
        }

	

		
		/// <summary>
		/// Page buttons start enabled. With 0 pages, remove-page is disabled, and with 9 pages,
		/// add-page is disabled. With a page selected, all item buttons start enabled; exactly 1
		/// item then disables removal, and exactly 10 items disables both add buttons. With no page
		/// selected, all item buttons are disabled. The move buttons do not depend on the row's
		/// position.
		/// </summary>
		protected void UpdateItemManager()
		{
			ItemManager.SetAddPageButtonEnabling(true);
			ItemManager.SetRemovePageButtonEnabling(true);
			ItemManager.SetRenamePageButtonEnabling(
				(PageManager.SelectedPageIndex != -1 &&
				_data.Pages.Count != 0) ? true : false);

			if (_data.Pages.Count == 0)
			{
				ItemManager.SetAddPageButtonEnabling(true);
				ItemManager.SetRemovePageButtonEnabling(false);
			}

			if (_data.Pages.Count == _maxPageNumber)
			{
				ItemManager.SetAddPageButtonEnabling(false);
				ItemManager.SetRemovePageButtonEnabling(true);
			}
				

			if (PageManager.SelectedPageIndex != -1 &&
				_data.Pages.Count != 0)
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
				if (_data.Pages[PageManager.SelectedPageIndex].Items.Count == _maxItemNumberOnPage)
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


		/// <summary>
		/// Validation is delegated to the view. Any failure is logged and rethrown as
		/// unableToCheckNode.
		/// </summary>
		internal override bool CheckValidity(ValidityCheckModes validityCheckMode, out NodeStatus nodeStatus)
		{
			try
			{
				return _view.CheckValidity(validityCheckMode, out nodeStatus);
			}
			catch (Exception ex)
			{
                LogManager.LogException(ex, "[WebPagesNode][DoCrossChecks]");
                throw new BTException((int)ErrorCodes.unableToCheckNode); 
			}
		}

		/// <summary>
		/// The empty body declares no dependencies for this node.
		/// </summary>
		internal override void DefineNodeDependencies()
		{
			
		}


        #endregion
	}
}

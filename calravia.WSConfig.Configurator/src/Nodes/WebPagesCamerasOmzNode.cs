using System;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using Janus.Windows.GridEX;
using calravia.BTUtils.validation;
using calravia.Common.Entities.Configurators;
using calravia.common.Exceptions;
using calravia.common.Grids;
using calravia.common.Grids.GridEXes;
using calravia.common.Grids.Misc;
using calravia.WSConfig.Common.StaticManagers;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.WSConfig.Configurator.StaticManagers;
using calravia.WSConfig.Configurator.Utilities;

namespace calravia.WSConfig.Configurator.Nodes
{
    // <summary>
    // Classe per la gestione del nodo WebPages-->CamereOMZ
    // </summary>
    internal class WebPagesCamerasOmzNode : BTTreeNode
    {
        #region Init
        /// <summary>
        /// The camera limits are enforced only by button enabling in UpdateItemManager.
        /// </summary>
        private const int _minItemNumberOnPage=1;
        private const int _maxItemNumberOnPage=8;
        private const int _minPageNumber=0;
        /// <summary>
        /// The page limit is enforced only by disabling the add-page button in UpdateItemManager.
        /// </summary>
        private const int _maxPageNumber=9;
        
        private const string _name = "cameras";
        private const string _imageKey = "cameras";

        /// <summary>
        /// model of nodes
        /// </summary>
        protected Project.WSConfigProject.CamerasOmzNode _data;
        
        /// <summary>
        /// Inizializza nuova istanza della classe <see cref="WebPagesCamerasOmzNode"/> class.
        /// </summary>
        internal WebPagesCamerasOmzNode()
            : base(
                _name,
                Lang.treeView_cameras,
                _imageKey,
                AppHelper.TreeManager.GetTreeImage(_imageKey))
        {
            //nothing to do here
        }
        #endregion

        #region Properties

        //grid
        //griglia
        internal override IBTView View
        {
            // _view is assigned in BuildNode, so it is null before that runs.
            get { return _view; }
        }

        /// <summary>
        /// Item Manager. Used to manage item in page.
        /// </summary>
        private BTItemManager ItemManager
        {
            get;
            set;
        }

        /// <summary>
        /// Page Manager. Used to manage pages.
        /// </summary>
        private BTPageManager PageManager
        {
            get;
            set;
        }

        #endregion

        #region Load, Build & Draw
        /// <summary>
        /// Gets the node attributes.
        /// </summary>
        /// <returns></returns>
        internal override NodeAttributes GetNodeAttributes()
        {
            return _nodeAtt;
        }

        /// <summary>
        /// Init node
        /// </summary>
        internal override void InitNode()
        {
            try
            {
                _data = AppHelper.GetProject().CamerasOmz;
            }
            catch (Exception ex)
            {
                // The exception is logged here because the BTException thrown next carries only
                // the error code.
                LogManager.LogException(ex,"[WebPagesCamerasOmzNode][InitNode]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToInitNode);
            }
        }

        /// <summary>
        /// Costruisce la griglia, il PageManager e l'ItemManager del nodo
        /// </summary>
        internal override void BuildNode()
        {
            try
            {
                //griglia
                _view = new WebPagesCamerasOmzGridEx(_name, _imageList);
                // With no pages, the grid is built unbound. Page 0 matches the tab InitPageManager
                // selects first.
                if (_data.Pages.Count > 0)
                {
                    _view.SetData(_data.Pages[0].Items);
                }
                ItemManager = new BTItemManager(BTItemManager.VisibleButtons.DefaultButtons);
                PageManager = new BTPageManager();

                ItemManager.SetToolTipTexts
                (
                    Lang.itemManager_camera_add_toolTip, string.Empty, Lang.itemManager_camera_remove_toolTip,
                    Lang.itemManager_camera_removeAll_toolTip, Lang.itemManager_addPage_toolTip,
                    Lang.itemManager_removePage_toolTip, Lang.itemManager_renamePage_toolTip, string.Empty,
                    Lang.itemManager_moveUp_toolTip, Lang.itemManager_moveDown_toolTip
                );

                // The tree label shows the page count, so it is refreshed after every page add or
                // remove.
                AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeView_cameras, _data.Pages.Count);

                InitPageManager();
                UpdateItemManager();
                // These subscriptions happen once, in BuildNode. Running BuildNode again would
                // subscribe every handler a second time.
                AssignEventhandlers();
                ItemManager.MoveUpClick += ItemManager_MoveUpClick;
                ItemManager.MoveDownClick += ItemManager_MoveDownClick;

                PageManager.PageMoved += PageManager_PageMoved;
                // Lets the user drag tabs; each drop raises PageMoved.
                PageManager.CanReorderTabs = true;

                _view.Draw(_nodeAtt.Label);
            }
            catch
            {
                ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToBuildNode),
                                        "[WebPagesCamerasOmzNode][BuildNode]");
            }
        }

        /// <summary>
        /// Associa gli eventhandlers
        /// </summary>
        protected void AssignEventhandlers()
        {
            ItemManager.AddClick += _itemManager_AddClick;
            ItemManager.RemoveClick += _itemManager_RemoveClick;
            ItemManager.RemoveAllClick += _itemManager_RemoveAllClick;
            ItemManager.AddPageClick += _itemManager_AddPageClick;
            ItemManager.RemovePageClick += _itemManager_RemovePageClick;
            ItemManager.RenamePageClick += _itemManager_RenamePageClick;
            PageManager.SelectedIndexChanged += _pageManager_SelectedIndexChanged;
        }
        
        /// <summary>
        /// Handles the PageMoved event of the PageManager control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="TabStripTabMovedEventArgs"/> instance containing the event data.</param>
        private void PageManager_PageMoved(object sender, TabStripTabMovedEventArgs e)
        {
            // The model is reordered before the grid is rebound, so Pages[e.NewIndex] already
            // holds the moved page when its items are shown.
            _data.MovePage(e.NewIndex, e.OldIndex);
            _view.SetData(_data.Pages[e.NewIndex].Items);
            _view.Draw(_nodeAtt.Label);
            AppHelper.GetProject().ReportModifications();
        }

        /// <summary>
        /// Handles the AddClick event of the _itemManager control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void _itemManager_AddClick(object sender, EventArgs e)
        {
            // The description number is the count before the add plus one: a page holding 3
            // cameras names the new one with 4.
            var cam = new OmzCamera(
                Lang.description_camerasFormat(_data.Pages[PageManager.SelectedPageIndex].Items.Count + 1));
            _data.Pages[PageManager.SelectedPageIndex].AddCamera(cam);
            ((BTGridEx)_view).Refetch();
            AppHelper.GetProject().ReportModifications();
            // Re-evaluates the limits after the count changes, e.g. disabling add once the page
            // reaches eight cameras.
            UpdateItemManager();
        }

        /// <summary>
        /// Handles the RemoveClick event of the _itemManager control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void _itemManager_RemoveClick(object sender, EventArgs e)
        {
            // Deletion is enabled only for this call. The finally block turns it off again even if
            // Delete throws, so the grid keeps deletion disabled outside these handlers.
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
        /// Handles the RemoveAllClick event of the _itemManager control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void _itemManager_RemoveAllClick(object sender, EventArgs e)
        {
            // Only a Yes answer deletes; any other answer leaves the page untouched.
            if (
                MessageBox.Show(Lang.mainForm_message_confirmCancel, AppAttributes.SoftwareFriendlyName,
                                MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
            {
                try
                {
                    ((BTGridEx)_view).AllowDelete = InheritableBoolean.True;
                    // Selecting every row makes the single Delete below remove all cameras on the
                    // page.
                    foreach (var row in ((BTGridEx)_view).GetRows())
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
        /// Handles the AddPageClick event of the _itemManager control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void _itemManager_AddPageClick(object sender, EventArgs e)
        {
            // The model page is added before the tab. If adding the tab raises
            // SelectedIndexChanged, its handler indexes _data.Pages, and the page must already
            // exist there.
            _data.AddPage(Lang.genericText_page);
            PageManager.AddPage(Lang.genericText_page);
            // This line and the camera added below both index by SelectedPageIndex, so they act on
            // whichever page the page manager has selected after the tab was added.
            _view.SetData(_data.Pages[PageManager.SelectedPageIndex].Items);
            // Calling the add handler gives every new page its first camera, so a page starts at
            // the one-camera minimum. The add handler also reports the change and refreshes the
            // buttons, so those steps run twice here.
            _itemManager_AddClick(this, null);
            _view.Draw(_nodeAtt.Label);
            ((BTGridEx)_view).Refetch();
            AppHelper.GetProject().ReportModifications();
            UpdateItemManager();
            AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeView_cameras, _data.Pages.Count);
        }

        /// <summary>
        /// Handles the RemovePageClick event of the _itemManager control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void _itemManager_RemovePageClick(object sender, EventArgs e)
        {
            // The model page is removed before the tab for the same reason: a selection change
            // raised by removing the tab reads _data.Pages, which must already match the tabs.
            _data.RemovePage(PageManager.SelectedPageIndex);
            PageManager.RemovePage();
            // With no pages left, the grid is unbound here rather than left showing the removed
            // page's cameras.
            if (_data.Pages.Count == 0)
            {
                _view.SetData(null);
                _view.Draw(_nodeAtt.Label);
                ((BTGridEx)_view).Refetch();
            }
            AppHelper.GetProject().ReportModifications();
            UpdateItemManager();
            AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeView_cameras, _data.Pages.Count);
        }

        /// <summary>
        /// Handles the RenamePageClick event of the _itemManager control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void _itemManager_RenamePageClick(object sender, EventArgs e)
        {
            var frm = new PageNameForm(PageManager.SelectedPageName, false);
            frm.ShowDialog();
            // Only Cancel aborts; any other dialog result applies the new name, first to the model
            // and then to the tab.
            if (frm.DialogResult == DialogResult.Cancel)
            {
                return;
            }

            _data.Pages[PageManager.SelectedPageIndex].Description = frm.PageName;
            PageManager.RenameSelectedPage(frm.PageName);
            AppHelper.GetProject().ReportModifications();
        }

        //seleziono una pagina
        //select a page
        private void _pageManager_SelectedIndexChanged(object sender, PageManagerEventArgs e)
        {
            // Rebinds the grid to the newly selected page and re-evaluates the button limits for
            // its camera count.
            if (PageManager.SelectedPageIndex != -1)
            {
                _view.SetData(_data.Pages[PageManager.SelectedPageIndex].Items);
            }
            _view.Draw(_nodeAtt.Label);
            UpdateItemManager();
        }

        //MoveDown a camera
        //Effettua il MoveDown su una telecamera
        private void ItemManager_MoveDownClick(object sender, EventArgs e)
        {
            if (((BTGridEx)_view).SelectedItems.Count == 0)
            {
                return;
            }

            // The camera and its row position are read before the move, because Refetch reorders
            // the rows. Only the first selected row is moved.
            var item = (OmzCamera)((BTGridEx)_view).SelectedItems[0].GetRow().DataRow;
            int position = ((BTGridEx)_view).SelectedItems[0].Position;
            bool res = _data.Pages[PageManager.SelectedPageIndex].MoveDownCamera(item);
            // When the model refuses the move, nothing is refetched, reselected or reported as
            // modified.
            if (!res)
            {
                return;
            }
            ((BTGridEx)_view).Refetch();
            ((BTGridEx)_view).SelectedItems.Clear();
            ((BTGridEx)_view).SelectedItems.Add(position+1);
            AppHelper.GetProject().ReportModifications();
            UpdateItemManager();
        }

        //MoveUp a camera
        //Effettua il MoveUp su una telecamera
        private void ItemManager_MoveUpClick(object sender, EventArgs e)
        {
            if (((BTGridEx)_view).SelectedItems.Count == 0)
            {
                return;
            }
            
            // The row is read before the move; the selection is then put on position-1 so the
            // moved camera stays selected.
            var item = (OmzCamera)((BTGridEx)_view).SelectedItems[0].GetRow().DataRow;
            int position = ((BTGridEx)_view).SelectedItems[0].Position;
            bool res = _data.Pages[PageManager.SelectedPageIndex].MoveUpCamera(item);
            if (!res)
            {
                return;
            }
            ((BTGridEx)_view).Refetch();
            ((BTGridEx)_view).SelectedItems.Clear();
            ((BTGridEx)_view).SelectedItems.Add(position-1);
            AppHelper.GetProject().ReportModifications();
            UpdateItemManager();
        }
        /// <summary>
        /// popolamento e disegno del nodo nella griglia
        /// </summary>
        internal override void DrawNode()
        {
            try
            {
                //popolamento e disegno del nodo
                _view.Draw(_nodeAtt.Label);
                //impostazione della cella della griglia
                AppHelper.AreaManager.DrawGrid(_view, 0, 0, 1);
                AppHelper.AreaManager.DrawPageManager(PageManager, 0, 1, 1);
                AppHelper.AreaManager.DrawItemManager(ItemManager, 0, 2, 1);
            }
            catch
            {
                ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToDrawNode),"[WebPagesCamerasOmzNode][DrawNode]");
            }
        }
        #endregion

        #region Methods
        //define pages
        //definizione delle pagine
        protected void InitPageManager()
        {
            foreach (CameraInnerWebPage page in _data.Pages)
            {
                PageManager.AddPage(page.Description);
            }
            // The first tab is selected only when pages exist; otherwise the selection stays at
            // -1.
            if (_data.Pages.Count > 0)
            {
                PageManager.SelectedPageIndex = 0;
            }
        }

        //definition variability of PageManager and ItemManager buttons
        //definisce la variabilità dei bottoni del PageManager e dell'ItemManager
        protected void UpdateItemManager()
        {
            // Both page buttons start enabled; the branches below switch one off at zero or at the
            // maximum.
            ItemManager.SetAddPageButtonEnabling(true);
            ItemManager.SetRemovePageButtonEnabling(true);
            //can always add/remove pages
            //si possono sempre aggiungere/rimuovere le pagine

            ItemManager.SetRenamePageButtonEnabling(PageManager.SelectedPageIndex != -1 && _data.Pages.Count!=0);

            //no page, only can add
            //nessuna pagina: solo aggiunta
            if (_data.Pages.Count == 0)
            {
                ItemManager.SetAddPageButtonEnabling(true);
                ItemManager.SetRemovePageButtonEnabling(false);
            }
            //max pages, only can remove
            //massimo numero di pagine: solo rimozione
            else if (_data.Pages.Count == _maxPageNumber)
            {
                ItemManager.SetAddPageButtonEnabling(false);
                ItemManager.SetRemovePageButtonEnabling(true);
            }

            // An index of -1 means no page is selected; then every camera button is disabled.
            if (PageManager.SelectedPageIndex != -1 && _data.Pages.Count != 0)
            {
                ItemManager.SetAddButtonEnabling(true);
                ItemManager.SetAdd2ButtonEnabling(true);
                // Move buttons stay enabled whenever a page is selected; the model's move methods
                // return false when a camera cannot move.
                ItemManager.SetMoveUpButtonEnabling(true);
                ItemManager.SetMoveDownButtonEnabling(true);
                ItemManager.SetRemoveButtonsEnabling(true);

                //min cameras, only can add
                //numero minimo di telecamere: solo aggiunta
                if (_data.Pages[PageManager.SelectedPageIndex].Items.Count == _minItemNumberOnPage)
                {
                    ItemManager.SetAddButtonEnabling(true);
                    ItemManager.SetAdd2ButtonEnabling(true);
                    ItemManager.SetRemoveButtonsEnabling(false);
                }
                //max cameras, only can remove
                //massimo numero di telecamere: solo rimozione
                else if (_data.Pages[PageManager.SelectedPageIndex].Items.Count == _maxItemNumberOnPage)
                {
                    ItemManager.SetAddButtonEnabling(false);
                    ItemManager.SetAdd2ButtonEnabling(false);
                    ItemManager.SetRemoveButtonsEnabling(true);
                }
            }
            //no page, no grid: don't enable anything,only can add
            //nessuna pagina, non c'è griglia, non abilita nulla, solo aggiunta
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
        /// Controlla gli errori di validità dati introdotti.
        /// </summary>
        /// <returns>
        /// true se la validazione e' andata a buon fine, false altrimenti
        /// </returns>
        internal override bool CheckValidity(ValidityCheckModes validityCheckMode, out NodeStatus nodeStatus)
        {
            try
            {
                return _view.CheckValidity(validityCheckMode, out nodeStatus);
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, "[WebPagesCamerasOmzNode][DoCrossChecks]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToCheckNode);
            }
        }

        internal override void DefineNodeDependencies()
        {
        }
        #endregion
    }
}

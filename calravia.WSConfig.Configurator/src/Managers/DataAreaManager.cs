using System;
using System.Windows.Forms;
using calravia.common.Exceptions;
using calravia.common.Grids;
using calravia.common.Grids.Misc;
using calravia.WSConfig.Configurator.StaticManagers;

namespace calravia.WSConfig.Configurator.Managers
{
    /// <summary>
    /// Consente di gestire il pannello (TableLayoutPanel) presente nella finestra di configurazione utilizzato per visualizzare le griglie delle proprietà e le griglie di dati;
    /// restituisce una serie di metodi per popolare il pannello in funzione 
    /// </summary>
    internal class DataAreaManager
    {
        /// <summary>
        /// Oggetto utilizzato per rendere thread safe il codice presente nel metodo GetInstance
        /// </summary>
        private static readonly object _lockObj = new object();

        /// <summary>
        /// Campo contenente l'istanza del Singleton di classe
        /// </summary>
        private static DataAreaManager _instance;

        /// <summary>
        /// Ogetto utilizzato per gestire l'interfaccia grafica
        /// </summary>
        private readonly TableLayoutPanel _layoutPanel;

        /// <summary>
        /// Riferimento alla griglia da inserire nel pannello
        /// </summary>
        private IBTView _grid;

        /// <summary>
        /// Colonna della griglia da inserire nel pannello
        /// </summary>
        private int _columnGrid;

        /// <summary>
        /// Riga della griglia da inserire nel pannello
        /// </summary>
        private int _rowGrid;

        /// <summary>
        /// Numero di righe occupate dalla griglia da inserire nel pannello
        /// </summary>
        private int _rowSpanGrid;

        /// <summary>
        /// Riferimento all'itemManager da inserire nel pannello
        /// </summary>
        private BTItemManager _itemManager;

        /// <summary>
        /// Colonna dell'itemManager da inserire nel pannello
        /// </summary>
        private int _columnItemManager;

        /// <summary>
        /// Riga dell'itemManager da inserire nel pannello
        /// </summary>
        private int _rowItemManager;

        /// <summary>
        /// Numero di righe occupate dall'itemManager da inserire nel pannello
        /// </summary>
        private int _rowSpanItemManager;

        /// <summary>
        /// Riferimento alla pageManager da inserire nel pannello
        /// </summary>
        private BTPageManager _pageManager;

        /// <summary>
        /// Colonna della pageManager da inserire nel pannello
        /// </summary>
        private int _columnPageManager;

        /// <summary>
        /// Riga della pageManager da inserire nel pannello
        /// </summary>
        private int _rowPageManager;

        /// <summary>
        /// Numero di righe occupate dalla pageManager da inserire nel pannello
        /// </summary>
        private int _rowSpanPageManager;

        //--------------- Costruttore e metodi della classe ---------------

        /// <summary>
        /// Costruttore privato
        /// </summary>
        private DataAreaManager(TableLayoutPanel layoutPanel)
        {
            _layoutPanel = layoutPanel;
        }

        /// <summary>
        /// Metodo che restituisce il Singleton di classe
        /// </summary>
        internal static DataAreaManager GetInstance(TableLayoutPanel layoutPanel)
        {
            // The lock makes concurrent first calls create a single instance. The panel argument
            // is used only on that first call; later calls return the existing manager and ignore
            // it.
            lock (_lockObj)
            {
                if (_instance == null)
                {
                    // A null panel is rejected only while creating the instance. Once one exists,
                    // a null argument is never checked.
                    if (layoutPanel == null)
                        throw new BTException((int)ErrorCodes.internalError);
                    _instance = new DataAreaManager(layoutPanel);
                }
                return _instance;
            }
        }

        /// <summary>
        /// Metodo per rilasciare il singleton.
        /// </summary>
        internal static void ReleaseInstance()
        {
            // After release, the next GetInstance builds a new manager around whatever panel it is
            // given.
            _instance = null;
        }

        /// <summary>
        /// Metodo per ripulire il panel dagli oggetti precedentemente inseriti 
        /// </summary>
        private void ClearPropertyArea()
        {
            _layoutPanel.Controls.Clear();
        }

        /// <summary>
        /// Metodo invocabile da altre classi
        /// Chiama DrawGridInternal () tramite l' Invoke in modo tale che quel metodo viene eseguito 
        /// nello stesso thread della GUI (unico thread che puo' modificare i controlli WinForm)
        /// Consente di inserire nel pannello una griglia con relativa informazioni di posizionamento
        /// </summary>
        internal void DrawGrid(IBTView grid, int column, int row, int rowSpan)
        {
            // The delegate takes no arguments, so the target and its cell are parked in fields for
            // DrawGridInternal to read on the GUI thread.
            _grid = grid;
            _columnGrid = column;
            _rowGrid = row;
            _rowSpanGrid = rowSpan;

            // Invoke blocks until DrawGridInternal has finished on the panel's thread, so the
            // fields are read before this method returns. The panel's handle must already exist.
            _layoutPanel.Invoke(new SafeUpdateTreeview(DrawGridInternal));
        }

        /// <summary>
        /// Metodo chiamato attraverso l' Invoke in DrawGrid() e che consente in concreto di inserire nel pannello la griglia richiesta
        /// </summary>
        private void DrawGridInternal()
        {
            try
            {
                // Only the grid path clears the panel. Item and page managers are added beside
                // what is already there, so they must be drawn after DrawGrid, or this call will
                // remove them.
                ClearPropertyArea();
                // Suspending layout lets the add and the row span produce a single layout pass.
                _layoutPanel.SuspendLayout();
                _layoutPanel.Controls.Add(_grid as Control, _columnGrid, _rowGrid);
                _layoutPanel.SetRowSpan(_grid as Control, _rowSpanGrid);
                _layoutPanel.ResumeLayout();
            }
            catch (Exception ex)
            {
                // Failures are reported and not rethrown, so the caller of DrawGrid never sees
                // them.
                ExceptionManager.Manage(ex, "[DataAreaManager][DrawGridInternal]");
            }
        }

        /// <summary>
        /// Metodo invocabile da altre classi
        /// Chiama DrawItemManagerInternal () tramite l' Invoke in modo tale che quel metodo viene eseguito 
        /// nello stesso thread della GUI (unico thread che puo' modificare i controlli WinForm)
        /// Consente di inserire nel pannello un ItemManager con relativa informazioni di posizionamento
        /// </summary>
        internal void DrawItemManager(BTItemManager itemManager, int column, int row, int rowSpan)
        {
            // Same parking scheme as DrawGrid: the fields are consumed by DrawItemManagerInternal
            // through the blocking Invoke.
            _itemManager = itemManager;
            _columnItemManager = column;
            _rowItemManager = row;
            _rowSpanItemManager = rowSpan;

            _layoutPanel.Invoke(new SafeUpdateTreeview(DrawItemManagerInternal));
        }

        /// <summary>
        /// Metodo chiamato attraverso l' Invoke in DrawItemManager() e che consente in concreto di inserire nel pannello l'item manager richiesto
        /// </summary>
        private void DrawItemManagerInternal()
        {
            try
            {
                // No clear here, so the item manager joins the grid drawn just before it.
                _layoutPanel.SuspendLayout();
                // A row under the grid's span moves to the next free one, as .NET's table layout
                // does and Mono's does not.
                _layoutPanel.Controls.Add(_itemManager, _columnItemManager, Math.Max(_rowItemManager, _rowGrid + _rowSpanGrid));
                _layoutPanel.SetRowSpan(_itemManager, _rowSpanItemManager);
                _layoutPanel.ResumeLayout();
            }
            catch (Exception ex)
            {
                // Reported and swallowed, like the grid path.
                ExceptionManager.Manage(ex, "[DataAreaManager][DrawItemManagerInternal]");
            }
        }

        /// <summary>
        /// Metodo invocabile da altre classi
        /// Chiama DrawPageManagerInternal () tramite l' Invoke in modo tale che quel metodo viene eseguito 
        /// nello stesso thread della GUI (unico thread che puo' modificare i controlli WinForm)
        /// Consente di inserire nel pannello una pageManager con relativa informazioni di posizionamento
        /// </summary>
        internal void DrawPageManager(BTPageManager pageManager, int column, int row, int rowSpan)
        {
            // Same parking scheme as DrawGrid, consumed by DrawPageManagerInternal.
            _pageManager = pageManager;
            _columnPageManager = column;
            _rowPageManager = row;
            _rowSpanPageManager = rowSpan;

            _layoutPanel.Invoke(new SafeUpdateTreeview(DrawPageManagerInternal));
        }

        /// <summary>
        /// Metodo chiamato attraverso l' Invoke in DrawPageManager() e che consente in concreto di inserire nel pannello il page manager richiesto
        /// </summary>
        private void DrawPageManagerInternal()
        {
            try
            {
                // No clear here either, so the page manager is added next to the controls already
                // in the panel.
                _layoutPanel.SuspendLayout();
                _layoutPanel.Controls.Add(_pageManager, _columnPageManager, _rowPageManager);
                _layoutPanel.SetRowSpan(_pageManager, _rowSpanPageManager);
                _layoutPanel.ResumeLayout();
            }
            catch (Exception ex)
            {
                ExceptionManager.Manage(ex, "[DataAreaManager][DrawPageManagerInternal]");
            }
        }
    }
}

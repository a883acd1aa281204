/*
 * Manages the list of zones of one control unit inside the project's temperature-control data,
 * showing them in a grid with Add, Remove and Remove All buttons. InitNode must run first: it sets
 * the zone limit (99 or 4) and loads the shared project data that BuildNode, the button handlers
 * and UpdateItemManager all read. BuildNode creates the grid and the item manager and wires the
 * buttons. After every change, each handler refreshes the zone count shown on the tree node and
 * asks the parent node to recompute its status. CheckValidity builds the node on demand, so
 * validation also works on nodes the user never opened.
 */
using System;
using System.Windows.Forms;
using Janus.Windows.GridEX;
using calravia.common.Grids;
using calravia.common.Grids.Misc;
using calravia.WSConfig.Configurator;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.WSConfig.Configurator.StaticManagers;
using calravia.WSConfig.Configurator.Utilities;
using calravia.Common.Entities.Configurators;
using calravia.common.Exceptions;
using calravia.WSConfig.Common.StaticManagers;
using calravia.WSConfig.Configurator.Project;

namespace calravia.WSConfig.Configurator.Nodes
{
    internal class WebPagesTempControlUnitZonesNode : BTTreeNode
    {
        /// <summary>
        /// Name.
        /// </summary>
        private const string _name = "zones";

        /// <summary>
        /// Image key.
        /// </summary>
        private const string _imageKey = "zones";

        /// <summary>
        /// Massimo numero di zone che la centrale può avere.
        /// </summary>
        private int _maxZones;

        /// <summary>
        /// Gestione del pannello dx.
        /// </summary>
        private BTItemManager _itemManager;

        /// <summary>
        /// Dati del nodo.
        /// </summary>
        private WSConfigProject.TempControlNode _data;

        /// <summary>
        /// Id della centrale.
        /// </summary>
        private readonly int _idControlUnit;

        /// <summary>
        /// Nome del nodo padre.
        /// </summary>
        private readonly string _parentNodeName;

        /// <summary>
        /// Konstruktor.
        /// </summary>
        /// <param name="id">Id centrale.</param>
        /// <param name="parentNodeName">Nome del nodo padre.</param>
        internal WebPagesTempControlUnitZonesNode(int id, string parentNodeName)
            : base(_name, Lang.treeView_zones, _imageKey, AppHelper.TreeManager.GetTreeImage(_imageKey))
        {
            // The id is kept rather than the unit object, and each method looks the unit up again
            // through _data, so every step reads the unit currently stored in the project.
            _idControlUnit = id;
            // Stored by name; the handlers resolve the parent node through TreeManager each time
            // they need it.
            _parentNodeName = parentNodeName;
        }

        #region NODE INFO

        /// <summary>
        /// Node view.
        /// </summary>
        internal override IBTView View
        {
            get
            {
                return _view;
            }
        }

        /// <summary>
        /// Node attributes.
        /// </summary>
        internal override NodeAttributes GetNodeAttributes()
        {
            return _nodeAtt;
        }

        #endregion

        #region NODE ACTIONS

        /// <summary>
        /// Inizializzazione della situazione.
        /// </summary>
        internal override void InitNode()
        {
            try
            {
                // Only a ControlUnit99Zones gets the 99 limit; every other unit type falls to 4.
                if (AppHelper.GetProject().TempControl.GetControlUnitById(_idControlUnit) is ControlUnit99Zones)
                {
                    _maxZones = 99;
                }
                else
                {
                    _maxZones = 4;
                }

                // _data is the project's own TempControl object, not a copy, so every add or
                // remove below changes the project directly.
                _data = AppHelper.GetProject().TempControl;
                // Shows the current zone count on the tree node, and the parent then refreshes its
                // status from the new count.
                AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeView_zones, _data.GetControlUnitById(_idControlUnit).Zones.Count);
                ((WebPagesTempControlUnitNode)AppHelper.TreeManager.GetNodeFromName(_parentNodeName)).SetStatus();
            }
            catch (Exception exc)
            {
                LogManager.LogException(exc, "[WebPagesTempControlUnitZonesNode][InitNode]");
                // Init failures are logged and rethrown as unableToInitNode without the original
                // exception.
                throw new BTException((int)StaticManagers.ErrorCodes.unableToInitNode);
            }
        }

        /// <summary>
        /// Costruzione dei controlli del nodo.
        /// </summary>
        internal override void BuildNode()
        {
            //GridEx
            try
            {
                // The last argument is true only for a ControlUnit4Zones; a 99-zone unit or any
                // other type passes false.
                _view = new WebPagesTempControlUnitZonesGridEx(_name, _imageList, _data, AppHelper.GetProject().TempControl.GetControlUnitById(_idControlUnit), AppHelper.GetProject().TempControl.GetControlUnitById(_idControlUnit) is ControlUnit4Zones);
                // The grid is bound to the unit's Zones list, which the add handler changes before
                // refetching the grid.
                _view.SetData(_data.GetControlUnitById(_idControlUnit).Zones);

                //ItemManager
                _itemManager = new BTItemManager(BTItemManager.VisibleButtons.Add | BTItemManager.VisibleButtons.Remove | BTItemManager.VisibleButtons.RemoveAll);
                // Tooltips are set only for add, remove and remove-all; the other slots get empty
                // strings.
                _itemManager.SetToolTipTexts(Lang.itemManager_zone_add_toolTip, "", Lang.itemManager_zone_remove_toolTip, Lang.itemManager_zone_removeAll_toolTip, "", "", "", "");
                // Runs before the first draw so the button states already match the current count,
                // which needs _maxZones from InitNode.
                UpdateItemManager();
                // Handlers are attached to the item manager just created; calling BuildNode again
                // creates a fresh manager with its own handlers.
                AssignEventhandlers();

                _view.Draw(_nodeAtt.Label);
            }
            catch
            {
                ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToBuildNode), "[WebPagesTempControlUnitZonesNode][BuildNode]");
            }
        }

        /// <summary>
        /// Gestione dell'aggiunta di un elemento.
        /// </summary>
        private void AssignEventhandlers()
        {
            _itemManager.AddClick += new BTItemManager.EventHandler(_itemManager_AddClick);
            _itemManager.RemoveClick += new BTItemManager.EventHandler(_itemManager_RemoveClick);
            _itemManager.RemoveAllClick += new BTItemManager.EventHandler(_itemManager_RemoveAllClick);
        }

        /// <summary>
        /// Aggiunta
        /// </summary>
        /// <param name="sender">unità di controllo.</param>
        /// <param name="e"></param>
        private void _itemManager_AddClick(object sender, EventArgs e)
        {
            //se esistono indirizzi disponibili..
            try
            {
                // The second argument is true only when the unit has no zones yet, so the first
                // zone is added differently from later ones.
                _data.AddControlUnitZone(_data.GetControlUnitById(_idControlUnit), _data.GetControlUnitById(_idControlUnit).Zones.Count == 0);
                AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeView_zones, _data.GetControlUnitById(_idControlUnit).Zones.Count);
                ((WebPagesTempControlUnitNode)AppHelper.TreeManager.GetNodeFromName(_parentNodeName)).SetStatus();
            }
            catch
            {
                // Any exception from the add is shown as the every-address-used message, and the
                // handler returns before refreshing the grid or marking the project modified.
                MessageBox.Show(Lang.mainForm_message_everyAddressUsed, AppAttributes.SoftwareFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            ((GridEX)_view).Refetch();
            // Marks the project as changed so it can be saved.
            AppHelper.GetProject().ReportModifications();

            //aggiorno la gestione dell'aggiunta elementi
            UpdateItemManager();
        }

        /// <summary>
        /// Rimozione
        /// </summary>
        /// <param name="sender">unità di controllo.</param>
        /// <param name="e"></param>
        private void _itemManager_RemoveClick(object sender, EventArgs e)
        {
            // Deleting is allowed only while this block runs; the finally block turns it off again
            // even if Delete throws, while the exception itself still propagates.
            try
            {
                //attivo il pulsante di rimozione per permettere la cancellazione
                ((GridEX)_view).AllowDelete = InheritableBoolean.True;
                 ((GridEX)_view).Delete();
                 AppHelper.GetProject().ReportModifications();
                 // Runs after Delete so the button states use the reduced zone count.
                 UpdateItemManager();
                 AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeView_zones, _data.GetControlUnitById(_idControlUnit).Zones.Count);
                 ((WebPagesTempControlUnitNode)AppHelper.TreeManager.GetNodeFromName(_parentNodeName)).SetStatus();
            }
            finally
            {
                //riporto a falso la gestione della cancellazione
                ((GridEX)_view).AllowDelete = InheritableBoolean.False;
            }
        }

        /// <summary>
        /// Rimozione di tutto.
        /// </summary>
        /// <param name="sender">unità di controllo.</param>
        /// <param name="e"></param>
        private void _itemManager_RemoveAllClick(object sender, EventArgs e)
        {
            // Nothing is removed unless the user answers Yes.
            if (MessageBox.Show(Lang.mainForm_message_confirmCancel, AppAttributes.SoftwareFriendlyName, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
            {
                try
                {
                    //attivo il pulsante di rimozione per permettere la cancellazione
                    ((GridEX)_view).AllowDelete = InheritableBoolean.True;

                    // Selects every row so that a single Delete removes all zones.
                    foreach (GridEXRow row in ((GridEX)_view).GetRows())
                    {
                        ((GridEX)_view).SelectedItems.Add(row.Position);
                    }
                    ((GridEX)_view).Delete();
                    AppHelper.GetProject().ReportModifications();
                    UpdateItemManager();
                    AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeView_zones, _data.GetControlUnitById(_idControlUnit).Zones.Count);
                    ((WebPagesTempControlUnitNode)AppHelper.TreeManager.GetNodeFromName(_parentNodeName)).SetStatus();
                }
                catch
                {
                }
                finally
                {
                    //riporto a falso la gestione della cancellazione
                    ((GridEX)_view).AllowDelete = InheritableBoolean.False;
                }
            }
        }

        /// <summary>
        /// Disegno della gerarchia.
        /// </summary>
        internal override void DrawNode()
        {
            try
            {
                _view.Draw(_nodeAtt.Label);
                // The grid takes row 0 of the left area and the item manager row 1 of the right
                // area.
                AppHelper.AreaManager.DrawGrid(_view, 0, 0, __NODE_AREAS__.LEFT);
                AppHelper.AreaManager.DrawItemManager(_itemManager, 0, 1, __NODE_AREAS__.RIGHT);
            }
            catch
            {
                ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToDrawNode), "[WebPagesTempControlUnitZonesNode][DrawNode]");
            }
        }

        /// <summary>
        /// Aggiornamento del pannello itemManager.
        /// </summary>
        private void UpdateItemManager()
        {
            // Both buttons start enabled, and the two checks below then narrow them. Example with
            // a 4-zone unit: 0 zones disables Remove, 2 zones keeps both buttons enabled, and 4
            // zones disables Add. Add is disabled only when the count equals _maxZones exactly.
            _itemManager.SetAddButtonEnabling(true);
            _itemManager.SetRemoveButtonsEnabling(true);

            if (_data.GetControlUnitById(_idControlUnit).Zones.Count == 0)
            {
                _itemManager.SetAddButtonEnabling(true);
                _itemManager.SetRemoveButtonsEnabling(false);
            }
            if (_data.GetControlUnitById(_idControlUnit).Zones.Count == _maxZones)
            {
                _itemManager.SetAddButtonEnabling(false);
                _itemManager.SetRemoveButtonsEnabling(true);
            }
        }

        /// <summary>
        /// Node checks.
        /// </summary>
        internal override bool CheckValidity(ValidityCheckModes validityCheckMode, out BTUtils.validation.NodeStatus nodeStatus)
        {
            try
            {
                // Builds the grid on demand so that validation does not depend on the node having
                // been displayed.
                if (_view == null)
                {
                    BuildNode();
                }

                return _view.CheckValidity(validityCheckMode, out nodeStatus);
            }
            catch (Exception exc)
            {
                LogManager.LogException(exc, "[WebPagesTempControlUnitZonesNode][DoCrossChecks]");
                // The original exception is only logged; callers receive unableToCheckNode.
                throw new BTException((int)StaticManagers.ErrorCodes.unableToCheckNode);
            }
        }

        #endregion

        #region DEPENDENCIES

        /// <summary>
        /// This node declares no dependencies on other nodes.
        /// </summary>
        internal override void DefineNodeDependencies()
        {
        }

        #endregion
    }
}

/*
 * Builds the tree node for temperature control units and its grid view. Each unit in the project's
 * TempControl data becomes a child node, and the node tracks how many units there are. InitNode
 * must run first: it loads the data and builds the sub-nodes. BuildNode then creates the grid and
 * item manager, and DrawNode places them. Each add or remove click changes the data or grid, then
 * refreshes the tree, marks the project modified, resets the buttons and updates the parent
 * "tempControlMain" node's status. UpdateItemManager enforces the unit limits and keeps 99-zone
 * and 4-zone units from being mixed.
 */
namespace calravia.WSConfig.Configurator.Nodes
{
    using System;
    using System.Windows.Forms;
    using Janus.Windows.GridEX;

    using calravia.WSConfig.Configurator.Project;
    using calravia.WSConfig.Configurator.Utilities;
    using calravia.WSConfig.Configurator.Resources.Languages;
    using calravia.Common.Entities.Configurators;
    using calravia.common.Exceptions;
    using calravia.common.Grids.Misc;
    using calravia.common.Grids;
    using calravia.BTUtils.validation;
    using calravia.WSConfig.Common.StaticManagers;
    
    internal class WebPagesTempControlUnitsNode : BTDynamicTreeNode
    {
    #region Fields

        /// <summary>
        /// UpdateItemManager disables adding once this many 99-zone units exist.
        /// </summary>
        private const int _maxControlUnit99Zones = 1;
        private const string _name = "controlUnits";
        private const string _imageKey = "controlUnits";

        /// <summary>
        /// The limit for 4-zone units, read from AppAttributes when the node is constructed.
        /// </summary>
        private readonly int _maxControlUnit4Zones;

        private BTItemManager _itemManager;
        /// <summary>
        /// The project's temperature control data, set in InitNode. BuildNode and every click
        /// handler read its ControlUnits list.
        /// </summary>
        private WSConfigProject.TempControlNode _data;
    #endregion

    #region Constructors
        internal WebPagesTempControlUnitsNode() : base(-1, _name, Lang.treeView_controlUnits,
            _imageKey, AppHelper.TreeManager.GetTreeImage(_imageKey))
        {
            _maxControlUnit4Zones = AppAttributes.MaxControlUnit4Zones;
        }        
    #endregion

    #region Properties
        internal override IBTView View
        {
            get { return _view; }
        }
    #endregion

    #region Public Methods

        internal override NodeAttributes GetNodeAttributes()            
        {
           return _nodeAtt;
        }
        
        internal override void InitNode()
        {         
            try
            {
                // The data must be loaded before SafeBuildSubNodes, which iterates its
                // ControlUnits.
                _data = AppHelper.GetProject().TempControl;
                SafeBuildSubNodes();         
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, "[WebPagesTempControlUnitsNode]" +
                    "[InitNode]"); 
                throw new BTException((int)StaticManagers.ErrorCodes.unableToInitNode);
            }
        }
        
        internal override void BuildNode()
        {
            try
            {
                // The view is created and given the same ControlUnits list that the click handlers
                // change, so Refetch and Delete act on that list.
                _view = new WebPagesTempControlUnitsGridEx(_name, _imageList);
                _view.SetData(_data.ControlUnits);
                _itemManager = new BTItemManager(BTItemManager.VisibleButtons.Add | BTItemManager.VisibleButtons.Remove
                    | BTItemManager.VisibleButtons.Add2 | BTItemManager.VisibleButtons.RemoveAll);
                _itemManager.SetToolTipTexts(Lang.itemManager_controlUnit_add_toolTip,
                    Lang.itemManager_controlUnit_add2_toolTip,
                    Lang.itemManager_controlUnit_remove_toolTip, Lang.itemManager_controlUnit_removeAll_toolTip,
                    string.Empty, string.Empty, string.Empty, string.Empty);               
                // Puts the current unit count in the tree label. The first node named
                // "tempControlMain" then recomputes its status.
                AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeView_controlUnits,
                _data.ControlUnits.Count);
                ((WebPagesTempControlNode)AppHelper.TreeManager.GetNodesFromName("tempControlMain")[0]).SetStatus();
                // The item manager must exist before UpdateItemManager and AssignEventhandlers use
                // it, and both run before the first Draw.
                UpdateItemManager();
                AssignEventhandlers();
                _view.Draw(_nodeAtt.Label);
            }
            catch
            {
                // Failures are passed to the exception manager as a build error instead of being
                // rethrown.
                StaticManagers.ExceptionManager.Manage(
                    new BTException((int)StaticManagers.ErrorCodes.unableToBuildNode), "[WebPagesTempControlUnitsNode]" +
                    "[BuildNode]");
            }
        }
     #endregion

    #region Private Methods

        private void SafeBuildSubNodes()
        {
            // Tree nodes may only be changed on the tree view's thread. A call from another thread
            // re-invokes this method there through the delegate and waits for it.
            if (AppHelper.TreeManager.GetTreeView.InvokeRequired)
            {
                SafeBuildSubNodesNodeCallBack d = new SafeBuildSubNodesNodeCallBack(SafeBuildSubNodes);
                AppHelper.TreeManager.GetTreeView.Invoke(d);
            }
            else
            {
                // Sub-nodes already built are kept, so repeated InitNode calls do not add
                // duplicate children.
                if (_subNodes != null && _subNodes.Count > 0) return;
                _subNodes = new System.Collections.Generic.List<BTTreeNode>();
                BTTreeNode newChild;
                foreach (calravia.Common.Entities.Configurators.ControlUnit controlUnit in _data.ControlUnits)
                {
                    // 4-zone units are labelled by their place in the list, the same before and
                    // after a reload; a 99-zone unit gets a fixed label. The unit's type sets the label, image key
                    // and unit type together.
                    newChild = new WebPagesTempControlUnitNode(controlUnit.Id,  controlUnit is ControlUnit99Zones ? Lang.genericText_controlUnit99Zones : Lang.genericText_controlUnit4ZonesFormat(_data.ControlUnits.IndexOf(controlUnit) + 1), controlUnit is ControlUnit99Zones ? "controlUnit99" : "controlUnit4", controlUnit is ControlUnit99Zones ? WSConfigProject.TempControlNode.ControlUnitTypes.Zones99 : WSConfigProject.TempControlNode.ControlUnitTypes.Zones4);
                    this._subNodes.Add(newChild);
                    // Each child is registered with the tree as it is created. After the loop the
                    // node is expanded to show them.
                    this.SubNodeAdded(this, newChild, false);
                }
                _nodeAtt.TreeNodeImpl.Expand();
            }
        }
        
        private void AssignEventhandlers()
        {
            _itemManager.AddClick += new BTItemManager.EventHandler(_itemManager_AddClick);
            _itemManager.Add2Click += new BTItemManager.EventHandler(_itemManager_Add2Click);
            _itemManager.RemoveClick += new BTItemManager.EventHandler(_itemManager_RemoveClick);
            _itemManager.RemoveAllClick += new BTItemManager.EventHandler(_itemManager_RemoveAllClick);
        }
        
        /// <summary>
        /// Add always creates a 99-zone unit. Refetch reloads the grid from the list so the new row
        /// appears before the tree and buttons are refreshed.
        /// </summary>
        private void _itemManager_AddClick(object sender, EventArgs e)
        {
            _data.AddControlUnit(WSConfigProject.TempControlNode.ControlUnitTypes.Zones99);
            ((GridEX)_view).Refetch();
            AppHelper.TreeManager.RefreshNodesAfterDynamicChange(this);
            AppHelper.GetProject().ReportModifications();
            UpdateItemManager();
            AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeView_controlUnits,
            _data.ControlUnits.Count);
            ((WebPagesTempControlNode)AppHelper.TreeManager.GetNodesFromName("tempControlMain")[0]).SetStatus();
         }
        
        /// <summary>
        /// Add2 is the 4-zone counterpart of the Add handler and runs the same refresh sequence.
        /// </summary>
        private void _itemManager_Add2Click(object sender, EventArgs e)
        {
            _data.AddControlUnit(WSConfigProject.TempControlNode.ControlUnitTypes.Zones4);
            ((GridEX)_view).Refetch();
            AppHelper.TreeManager.RefreshNodesAfterDynamicChange(this);
            AppHelper.GetProject().ReportModifications();
            UpdateItemManager();
            AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeView_controlUnits,
            _data.ControlUnits.Count);
            ((WebPagesTempControlNode)AppHelper.TreeManager.GetNodesFromName("tempControlMain")[0]).SetStatus();
         }
        
        /// <summary>
        /// Deletion is allowed only for this call. The finally block turns it off again even if
        /// Delete or the refreshes throw, so users cannot delete rows in the grid directly.
        /// </summary>
        private void _itemManager_RemoveClick(object sender, EventArgs e)
        {
            try
            {
                ((GridEX)_view).AllowDelete = InheritableBoolean.True;    
                ((GridEX)_view).Delete();        
                
                AppHelper.TreeManager.RefreshNodesAfterDynamicChange(this);
                AppHelper.GetProject().ReportModifications();
                UpdateItemManager();
                AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeView_controlUnits,
                _data.ControlUnits.Count);
                ((WebPagesTempControlNode)AppHelper.TreeManager.GetNodesFromName("tempControlMain")[0]).SetStatus();
            }
            finally
            {
                ((GridEX)_view).AllowDelete = InheritableBoolean.False;
            }
        }

        /// <summary>
        /// Remove all runs only after the user confirms with Yes. Every row is selected and then
        /// deleted in one Delete call, with the same temporary AllowDelete switch as Remove.
        /// </summary>
        private void _itemManager_RemoveAllClick(object sender, EventArgs e)
        {
            if (MessageBox.Show(Lang.mainForm_message_confirmCancel, 
                AppAttributes.SoftwareFriendlyName, MessageBoxButtons.YesNo, 
                MessageBoxIcon.Warning) == DialogResult.Yes)
            {
                try
                {
                    ((GridEX)_view).AllowDelete = InheritableBoolean.True;              
                    foreach (GridEXRow row in ((GridEX)_view).GetRows())
                    {
                        ((GridEX)_view).SelectedItems.Add(row.Position);
                    }
                    ((GridEX)_view).Delete();
                    
                    AppHelper.TreeManager.RefreshNodesAfterDynamicChange(this);
                    AppHelper.GetProject().ReportModifications();
                    UpdateItemManager();
                    AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeView_controlUnits,
                    _data.ControlUnits.Count);
                    ((WebPagesTempControlNode)AppHelper.TreeManager.GetNodesFromName("tempControlMain")[0]).SetStatus();
                }
                finally
                {
                    ((GridEX)_view).AllowDelete = InheritableBoolean.False;
                }
            }
        }
        
        internal override void DrawNode()
        {
            try
            {
                // temperature centralized control unit
                _view.Draw(_nodeAtt.Label);

                // The grid goes in the left area and the item manager in the right area.
                AppHelper.AreaManager.DrawGrid(_view, 0, 0, __NODE_AREAS__.LEFT);

                // item manager
                AppHelper.AreaManager.DrawItemManager(_itemManager, 0, 1, __NODE_AREAS__.RIGHT);
            }
            catch
            {
                StaticManagers.ExceptionManager.Manage(
                   new BTException((int)StaticManagers.ErrorCodes.unableToDrawNode), "[WebPagesTempControlUnitsNode]" +
                      "[DrawNode]");
            }
        }
        
        /// <summary>
        /// Starts with every button enabled, then applies the rules in order, with later rules
        /// overriding earlier ones. With no units, only the remove buttons are disabled.
        /// </summary>
        private void UpdateItemManager()
        {
            _itemManager.SetAddButtonEnabling(true);
            _itemManager.SetAdd2ButtonEnabling(true);
            _itemManager.SetRemoveButtonsEnabling(true);
            
            if (_data.ControlUnits.Count == 0)
            {
                _itemManager.SetAddButtonEnabling(true);
                _itemManager.SetAdd2ButtonEnabling(true);
                _itemManager.SetRemoveButtonsEnabling(false);
            }

            // Reaching either limit disables both add buttons. With _maxControlUnit99Zones equal
            // to 1, a single 99-zone unit blocks all further adds.
            if (_data.CountControlUnits(WSConfigProject.TempControlNode.ControlUnitTypes.Zones99) == _maxControlUnit99Zones ||
                _data.CountControlUnits(WSConfigProject.TempControlNode.ControlUnitTypes.Zones4) == _maxControlUnit4Zones)
            {
                _itemManager.SetAddButtonEnabling(false);
                _itemManager.SetAdd2ButtonEnabling(false);
                _itemManager.SetRemoveButtonsEnabling(true);
            }
            // Any 99-zone unit blocks adding 4-zone units.
            if (_data.CountControlUnits(WSConfigProject.TempControlNode.ControlUnitTypes.Zones99) > 0)
            {
                _itemManager.SetAdd2ButtonEnabling(false);
            }
            // Any 4-zone unit blocks adding 99-zone units. For example, with two 4-zone units
            // under the limit, only Add2 stays enabled, so the two kinds are never mixed.
            if (_data.CountControlUnits(WSConfigProject.TempControlNode.ControlUnitTypes.Zones4) > 0)
            {
                _itemManager.SetAddButtonEnabling(false);
            }
        }
        
        internal override bool CheckValidity(ValidityCheckModes validityCheckMode, 
            out NodeStatus nodeStatus)
        {
            try
            {
                // Validity is decided by the grid view. Any exception is logged and rethrown as a
                // BTException.
                return _view.CheckValidity(validityCheckMode, out nodeStatus);
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, "[WebPagesTempControlUnitsNode]" +
                    "[DoCrossChecks]"); 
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

        #region Internal classes

        /// <summary>
        /// Lets SafeBuildSubNodes re-invoke itself on the tree view's thread.
        /// </summary>
        private delegate void SafeBuildSubNodesNodeCallBack();

        #endregion
    }
}

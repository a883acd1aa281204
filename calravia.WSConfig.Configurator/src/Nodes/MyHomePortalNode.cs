/*
 * Defines the tree node for the portal settings. InitNode takes the project's portal data, and
 * BuildNode then creates a property grid bound to that data and an add/remove item manager, and
 * wires their events. DrawNode places both controls in the view area. InitNode must run before
 * BuildNode, because BuildNode reads _data. Each add or remove edits the Auxiliaries list, redraws
 * the grid with a nearby item selected, reports the project as modified, and refreshes the button
 * states and the element count shown in the tree.
 */
#region

using System;
using calravia.common.Grids;
using calravia.common.Grids.Misc;
using calravia.common.Grids.PropertyGrids;
using calravia.common.Exceptions;
using calravia.WSConfig.Configurator.Project;
using calravia.WSConfig.Configurator.Resources;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.WSConfig.Configurator.StaticManagers;
using calravia.WSConfig.Configurator.Utilities;
using calravia.WSConfig.Common.StaticManagers;
using System.Windows.Forms;

#endregion

namespace calravia.WSConfig.Configurator.Nodes
{
  /// <summary>
  /// This class defines the behaviour and the
  /// user interface of an item on the treeview.
  /// </summary>
  internal class MyHomePortalNode : BTTreeNode
  {
    #region Constants

    /// <summary>
    /// Upper bound on the number of auxiliaries; once the count reaches it, Add is disabled by both
    /// UpdateItemManager and the enabling handler.
    /// </summary>
    private const int _maxAuxiliaries = 9;
    private const string _name = "myHomePortal";
    private const string _imageKey = "myHomePortal";

    #endregion

    #region Members

    private BTItemManager _itemManager;
    /// <summary>
    /// Portal settings taken from the project in InitNode; they stay null until InitNode has run.
    /// </summary>
    private WSConfigProject.MyHomePortalNode _data;

    #endregion

    #region (De)Constructors

    /// <summary>
    /// This class constructor.
    /// </summary>
    internal MyHomePortalNode()
      : base(_name, Lang.treeview_myHomePortal, _imageKey, AppHelper.TreeManager.GetTreeImage(_imageKey))
    {
      // Added to the image list that BuildNode passes to the grid.
      _imageList.Images.Add(GenericRes.itemArrow);
    }

    #endregion

    #region Interface-implementing Properties

    internal override IBTView View
    {
      get { return _view; }
    }

    #endregion

    #region Inherited Methods

    /// <summary>
    /// Retrieves the node's static attribites.
    /// </summary>
    internal override NodeAttributes GetNodeAttributes()
    {
      return _nodeAtt;
    }

    /// <summary>
    /// Retrieves the node specific settings from the memory where
    /// they are stored. If such settings are not found an exception is raised.
    /// </summary>
    internal override void InitNode()
    {
      try
      {
        _data = AppHelper.GetProject().MyHomePortal;
      }
      catch (Exception ex)
      {
        LogManager.LogException(ex, "[MyHomePortalNode][InitNode]");
        // The original exception is logged, then replaced by a generic init error code for the
        // caller.
        throw new BTException((int)StaticManagers.ErrorCodes.unableToInitNode);
      }
    }

    /// <summary>
    /// Creates the corresponding grid and binds it
    /// with the node specific settings.
    /// </summary>
    internal override void BuildNode()
    {
      try
      {
        // Each call creates a new grid and item manager, and AssignEventhandlers then subscribes
        // to these new objects.
        _view = new MyHomePortalPropertyGrid(_name, _imageList);

        _view.SetData(_data);

        // Only the add and remove buttons are shown; the tooltip arguments left empty belong to
        // buttons that are not used.
        _itemManager = new BTItemManager(BTItemManager.VisibleButtons.AddRemove);
        // The portal's items are auxiliaries.
        _itemManager.SetToolTipTexts(Lang.itemManager_alarm_add2_toolTip, string.Empty,
                                     Lang.itemManager_remove_toolTip,
                                     Lang.itemManager_removeAll_toolTip, string.Empty, string.Empty,
                                     string.Empty, string.Empty);

        // The tree label shows the current number of auxiliaries; each handler below refreshes it
        // after a change.
        AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeview_myHomePortal, _data.Auxiliaries.Count);

        // Must run after _itemManager is created, since it sets that manager's button states.
        UpdateItemManager();

        AssignEventhandlers();

        _view.Draw(_nodeAtt.Label);   
      }
      catch
      {
        // Build failures go to ExceptionManager instead of being rethrown to the caller.
        ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToBuildNode), "[MyHomePortalNode][BuildNode]");
      }
    }

    /// <summary>
    /// Index is the position of the item just added or removed. Removing the last item leaves index
    /// equal to Count, so the selection steps back one: with 3 items, removing index 2 leaves Count
    /// 2 and selects item 1.
    /// </summary>
    private void ReDraw(int index)
    {
      try
      {
        AppHelper.AppMainForm.Cursor = Cursors.WaitCursor;

        this._view.SetData(_data);
        this.DrawNode();

        ((BTPropertyGrid)_view).Focus();
        // Nothing is selected when the list is empty, as after Remove all.
        if (_data.Auxiliaries.Count == 0)
          return;
        // The matching grid property is found at the item index shifted by
        // MyHomePortalPropertyGrid.BitNumber.
        int propIndex = index == _data.Auxiliaries.Count ? index - 1 : index;
        ((BTPropertyGrid)_view).SelectProperty(((BTPropertyGrid)View).FindProperty(propIndex + MyHomePortalPropertyGrid.BitNumber).GetVisibleDeepEnumerator());
        ((BTPropertyGrid)_view).EnsureVisible(((BTPropertyGrid)View).FindProperty(propIndex + MyHomePortalPropertyGrid.BitNumber).GetVisibleDeepEnumerator());
      }
      finally
      {
        // The cursor is restored even when the redraw throws or returns early.
        AppHelper.AppMainForm.Cursor = Cursors.Default;
      }
    }

    private void AssignEventhandlers()
    {
      _itemManager.AddClick += _itemManager_AddClick;
      _itemManager.RemoveClick += _itemManager_RemoveClick;
      _itemManager.RemoveAllClick += _itemManager_RemoveAllClick;

      ((MyHomePortalPropertyGrid) _view).EnablingChanged += MyHomePortalNode_EnablingChanged;
    }

    private void MyHomePortalNode_EnablingChanged(object sender, EnablingChangedEventArgs e)
    {
      // Reflects the enabling value; Add also respects the maximum. Other count limits are applied
      // by UpdateItemManager after the next add or remove.
      _itemManager.SetAddButtonEnabling(e.value != "0" && _data.Auxiliaries.Count < _maxAuxiliaries);
      _itemManager.SetRemoveButtonsEnabling(e.value != "0");
    }

    private void _itemManager_AddClick(object sender, EventArgs e)
    {
      _data.AddAuxiliary();
      // Count - 1 selects the item just appended.
      ReDraw(_data.Auxiliaries.Count - 1);
      AppHelper.GetProject().ReportModifications();
      UpdateItemManager();
      AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeview_myHomePortal, _data.Auxiliaries.Count);
    }

    private void _itemManager_RemoveClick(object sender, EventArgs e)
    {
      // Does nothing when no auxiliary is selected in the grid.
      int? index = ((MyHomePortalPropertyGrid) _view).GetSelectedItemIndex();

      if (!index.HasValue)
        return;

      _data.Auxiliaries.RemoveAt(index.Value);
      ReDraw(index.Value);
      AppHelper.GetProject().ReportModifications();
      UpdateItemManager();
      AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeview_myHomePortal, _data.Auxiliaries.Count);
    }

    private void _itemManager_RemoveAllClick(object sender, EventArgs e)
    {
      // The list is cleared only after the user answers Yes.
      if (MessageBox.Show(Lang.mainForm_message_confirmCancel, AppAttributes.SoftwareFriendlyName, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
      {
        _data.Auxiliaries.Clear();
        ReDraw(0);
        AppHelper.GetProject().ReportModifications();
        UpdateItemManager();
        AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeview_myHomePortal, _data.Auxiliaries.Count);
      }
    }          

    /// <summary>
    /// Displays the node user interface
    /// onto the configurator view area.
    /// </summary>
    internal override void DrawNode()
    {
      try
      {
        _view.Draw(_nodeAtt.Label);
        AppHelper.AreaManager.DrawGrid(_view, 0, 0, __NODE_AREAS__.LEFT);
        AppHelper.AreaManager.DrawItemManager(_itemManager, 0, 1, __NODE_AREAS__.RIGHT);
      }
      catch
      {
        ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToDrawNode), "[MyHomePortalNode][DrawNode]");
      }
    }

    /// <summary>
    /// Button rules: when disabled, both buttons are off. Otherwise both start on, then an empty
    /// list turns Remove off and a full list turns Add off. With mode "1" and 9 items, Add is off
    /// and Remove is on.
    /// </summary>
    private void UpdateItemManager()
    {
      if (_data.PortalEnablingMode == "0")
      {
        _itemManager.SetAddButtonEnabling(false);
        _itemManager.SetRemoveButtonsEnabling(false);
 
        return;
      }

      _itemManager.SetAddButtonEnabling(true);
      _itemManager.SetRemoveButtonsEnabling(true);

      if (_data.Auxiliaries.Count == 0)
      {
        _itemManager.SetAddButtonEnabling(true);
        _itemManager.SetRemoveButtonsEnabling(false);
      }

      if (_data.Auxiliaries.Count == _maxAuxiliaries)
      {
        _itemManager.SetAddButtonEnabling(false);
        _itemManager.SetRemoveButtonsEnabling(true);
      }
    }

    #region Checks

    /// <summary>
    /// Assigns the node user defined settings to the memory structure where
    /// they will be stored and checks for node validity.
    /// </summary>
    internal override bool CheckValidity(calravia.common.Grids.ValidityCheckModes validityCheckMode, out calravia.BTUtils.validation.NodeStatus nodeStatus)
    {
      try
      {
        // Validity checking is delegated entirely to the grid bound to _data.
        return _view.CheckValidity(validityCheckMode, out nodeStatus);
      }
      catch (Exception ex)
      {
        LogManager.LogException(ex, "[MyHomePortalNode][DoCrossChecks]");
        // The logged exception is replaced by the check error code, so callers see only
        // BTException.
        throw new BTException((int)StaticManagers.ErrorCodes.unableToCheckNode);
      }
    }

    /// <summary>
    /// Intentionally empty!
    /// Node dependencies are defined by the configurator nodes collection class.
    /// External nodes can affect this node validity!
    /// </summary>
    internal override void DefineNodeDependencies()
    {
    }

    #endregion

    #endregion
  }
}

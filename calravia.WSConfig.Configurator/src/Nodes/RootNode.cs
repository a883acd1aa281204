/*
 * Top node of the configuration tree, labelled with the project name. Its view is a
 * RootPropertyGrid that gets no data object, only the node name and images. It follows the same
 * build, draw and check sequence as the other nodes: BuildNode creates and draws the grid,
 * DrawNode redraws it and places it in the left and right areas, and CheckValidity hands off to
 * the grid. It declares no dependencies.
 */
using System;
using System.Windows.Forms;
using calravia.WSConfig.Common.StaticManagers;
using calravia.common.Exceptions;
using calravia.common.Grids;
using calravia.BTUtils.validation;
using calravia.WSConfig.Configurator.Utilities;

namespace calravia.WSConfig.Configurator.Nodes
{
  internal class RootNode : BTTreeNode
  {
    #region Fields

    private const string _name = "root";
    private const string _imageKey = "root";

    #endregion

    #region Constructors

    /// <summary>
    /// The label is read from the project once, at construction.
    /// </summary>
    internal RootNode():base(RootNode._name, AppHelper.GetProject().ProjectName, RootNode._imageKey, AppHelper.TreeManager.GetTreeImage(RootNode._imageKey))
    {}

    #endregion
    #region Properties

    internal override IBTView View
    {
      get
      {
        return _view;
      }
    }

    #endregion

    #region Methods

    internal override NodeAttributes GetNodeAttributes()
    {
      return this._nodeAtt;
    }
    
    internal override void InitNode()
    {
    }
    
    internal override void BuildNode()
    {
      try
      {
        // No SetData call follows, so the grid's content comes from its own Draw.
        this._view = new RootPropertyGrid("root", this._imageList);

        this._view.Draw(this._nodeAtt.Label);
      }
      catch
      {
        // Failures are reported to ExceptionManager rather than thrown, which can leave _view null
        // for later calls.
        StaticManagers.ExceptionManager.Manage(new calravia.common.Exceptions.BTException((int)StaticManagers.ErrorCodes.unableToBuildNode), "[RootNode][BuildNode]");
      }
    }
    
    internal override void DrawNode()
    {
      try
      {
        this._view.Draw(this._nodeAtt.Label);
        AppHelper.AreaManager.DrawGrid(this._view, 0, 0, __NODE_AREAS__.LEFT | __NODE_AREAS__.RIGHT);
      }
      catch
      {
        StaticManagers.ExceptionManager.Manage(new calravia.common.Exceptions.BTException((int)StaticManagers.ErrorCodes.unableToDrawNode), "[RootNode][DrawNode]");
      }
    }

    internal override bool CheckValidity(ValidityCheckModes validityCheckMode, out NodeStatus nodeStatus)
    {
      try
      {
        return this._view.CheckValidity(validityCheckMode, out nodeStatus);
      }
      catch (Exception ex)
      {
        LogManager.LogException(ex, "[RootNode][DoCrossChecks]");
        throw new calravia.common.Exceptions.BTException((int)StaticManagers.ErrorCodes.unableToCheckNode);
      }
    }
    #region ConfigNode

    /// <summary>
    /// The root depends on no other node.
    /// </summary>
    internal override void DefineNodeDependencies()
    {
    }
    
    #endregion

    #endregion
  }
}

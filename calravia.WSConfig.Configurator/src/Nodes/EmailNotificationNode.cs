/*
 * Tree node for email notification settings. Its view is an EmailNotificationPropertyGrid filled
 * with the project's Email data and TempControl. BuildNode creates the grid and draws it once.
 * DrawNode redraws the grid and places it in the left and right areas, and CheckValidity hands off
 * to it. BuildNode must succeed before DrawNode or CheckValidity, since _view is assigned only
 * there. DefineNodeDependencies records the first "answerMachine" node, when one exists, as this
 * node's dependency.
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
  internal class EmailNotificationNode : BTTreeNode
  {
    #region Fields

    private const string _name = "emailNotification";
    private const string _imageKey = "emailNotification";

    #endregion

    #region Constructors

    internal EmailNotificationNode()
      : base(EmailNotificationNode._name, calravia.WSConfig.Configurator.Resources.Languages.Lang.treeView_emailNotification, EmailNotificationNode._imageKey, AppHelper.TreeManager.GetTreeImage(EmailNotificationNode._imageKey))
    { }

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

    /// <summary>
    /// No setup is needed before BuildNode.
    /// </summary>
    internal override void InitNode()
    {
    }

    internal override void BuildNode()
    {
      try
      {
        this._view = new EmailNotificationPropertyGrid("emailNotification", this._imageList, AppHelper.GetProject().TempControl);
        this._view.SetData(AppHelper.GetProject().Email);
        this._view.Draw(this._nodeAtt.Label);
      }
      catch
      {
        // Build failures go to ExceptionManager instead of propagating, so _view may stay null and
        // a later DrawNode will fail and be reported the same way.
        StaticManagers.ExceptionManager.Manage(new calravia.common.Exceptions.BTException((int)StaticManagers.ErrorCodes.unableToBuildNode), "[EmailNotificationNode][BuildNode]");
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
        StaticManagers.ExceptionManager.Manage(new calravia.common.Exceptions.BTException((int)StaticManagers.ErrorCodes.unableToDrawNode), "[EmailNotificationNode][DrawNode]");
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
        LogManager.LogException(ex, "[EmailNotificationNode][DoCrossChecks]");
        throw new calravia.common.Exceptions.BTException((int)StaticManagers.ErrorCodes.unableToCheckNode);
      }
    }
    #region ConfigNode

    internal override void DefineNodeDependencies()
    {
      // Clearing first keeps repeated calls from piling up duplicate dependencies; only the first
      // "answerMachine" match is used.
      _depNodes.Clear();

      if (AppHelper.TreeManager.GetNodesFromName("answerMachine").Count > 0)
      {
        _depNodes.Add(AppHelper.TreeManager.GetNodesFromName("answerMachine")[0]);
      }

    }

    #endregion

    #endregion
  }
}

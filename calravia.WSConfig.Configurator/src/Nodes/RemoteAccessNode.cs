/*
 * Tree node for the project's remote-access settings. BuildNode creates a RemoteAccessPropertyGrid
 * over AppHelper.GetProject().RemoteAccess, and DrawNode and CheckValidity delegate to that grid.
 * InitNode loads nothing, so before BuildNode the view is null. DrawNode then reports
 * unableToDrawNode, while CheckValidity logs the failure and throws a BTException.
 */
using System;
using calravia.BTUtils.validation;
using calravia.common.Exceptions;
using calravia.common.Grids;
using calravia.WSConfig.Common.StaticManagers;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.WSConfig.Configurator.StaticManagers;
using calravia.WSConfig.Configurator.Utilities;

namespace calravia.WSConfig.Configurator.Nodes
{
    #region remoteAccess node
    internal class RemoteAccessNode : BTTreeNode
    {
        #region attributes
        private const string _name = "remoteAccess";
        private const string _imageKey = "remoteAccess";
        #endregion

        #region constructor	
        internal RemoteAccessNode()
			: base(RemoteAccessNode._name, 
				Lang.treeView_remoteAccess, 
				RemoteAccessNode._imageKey,
				AppHelper.TreeManager.GetTreeImage(RemoteAccessNode._imageKey))
        { }
        #endregion

        internal override IBTView View
        {
            get { return this._view; }
        }

        #region methods
        internal override NodeAttributes GetNodeAttributes()
		{
			return _nodeAtt;
		}

		internal override void InitNode()
		{
			// wait for user to select the node to get data
		}

		internal override void BuildNode()
		{
			try
			{
				_view = new RemoteAccessPropertyGrid("remoteAccess", _imageList); // name is passed without sessionId
				_view.SetData(AppHelper.GetProject().RemoteAccess);
				_view.Draw(_nodeAtt.Label);
			}
			catch
			{
				// Only the error code is reported; the caught exception itself is not passed on,
				// and _view may be a grid that received no data.
				ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToBuildNode), "[RemoteAccessNode][BuildNode]");
			}
		}

		internal override void DrawNode()
		{
			try
			{
				_view.Draw(_nodeAtt.Label);
                // Places the grid at offsets 0,0, spanning both the LEFT and RIGHT node areas.
                AppHelper.AreaManager.DrawGrid(_view, 0, 0, __NODE_AREAS__.LEFT | __NODE_AREAS__.RIGHT);
            }
			catch
			{
				ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToDrawNode), "[RemoteAccessNode][DrawNode]");
			}
		}

		/// <summary>
		/// Do cross validity checks for RemoteAccess node
		/// </summary>
		/// <param name="validityCheckMode">Validity check mode (Full, Dependent) on node grid</param>
		/// <param name="nodeStatus">NodeStatus reporting checks</param>
		/// <returns>True if node data are all valid</returns>
		internal override bool CheckValidity(ValidityCheckModes validityCheckMode, out NodeStatus nodeStatus)
		{
			try
			{
				// Exceptions from the grid are logged and replaced by a BTException carrying
				// unableToCheckNode, so callers see only that code.
				return _view.CheckValidity(validityCheckMode, out nodeStatus);
			}
            catch (Exception ex)
            {
                LogManager.LogException(ex, "[RemoteAccessNode][DoCrossChecks]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToCheckNode);
            }
		}
                
        /// <summary>
        /// Adds no dependencies, so DepNodes stays empty for this node.
        /// </summary>
        internal override void DefineNodeDependencies()
        {
          
        }
        #endregion
    }
    #endregion	
}

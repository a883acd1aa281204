/*
 * Puts the project's web session settings into a tree node that shows them as a property grid.
 * BuildNode creates a WebSessionPropertyGrid, binds it to ToSession and draws it. DrawNode redraws
 * that grid and places it on screen. CheckValidity passes the check on to the same grid. BuildNode
 * must therefore run before DrawNode or CheckValidity, because both use the _view it creates.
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
    /// <summary>
    /// Tree node for the web session options, shown as a property grid bound to the project's
    /// ToSession data.
    /// </summary>
    internal class WebSessionNode : BTTreeNode
    {
        #region Constants

        /// <summary>
        /// _name names the tree node and is also passed to the property grid as its node name.
        /// </summary>
        private const string _name = "webSession";
        /// <summary>
        /// Used both as the tree image key and to fetch the matching image from the tree manager.
        /// </summary>
        private const string _imageKey = "webSession";

        #endregion

        internal WebSessionNode()
            : base(
                _name,
                Lang.treeView_webSession,
                _imageKey,
                AppHelper.TreeManager.GetTreeImage(_imageKey)
                )
        {
        }

        #region Properties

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
        /// Nothing is preloaded, because BuildNode reads ToSession from the project each time it
        /// runs.
        /// </summary>
        internal override void InitNode()
        {
        }
        #endregion

        internal override void BuildNode()
        {
            // Build and draw failures are reported through ExceptionManager and not rethrown.
            // CheckValidity below differs: it rethrows as BTException 1106.
            try
            {
                // Each build replaces _view with a new grid, so the values shown are those in
                // ToSession when the build runs.
                _view = new WebSessionPropertyGrid(_name, _imageList);
                _view.SetData(AppHelper.GetProject().ToSession);
                _view.Draw(_nodeAtt.Label);
            }
            catch
            {
                ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToBuildNode), "[WebSessionNode][BuildNode]");
            }
        }

        internal override void DrawNode()
        {
            try
            {
                _view.Draw(_nodeAtt.Label);
                // The grid is placed at row 0, column 0 across both the left and right areas. This
                // node has no item manager to take the right side.
                AppHelper.AreaManager.DrawGrid(_view, 0, 0, __NODE_AREAS__.LEFT | __NODE_AREAS__.RIGHT);
            }
            catch
            {
                ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToDrawNode), "[WebSessionNode][DrawNode]");
            }
        }

        internal override bool CheckValidity(ValidityCheckModes validityCheckMode, out NodeStatus nodeStatus)
        {
            try
            {
                // The grid's result and status are returned unchanged.
                return _view.CheckValidity(validityCheckMode, out nodeStatus);
            }
            catch (Exception e)
            {
                LogManager.LogException(e, "[WebSessionNode][DoCrossChecks]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToCheckNode);
            }
        }

        /// <summary>
        /// Left empty because this node declares no dependencies on other nodes.
        /// </summary>
        internal override void DefineNodeDependencies()
        {
        }
        #endregion
    }
}

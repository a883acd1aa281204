/*
 * Defines two tree nodes, one for web pages and one for general parameters, that each show a
 * single generic property grid and nothing else. BuildNode creates the grid, and DrawNode and
 * CheckValidity then use it through _view. DrawNode gives the grid both the left and the right
 * areas. Neither node holds its own data, does work in InitNode or declares dependencies, so a
 * node's validity comes entirely from its grid.
 */
using calravia.common.Grids;
using calravia.WSConfig.Configurator;
using calravia.WSConfig.Configurator.StaticManagers;
using calravia.WSConfig.Configurator.Utilities;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.common.Exceptions;
using calravia.WSConfig.Common.StaticManagers;
using System;

namespace calravia.WSConfig.Configurator.Nodes
{
    /// <summary>
    /// Web Pages node.
    /// </summary>
    internal class WebPagesNode : BTTreeNode
    {
        /// <summary>
        /// Serves as the node name given to the base constructor and as the grid name in BuildNode,
        /// so both use one value.
        /// </summary>
        private const string _name = "webPages";

        /// <summary>
        /// Key used both to fetch the tree image and as the image key handed to the base class.
        /// </summary>
        private const string _imageKey = "webPages";

        /// <summary>
        /// Konstruktor.
        /// </summary>
        internal WebPagesNode()
            : base(_name, Lang.treeView_webPages, _imageKey, AppHelper.TreeManager.GetTreeImage(_imageKey))
        {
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

        internal override void InitNode()
        {
        }

        /// <summary>
        /// Node controls initialization.
        /// </summary>
        internal override void BuildNode()
        {
            try
            {
                // Each call creates a new grid that replaces any earlier one; if construction
                // fails, _view keeps its previous value, which is null on the first call.
                _view = new GenericPropertyGrid(_name, "", _imageList);
                _view.Draw(_nodeAtt.Label);
            }
            catch
            {
                // Build failures are passed to ExceptionManager and do not propagate, so the
                // caller continues without knowing whether _view was set.
                ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToBuildNode), "[WebPagesNode][BuildNode]");
            }
        }

        /// <summary>
        /// Node drawing.
        /// </summary>
        internal override void DrawNode()
        {
            try
            {
                _view.Draw(_nodeAtt.Label);
                // Places the grid at row 0, column 0 across both the left and right areas, because
                // this node has no item manager to put on the right.
                AppHelper.AreaManager.DrawGrid(_view, 0, 0, __NODE_AREAS__.LEFT | __NODE_AREAS__.RIGHT);
            }
            catch
            {
                ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToDrawNode), "[WebPagesNode][DrawNode]");
            }
        }

        /// <summary>
        /// Node checks.
        /// </summary>
        internal override bool CheckValidity(ValidityCheckModes validityCheckMode, out BTUtils.validation.NodeStatus nodeStatus)
        {
            try
            {
                // Validity is delegated to the grid; if BuildNode never set _view, the call throws
                // and ends up as unableToCheckNode.
                return _view.CheckValidity(validityCheckMode, out nodeStatus);
            }
            catch (Exception exc)
            {
                LogManager.LogException(exc, "[WebPagesNode][DoCrossChecks]");
                // Unlike BuildNode and DrawNode, a failure here is logged and then rethrown as a
                // new BTException that does not carry the original exception, so the caller must
                // handle it.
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

    /// <summary>
    /// General parameters node.
    /// </summary>
    internal class GeneralParametersNode : BTTreeNode
    {
        private const string _name = "generalParameters";

        private const string _imageKey = "generalParameters";

        /// <summary>
        /// Konstruktor.
        /// </summary>
        internal GeneralParametersNode()
            : base(_name, Lang.treeView_generalParameters, _imageKey, AppHelper.TreeManager.GetTreeImage(_imageKey))
        {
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

        internal override void InitNode()
        {
        }

        /// <summary>
        /// Node controls initialization.
        /// </summary>
        internal override void BuildNode()
        {
            try
            {
                // Same build sequence as WebPagesNode: a new grid named after _name replaces _view
                // and is drawn with the node label.
                _view = new GenericPropertyGrid(_name, "", _imageList);
                _view.Draw(_nodeAtt.Label);
            }
            catch
            {
                ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToBuildNode), "[GeneralParametersNode][BuildNode]");
            }
        }

        /// <summary>
        /// Node drawing.
        /// </summary>
        internal override void DrawNode()
        {
            try
            {
                _view.Draw(_nodeAtt.Label);
                // The grid takes both areas, as in WebPagesNode.
                AppHelper.AreaManager.DrawGrid(_view, 0, 0, __NODE_AREAS__.LEFT | __NODE_AREAS__.RIGHT);
            }
            catch
            {
                ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToDrawNode), "[GeneralParametersNode][DrawNode]");
            }
        }

        /// <summary>
        /// Node checks.
        /// </summary>
        internal override bool CheckValidity(ValidityCheckModes validityCheckMode, out BTUtils.validation.NodeStatus nodeStatus)
        {
            try
            {
                // Depends on BuildNode having run first, as in WebPagesNode.
                return _view.CheckValidity(validityCheckMode, out nodeStatus);
            }
            catch (Exception exc)
            {
                LogManager.LogException(exc, "[GeneralParametersNode][DoCrossChecks]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToCheckNode);
            }
        }

        #endregion

        #region DEPENDENCIES

        internal override void DefineNodeDependencies()
        {
        }

        #endregion
    }
}

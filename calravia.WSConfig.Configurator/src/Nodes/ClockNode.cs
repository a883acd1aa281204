/*
 * Tree node for the project's clock settings. BuildNode creates a ClockPropertyGrid, fills it with
 * the project's Clock object and draws it under the node label. DrawNode redraws that grid and
 * hands it to the area manager, and CheckValidity passes the check straight to the grid. InitNode
 * does nothing, so _view exists only after BuildNode has run, and View, DrawNode and CheckValidity
 * all read it.
 */
using System;
using System.Windows.Forms;
using calravia.BTUtils.validation;
using calravia.common.Grids;
using calravia.WSConfig.Common.StaticManagers;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.WSConfig.Configurator.StaticManagers;
using calravia.WSConfig.Configurator.Utilities;

namespace calravia.WSConfig.Configurator.Nodes
{
    internal class ClockNode : BTTreeNode
    {
        private const string _name = "clock";
        private const string _imageKey = "clock";

        internal ClockNode()
            : base(_name, Lang.treeView_clock, _imageKey, AppHelper.TreeManager.GetTreeImage(_imageKey))
        {
        }

        internal override IBTView View
        {
            get { return _view; }
        }

        /// <summary>
        /// Returns the node's attributes.
        /// </summary>
        /// <returns></returns>
        internal override NodeAttributes GetNodeAttributes()
        {
            return _nodeAtt;
        }

        /// <summary>
        /// Initializes the node.
        /// </summary>
        internal override void InitNode()
        {
        }

        /// <summary>
        /// Builds the node.
        /// </summary>
        internal override void BuildNode()
        {
            try
            {
                // The grid gets the node's own _name and _imageList. Data is set before Draw so
                // that the first drawing already shows the project's clock values.
                _view = new ClockPropertyGrid(_name, _imageList);
                _view.SetData(AppHelper.GetProject().Clock);
                _view.Draw(_nodeAtt.Label);
            }
            catch
            {
                // A failure while building is reported through ExceptionManager as
                // unableToBuildNode and is not rethrown, so the caller carries on with whatever
                // _view was assigned.
                ExceptionManager.Manage(new calravia.common.Exceptions.BTException((int)StaticManagers.ErrorCodes.unableToBuildNode), "[ClockNode][BuildNode]");
            }
        }

        /// <summary>
        /// Draws the node.
        /// </summary>
        internal override void DrawNode()
        {
            try
            {
                _view.Draw(_nodeAtt.Label);
                // The grid is placed at 0, 0 and given the LEFT and RIGHT areas combined as flags.
                AppHelper.AreaManager.DrawGrid(_view, 0, 0, __NODE_AREAS__.LEFT | __NODE_AREAS__.RIGHT);
            }
            catch
            {
                ExceptionManager.Manage(new calravia.common.Exceptions.BTException((int)StaticManagers.ErrorCodes.unableToDrawNode), "[ClockNode][DrawNode]");
            }
        }

        internal override bool CheckValidity(ValidityCheckModes validityCheckMode, out NodeStatus nodeStatus)
        {
            try
            {
                return _view.CheckValidity(validityCheckMode, out nodeStatus);
            }
            catch (Exception e)
            {
                // The caught exception is only logged; the caller receives a BTException carrying
                // unableToCheckNode instead.
                LogManager.LogException(e, "[ClockNode][DoCrossChecks]");
                throw new calravia.common.Exceptions.BTException((int)StaticManagers.ErrorCodes.unableToCheckNode);
            }
        }

        internal override void DefineNodeDependencies()
        {
            // empty
        }
    }
}

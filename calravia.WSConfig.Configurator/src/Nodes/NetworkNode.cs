/*
 * A tree node for network connections whose view is a GenericPropertyGrid. BuildNode creates and
 * draws the view, and it must run before DrawNode or CheckValidity, which both use that view.
 * DrawNode redraws the view and places it in the left and right areas through AreaManager.
 * Validity checks go straight to the view. Build and draw failures are reported without
 * rethrowing, while check failures are rethrown as a BTException.
 */
using System;
using VHintSmartPropertyGrid = VisualHint.SmartPropertyGrid;

using calravia.common.Grids;
using calravia.WSConfig.Common.StaticManagers;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.WSConfig.Configurator.Utilities;
using calravia.WSConfig.Configurator.StaticManagers;
using calravia.common.Exceptions;
using calravia.BTUtils.validation;

namespace calravia.WSConfig.Configurator.Nodes
{
    internal class NetworkNode : BTTreeNode
    { 
        /// <summary>
        /// The same constant names the tree node in the base constructor and names the view in
        /// BuildNode.
        /// </summary>
        private const string _name = "network";
        private const string _imageKey = "network";

        /// <summary>
        /// The label comes from Lang, and the image is looked up in TreeManager under the image
        /// key.
        /// </summary>
        internal NetworkNode() : base(_name, Lang.treeView_networkConnections, _imageKey, AppHelper.TreeManager.GetTreeImage(_imageKey))
        {
        }

        internal override IBTView View
        {
            get { return _view; }
        }

        internal override NodeAttributes GetNodeAttributes()
        {
            return _nodeAtt;
        }

        internal override void InitNode()
        {
        }

        internal override void BuildNode()
        {
            try
            {
                #region propertygrid

                // If this throws, the catch only reports it, so _view keeps its previous value.
                _view = new GenericPropertyGrid(_name, string.Empty, _imageList);

                _view.Draw(_nodeAtt.Label);

                #endregion
            }
            catch
            {
                ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToBuildNode), "[NetworkNode][BuildNode]");
            }
        }

        internal override void DrawNode()
        {
            try
            {
                // The view is redrawn with the node label before AreaManager lays it out.
                _view.Draw(_nodeAtt.Label);

                // areas
                AppHelper.AreaManager.DrawGrid(_view, 0, 0, __NODE_AREAS__.LEFT | __NODE_AREAS__.RIGHT);
            }
            catch
            {
                ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToDrawNode), "[NetworkNode][DrawNode]");
            }
        }

        internal override bool CheckValidity(ValidityCheckModes validityCheckMode, out NodeStatus nodeStatus)
        {
            try
            {
                // Any failure in the view's check is logged under the DoCrossChecks tag and
                // rethrown as unableToCheckNode.
                return _view.CheckValidity(validityCheckMode, out nodeStatus);
            }
            catch (Exception e)
            {
                LogManager.LogException(e, "[NetworkNode][DoCrossChecks]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToCheckNode);
            }
        }

        internal override void DefineNodeDependencies()
        {

        }
    }
}

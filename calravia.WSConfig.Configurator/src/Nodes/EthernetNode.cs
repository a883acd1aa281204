/*
 * Ties the Ethernet LAN page of the tree to an EthernetPropertyGrid filled from the project's Lan
 * data. BuildNode creates, fills and draws the grid. It must run before DrawNode and
 * CheckValidity, which both use the _view it sets, and InitNode has nothing to prepare. Build and
 * draw failures are passed to ExceptionManager, while a failed check is logged and rethrown.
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
    /// Tree node of the Ethernet LAN settings (P.Lan), edited in an EthernetPropertyGrid.
    /// </summary>
    internal class EthernetNode : BTTreeNode
    {
        private const string _name = "ethernet";
        private const string _imageKey = "ethernet";

        internal EthernetNode()
            : base(_name, Lang.treeView_ethernet, _imageKey, AppHelper.TreeManager.GetTreeImage(_imageKey))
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
                // A new grid is made on each build, so each build takes the Lan object the project
                // holds at that moment.
                _view = new EthernetPropertyGrid(_name, _imageList);
                _view.SetData(AppHelper.GetProject().Lan);
                _view.Draw(_nodeAtt.Label);
            }
            catch
            {
                ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToBuildNode), "[EthernetNode][BuildNode]");
            }
        }

        internal override void DrawNode()
        {
            try
            {
                _view.Draw(_nodeAtt.Label);
                // LEFT | RIGHT is 3, the whole data area; this page puts no item manager beside
                // its grid.
                AppHelper.AreaManager.DrawGrid(_view, 0, 0, __NODE_AREAS__.LEFT | __NODE_AREAS__.RIGHT);
            }
            catch
            {
                ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToDrawNode), "[EthernetNode][DrawNode]");
            }
        }

        internal override bool CheckValidity(ValidityCheckModes validityCheckMode, out NodeStatus nodeStatus)
        {
            try
            {
                // The check rests wholly on the grid; any exception is logged under the
                // DoCrossChecks tag and turned into unableToCheckNode.
                return _view.CheckValidity(validityCheckMode, out nodeStatus);
            }
            catch (Exception e)
            {
                LogManager.LogException(e, "[EthernetNode][DoCrossChecks]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToCheckNode);
            }
        }

        internal override void DefineNodeDependencies()
        {
        }
    }
}

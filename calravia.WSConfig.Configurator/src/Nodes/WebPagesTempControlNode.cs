/*
 * A tree node for the temperature-control section that shows a generic property grid spanning both
 * node areas. InitNode takes the project's TempControl data; BuildNode must run before DrawNode or
 * CheckValidity because it creates the view. SetStatus shows the node in bold when any of its zone
 * or unit lists has entries; the not-controlled-zones node calls it after each change.
 */
using System;
using calravia.WSConfig.Common.StaticManagers;
using calravia.common.Exceptions;
using calravia.WSConfig.Configurator.Utilities;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.WSConfig.Configurator.Project;
using calravia.common.BTValidator;
using calravia.Common.Entities.Configurators;
using calravia.common.Grids;
using System.Drawing;
using calravia.BTUtils.validation;

namespace calravia.WSConfig.Configurator.Nodes
{
    class WebPagesTempControlNode : BTTreeNode
    {
        private const string _name = "tempControlMain";
        private const string _imageKey = "tempControl";
        /// <summary>
        /// Shared with the child zone nodes, which read the same TempControl object from the
        /// project.
        /// </summary>
        private WSConfigProject.TempControlNode _data;

        #region Constructor
        internal WebPagesTempControlNode() : base(_name, Lang.treeView_tempControl, 
                _imageKey, AppHelper.TreeManager.GetTreeImage(_imageKey)) { ;}
        #endregion

        #region Properties

        internal override IBTView View
        {
            get { return _view; }
        }
        #endregion

        #region Public methods

        internal override NodeAttributes GetNodeAttributes()
        {
            return _nodeAtt;
        }

        internal void SetStatus()
        {
            // Bold when at least one control unit, external-probe zone or not-controlled zone
            // exists; for example, one not-controlled zone and no others gives bold. This needs
            // _data, so InitNode must have run first.
            if (((_data.ControlUnits.Count > 0) || (_data.ExternalProbesZones.Count > 0)
                    || (_data.NotControlledZones.Count > 0)))
            {
                AppHelper.TreeManager.SetTreeNodeFontStyle(GetNodeAttributes().Name, FontStyle.Bold);
            }
            else
            {
                AppHelper.TreeManager.SetTreeNodeFontStyle(GetNodeAttributes().Name, FontStyle.Regular);
            }
        }

        internal override void InitNode()
        {
            try
            {
                // Any failure is logged and rethrown as an init error code, so the node is left
                // without data.
                _data = AppHelper.GetProject().TempControl;
            }
            catch (Exception exc)
            {
                LogManager.LogException(exc, "[WebPagesTempControlNode][InitNode]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToInitNode);
            }
        }

        internal override void BuildNode()
        {
            try
            {
                // Build errors go to the exception manager and are not rethrown, which leaves
                // _view unset if construction failed.
                _view = new GenericPropertyGrid(_name, string.Empty, _imageList);
                _view.Draw(_nodeAtt.Label);
            }
            catch
            {
                StaticManagers.ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToBuildNode), "[WebPagesTempControlNode][BuildNode]");
            }
        }

        internal override void DrawNode()
        {
            try
            {
                _view.Draw(_nodeAtt.Label);
                // Positions 0, 0 with both LEFT and RIGHT place the single grid across both node
                // areas.
                AppHelper.AreaManager.DrawGrid(_view, 0, 0, __NODE_AREAS__.LEFT | __NODE_AREAS__.RIGHT);
            }
            catch
            {
                StaticManagers.ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToDrawNode), "[WebPagesTempControlNode][DrawNode]");
            }
        }

        internal override bool CheckValidity(ValidityCheckModes validityCheckMode, out NodeStatus nodeStatus)
        {
            try
            {
                // Validity comes entirely from the view; a failure is logged and rethrown with the
                // check-node error code.
                return _view.CheckValidity(validityCheckMode, out nodeStatus);
            }
            catch (Exception exc)
            {
                LogManager.LogException(exc, "[WebPagesTempControlNode][DoCrossChecks]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToCheckNode);
            }
        }

        internal override void DefineNodeDependencies()
        {
        }
        #endregion
    }
}

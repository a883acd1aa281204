/*
 * A dynamic tree node for one temperature control unit, identified by id. InitNode loads the unit
 * from the project's temperature control data, shows the node in bold if it has any zones,
 * programs or scenario programs, and creates its child nodes. Zones and programs children are
 * always added, and a scenarios child is added only for the Zones99 unit type. The node's own view
 * is a generic property grid that shows only the label. CheckValidity builds that view on demand
 * if BuildNode has not run yet.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using System.Security;
using calravia.BTUtils.validation;
using calravia.common.Grids;
using calravia.common.Exceptions;
using calravia.WSConfig.Common.StaticManagers;
using calravia.WSConfig.Configurator.Project;
using calravia.WSConfig.Configurator.StaticManagers;
using calravia.WSConfig.Configurator.Utilities;
using calravia.Common.Entities.Configurators;
using calravia.WSConfig.Configurator.Resources.Languages;

namespace calravia.WSConfig.Configurator.Nodes
{
    internal class WebPagesTempControlUnitNode : BTDynamicTreeNode
    {
        private const string _name = "tempControlUnit";

        /// <summary>
        /// Decides whether BuildSubNodes adds the scenarios child.
        /// </summary>
        private readonly WSConfigProject.TempControlNode.ControlUnitTypes _controlUnitType;
        private ControlUnit _data;
        private readonly int _id;

        internal WebPagesTempControlUnitNode(int id, string nodeName, string imageKey, WSConfigProject.TempControlNode.ControlUnitTypes controlUnitTypes) : base(id, _name, nodeName, imageKey, AppHelper.TreeManager.GetTreeImage(imageKey))
        {
            _controlUnitType = controlUnitTypes;
            _id = id;
        }

        #region - Properties -

        internal override IBTView View { get { return _view; } }

        #endregion

        internal override NodeAttributes GetNodeAttributes()
        {
            return _nodeAtt;
        }

        /// <summary>
        /// The node is found by its name. It is bold when at least one of the three lists has
        /// entries, and regular otherwise.
        /// </summary>
        internal void SetStatus()
        {
            if (_data.Zones.Count > 0 || _data.Programs.Count > 0 || _data.ScenarioPrograms.Count > 0) AppHelper.TreeManager.SetTreeNodeFontStyle(GetNodeAttributes().Name, FontStyle.Bold);
            else AppHelper.TreeManager.SetTreeNodeFontStyle(GetNodeAttributes().Name, FontStyle.Regular);
        }

        internal override void InitNode()
        {
            try
            {
                // _data must be loaded here before SetStatus or any child node uses it.
                _data = AppHelper.GetProject().TempControl.GetControlUnitById(_id);
                SetStatus();
                BuildSubNodes();
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, "[WebPagesTempControlUnitNode][InitNode]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToInitNode);
            }
        }

        private void BuildSubNodes()
        {
            // Skips the work if children already exist, so repeated InitNode calls do not add
            // duplicates.
            if (_subNodes != null && _subNodes.Count > 0) return;
            _subNodes = new List<BTTreeNode>();
            // Each child gets this unit's Id and this node's name.
            BTTreeNode zones = new WebPagesTempControlUnitZonesNode(Id, GetNodeAttributes().Name);
            _subNodes.Add(zones);
            SubNodeAdded(this, zones, false);
            BTTreeNode programs = new WebPagesTempControlUnitProgramsNode(Id, GetNodeAttributes().Name);
            _subNodes.Add(programs);
            SubNodeAdded(this, programs, false);
            // Only Zones99 units get a scenarios child.
            if (_controlUnitType == WSConfigProject.TempControlNode.ControlUnitTypes.Zones99)
            {
                BTTreeNode scenarios = new WebPagesTempControlUnitScenariosNode(Id, GetNodeAttributes().Name);
                _subNodes.Add(scenarios);
                SubNodeAdded(this, scenarios, false);
            }
        }

        internal override void BuildNode()
        {
            try
            {
                // The view has no content beyond the node label.
                _view = new GenericPropertyGrid(_name, string.Empty, _imageList);
                _view.Draw(_nodeAtt.Label);
            }
            catch
            {
                ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToBuildNode), "[WebPagesTempControlUnitNode][BuildNode]");
            }
        }

        internal override void DrawNode()
        {
            try
            {
                _view.Draw(_nodeAtt.Label);
                AppHelper.AreaManager.DrawGrid(_view, 0, 0, __NODE_AREAS__.LEFT | __NODE_AREAS__.RIGHT);
            }
            catch
            {
                ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToDrawNode), "[WebPagesTempControlUnitNode][DrawNode]");
            }
        }

        internal override bool CheckValidity(ValidityCheckModes validityCheckMode, out NodeStatus nodeStatus)
        {
            try
            {
                // Validity can be checked before the node was ever shown, so the view is built
                // here when it is missing. If that build fails, BuildNode reports the error and
                // the null view then fails below, where it is logged and rethrown.
                if (_view == null) BuildNode();
                return _view.CheckValidity(validityCheckMode, out nodeStatus);
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, "[WebPagesTempControlUnitNode][DoCrossChecks]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToCheckNode);
            }
        }

        internal override void DefineNodeDependencies() { }
    }
}

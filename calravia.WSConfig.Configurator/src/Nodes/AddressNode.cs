/*
 * Shows the project's address settings in a property grid under one tree node. BuildNode creates
 * the grid, binds it to the project's PiAddress object and draws it. DrawNode redraws the grid and
 * places it across both the left and right areas. Validity checks go straight to the grid.
 * BuildNode has to run before DrawNode and CheckValidity, because it is the only place _view is
 * assigned.
 */
using System;

using static calravia.WSConfig.Configurator.Project.WSConfigProject;
using calravia.WSConfig.Configurator.Resources.Languages;
using Lang = calravia.WSConfig.Configurator.Resources.Languages.Lang;
using Log = calravia.WSConfig.Common.StaticManagers.LogManager;
using ExceptionManager = calravia.WSConfig.Configurator.StaticManagers.ExceptionManager;
using calravia.WSConfig.Configurator.Utilities;
using BTException = calravia.common.Exceptions.BTException;
using calravia.BTUtils.validation;
using calravia.common.Grids;

namespace calravia.WSConfig.Configurator.Nodes
{
	//Address Node
	internal class AddressNode : BTTreeNode
	{
		/// <summary>
		/// Used as both the tree node key and the grid's name.
		/// </summary>
		private const String _name = "address";
		private const String _imageKey = "address";

		internal AddressNode()
			: base(_name, Lang.treeview_address, _imageKey, AppHelper.TreeManager.GetTreeImage(_imageKey))
		{ }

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
			//No action required
		}

		internal override void BuildNode()
		{
			try
			{
                _view = new AddressPropertyGrid(_name, _imageList);
                _view.SetData(AppHelper.GetProject().PiAddress);
                _view.Draw(_nodeAtt.Label);
			}
			catch
			{
				// Build errors go to ExceptionManager and are not rethrown, so a failed build
				// leaves _view null or half-drawn.
				ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToBuildNode), "[addressNode][BuildNode]");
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
				ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToDrawNode), "[addressNode][DrawNode]");
			}
		}

        internal override bool CheckValidity(ValidityCheckModes validityCheckMode, out NodeStatus nodeStatus)
        {
            try
            {
                return _view.CheckValidity(validityCheckMode, out nodeStatus);
            }
            catch (Exception exc)
            {
                Log.LogException(exc, "[AddressNode][DoCrossChecks]");
                // Unlike BuildNode and DrawNode, a failure here is logged and rethrown, so the
                // caller sees it.
                throw new BTException((int)StaticManagers.ErrorCodes.unableToCheckNode);
            }
        }

		internal override void DefineNodeDependencies()
		{
			//No dependencies
		}
	}
}

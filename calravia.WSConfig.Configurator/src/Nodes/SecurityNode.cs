/*
 * Tree node for the security section, with a fixed name and image key and a generic property grid
 * as its view. BuildNode creates the grid and draws it with the node label. DrawNode redraws that
 * same grid and places it in the left and right areas, so it needs BuildNode to have run first.
 * Validity checks are delegated to the grid. Build and draw failures are passed to
 * ExceptionManager, while check failures are logged and rethrown as BTException.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;

using calravia.common.Grids;
using common = calravia.common;
using calravia.WSConfig.Common.StaticManagers;
using calravia.WSConfig.Configurator.Utilities;
using calravia.WSConfig.Configurator.StaticManagers;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.WSConfig.Configurator.Project;

namespace calravia.WSConfig.Configurator.Nodes
{
	internal class SecurityNode : BTTreeNode
	{
		private const string _name = "security";
		private const string _imageKey = "security";
		internal SecurityNode()
			: base(_name,
				Lang.treeView_security,
				_imageKey,
				AppHelper.TreeManager.GetTreeImage(_imageKey))
		{
		}


		internal override common.Grids.IBTView View
		{
			get
			{
				return _view;
			}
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
				// Passes an empty string as the grid's second argument, and the grid shares this
				// node's image list.
				_view = new GenericPropertyGrid(
				_name,
				string.Empty,
				_imageList);

				_view.Draw(_nodeAtt.Label);
			}
			catch
			{
				ExceptionManager.Manage(new common.Exceptions.BTException((int)StaticManagers.ErrorCodes.unableToBuildNode), "[SecurityNode][BuildNode]");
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
				ExceptionManager.Manage(new common.Exceptions.BTException((int)StaticManagers.ErrorCodes.unableToDrawNode), "[SecurityNode][DrawNode]");
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		internal override bool CheckValidity(global::calravia.common.Grids.ValidityCheckModes validityCheckMode,
			out global::calravia.BTUtils.validation.NodeStatus nodeStatus)
		{
			try
			{
				// The node's status comes entirely from its view's check.
				return _view.CheckValidity(validityCheckMode, out nodeStatus);
			}
			catch (Exception ex)
			{
				LogManager.LogException(ex, "[SecurityNode][DoCrossChecks]");
				throw new common.Exceptions.BTException((int)StaticManagers.ErrorCodes.unableToCheckNode);
			}
		}

		internal override void DefineNodeDependencies()
		{
		}
	}
}

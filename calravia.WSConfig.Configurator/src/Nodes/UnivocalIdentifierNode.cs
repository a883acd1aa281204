/*
 * Tree node for the univocal identifier section. BuildNode creates a
 * UnivocalIdentifierPropertyGrid, gives it the project's KeyObjects and draws it with the node
 * label. DrawNode redraws that same view and passes it to the area manager for the left and right
 * areas. CheckValidity hands the check to the view. BuildNode must run before DrawNode or
 * CheckValidity, since both use _view.
 */
using System;
using calravia.common.Grids;
using calravia.BTUtils.validation;
using calravia.common.Exceptions;
using calravia.WSConfig.Configurator.StaticManagers;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.WSConfig.Configurator.Utilities;

namespace calravia.WSConfig.Configurator.Nodes
{
	internal class UnivocalIdentifierNode : BTTreeNode
	{
        private const string _name = "univocalIdentifier";
        private const string _imageKey = "univocalIdentifier";

		#region Costruttori
		internal UnivocalIdentifierNode() :
            base("univocalIdentifier", Lang.treeView_univocalIdentifier, "univocalIdentifier",
                    AppHelper.TreeManager.GetTreeImage("univocalIdentifier"))
		{
		
		}
		#endregion
		#region Proprietï¿½
		internal override IBTView View
		{
			get
			{
				// Returns the view created by BuildNode; before BuildNode has run, this is
				// whatever the base field holds.
				return _view;
			}
		}
		#endregion

		#region Metodi pubblici
        internal override NodeAttributes GetNodeAttributes()
        {
            return _nodeAtt;
        }

        /// <summary>
        /// Nothing to prepare here; all the setup happens in BuildNode.
        /// </summary>
        internal override void InitNode()
        {
        }

		internal override void BuildNode()
		{
			try
			{
				_view = new UnivocalIdentifierPropertyGrid(_name, _imageList);
				// The view keeps the project's KeyObjects as its data before it is drawn for the
				// first time.
				_view.SetData(AppHelper.GetProject().KeyObjects);
				_view.Draw(_nodeAtt.Label);
			}
			catch (Exception)
			{
				// The failure is handled here and not rethrown, so _view can be left unset or
				// undrawn for the later DrawNode and CheckValidity calls.
				ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToBuildNode),
					"[UnivocalIdentifierNode][BuildNode]");
			}
		}


        internal override void DrawNode()
        {
            try
            {
                _view.Draw(_nodeAtt.Label);
                // The view is drawn again before it is placed in the grid areas, so it shows the
                // current data.
                AppHelper.AreaManager.DrawGrid(_view, 0, 0, __NODE_AREAS__.LEFT | __NODE_AREAS__.RIGHT);
            }
            catch (Exception)
            {
                // As in BuildNode, the error is handled by ExceptionManager and not rethrown.
                ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToDrawNode),
                    "[UnivocalIdentifierNode][DrawNode]");
            }
        }


        /// <summary>
        /// Validity comes from the view. Any exception is logged and rethrown as unableToCheckNode.
        /// </summary>
        internal override bool CheckValidity(ValidityCheckModes validityCheckMode, out NodeStatus nodeStatus)
		{
			try
			{
				return _view.CheckValidity(validityCheckMode, out nodeStatus);
			}
			catch (Exception ex)
			{
				Common.StaticManagers.LogManager.LogException(ex, "[univocalIdentifierNode][DoCrossChecks]");
				// The original exception is only logged, and callers see just the
				// unableToCheckNode code.
				throw new BTException((int)StaticManagers.ErrorCodes.unableToCheckNode);
			}
		}

		#region Empty Methods
        internal override void DefineNodeDependencies()
        {
        }
		#endregion
		#endregion
	}
}

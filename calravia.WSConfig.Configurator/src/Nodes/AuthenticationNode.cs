/*
 * Shows the project's authentication settings in a single property grid. BuildNode reads three
 * values from the current project (users, PasswordOpen, SafeCamera), passes them to a new
 * AuthenticationPropertyGrid and draws it. DrawNode redraws that grid and places it across both
 * the left and right areas. Validity checking is left entirely to the grid. InitNode and
 * DefineNodeDependencies do nothing, so the values are read at build time rather than cached.
 */
using System;
using System.Collections.Generic;
using calravia.BTUtils.validation;
using calravia.common.Grids;
using calravia.common.Exceptions;
using calravia.WSConfig.Common.StaticManagers;
using calravia.WSConfig.Configurator.StaticManagers;
using calravia.WSConfig.Configurator.Utilities;
using calravia.WSConfig.Configurator.Resources.Languages;

namespace calravia.WSConfig.Configurator.Nodes
{
    internal class AuthenticationNode : BTTreeNode
    {
        private const string _name = "authentication";
        private const string _imageKey = "authentication";

        /// <summary>
        /// The same string serves as both the node name and the image key, and the tree image is
        /// looked up with that key.
        /// </summary>
        internal AuthenticationNode() : base(_name, Lang.treeView_authentication, _imageKey, AppHelper.TreeManager.GetTreeImage(_imageKey))
        { }

        #region - Properties -

        internal override IBTView View { get { return _view; } }

        #endregion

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
                _view = new AuthenticationPropertyGrid(_name, _imageList);
                // SetData takes one object, so the three project values are packed into a single
                // list, in this order.
                List<object> obj = new List<object>();
                obj.Add(AppHelper.GetProject().Users);
                obj.Add(AppHelper.GetProject().PasswordOpen);
                obj.Add(AppHelper.GetProject().SafeCamera);
                _view.SetData(obj);
                _view.Draw(_nodeAtt.Label);
            }
            catch
            {
                // Build failures go to ExceptionManager and are not rethrown.
                ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToBuildNode), "[UsersNodeNode][BuildNode]");
            }
        }

        internal override void DrawNode()
        {
            try
            {
                // Relies on BuildNode having set _view; if it is null, the exception falls to the
                // catch below.
                _view.Draw(_nodeAtt.Label);
                AppHelper.AreaManager.DrawGrid(_view, 0, 0, __NODE_AREAS__.LEFT | __NODE_AREAS__.RIGHT);
            }
            catch
            {
                ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToDrawNode), "[UsersNodeNode][DrawNode]");
            }
        }

        internal override bool CheckValidity(ValidityCheckModes validityCheckMode, out NodeStatus nodeStatus)
        {
            try
            {
                return _view.CheckValidity(validityCheckMode, out nodeStatus);
            }
            catch (Exception ex)
            {
                // Unlike build and draw, a failed check is logged and then rethrown as a
                // BTException for the caller.
                LogManager.LogException(ex, "[AuthenticationNode][DoCrossChecks]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToCheckNode);
            }
        }

        internal override void DefineNodeDependencies() { }
    }
}

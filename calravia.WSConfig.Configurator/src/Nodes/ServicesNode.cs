using calravia.common.Exceptions;
using calravia.common.Grids;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.WSConfig.Configurator.StaticManagers;
using calravia.WSConfig.Configurator.Utilities;

namespace calravia.WSConfig.Configurator.Nodes
{
    /// <summary>
    /// Nodo di tipo foglia che non dispone di figli
    /// </summary>
    internal class ServicesNode : BTTreeNode
    {
        private const string _name = "services";
        private const string _imageKey = "services";

        //--------------- Costruttore e metodi della classe ---------------

        internal ServicesNode() : base(_name, Lang.treeView_services, _imageKey, AppHelper.TreeManager.GetTreeImage(_imageKey))
        {
        }

        /********* Implementazione di metodi delle interfacce *********/

        internal override IBTView View
        {
            get { return _view; }
        }

        internal override NodeAttributes GetNodeAttributes()
        {
            return _nodeAtt;
        }

        internal override void InitNode() { }

        internal override void BuildNode()
        {
            try
            {
                // A generic grid with an empty second argument and no SetData call. It is drawn
                // here and drawn again in DrawNode.
                _view = new GenericPropertyGrid(_name, string.Empty, _imageList);

                _view.Draw(_nodeAtt.Label);
            }
            catch
            {
                // Reported and swallowed so tree building continues.
                ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToBuildNode), "[ServicesNode][BuildNode]");
            }
        }

        internal override void DrawNode()
        {
            try
            {
                _view.Draw(_nodeAtt.Label);

                // DrawGrid clears the panel and places the view at column 0, row 0, spanning 3
                // rows.
                AppHelper.AreaManager.DrawGrid(_view, 0, 0, __NODE_AREAS__.LEFT | __NODE_AREAS__.RIGHT);
            }
            catch
            {
                ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToDrawNode), "[ServicesNode][DrawNode]");
            }
        }

        /// <summary>
        /// Crosscheck valido in quanto il nodo è un foglia
        /// </summary>
        internal override bool CheckValidity(ValidityCheckModes validityCheckMode, out BTUtils.validation.NodeStatus nodeStatus)
        {
            try
            {
                // Validity comes entirely from the view. Exceptions are logged and rethrown as
                // unableToCheckNode.
                return _view.CheckValidity(validityCheckMode, out nodeStatus);
            }
            catch (System.Exception e)
            {
                Common.StaticManagers.LogManager.LogException(e, "[ServicesNode][DoCrossChecks]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToCheckNode);
            }
        }

        /// <summary>
        /// Metodo ereditato ma non utilizzato
        /// </summary>
        internal override void DefineNodeDependencies()
        {
        }
    }
}

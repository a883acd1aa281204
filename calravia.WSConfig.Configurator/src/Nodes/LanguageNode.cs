using calravia.common.Exceptions;
using calravia.common.Grids;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.WSConfig.Configurator.Utilities;
using calravia.WSConfig.Configurator.StaticManagers;

namespace calravia.WSConfig.Configurator.Nodes
{
    /// <summary>
    /// Nodo di tipo foglia che non dispone di figli
    /// </summary>
    internal class LanguageNode : BTTreeNode
    {
        private const string _name = "language";
        private const string _imageKey = "language";

        //--------------- Costruttore e metodi della classe ---------------

        internal LanguageNode() : base (_name, Lang.treeView_language, _imageKey, AppHelper.TreeManager.GetTreeImage(_imageKey))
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
                // A new view is created on every build, loaded with the project's language
                // settings, and drawn once with the node label.
                _view = new LanguagePropertyGrid(_name, _imageList);
                _view.SetData(AppHelper.GetProject().Language);
                _view.Draw(_nodeAtt.Label);
            }
            catch
            {
                // Any failure is reported and swallowed so tree building goes on. The node may
                // then be left with a view that was never loaded or drawn.
                ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToBuildNode), "[LanguageNode][BuildNode]");
            }
        }

        internal override void DrawNode()
        {
            try
            {
                // The view is redrawn before being placed so it shows current data. DrawGrid then
                // clears the panel and puts it at column 0, row 0, spanning 3 rows.
                _view.Draw(_nodeAtt.Label);

                AppHelper.AreaManager.DrawGrid(_view, 0, 0, __NODE_AREAS__.LEFT | __NODE_AREAS__.RIGHT);
            }
            catch
            {
                ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToDrawNode), "[LanguageNode][DrawNode]");
            }
        }

        /// <summary>
        /// Crosscheck valido in quanto il nodo è un foglia
        /// </summary>
        internal override bool CheckValidity(ValidityCheckModes validityCheckMode, out BTUtils.validation.NodeStatus nodeStatus)
        {
            try
            {
                // Validity comes entirely from the view. Any exception is logged and replaced with
                // unableToCheckNode, so the original error is kept only in the log.
                return _view.CheckValidity(validityCheckMode, out nodeStatus);
            }
            catch (System.Exception e)
            {
                Common.StaticManagers.LogManager.LogException(e, "[LanguageNode][DoCrossChecks]");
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

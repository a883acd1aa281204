/*
 * Validates every page of the project tree in one pass. Each page is checked in Full mode when all
 * checks are asked for or it is the selected page, and in Dependent mode otherwise. Each page is
 * then recolored in the tree and counted in the progress events. The collected statuses are raised
 * through PrjValidityRecalculated.
 */
using System.Collections.Generic;
using calravia.BTUtils.validation;
using calravia.common.Grids;
using calravia.WSConfig.Configurator.Nodes;
using calravia.WSConfig.Configurator.Utilities;

namespace calravia.WSConfig.Configurator.Managers
{
    /// <summary>
    /// Checks the pages of the tree: all of them fully when asked, else the selected one fully
    /// and the others on what depends on other pages. Pages with errors are marked in the tree;
    /// the statuses go to PrjValidityRecalculated.
    /// </summary>
    internal class ProjectValidationManager
    {
        private static ProjectValidationManager _instance;

        internal event StartProgressEventHandler StartProgress;
        internal event StopProgressEventHandler StopProgress;
        internal event ReportProgressEventHandler ReportProgress;
        internal event PrjValidityRecalculatedEventHandler PrjValidityRecalculated;

        /// <summary>
        /// Singleton; after ReleaseInstance the next call builds a new instance, which has none of
        /// the old one's event handlers.
        /// </summary>
        internal static ProjectValidationManager GetInstance()
        {
            if (_instance == null)
                _instance = new ProjectValidationManager();
            return _instance;
        }

        internal static void ReleaseInstance()
        {
            _instance = null;
        }

        internal void RecalculatePrjValidity(BTTreeNode selectedNode, bool redrawRequired, bool doAllChecks)
        {
            List<BTTreeNode> nodes = AppHelper.TreeManager.AllNodes;
            NodeListStatus nodeListStatus = new NodeListStatus();
            if (StartProgress != null)
                StartProgress(nodes.Count);
            try
            {
                for (int i = 0; i < nodes.Count; i++)
                {
                    if (nodes[i].View == null)
                        nodes[i].BuildNode();
                    NodeStatus nodeStatus;
                    ValidityCheckModes mode = doAllChecks || nodes[i] == selectedNode ? ValidityCheckModes.Full : ValidityCheckModes.Dependent;
                    // A page is valid only if its check returns true and its status records no
                    // errors.
                    bool isValid = nodes[i].CheckValidity(mode, out nodeStatus) && !nodeStatus.HasErrors();
                    nodeListStatus.Add(nodes[i].GetNodeAttributes().Name, nodeStatus);
                    AppHelper.TreeManager.MarkNodeValidity(nodes[i], isValid);
                    // Reports i + 1, so the last report equals the count passed to StartProgress.
                    if (ReportProgress != null)
                        ReportProgress(i + 1);
                }
            }
            finally
            {
                // In finally, so the progress stops even when a check throws; in that case
                // PrjValidityRecalculated is not raised.
                if (StopProgress != null)
                    StopProgress();
            }

            if (PrjValidityRecalculated != null)
                PrjValidityRecalculated(nodeListStatus);
            if (redrawRequired && selectedNode != null)
                selectedNode.DrawNode();
        }
    }
}

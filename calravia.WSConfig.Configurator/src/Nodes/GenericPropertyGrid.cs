/*
 * Draws a property grid for a node that has no editable data. Draw builds only a root category,
 * labelled with the node label and carrying the comment given at construction. SetData ignores its
 * argument, so nothing but the label and that stored comment ever reaches the grid. CheckValidity
 * always returns true and only resets status flags.
 */
using System;
using calravia.common.Grids;
using calravia.BTUtils.validation;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.WSConfig.Configurator.StaticManagers;
using calravia.common.Exceptions;
using calravia.WSConfig.Common;
using System.Windows.Forms;

namespace calravia.WSConfig.Configurator.Nodes
{
    internal class GenericPropertyGrid : WSPropertyGrid
    {
        /// <summary>
        /// The comment is kept because each Draw creates a new root category and must set the
        /// comment on it again.
        /// </summary>
        private readonly string _nodeComment;


        #region Costruttori

        internal GenericPropertyGrid(string nodeName,string nodeComment, ImageList imageList)
            : base(nodeName,imageList)
        {
            base.LeftColumnWidth = 0;
            this._nodeComment = nodeComment;
        }
        #endregion

        #region Funzioni pubbliche

        public override void SetData(object data)
        {
        }

        public override void Draw(string nodeLabel)
        {
            try
            {
                base.Draw(nodeLabel);
                RootEnum = AppendRootCategory(-1, nodeLabel);
                RootEnum.Property.ImageIndex = (int)eImages.root;
                RootEnum.Property.Comment = this._nodeComment;
            }
            catch (Exception ex)
            {
                Common.StaticManagers.LogManager.LogException(ex,"[GenericPropertyGrid][Draw]");
                // The original exception is only logged here, and callers receive just the
                // unableToDrawView code.
                throw new BTException((int)StaticManagers.ErrorCodes.unableToDrawView);
            }
        }


        /// <summary>
        /// No checks here; always valid. Full mode resets every status, other modes only the
        /// dependent ones.
        /// </summary>
        public override bool CheckValidity(ValidityCheckModes validityCheckMode, out NodeStatus nodeStatus)
        {
            nodeStatus = CurrentNodeStatus;
            if (validityCheckMode == ValidityCheckModes.Full)
            {
                nodeStatus.ResetAll();
            }
            else
            {
                nodeStatus.ResetDependent();
            }
            return true;
        }

        #endregion
    }
}

using System.Collections.Generic;
using System.Drawing;

namespace calravia.WSConfig.Configurator.Nodes
{
    /// <summary>The rows a page's grid takes in the data area; LEFT | RIGHT is the whole area.</summary>
    internal static class __NODE_AREAS__
    {
        internal const int LEFT = 2;
        internal const int RIGHT = 1;
    }

    /// <summary>
    /// A page whose sub-pages come and go with the project's data (one per item); Id is the
    /// item's, -1 for none. SubNodeAdded hangs a new sub-page in the tree.
    /// </summary>
    internal abstract class BTDynamicTreeNode : BTTreeNode
    {
        protected List<BTTreeNode> _subNodes;

        internal BTDynamicTreeNode(int id, string name, string label, string imageKey, Image image) : base(name, label, imageKey, image)
        {
            Id = id;
        }

        internal int Id { get; private set; }

        /// <summary>Drops the sub-pages, so that InitNode builds them again from the data.</summary>
        internal void ClearSubNodes()
        {
            _subNodes = null;
        }

        protected SubNodeLifeHandler SubNodeAdded = (father, child, expand) =>
        {
            Utilities.AppHelper.TreeManager.AddSubNode(father, child, expand);
        };
    }
}

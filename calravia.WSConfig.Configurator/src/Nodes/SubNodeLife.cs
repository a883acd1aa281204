/*
 * Declares a callback that receives two tree nodes and an expand flag.
 */
namespace calravia.WSConfig.Configurator.Nodes
{
    internal delegate void SubNodeLifeHandler(BTTreeNode father,
		BTTreeNode child, bool expand);

    
        }

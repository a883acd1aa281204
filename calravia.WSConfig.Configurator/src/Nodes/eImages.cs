namespace calravia.WSConfig.Configurator.Nodes
{
    /// <summary>
    /// Image indexes of a node's image list: the tree image comes first.
    /// </summary>
    internal enum eImages
    {
        root = 0
    }
}

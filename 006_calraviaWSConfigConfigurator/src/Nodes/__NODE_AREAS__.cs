namespace calravia.WSConfig.Configurator.Nodes
{
    /// <summary>
    /// Row spans of the data area: LEFT | RIGHT fills it, LEFT leaves the last row to a manager.
    /// </summary>
    internal static class __NODE_AREAS__
    {
        internal const int LEFT = 2;
        internal const int RIGHT = 1;
    }
}

namespace calravia.WSConfig.Configurator.Nodes
{
    /// <summary>
    /// Slots of a two-entry list: the disabled entry comes first.
    /// </summary>
    internal enum ModelValue
    {
        Disabled = 0,
        Enabled = 1
    }
}

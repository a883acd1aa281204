namespace calravia.Plugins.OpenCommandNitoo
{
    /// <summary>
    /// System of a wireless command frame: the number before "#2*" (1 lights, 2 automation,
    /// 25 scenarios); Undefined when the frame names none of them.
    /// </summary>
    public enum NitooSystem
    {
        Undefined,
        Lights,
        Automation,
        Scenarios
    }

    /// <summary>
    /// Kind of address of a frame: plain digits (Normal), '#' (Group) or "0#" (Broadcast).
    /// </summary>
    public enum NitooCommandType
    {
        Normal,
        Group,
        Broadcast
    }
}

using System;

namespace calravia.Plugins.IPAddress
{
    /// <summary>
    /// Type of the ip address
    /// </summary>
    public enum IPType
    {
        /// <summary>
        /// The integer passed to the utility constructors maps here: 0 is classicIP, 1 is mask.
        /// </summary>
        classicIP,
        mask
    }
}

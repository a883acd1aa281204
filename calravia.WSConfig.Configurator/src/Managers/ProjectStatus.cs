/*
 * Defines project save states as bit flags, so the states can be combined with bitwise OR.
 */
using System;

namespace calravia.WSConfig.Configurator.Managers
{
    /// <summary>
    /// The values 1, 2 and 4 are distinct bits, and Undefined (0) means that no bit is set.
    /// </summary>
    [Flags]
    internal enum ProjectStatus
    {
        Undefined = 0,
        NotSaved = 1,
        Saved = 2,
        Modified = 4
    }
}

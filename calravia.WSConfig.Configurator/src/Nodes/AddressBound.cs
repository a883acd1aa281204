/*
 * Enumerates three positions, Single, Lower and Upper, with the fixed values 0, 1 and 2.
 */
using System;

namespace calravia.WSConfig.Configurator.Nodes
{
    public enum AddressBound
    {
        Single = 0,
        Lower = 1,
        Upper = 2
    }
}

using System.Threading;

namespace calravia.WSConfig.Configurator.Utilities
{
    /// <summary>Hands out the session ids of the tree nodes: a new number at each call.</summary>
    internal static class TicketManager
    {
        private static int _lastID;

        internal static int GetNewID()
        {
            return Interlocked.Increment(ref _lastID);
        }
    }
}

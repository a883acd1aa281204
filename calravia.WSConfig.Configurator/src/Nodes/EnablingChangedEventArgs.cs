using System;

namespace calravia.WSConfig.Configurator.Nodes
{
    /// <summary>
    /// Carries the new enabling value ("0" = off) of a page's service.
    /// </summary>
    internal class EnablingChangedEventArgs : EventArgs
    {
        public string value;

        internal EnablingChangedEventArgs(string value)
        {
            this.value = value;
        }
    }
}

using System.Collections;

namespace calravia.Plugins.OpenCommandNitoo
{
    /// <summary>
    /// Receives the edited item list when the plugin form confirms.
    /// </summary>
    public delegate void PrpConfirmClickedEventHandler(ArrayList tmpItemList);
}

/*
 * Declares the delegate PrpOpenFrame uses to hand over its edited item list.
 */
using System.Collections;

namespace calravia.Plugins.OpenFrame
{
    public delegate void PrpConfirmClickedEventHandler(ArrayList tmpItemList);
}

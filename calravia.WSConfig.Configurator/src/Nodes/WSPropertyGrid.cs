using System.Windows.Forms;
using calravia.common.Grids.GridEXes;
using calravia.common.Grids.PropertyGrids;

namespace calravia.WSConfig.Configurator
{
    /// <summary>A page's property grid in the configurator's data area.</summary>
    internal class WSPropertyGrid : BTPropertyGrid
    {
        internal WSPropertyGrid(string nodeName, ImageList imageList) : base(nodeName, imageList)
        {
        }
    }

    /// <summary>A page's data grid in the configurator's data area.</summary>
    internal class WSGridEx : BTGridEx
    {
        internal WSGridEx(string nodeName, ImageList imageList) : base(nodeName, imageList)
        {
        }
    }
}

using System;
using System.Collections;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using VisualHint.SmartPropertyGrid;

namespace calravia.Plugins
{
    /// <summary>
    /// The property grid of a plug-in dialog: rows numbered by Id, the item count, and the icon
    /// lists shown beside the entries of its dropdowns.
    /// </summary>
    public abstract class TiPropertyGrid : VisualHint.SmartPropertyGrid.PropertyGrid
    {
        public int Id { get; set; }

        public string Label { get; set; }

        public int ElementNumber { get; set; }

        public PropertyEnumerator RootEnum { get; set; }

        public ImageList[] ImageListValues { get; set; }

        public ResourceManager ImgResourceManager { get; set; }

        /// <summary>
        /// Appends count copies of icon to icon list listIndex; a missing icon gives blank images,
        /// so the later entries keep their places.
        /// </summary>
        public void FillValuesIcons(Icon icon, int listIndex, int count)
        {
            Image image = icon != null ? icon.ToBitmap() : new Bitmap(16, 16);
            for (int i = 0; i < count; i++)
            {
                ImageListValues[listIndex].Images.Add(image);
            }
        }

        public abstract void RePopulate(int focusIndex);

        public abstract void Populate(string label, ArrayList tmpPluginsItemList, int focusIndex);

        public abstract void Populate(string label, ArrayList tmpPluginsItemList, int focusIndex, bool isMultiple);

        public abstract void Populate(string label, ArrayList tmpPluginsItemList, int focusIndex, bool isMultiple, bool isPointToPoint);
    }
}

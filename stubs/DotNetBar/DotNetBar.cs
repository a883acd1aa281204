// Stand-in for DevComponents DotNetBar, a commercial WinForms control suite that can't be had:
// the form base, the tab-strip move arguments and the reflection picture the program uses, on
// plain WinForms.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    public class Office2007Form : Form
    {
        // Glass drawing of the frame is left to the system; the setting is kept.
        public bool EnableGlass { get; set; } = true;
    }

    public class TabStripTabMovedEventArgs : EventArgs
    {
        public TabStripTabMovedEventArgs(int oldIndex, int newIndex)
        {
            OldIndex = oldIndex;
            NewIndex = newIndex;
        }

        public int OldIndex { get; private set; }

        public int NewIndex { get; private set; }
    }

    public enum eStyleTextAlignment
    {
        Near,
        Center,
        Far
    }

    public class ElementStyle
    {
        public eStyleTextAlignment TextAlignment { get; set; }
    }
}

namespace DevComponents.DotNetBar.Controls
{
    /// <summary>
    /// Shows an image in the upper two thirds, aligned by BackgroundStyle.TextAlignment, with its
    /// faded mirror image below.
    /// </summary>
    public class ReflectionImage : Control
    {
        private Image _image;

        public ReflectionImage()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
        }

        public ElementStyle BackgroundStyle { get; } = new ElementStyle();

        public Image Image
        {
            get { return _image; }
            set { _image = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (_image == null)
                return;
            int h = Math.Min(_image.Height, Height * 2 / 3);
            int w = _image.Width * h / _image.Height;
            int x = BackgroundStyle.TextAlignment == eStyleTextAlignment.Near ? 0
                : BackgroundStyle.TextAlignment == eStyleTextAlignment.Center ? (Width - w) / 2 : Width - w;
            e.Graphics.DrawImage(_image, x, 0, w, h);
            using (var attributes = new ImageAttributes())
            {
                attributes.SetColorMatrix(new ColorMatrix { Matrix33 = 0.3f });
                var mirror = new[] { new Point(x, 2 * h), new Point(x + w, 2 * h), new Point(x, h) };
                e.Graphics.DrawImage(_image, mirror, new Rectangle(0, 0, _image.Width, _image.Height), GraphicsUnit.Pixel, attributes);
            }
        }
    }
}

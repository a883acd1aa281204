// Stand-in for the Janus GridEX edit controls (Janus.Windows.GridEX.EditControls), a commercial
// WinForms suite that can't be had: the text boxes the forms use, on the WinForms TextBox.
using System.Drawing;
using System.Windows.Forms;

namespace Janus.Windows.GridEX.EditControls
{
    public class EditBase : TextBox
    {
        public Color FlatBorderColor { get; set; }

        public Office2007ColorScheme Office2007ColorScheme { get; set; }

        public VisualStyle VisualStyle { get; set; }

        public TextAlignment TextAlignment
        {
            get { return TextAlign == HorizontalAlignment.Center ? TextAlignment.Center : TextAlign == HorizontalAlignment.Right ? TextAlignment.Far : TextAlignment.Near; }
            set { TextAlign = value == TextAlignment.Center ? HorizontalAlignment.Center : value == TextAlignment.Far ? HorizontalAlignment.Right : HorizontalAlignment.Left; }
        }
    }

    public class EditBox : EditBase
    {
    }

    public class MaskedEditBox : EditBox
    {
        // No mask is set by the forms, so there are no literals to leave out of Text.
        public bool IncludeLiterals { get; set; }
    }
}

// Stand-in for the Janus UI controls (Janus.Windows.UI, .UI.Dock, .EditControls), a commercial
// WinForms suite that can't be had: the button, group box and combo box the forms use, on the
// plain WinForms controls. The Office look settings are kept; drawing is left to WinForms.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Janus.Windows.UI
{
    public enum VisualStyle
    {
        Office2003,
        Office2007,
        Office2010
    }

    public enum Office2007ColorScheme
    {
        Default,
        Silver
    }
}

namespace Janus.Windows.UI.Dock
{
    public enum PanelVisualStyle
    {
        Office2003,
        Office2007
    }
}

namespace Janus.Windows.EditControls
{
    public enum ComboStyle
    {
        Combo,
        DropDownList
    }

    public class UIButton : Button
    {
        private Icon _icon;

        public UIButton()
        {
            TextImageRelation = TextImageRelation.ImageBeforeText;
        }

        public Icon Icon
        {
            get { return _icon; }
            set { _icon = value; Image = value == null ? null : value.ToBitmap(); }
        }

        public bool ShowFocusRectangle { get; set; } = true;

        protected override bool ShowFocusCues
        {
            get { return ShowFocusRectangle && base.ShowFocusCues; }
        }

        public Janus.Windows.UI.Office2007ColorScheme Office2007ColorScheme { get; set; }

        public Janus.Windows.UI.VisualStyle VisualStyle { get; set; }
    }

    public class UIGroupBox : GroupBox, ISupportInitialize
    {
        public Janus.Windows.UI.Office2007ColorScheme Office2007ColorScheme { get; set; }

        public Janus.Windows.UI.Dock.PanelVisualStyle VisualStyle { get; set; }

        public void BeginInit()
        {
            SuspendLayout();
        }

        public void EndInit()
        {
            ResumeLayout();
        }
    }

    public class UIComboBox : ComboBox
    {
        public ComboStyle ComboStyle
        {
            get { return DropDownStyle == ComboBoxStyle.DropDownList ? ComboStyle.DropDownList : ComboStyle.Combo; }
            set { DropDownStyle = value == ComboStyle.DropDownList ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown; }
        }

        public Janus.Windows.UI.VisualStyle VisualStyle { get; set; }

        // Without a data source the item given to Items.Add is the value.
        public new object SelectedValue
        {
            get { return SelectedItem; }
        }
    }
}

using System;
using System.Drawing;
using System.Windows.Forms;

namespace calravia.Plugins
{
    /// <summary>
    /// The plug-in dialog: one column of two rows above the Cancel and Confirm buttons. The grid
    /// spans both rows, or takes the first with the item manager in the second. Confirm raises
    /// ConfirmClicked and leaves closing to the plug-in; Cancel closes.
    /// </summary>
    public class PluginsForm : Form
    {
        public event ConfirmClickedEventHandler ConfirmClicked;

        protected Button uiButtonCancel;
        protected Button uiButtonConfirm;
        private readonly TableLayoutPanel _layout;

        public PluginsForm()
        {
            _layout = new TableLayoutPanel();
            _layout.Dock = DockStyle.Fill;
            _layout.ColumnCount = 1;
            _layout.RowCount = 2;
            _layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            _layout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            _layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));

            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.Dock = DockStyle.Bottom;
            buttons.AutoSize = true;
            buttons.FlowDirection = FlowDirection.RightToLeft;
            uiButtonConfirm = new Button();
            uiButtonConfirm.Name = "uiButtonConfirm";
            uiButtonConfirm.Click += new EventHandler(uiButtonConfirm_Click);
            uiButtonCancel = new Button();
            uiButtonCancel.Name = "uiButtonCancel";
            uiButtonCancel.Click += new EventHandler(uiButtonCancel_Click);
            buttons.Controls.Add(uiButtonConfirm);
            buttons.Controls.Add(uiButtonCancel);

            Controls.Add(_layout);
            Controls.Add(buttons);
            Size = new Size(400, 427);
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            MinimizeBox = false;
            MaximizeBox = false;
        }

        /// <summary>
        /// Places a control in the layout, filling its cell.
        /// </summary>
        public void DrawFormElement(Control control, int column, int row, int rowSpan)
        {
            control.Dock = DockStyle.Fill;
            _layout.Controls.Add(control, column, row);
            _layout.SetRowSpan(control, rowSpan);
        }

        private void uiButtonConfirm_Click(object sender, EventArgs e)
        {
            if (ConfirmClicked != null)
            {
                ConfirmClicked();
            }
        }

        private void uiButtonCancel_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}

using System;
using System.Windows.Forms;

namespace calravia.Plugins
{
    /// <summary>
    /// The Add and Remove buttons under a list of plug-in items.
    /// </summary>
    public class PluginsItemManager : UserControl
    {
        public event AddClickedEventHandler AddClicked;
        public event DeleteClickedEventHandler DeleteClicked;

        public Button uiButtonAdd;
        public Button uiButtonRemove;

        public PluginsItemManager()
        {
            FlowLayoutPanel panel = new FlowLayoutPanel();
            panel.Dock = DockStyle.Fill;
            uiButtonAdd = new Button();
            uiButtonAdd.Text = "Add";
            uiButtonAdd.Click += new EventHandler(uiButtonAdd_Click);
            uiButtonRemove = new Button();
            uiButtonRemove.Text = "Remove";
            uiButtonRemove.Click += new EventHandler(uiButtonRemove_Click);
            panel.Controls.Add(uiButtonAdd);
            panel.Controls.Add(uiButtonRemove);
            Controls.Add(panel);
            Height = uiButtonAdd.Height + 8;
        }

        private void uiButtonAdd_Click(object sender, EventArgs e)
        {
            if (AddClicked != null)
            {
                AddClicked();
            }
        }

        private void uiButtonRemove_Click(object sender, EventArgs e)
        {
            if (DeleteClicked != null)
            {
                DeleteClicked();
            }
        }
    }
}

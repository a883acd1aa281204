/*
 * A user control with Add and Remove buttons in a flow panel. Each click is passed on as the
 * parameterless AddClicked or DeleteClicked event, and the subscriber decides what is added or
 * removed.
 */
using System;
using System.Resources;
using System.Windows.Forms;

namespace calravia.Plugins
{
    /// <summary>
    /// The Add and Remove buttons under a list of plug-in items, in the thread's UI language.
    /// </summary>
    public class PluginsItemManager : UserControl
    {
        /// <summary>
        /// Static, so every instance shares one manager. GetString gives null for a missing key,
        /// which leaves that button's caption blank.
        /// </summary>
        private static readonly ResourceManager Texts = new ResourceManager("calravia.Plugins.Texts", typeof(PluginsItemManager).Assembly);

        public event AddClickedEventHandler AddClicked;
        public event DeleteClickedEventHandler DeleteClicked;

        public Button uiButtonAdd;
        public Button uiButtonRemove;

        public PluginsItemManager()
        {
            FlowLayoutPanel panel = new FlowLayoutPanel();
            panel.Dock = DockStyle.Fill;
            uiButtonAdd = new Button();
            uiButtonAdd.Text = Texts.GetString("add");
            uiButtonAdd.Click += new EventHandler(uiButtonAdd_Click);
            uiButtonRemove = new Button();
            uiButtonRemove.Text = Texts.GetString("remove");
            uiButtonRemove.Click += new EventHandler(uiButtonRemove_Click);
            panel.Controls.Add(uiButtonAdd);
            panel.Controls.Add(uiButtonRemove);
            Controls.Add(panel);
            // The control is one button high plus 8 pixels, which fits the single row of buttons.
            Height = uiButtonAdd.Height + 8;
        }

        private void uiButtonAdd_Click(object sender, EventArgs e)
        {
            // With no subscriber the click does nothing; the same holds for Remove.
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

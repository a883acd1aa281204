/*
 * Start window with five buttons, each of which runs one controller call. Entry adds the buttons
 * to the top-down panel in the order they are created. Around each action it points
 * AppController.MainFormRef at this form and restores the main form afterwards, even on error; any
 * exception is logged and shown, not rethrown. SetText fills the captions from the language
 * resources and then raises TextChanged. Closing the window with its close box does not close it
 * but asks the controller to exit.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using calravia.WSConfig.Configurator.Managers;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.WSConfig.Configurator.StaticManagers;
using calravia.WSConfig.Configurator.Utilities;
using DevComponents.DotNetBar;

namespace calravia.WSConfig.Configurator
{
    /// <summary>
    /// The first window: new project, open project, receive the configuration from the device,
    /// update its firmware, exit. The start menu stands for the main form as the parent of what
    /// it opens, so a cancelled dialog comes back here.
    /// </summary>
    internal class StartMenuForm : Office2007Form
    {
        private readonly Button _new, _open, _receive, _firmwareUpdate, _exit;
        private readonly FlowLayoutPanel _panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, Padding = new Padding(40, 20, 40, 20) };

        /// <summary>
        /// Hides Form.TextChanged with a parameterless event that only SetText raises, after all
        /// captions are set.
        /// </summary>
        internal new event TextChangedEventHandler TextChanged;

        internal StartMenuForm()
        {
            Tag = "standardForm/mainOffice2007Form";
            ClientSize = new Size(340, 290);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;

            // The order of the Entry calls is the order of the buttons on screen. Only New hides
            // this form before the controller runs; the other actions leave it visible, and some
            // pass it in as the owner.
            _new = Entry(() =>
            {
                Hide();
                AppHelper.Controller.NewProject();
            });
            _open = Entry(() => AppHelper.Controller.OpenProject(true));
            _receive = Entry(() => AppHelper.Controller.UploadAction(this, true));
            _firmwareUpdate = Entry(() => AppHelper.Controller.UpdateFirmwareAction(this, true));
            _exit = Entry(() => AppHelper.Controller.Exit(true));
            Controls.Add(_panel);
        }

        private Button Entry(Action action)
        {
            Button button = new Button { Size = new Size(260, 40) };
            button.Click += delegate
            {
                try
                {
                    // Set before the action so that whatever the action opens takes this form as
                    // its parent.
                    AppController.MainFormRef = this;
                    action();
                }
                catch (Exception ex)
                {
                    // The exception ends here: it is logged and shown, and the start menu stays
                    // open.
                    ExceptionManager.Manage(ex, "[StartMenuForm][Entry]");
                }
                finally
                {
                    // Restored in finally, so an action that throws does not leave the start menu
                    // as the main form reference.
                    AppController.MainFormRef = AppHelper.AppMainForm;
                }
            };
            _panel.Controls.Add(button);
            return button;
        }

        internal void SetText()
        {
            Text = AppAttributes.SoftwareFriendlyName;
            _new.Text = Lang.mainForm_menu_new;
            _open.Text = Lang.mainForm_menu_open;
            _receive.Text = Lang.mainForm_menu_receive;
            _firmwareUpdate.Text = Lang.mainForm_menu_firmwareUpdate;
            _exit.Text = Lang.mainForm_menu_exit;
            // Null when no handler is attached.
            if (TextChanged != null)
                TextChanged();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            // Only a close started by the user is cancelled and turned into the controller's exit;
            // closes for other reasons go through.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                AppHelper.Controller.Exit(true);
            }
        }
    }
}

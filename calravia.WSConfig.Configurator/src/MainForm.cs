/*
 * Builds the configurator's main window and routes its menu commands to AppHelper.Controller.
 * Every menu click goes through Run, which hands any exception to ExceptionManager so none escapes
 * the event. Device commands are also wrapped by DeviceAction, which raises StartRotatingProgress
 * before the operation and StopRotatingProgress after it, even when the operation fails. The
 * constructor leaves the menu captions empty and SetText fills them. ChangeLanguage refreshes
 * those captions and the start menu form's texts, then raises TextChanged.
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
    /// The configurator's window: the menu of the project and device commands, the tree of the
    /// project's pages, the data area showing the selected page, and the status bar.
    /// </summary>
    internal class MainForm : Office2007Form
    {
        internal StatusStrip uiStatusBar = new StatusStrip();
        internal TreeView treeView = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
        internal TableLayoutPanel dataArea = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 1, RowCount = 3 };

        private readonly MenuStrip _menu = new MenuStrip();
        private readonly ToolStripMenuItem _file = new ToolStripMenuItem(), _new, _open, _save, _saveAs, _exit;
        private readonly ToolStripMenuItem _device = new ToolStripMenuItem(), _send, _receive, _firmwareUpdate, _deviceInfo;
        private readonly ToolStripMenuItem _language = new ToolStripMenuItem();

        /// <summary>
        /// Hides Control.TextChanged: this event is raised only by ChangeLanguage after the texts
        /// have been reset, not when the Text property changes.
        /// </summary>
        internal new event TextChangedEventHandler TextChanged;
        internal event StartStopRotatingProgressEventHandler StartRotatingProgress, StopRotatingProgress;

        internal MainForm()
        {
            Tag = "standardForm/mainOffice2007Form";
            Size = new Size(900, 600);
            StartPosition = FormStartPosition.CenterScreen;

            // Items are created with no caption, so SetText must run before the menu is readable;
            // only New, Open and Save get shortcuts.
            _new = Command(_file, Keys.Control | Keys.N, () => AppHelper.Controller.NewProject());
            _open = Command(_file, Keys.Control | Keys.O, () => AppHelper.Controller.OpenProject(false));
            _save = Command(_file, Keys.Control | Keys.S, () => AppHelper.Controller.SaveProject(false));
            _saveAs = Command(_file, Keys.None, () => AppHelper.Controller.SaveProject(true));
            _exit = Command(_file, Keys.None, () => AppHelper.Controller.Exit(true));
            // An exception from a device operation still reaches Run, but only after
            // DeviceAction's finally block has stopped the rotating progress.
            _send = Command(_device, Keys.None, () => DeviceAction(() => AppHelper.Controller.DownloadExtraAndConfAction(this, true)));
            _receive = Command(_device, Keys.None, () => DeviceAction(() => AppHelper.Controller.UploadAction(this, true)));
            _firmwareUpdate = Command(_device, Keys.None, () => DeviceAction(() => AppHelper.Controller.UpdateFirmwareAction(this, true)));
            _deviceInfo = Command(_device, Keys.None, () => DeviceAction(() => AppHelper.Controller.RequestDeviceInfoAction(this)));
            // There is one entry per code in the comma-separated list. The underscore becomes a
            // hyphen only for the culture lookup: "zh_TW" looks up "zh-TW" and shows that
            // culture's native name, while ChangeLanguage still receives "zh_TW".
            foreach (string code in AppAttributes.AppLanguages.Split(','))
            {
                // A local inside the loop, so each click handler captures its own trimmed code.
                string language = code.Trim();
                _language.DropDownItems.Add(GenericUtilities.GetCulture(language.Replace('_', '-')).NativeName, null, (s, e) => Run(() => ChangeLanguage(language)));
            }
            _menu.Items.AddRange(new ToolStripItem[] { _file, _device, _language });

            // Three rows: the first takes all the height left after the two fixed rows of 28 and
            // 40 pixels.
            dataArea.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            dataArea.RowStyles.Add(new RowStyle(SizeType.Absolute, 28F));
            dataArea.RowStyles.Add(new RowStyle(SizeType.Absolute, 40F));
            // The split gets the client size before the splitter is placed, so that a distance of
            // 260 fits inside it. FixedPanel.Panel1 keeps the tree panel at that width when the
            // window is resized.
            SplitContainer split = new SplitContainer { Size = ClientSize, FixedPanel = FixedPanel.Panel1 };
            split.SplitterDistance = 260;
            split.Dock = DockStyle.Fill;
            split.Panel1.Controls.Add(treeView);
            split.Panel2.Controls.Add(dataArea);
            // The filling split is added before the menu and the status bar. WinForms docks
            // later-added controls first, so the menu and status bar take the top and bottom edges
            // and the split fills what remains.
            Controls.Add(split);
            Controls.Add(_menu);
            Controls.Add(uiStatusBar);
            MainMenuStrip = _menu;
        }

        private ToolStripMenuItem Command(ToolStripMenuItem menu, Keys keys, Action action)
        {
            ToolStripMenuItem item = new ToolStripMenuItem { ShortcutKeys = keys };
            item.Click += (s, e) => Run(action);
            menu.DropDownItems.Add(item);
            return item;
        }

        private void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                ExceptionManager.Manage(ex, "[MainForm][Command]");
            }
        }

        private void DeviceAction(Action action)
        {
            if (StartRotatingProgress != null)
                StartRotatingProgress();
            try
            {
                action();
            }
            finally
            {
                // Set in finally, so the controller's reference points at this form after every
                // device operation, whether it succeeded or not.
                AppController.MainFormRef = this;
                if (StopRotatingProgress != null)
                    StopRotatingProgress();
            }
        }

        /// <summary>languageCode as in AppAttributes.AppLanguages, e.g. "it" or "zh_TW".</summary>
        internal void ChangeLanguage(string languageCode)
        {
            // Order matters: the controller switches the language before SetText reads the Lang
            // strings, and TextChanged is raised last so its listeners see the new texts.
            AppHelper.Controller.SetLanguage(languageCode, this);
            SetText();
            AppHelper.AppStartMenuForm.SetText();
            if (TextChanged != null)
                TextChanged();
        }

        internal void SetText()
        {
            Text = AppAttributes.SoftwareFriendlyName;
            _file.Text = Lang.mainForm_menu_file;
            _new.Text = Lang.mainForm_menu_new;
            _open.Text = Lang.mainForm_menu_open;
            _save.Text = Lang.mainForm_menu_save;
            _saveAs.Text = Lang.mainForm_menu_saveAs;
            _exit.Text = Lang.mainForm_menu_exit;
            _device.Text = Lang.mainForm_menu_device;
            _send.Text = Lang.mainForm_menu_send;
            _receive.Text = Lang.mainForm_menu_receive;
            _firmwareUpdate.Text = Lang.mainForm_menu_firmwareUpdate;
            _deviceInfo.Text = Lang.mainForm_menu_deviceInfo;
            _language.Text = Lang.mainForm_menu_language;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            // Only a close requested by the user is cancelled and handed to the controller's Exit.
            // Other close reasons, such as a system shutdown, close the form without it.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Run(() => AppHelper.Controller.Exit(true));
            }
        }
    }
}

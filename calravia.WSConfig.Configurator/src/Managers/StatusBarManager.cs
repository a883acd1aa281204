/*
 * Owns the items of the main form's status bar. It keeps the last project status and validity so
 * their texts can be redrawn, for example after a language change. UpdateStatusBar,
 * UpdateValidityIcon and ReportProgress marshal themselves to the status bar's thread with Invoke.
 * The progress bar shows between StartProgressWait and StopProgressWait, and the marquee bar
 * between StartRotatingBar and StopRotatingBar.
 */
using System.Windows.Forms;
using calravia.BTUtils.validation;
using calravia.WSConfig.Configurator.Resources;
using calravia.WSConfig.Configurator.Resources.Languages;

namespace calravia.WSConfig.Configurator.Managers
{
    /// <summary>
    /// The main form's status bar: the file status and name, the project validity, the progress of
    /// a validation and the rotating bar of a device operation. Undefined status and null name
    /// keep what is shown.
    /// </summary>
    internal class StatusBarManager
    {
        private static StatusBarManager _instance;

        private readonly StatusStrip _statusBar;
        private readonly ToolStripStatusLabel _fileStatus = new ToolStripStatusLabel();
        /// <summary>
        /// Spring makes the name take the free width, which pushes the items after it to the right
        /// edge.
        /// </summary>
        private readonly ToolStripStatusLabel _fileName = new ToolStripStatusLabel { Spring = true, TextAlign = System.Drawing.ContentAlignment.MiddleLeft };
        private readonly ToolStripStatusLabel _validity = new ToolStripStatusLabel();
        private readonly ToolStripProgressBar _progress = new ToolStripProgressBar { Visible = false };
        private readonly ToolStripProgressBar _rotatingBar = new ToolStripProgressBar { Style = ProgressBarStyle.Marquee, Visible = false };

        private ProjectStatus _projectStatus = ProjectStatus.NotSaved;
        private bool _isValid = true;

        private StatusBarManager(StatusStrip statusBar)
        {
            _statusBar = statusBar;
            // The items appear on the bar in this order.
            _statusBar.Items.AddRange(new ToolStripItem[] { _fileStatus, _fileName, _progress, _rotatingBar, _validity });
            SetLanguageId();
        }

        /// <summary>
        /// Only the first status strip passed in is used; later calls return the same instance
        /// until ReleaseInstance.
        /// </summary>
        internal static StatusBarManager GetInstance(StatusStrip statusBar)
        {
            if (_instance == null)
                _instance = new StatusBarManager(statusBar);
            return _instance;
        }

        internal static void ReleaseInstance()
        {
            _instance = null;
        }

        /// <summary>Shows the texts again in the current language.</summary>
        internal void SetLanguageId()
        {
            UpdateStatusBar(ProjectStatus.Undefined, null);
            ShowValidity();
        }

        private delegate void UpdateStatusBarCallBack(ProjectStatus projectStatus, string fileName);

        internal void UpdateStatusBar(ProjectStatus projectStatus, string fileName)
        {
            if (_statusBar.InvokeRequired)
            {
                // A call from another thread is re-sent to the status bar's thread and returns
                // here without touching the labels.
                _statusBar.Invoke(new UpdateStatusBarCallBack(UpdateStatusBar), projectStatus, fileName);
                return;
            }
            if (projectStatus != ProjectStatus.Undefined)
                _projectStatus = projectStatus;
            if (fileName != null)
                _fileName.Text = fileName;

            // Modified is tested first, so a status carrying both NotSaved and Modified shows the
            // modified text and icon. Saved is shown only when neither flag is set.
            if ((_projectStatus & ProjectStatus.Modified) != 0)
            {
                _fileStatus.Text = Lang.statusBar_savedModified;
                _fileStatus.Image = GenericRes.savedModified;
            }
            else if ((_projectStatus & ProjectStatus.NotSaved) != 0)
            {
                _fileStatus.Text = Lang.statusBar_notSaved;
                _fileStatus.Image = GenericRes.notSaved;
            }
            else
            {
                _fileStatus.Text = Lang.statusBar_saved;
                _fileStatus.Image = GenericRes.saved;
            }
        }

        internal void UpdateValidityIcon(NodeListStatus nodeListStatus)
        {
            if (_statusBar.InvokeRequired)
            {
                _statusBar.Invoke(new PrjValidityRecalculatedEventHandler(UpdateValidityIcon), nodeListStatus);
                return;
            }
            _isValid = !nodeListStatus.HasErrors();
            ShowValidity();
        }

        private void ShowValidity()
        {
            _validity.Text = _isValid ? Lang.statusBar_projectValid : Lang.statusBar_projectNotValid;
            _validity.Image = _isValid ? GenericRes.projectValid : GenericRes.projectNotValid;
        }

        /// <summary>
        /// Unlike ReportProgress, the start and stop methods do not marshal, so they must be called
        /// on the status bar's thread.
        /// </summary>
        internal void StartProgressWait(int maximum)
        {
            _progress.Maximum = maximum;
            _progress.Value = 0;
            _progress.Visible = true;
        }

        internal void ReportProgress(int value)
        {
            if (_statusBar.InvokeRequired)
            {
                _statusBar.Invoke(new ReportProgressEventHandler(ReportProgress), value);
                return;
            }
            // Clamped because a Value above Maximum would make the progress bar throw; with
            // Maximum 5, a report of 7 shows 5.
            _progress.Value = System.Math.Min(value, _progress.Maximum);
        }

        internal void StopProgressWait()
        {
            _progress.Visible = false;
        }

        internal void StartRotatingBar()
        {
            // The marquee style animates on its own, so the rotating bar needs only to be made
            // visible, with no value.
            _rotatingBar.Visible = true;
        }

        internal void StopRotatingBar()
        {
            _rotatingBar.Visible = false;
        }
    }
}

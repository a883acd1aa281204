using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using calravia.BTTemplate;

namespace calravia.common.GUICommonComponents
{
    /// <summary>The work run by a ProgressForm; it reports its progress through the worker.</summary>
    public delegate bool BackgroundOperationDelegate(Form parentForm, object[] args, BackgroundWorker worker, DoWorkEventArgs e);

    public enum Result
    {
        Undefined,
        Errors,
        Success
    }

    public class MyOperationResult
    {
        public MyOperationResult(Result result) : this(result, string.Empty)
        {
        }

        public MyOperationResult(Result result, string description)
        {
            Result = result;
            Description = description;
        }

        public Result Result { get; private set; }

        public string Description { get; private set; }
    }

    /// <summary>
    /// Modal wait window: runs the operation on a background worker, in the caller's language,
    /// shows its progress and closes when it ends. Result holds the operation's result (its
    /// e.Result when it sets one, else Success or Errors from its return value).
    /// </summary>
    public class ProgressForm : Form
    {
        private readonly BackgroundWorker _worker = new BackgroundWorker();
        private readonly ProgressBar _progressBar = new ProgressBar();

        public ProgressForm(BTThemeParser themeParser, BackgroundOperationDelegate operation, Form parentForm, string message, object[] args)
        {
            Result = new MyOperationResult(GUICommonComponents.Result.Undefined);
            CultureInfo culture = Thread.CurrentThread.CurrentUICulture;

            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = parentForm != null && parentForm.Visible ? FormStartPosition.CenterParent : FormStartPosition.CenterScreen;
            ClientSize = new Size(320, 70);
            Text = message;
            Label label = new Label { Text = message, Location = new Point(10, 10), Size = new Size(300, 20) };
            _progressBar.Location = new Point(10, 38);
            _progressBar.Size = new Size(300, 20);
            Controls.Add(label);
            Controls.Add(_progressBar);

            _worker.WorkerReportsProgress = true;
            _worker.DoWork += delegate(object sender, DoWorkEventArgs e)
            {
                Thread.CurrentThread.CurrentUICulture = culture;
                bool done = operation(parentForm, args, _worker, e);
                if (e.Result == null)
                    e.Result = new MyOperationResult(done ? GUICommonComponents.Result.Success : GUICommonComponents.Result.Errors);
            };
            _worker.ProgressChanged += delegate(object sender, ProgressChangedEventArgs e) { _progressBar.Value = Math.Min(100, e.ProgressPercentage); };
            _worker.RunWorkerCompleted += delegate(object sender, RunWorkerCompletedEventArgs e)
            {
                Result = e.Error != null ? new MyOperationResult(GUICommonComponents.Result.Errors, e.Error.Message) : (MyOperationResult)e.Result;
                Close();
            };
            Shown += delegate { _worker.RunWorkerAsync(); };
            themeParser.ApplyTheme(this);
        }

        public MyOperationResult Result { get; private set; }
    }
}

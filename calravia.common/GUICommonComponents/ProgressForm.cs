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
    /// e.Result when it sets one, else Success or Errors from its return value or exception).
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
            // The end and the progress come back to this window through its own thread.
            _worker.DoWork += delegate(object sender, DoWorkEventArgs e)
            {
                Thread.CurrentThread.CurrentUICulture = culture;
                MyOperationResult result;
                try
                {
                    bool done = operation(parentForm, args, _worker, e);
                    result = e.Result as MyOperationResult ?? new MyOperationResult(done ? GUICommonComponents.Result.Success : GUICommonComponents.Result.Errors);
                }
                catch (Exception ex)
                {
                    result = new MyOperationResult(GUICommonComponents.Result.Errors, ex.Message);
                }
                BeginInvoke((MethodInvoker)delegate
                {
                    Result = result;
                    Close();
                });
            };
            _worker.ProgressChanged += delegate(object sender, ProgressChangedEventArgs e)
            {
                BeginInvoke((MethodInvoker)delegate { _progressBar.Value = Math.Min(100, e.ProgressPercentage); });
            };
            Load += delegate { _worker.RunWorkerAsync(); };
            themeParser.ApplyTheme(this);
        }

        public MyOperationResult Result { get; private set; }
    }
}

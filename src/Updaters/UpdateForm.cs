/*
 * Runs an Updater on a background thread behind a modal dialog. Log messages are marshalled to the
 * UI thread and appended to the text box, download percentages drive the progress bar, and the
 * dialog closes itself when the run ends. Start returns only after the dialog closes, and rethrows
 * any failure from the worker with its original stack trace.
 */
namespace X.CommLib.Ctrl.Updaters
{
    using System;
    using System.Runtime.ExceptionServices;
    using System.Threading;
    using System.Windows.Forms;
    using X.CommLib.Logs;

    public partial class UpdateForm : Form, IUpdater
    {
        private UpdateResult _result;
        private ExceptionDispatchInfo _exception;

        public UpdateForm()
        {
            this.InitializeComponent();
        }

        public string IndexUrl { get; set; }

        public string Target { get; set; }

        public Version LocalVersion { get; set; }

        public event EventHandler<LoggingEventArgs> OnLogginEvent;

        /// <summary>
        /// 显示对话框，在后台线程中进行更新
        /// </summary>
        public UpdateResult Start()
        {
            // The worker starts on Shown, so the window handle exists before the thread calls
            // Invoke or BeginInvoke.
            this.Shown += (sender, e) => new Thread(this.UpdateProcess) { IsBackground = true }.Start();
            this.ShowDialog();
            if (this._exception != null)
            {
                this._exception.Throw();
            }
            return this._result;
        }

        private void UpdateProcess()
        {
            var updater = new Updater { IndexUrl = this.IndexUrl, Target = this.Target, LocalVersion = this.LocalVersion };
            // Invoke blocks the worker until the line is shown and handlers have run, while
            // progress updates use BeginInvoke, which queues the update without waiting.
            updater.OnLogginEvent += (sender, args) => this.Invoke(new Action(() => this.PostLoggingMessage(args)));
            updater.OnDownloadProcessEvent += (sender, args) => this.BeginInvoke(new Action(() => this.progressBar.Value = args.ProgressPercentage));
            try
            {
                this._result = updater.Start();
            }
            catch (Exception ex)
            {
                this._exception = ExceptionDispatchInfo.Capture(ex);
            }
            this.Invoke(new Action(this.Close));
        }

        private void PostLoggingMessage(LoggingEventArgs args)
        {
            this.logTextBox.AppendText(args.Message + Environment.NewLine);
            var tmp = this.OnLogginEvent;
            if (tmp != null)
            {
                tmp.Invoke(this, args);
            }
        }
    }
}

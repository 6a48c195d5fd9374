/*
 * Shows a progress dialog for an extraction run that GDIExplorer reports through events, possibly
 * from a worker thread. InstallExtractionListeners wires the start, update and end events, and
 * each invoker moves its call onto the form's thread with a blocking Invoke. A start event stores
 * the run's arguments and opens the form modally over the owner. Updates then refresh the labels
 * and both bars, and an end event fills the bars, may show a success message, and closes the form.
 */
using System;
using System.Windows.Forms;
using GDIUtils;
using GDIUtils.ISO;

namespace GDIExplorerUI
{
    public partial class FormProcessExtraction : Form
    {
        /// <summary>
        /// Set by the constructor, so it always refers to the most recently constructed form.
        /// </summary>
        private static FormProcessExtraction _Instance = null;
        public static FormProcessExtraction Instance
        {
            get { return _Instance; }
        }

        private MainForm _Owner = null;
        private GDIExplorerStartProcessEventArgs _LastStartProcessArgs = null;

        public string LabelCurrentFile
        {
            set
            {
                labelCurrentFile.Text = value;
            }
        }

        public string LabelFileOutput
        {
            set
            {
                labelFileOutput.Text = value;
            }
        }

        public string LabelCopy
        {
            set
            {
                labelCopy.Text = value;
            }
        }

        public string LabelNum
        {
            set
            {
                labelNum.Text = value;
            }
        }


        /// <summary>
        /// Set when the end event arrives before the window handle exists, so the Shown handler can
        /// do the close later.
        /// </summary>
        private bool EventInQueue;
        private int CurrentSession;

        private delegate void InvokeMethod(EventArgs args);

        /// <summary>
        /// The owner must be a MainForm, because the cast throws otherwise.
        /// </summary>
        public FormProcessExtraction(IWin32Window owner)
        {
            FormProcessExtraction._Instance = this;
            this.EventInQueue = false;
            this._Owner = (MainForm)owner;

            InitializeComponent();
            this.Shown += FormProcessExtraction_Shown;
        }

        /// <summary>
        /// UnloadMe is posted instead of called, so the form finishes showing before it closes.
        /// </summary>
        void FormProcessExtraction_Shown(object sender, EventArgs e)
        {
            if (EventInQueue)
                this.BeginInvoke(new MethodInvoker(UnloadMe));
            this.EventInQueue = false;
        }

        public void InstallExtractionListeners(GDIExplorer GDIExplorer)
        {
            GDIExplorer.StartExtraction += new GDIExplorerStartExtractionHandler(StartProcessInvoker);
            GDIExplorer.UpdateExtraction += new GDIExplorerUpdateExtractHandler(ExtractionProcessingInvoker);
            GDIExplorer.EndExtraction += new EventHandler(EndProcessInvoker);
        }

        private delegate void FormStartDelegate(GDIExplorerStartProcessEventArgs e);
        private void StartProcessInvoker(GDIExplorerStartProcessEventArgs e)
        {
            if (this.InvokeRequired)
            {
                FormStartDelegate performStartProcess = args => { this.StartProcess(e); };
                this.Invoke(performStartProcess, e);
            }
            else
                this.StartProcess(e);
        }
        /// <summary>
        /// ShowDialog blocks until the form closes, so it runs in a callback posted to the owner.
        /// This lets StartProcess return at once and frees the caller's Invoke.
        /// </summary>
        private void StartProcess(GDIExplorerStartProcessEventArgs args)
        {
            this._Owner.BeginInvoke(new MethodInvoker(() =>
            {
                this._LastStartProcessArgs = args;
                this.CurrentSession = this._LastStartProcessArgs.CurrentSession;
                this.Text = this._LastStartProcessArgs.PopupTitle;
                this.StartPosition = FormStartPosition.CenterParent;

                // A second start event while the dialog is open only replaces the stored arguments
                // and the title.
                if (!this.Visible)
                    this.ShowDialog(this._Owner);
            }
           ));
        }

        private void UpdateValue(GDIExplorerProcessExtractionEventArgs args)
        {
            long position = args.Position;
            long length = args.Length;
            // The Input and Output strings from the start event are used as format strings. Any
            // failure is swallowed, such as a missing start event or a bad format, so the counter
            // and bars still update.
            try
            {
                this.labelCurrentFile.Text = string.Format(_LastStartProcessArgs.Input, System.IO.Path.GetFileName(args.File));
                this.labelFileOutput.Text = string.Format(_LastStartProcessArgs.Output, System.IO.Path.GetFullPath(System.IO.Path.GetDirectoryName(args.Output)));
            }
            catch (Exception)
            {
            }

            // Position is clamped to length, and a zero length counts as done. For example, 750 of
            // 1000 gives 75%, 1200 of 1000 gives 100%, and length 0 gives 100%.
            labelCopy.Text = (length > 0 ? Math.Min(position, length) * 100 / length : 100) + "%";
            labelNum.Text = args.CurrentFileIndex + "/" + args.TotalFileCount;

            // Value is capped at Maximum because ProgressBar throws when Value exceeds it.
            this.progressBarExtraction.Maximum = (int)args.Length;
            if (args.Position >= args.Length)
                this.progressBarExtraction.Value = (int)args.Length;
            else
                this.progressBarExtraction.Value = (int)args.Position;

            // Same clamp for the file count, so file 5 of 3 shows a full bar.
            this.progressBarTotal.Maximum = args.TotalFileCount;
            if (args.CurrentFileIndex >= args.TotalFileCount)
                this.progressBarTotal.Value = args.TotalFileCount;
            else
                this.progressBarTotal.Value = args.CurrentFileIndex;
        }
        public void EndProcess(EventArgs args)
        {
            // BeginInvoke needs a handle, so without one the close is recorded and left to the
            // Shown handler.
            if (!this.IsHandleCreated)
            {
                this.EventInQueue = true;
                return;
            }
            this.BeginInvoke(new MethodInvoker(UnloadMe));
        }

        /// <summary>
        /// Both bars are filled before the optional message box, which is modal, so Close waits
        /// until the box is dismissed.
        /// </summary>
        private void UnloadMe()
        {
            this.progressBarExtraction.Value = this.progressBarExtraction.Maximum;
            this.progressBarTotal.Value = this.progressBarTotal.Maximum;
            if (_LastStartProcessArgs.ShowEndMessageBox)
                MessageBoxEx.Show(this, _LastStartProcessArgs.SuccessMessage, _LastStartProcessArgs.SuccessTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
            this.Close();
        }

        private delegate void FormUpdateDelegate(GDIExplorerProcessExtractionEventArgs e);
        /// <summary>
        /// Invoke blocks the raising thread until the labels change, so updates are applied in
        /// order.
        /// </summary>
        public void ExtractionProcessingInvoker(GDIExplorerProcessExtractionEventArgs e)
        {
            if (this.InvokeRequired)
            {
                FormUpdateDelegate performUpdate = args => { this.UpdateValue(args); };
                this.Invoke(performUpdate, e);
            }
            else
                this.UpdateValue(e);
        }

        private delegate void FormCloseDelegate(EventArgs e);
        private void EndProcessInvoker(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                FormCloseDelegate performClosure = args => { this.EndProcess(args); };
                this.Invoke(performClosure, e);
            }
            else
                this.EndProcess(e);
        }
    }
}

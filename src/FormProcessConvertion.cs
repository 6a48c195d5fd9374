/*
 * Shows a modal progress dialog that follows a GDIExplorer conversion through its start, update
 * and end events. InstallConvertionListeners subscribes the invokers, and each invoker moves its
 * event onto the UI thread. The start event stores its arguments in _LastStartProcessArgs and
 * opens the dialog through the owner's message loop. Update events fill the labels and the two
 * progress bars. The end event posts UnloadMe, which may show a message box and then closes the
 * form. UpdateValue and UnloadMe read _LastStartProcessArgs, so a start event must come before
 * them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using GDIUtils;

namespace GDIExplorerUI
{
    public class FormProcessConvertion : Form {
        /// <summary>
        /// EndProcess sets this flag and the two queued fields below when the end event arrives
        /// before the window handle exists. FormProcessConvertion_Shown replays them and then
        /// clears the flag.
        /// </summary>
        private Boolean EventInQueue = false;
        private String _QueuedFileName;
        private String _QueuedErrorMessage;
        private int CurrentSession;
        /// <summary>
        /// Each constructed form overwrites this, so Instance returns the most recently created
        /// dialog.
        /// </summary>
        private static FormProcessConvertion _Instance;
        private Form _Owner;
        private GDIUtils.ISO.GDIExplorerStartProcessEventArgs _LastStartProcessArgs;
        public static FormProcessConvertion Instance { get { return _Instance; } }

        #region Shortcuts
        public String LabelCurrentFile { set { labelCurrentFile.Text = value; } }
        public String LabelFileOutput { set { labelFileOutput.Text = value; } }
        public String LabelCopy { set { labelCopy.Text = value; } }
        public String LabelNum { set { labelNum.Text = value; } }
        #endregion

        public FormProcessConvertion(IWin32Window owner) : base() {
            _Instance = this;
            // The owner must be a Form, or this cast throws InvalidCastException.
            _Owner = (Form)owner;
            InitializeComponent();
            this.Shown += new EventHandler(FormProcessConvertion_Shown);
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void FormProcessConvertion_Shown(object sender, EventArgs e) {
            if (this.EventInQueue) {
                // The queued end is posted rather than called directly, so it runs after the Shown
                // handler has returned.
                this.BeginInvoke(new UnloadMeDelegate(UnloadMe), new object[] { _QueuedFileName, _QueuedErrorMessage });
            }
            EventInQueue = false;
        }

        public void InstallConvertionListeners(GDIExplorer GDIExplorer) {
            GDIExplorer.StartConvert += new GDIUtils.ISO.GDIExplorerStartConvertHandler(StartProcessInvoker);
            GDIExplorer.UpdateConvert += new GDIUtils.ISO.GDIExplorerUpdateConvertHandler(ConvertionProcessingInvoker);
            GDIExplorer.EndConvert += new GDIUtils.ISO.GDIExplorerEndConvertHandler(EndProcessInvoker);
        }

        #region Start event

        private void StartProcessInvoker(GDIUtils.ISO.GDIExplorerStartProcessEventArgs e) {
            if (this.InvokeRequired) {
                // The anonymous method ignores its parameter and uses the captured e, which is the
                // same object that is passed in.
                FormStartDelegate d = delegate(GDIUtils.ISO.GDIExplorerStartProcessEventArgs args) { StartProcess(e); };
                this.Invoke(d, new object[] { e });
            } else {
                StartProcess(e);
            }
        }

        private void StartProcess(GDIUtils.ISO.GDIExplorerStartProcessEventArgs args) {
            // ShowDialog blocks until the form closes. Posting this to the owner lets the worker's
            // Invoke return at once instead of waiting for the whole conversion.
            _Owner.BeginInvoke((MethodInvoker)delegate {
                this._LastStartProcessArgs = args;
                this.CurrentSession = _LastStartProcessArgs.CurrentSession;
                this.Text = _LastStartProcessArgs.PopupTitle;
                this.StartPosition = FormStartPosition.CenterParent;
                // If a later start event arrives while the dialog is already open, it only
                // replaces the stored arguments and the title.
                if (!this.Visible) {
                    try {
                        ShowDialog(_Owner);
                    } catch (Exception) { }
                }
            });
        }
        #endregion

        #region Update and end events
        private void UpdateValue(GDIUtils.ISO.GDIExplorerProcessConvertionEventArgs args) {
            int CurrentPos = args.Position;
            int Total = args.Length;

            // Input and Output are composite format strings, so a value like "Current file: {0}"
            // receives args.File.
            labelCurrentFile.Text = String.Format(_LastStartProcessArgs.Input, args.File);
            labelFileOutput.Text = String.Format(_LastStartProcessArgs.Output, args.Output);
            // Position 750 and Length 1000 give 75%. A position past the length is clamped to
            // 100%, and a zero length also shows 100%. The 100L makes the product a long, so large
            // positions do not overflow int.
            labelCopy.Text = (Total > 0 ? Math.Min(CurrentPos, Total) * 100L / Total : 100) + "%";
            labelNum.Text = args.CurrentFileIndex + "/" + args.TotalFileCount;

            // Maximum is set before Value, and Value is capped at Maximum, because a ProgressBar
            // throws when Value exceeds Maximum.
            progressBarExtraction.Maximum = args.Length;
            if (args.Position >= args.Length) {
                progressBarExtraction.Value = args.Length;
            } else {
                progressBarExtraction.Value = args.Position;
            }

            progressBarTotal.Maximum = args.TotalFileCount;
            if (args.CurrentFileIndex >= args.TotalFileCount) {
                progressBarTotal.Value = args.TotalFileCount;
            } else {
                progressBarTotal.Value = args.CurrentFileIndex;
            }
        }

        public void EndProcess(EventArgs args) {
            // Any other EventArgs type is ignored, and the dialog stays open.
            if (!(args is GDIUtils.Events.Raw2WavEndConvertionEventArgs)) return;
            GDIUtils.Events.Raw2WavEndConvertionEventArgs state = (GDIUtils.Events.Raw2WavEndConvertionEventArgs)args;
            // The handle can be missing when the end event arrives before the posted ShowDialog
            // has run. BeginInvoke needs a handle, so the end is queued for Shown instead.
            if (!this.IsHandleCreated) {
                _QueuedFileName = state.Filename;
                _QueuedErrorMessage = state.ExceptionMessage;
                EventInQueue = true;
                return;
            }
            this.BeginInvoke(new UnloadMeDelegate(UnloadMe), new object[] { state.Filename, state.ExceptionMessage });
        }

        private void UnloadMe(String FileName, String ErrorMessage) {
            // When ShowEndMessageBox is false, the dialog closes without any message.
            if (_LastStartProcessArgs.ShowEndMessageBox) {
                if (String.IsNullOrEmpty(ErrorMessage)) {
                    // On success, both bars are filled before the message appears, even if the
                    // last update stopped short of full.
                    progressBarExtraction.Value = progressBarExtraction.Maximum;
                    progressBarTotal.Value = progressBarTotal.Maximum;

                    MessageBoxEx.Show(
                        this,
                        _LastStartProcessArgs.SuccessMessage,
                        _LastStartProcessArgs.SuccessTitle,
                        MessageBoxButtons.OK, MessageBoxIcon.Information
                    );
                } else {
                    MessageBoxEx.Show(
                        this,
                        "Error with \"" + FileName + "\":\n" + ErrorMessage,
                        "Error while converting GDDA",
                        MessageBoxButtons.OK, MessageBoxIcon.Error
                    );
                }
            }
            Close();
        }

        /// <summary>
        /// Uses the same UI-thread marshalling as ConvertionProcessingInvoker. Invoke blocks the
        /// raising thread until the labels have been updated.
        /// </summary>
        public void ExtractionProcessingInvoker(GDIUtils.ISO.GDIExplorerProcessConvertionEventArgs e) {
            if (this.InvokeRequired) {
                FormUpdateDelegate d = delegate(GDIUtils.ISO.GDIExplorerProcessConvertionEventArgs args) { UpdateValue(args); };
                this.Invoke(d, new object[] { e });
            } else {
                UpdateValue(e);
            }
        }

        public void ConvertionProcessingInvoker(GDIUtils.ISO.GDIExplorerProcessConvertionEventArgs e) {
            if (this.InvokeRequired) {
                FormUpdateDelegate d = delegate(GDIUtils.ISO.GDIExplorerProcessConvertionEventArgs args) { UpdateValue(args); };
                this.Invoke(d, new object[] { e });
            } else {
                UpdateValue(e);
            }
        }

        /// <summary>
        /// Invoke waits only for EndProcess, which posts UnloadMe. The raising thread therefore
        /// does not wait for the message box.
        /// </summary>
        private void EndProcessInvoker(EventArgs e) {
            if (this.InvokeRequired) {
                FormCloseDelegate d = delegate(EventArgs args) { EndProcess(args); };
                this.Invoke(d, new object[] { e });
            } else {
                EndProcess(e);
            }
        }
        #endregion

        #region Delegate definition
        private delegate void InvokeMethod(EventArgs args);
        private delegate void UnloadMeDelegate(String FileName, String ErrorMessage);
        private delegate void FormCloseDelegate(EventArgs e);
        private delegate void FormStartDelegate(GDIUtils.ISO.GDIExplorerStartProcessEventArgs e);
        private delegate void FormUpdateDelegate(GDIUtils.ISO.GDIExplorerProcessConvertionEventArgs e);
        #endregion

        #region Windows Forms Designer generated code
        private System.ComponentModel.IContainer components;
        private GroupBox groupBoxProgress;
        private Label labelCopy;
        private ProgressBar progressBarTotal;
        private ProgressBar progressBarExtraction;
        private Label labelNum;
        private Label labelFileOutput;
        private Label labelCurrentFile;
        private Label label1;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormProcessConvertion));
            this.groupBoxProgress = new System.Windows.Forms.GroupBox();
            this.progressBarTotal = new System.Windows.Forms.ProgressBar();
            this.progressBarExtraction = new System.Windows.Forms.ProgressBar();
            this.labelNum = new System.Windows.Forms.Label();
            this.labelFileOutput = new System.Windows.Forms.Label();
            this.labelCurrentFile = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.labelCopy = new System.Windows.Forms.Label();
            this.groupBoxProgress.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxProgress
            // 
            this.groupBoxProgress.Controls.Add(this.progressBarTotal);
            this.groupBoxProgress.Controls.Add(this.progressBarExtraction);
            this.groupBoxProgress.Controls.Add(this.labelNum);
            this.groupBoxProgress.Controls.Add(this.labelFileOutput);
            this.groupBoxProgress.Controls.Add(this.labelCurrentFile);
            this.groupBoxProgress.Controls.Add(this.label1);
            this.groupBoxProgress.Controls.Add(this.labelCopy);
            this.groupBoxProgress.Location = new System.Drawing.Point(12, 12);
            this.groupBoxProgress.Name = "groupBoxProgress";
            this.groupBoxProgress.Size = new System.Drawing.Size(350, 112);
            this.groupBoxProgress.TabIndex = 9;
            this.groupBoxProgress.TabStop = false;
            this.groupBoxProgress.Text = "Progress";
            // 
            // progressBarTotal
            // 
            this.progressBarTotal.Location = new System.Drawing.Point(8, 87);
            this.progressBarTotal.Name = "progressBarTotal";
            this.progressBarTotal.Size = new System.Drawing.Size(333, 15);
            this.progressBarTotal.TabIndex = 4;
            // 
            // progressBarExtraction
            // 
            this.progressBarExtraction.Location = new System.Drawing.Point(9, 66);
            this.progressBarExtraction.Name = "progressBarExtraction";
            this.progressBarExtraction.Size = new System.Drawing.Size(332, 15);
            this.progressBarExtraction.TabIndex = 3;
            // 
            // labelNum
            // 
            this.labelNum.Location = new System.Drawing.Point(364, 123);
            this.labelNum.Name = "labelNum";
            this.labelNum.Size = new System.Drawing.Size(66, 13);
            this.labelNum.TabIndex = 2;
            this.labelNum.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelFileOutput
            // 
            this.labelFileOutput.Location = new System.Drawing.Point(6, 43);
            this.labelFileOutput.Name = "labelFileOutput";
            this.labelFileOutput.Size = new System.Drawing.Size(335, 14);
            this.labelFileOutput.TabIndex = 1;
            this.labelFileOutput.Text = "Output folder:";
            // 
            // labelCurrentFile
            // 
            this.labelCurrentFile.Location = new System.Drawing.Point(6, 20);
            this.labelCurrentFile.Name = "labelCurrentFile";
            this.labelCurrentFile.Size = new System.Drawing.Size(335, 14);
            this.labelCurrentFile.TabIndex = 0;
            this.labelCurrentFile.Text = "Current file:";
            this.labelCurrentFile.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(298, 42);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(43, 13);
            this.label1.TabIndex = 6;
            this.label1.Text = "0/0";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // labelCopy
            // 
            this.labelCopy.Location = new System.Drawing.Point(298, 21);
            this.labelCopy.Name = "labelCopy";
            this.labelCopy.Size = new System.Drawing.Size(43, 13);
            this.labelCopy.TabIndex = 5;
            this.labelCopy.Text = "0%";
            this.labelCopy.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // FormProcessConvertion
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(374, 134);
            this.ControlBox = false;
            this.Controls.Add(this.groupBoxProgress);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormProcessConvertion";
            this.ShowInTaskbar = false;
            this.Text = "Processing...";
            this.Load += new System.EventHandler(this.FormProcessConvertion_Load);
            this.groupBoxProgress.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        private void FormProcessConvertion_Load(object sender, EventArgs e) {

        }
    }
}

namespace GDIExplorerUI
{
    partial class FormProcessExtraction
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormProcessExtraction));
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
            // FormProcessExtraction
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
            this.Name = "FormProcessExtraction";
            this.ShowInTaskbar = false;
            this.Text = "Processing...";
            this.groupBoxProgress.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.GroupBox groupBoxProgress;
        private System.Windows.Forms.Label labelCopy;
        private System.Windows.Forms.ProgressBar progressBarTotal;
        private System.Windows.Forms.ProgressBar progressBarExtraction;
        private System.Windows.Forms.Label labelNum;
        private System.Windows.Forms.Label labelFileOutput;
        private System.Windows.Forms.Label labelCurrentFile;
        private System.Windows.Forms.Label label1;
    }
}

using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using GDIUtils;

namespace GDIExplorerUI
{
    /// <summary>
    /// The main window: opens a GDI image, then extracts its files or converts its GDDA tracks,
    /// each run shown in its progress window.
    /// </summary>
    public class MainForm : Form
    {
        private readonly Button buttonOpen = new Button { Text = "Open...", AutoSize = true };
        private readonly Button buttonExtract = new Button { Text = "Extract...", AutoSize = true, Enabled = false };
        private readonly Button buttonConvert = new Button { Text = "Convert GDDA...", AutoSize = true, Enabled = false };
        private readonly FormProcessExtraction formExtraction;
        private readonly FormProcessConvertion formConvertion;
        private GDIExplorer explorer;
        private string imagePath;

        public MainForm(string imagePath)
        {
            Text = "GDIExplorerUI";
            ClientSize = new Size(360, 40);
            FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill };
            panel.Controls.AddRange(new Control[] { buttonOpen, buttonExtract, buttonConvert });
            Controls.Add(panel);
            formExtraction = new FormProcessExtraction(this);
            formConvertion = new FormProcessConvertion(this);
            buttonOpen.Click += delegate
            {
                using (OpenFileDialog dialog = new OpenFileDialog { Filter = "GDI images (*.gdi)|*.gdi" })
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                        OpenImage(dialog.FileName);
            };
            buttonExtract.Click += delegate { RunInto(explorer.Extract); };
            buttonConvert.Click += delegate { RunInto(explorer.ConvertGDDA); };
            Shown += delegate
            {
                if (imagePath != null)
                    OpenImage(imagePath);
            };
        }

        /// <summary>
        /// Opens the image and names it in the title, or refuses it with a message box.
        /// </summary>
        public void OpenImage(string path)
        {
            GDIExplorer opened;
            try
            {
                opened = new GDIExplorer(path);
            }
            catch (Exception e)
            {
                MessageBoxEx.Show(this, "Cannot open \"" + path + "\":\n" + e.Message, "Error while opening image", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            explorer = opened;
            imagePath = path;
            formExtraction.InstallExtractionListeners(explorer);
            formConvertion.InstallConvertionListeners(explorer);
            Text = "GDIExplorerUI - " + Path.GetFileName(path);
            buttonExtract.Enabled = buttonConvert.Enabled = true;
        }

        /// <summary>
        /// Asks for an output folder, starting at the image's folder, and starts the run into it;
        /// a run that can't start is reported with a message box.
        /// </summary>
        private void RunInto(Action<string> run)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog { SelectedPath = Path.GetDirectoryName(Path.GetFullPath(imagePath)) })
            {
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return;
                // With their handles made on this thread (closing a dialog destroys its handle), the
                // progress windows invoke the events that the engine raises on its worker thread
                // here, after the start event has shown them.
                IntPtr[] handles = { formExtraction.Handle, formConvertion.Handle };
                try
                {
                    run(dialog.SelectedPath);
                }
                catch (Exception e)
                {
                    MessageBoxEx.Show(this, e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }
    }
}

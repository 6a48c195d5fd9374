/*
 * Checks file extraction from ISO 9660 images built by Image.Make. One test goes through the main
 * window with 2048-byte sectors and runs twice. The other calls GDIExplorer directly, with
 * 2352-byte raw sectors and a file extent in a later data track.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using GDIUtils;
using Xunit;

namespace GDIExplorerUI.Tests
{
    public class ExtractionTests
    {
        private static readonly byte[] Readme = new byte[] { 104, 105, 10 };
        /// <summary>
        /// 300001 bytes are 146 full sectors plus 993 bytes, so the last sector is written only in
        /// part and progress arrives in three batches.
        /// </summary>
        private static readonly byte[] Data = Enumerable.Range(0, 300001).Select(i => (byte)(i * 7 + i / 2048)).ToArray();

        [Fact]
        public void ExtractsEveryFileThroughTheProgressWindow()
        {
            string folder = App.NewFolder();
            using (App app = new App(Image.Make(folder, Readme, Data, 2048)))
            {
                App.WaitFor(() => app.OnUI(() => app.Main.Text.EndsWith("disc.gdi")));
                FormProcessExtraction window = FormProcessExtraction.Instance;
                // A second run shows the window again: closing it destroyed its handle.
                for (int run = 0; run < 2; run++)
                {
                    app.Click("Extract...");
                    app.Accept();
                    // The folder dialog starts at the image folder, so the files are written next
                    // to the image.
                    Assert.Equal("Extraction complete: 2 files were extracted to \"" + folder + "\".", app.Accept());
                    App.WaitFor(() => app.OnUI(() => !window.Visible));
                }
                Assert.Equal("Extracting files...", app.OnUI(() => window.Text));
                Control[] shown = app.OnUI(() => window.Controls[0].Controls.Cast<Control>().ToArray());
                Assert.Contains(shown, c => c.Text == "Current file: DATA.BIN");
                Assert.Contains(shown, c => c.Text == "100%");
                Assert.Contains(shown, c => c.Text == "2/2");
                // Every progress bar must end full, which also requires a nonzero maximum.
                Assert.All(shown.OfType<ProgressBar>(), bar => Assert.True(bar.Maximum > 0 && bar.Value == bar.Maximum));
            }
            Assert.Equal(Readme, File.ReadAllBytes(Path.Combine(folder, "README.TXT")));
            Assert.Equal(Data, File.ReadAllBytes(Path.Combine(folder, "SUB", "DATA.BIN")));
        }

        [Fact]
        public void ReadsRawSectorsAndExtentsInALaterDataTrack()
        {
            string folder = App.NewFolder(), output = App.NewFolder();
            GDIExplorer explorer = new GDIExplorer(Image.Make(folder, Readme, Data, 2352, laterTrack: true));
            // Subscribed before Extract, because the worker thread may finish before a later
            // subscription.
            ManualResetEvent ended = new ManualResetEvent(false);
            explorer.EndExtraction += delegate { ended.Set(); };
            explorer.Extract(output);
            // EndExtraction is raised on the worker thread, so this test thread waits up to 30
            // seconds for it.
            Assert.True(ended.WaitOne(30000));
            Assert.Equal(Readme, File.ReadAllBytes(Path.Combine(output, "README.TXT")));
            Assert.Equal(Data, File.ReadAllBytes(Path.Combine(output, "SUB", "DATA.BIN")));
        }
    }
}

/*
 * Drives GDDA conversion end to end through the main window. In the first test, an image with two
 * audio tracks is opened from the command line and converted into its own folder, and the WAV
 * files are checked byte for byte. The second test deletes one track file to reach the error path,
 * then checks which end arguments close the progress window.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GDIUtils.Events;
using Xunit;

namespace GDIExplorerUI.Tests
{
    public class ConvertionTests
    {
        /// <summary>
        /// 70 raw sectors whose bytes shift from one sector to the next, so a misplaced or repeated
        /// block would not match.
        /// </summary>
        private static readonly byte[] Raw = Enumerable.Range(0, 2352 * 70).Select(i => (byte)(i * 13 + i / 2352)).ToArray();

        private static string MakeImage(string folder)
        {
            // Only the audio tracks get files, because a conversion never opens data tracks 1 and
            // 3.
            File.WriteAllBytes(Path.Combine(folder, "track 02.raw"), Raw);
            File.WriteAllBytes(Path.Combine(folder, "track04.raw"), Raw.Take(2352).ToArray());
            string gdi = Path.Combine(folder, "disc.gdi");
            // The quoted "track 02.raw" exercises the quoted-name branch of the track-line
            // pattern.
            File.WriteAllText(gdi, "4\n1 0 4 2352 track01.bin 0\n2 756 0 2352 \"track 02.raw\" 0\n3 45000 4 2352 track03.bin 0\n4 50000 0 2352 track04.raw 0\n");
            return gdi;
        }

        [Fact]
        public void ConvertsEachAudioTrackToWavThroughTheProgressWindow()
        {
            string folder = App.NewFolder();
            using (App app = new App(MakeImage(folder)))
            {
                App.WaitFor(() => app.OnUI(() => app.Main.Text.EndsWith("disc.gdi")));
                app.Click("Convert GDDA...");
                // The first Accept takes the folder dialog, which starts at the image folder, so
                // the WAV files land beside the tracks; the second Accept reads the end message
                // box.
                app.Accept();
                Assert.Equal("Conversion complete: 2 GDDA tracks were converted to WAV in \"" + folder + "\".", app.Accept());
                App.WaitFor(() => app.OnUI(() => !FormProcessConvertion.Instance.Visible));
                string[] shown = app.OnUI(() => FormProcessConvertion.Instance.Controls[0].Controls.Cast<Control>().Select(c => c.Text).ToArray());
                Assert.Contains("100%", shown);
                Assert.Contains("2/2", shown);
            }
            foreach (byte[] raw in new[] { Raw, Raw.Take(2352).ToArray() })
            {
                byte[] wav = File.ReadAllBytes(Path.Combine(folder, raw.Length == 2352 ? "track04.wav" : "track 02.wav"));
                Assert.Equal("RIFF", new string(wav.Take(4).Select(b => (char)b).ToArray()));
                // Checks the header fields at offsets 4 to 40; offsets 20 and 32 each pack two
                // 16-bit fields, so 1 + 2 × 65536 is PCM format 1 with 2 channels.
                Assert.Equal(new[] { wav.Length - 8, 16, 1 + 2 * 65536, 44100, 176400, 4 + 16 * 65536, raw.Length },
                    new[] { 4, 16, 20, 24, 28, 32, 40 }.Select(at => BitConverter.ToInt32(wav, at)));
                Assert.Equal(raw, wav.Skip(44));
            }
        }

        [Fact]
        public void AMissingTrackEndsInTheErrorBoxThatNamesIt()
        {
            string folder = App.NewFolder();
            string gdi = MakeImage(folder);
            // Track 02 still converts; opening track04.raw then fails and stops the run.
            File.Delete(Path.Combine(folder, "track04.raw"));
            using (App app = new App(gdi))
            {
                App.WaitFor(() => app.OnUI(() => app.Main.Text.EndsWith("disc.gdi")));
                app.Click("Convert GDDA...");
                app.Accept();
                // The path named is the image folder combined with the track's file name.
                Assert.StartsWith("Error while converting GDDA: Error with \"" + Path.Combine(folder, "track04.raw") + "\":\n", app.Accept());
                FormProcessConvertion window = FormProcessConvertion.Instance;
                App.WaitFor(() => app.OnUI(() => !window.Visible));

                // Only a Raw2WavEndConvertionEventArgs closes the window.
                app.Main.BeginInvoke(new Action(() => window.ShowDialog(app.Main)));
                App.WaitFor(() => app.OnUI(() => window.Visible));
                // A plain EventArgs passed to EndProcess on the UI thread must leave the window
                // open.
                app.OnUI(() => { window.EndProcess(EventArgs.Empty); return 0; });
                Assert.True(app.OnUI(() => window.Visible));
                app.OnUI(() => { window.EndProcess(new Raw2WavEndConvertionEventArgs { Filename = "x", ExceptionMessage = "y" }); return 0; });
                Assert.Equal("Error while converting GDDA: Error with \"x\":\ny", app.Accept());
                App.WaitFor(() => app.OnUI(() => !window.Visible));
            }
        }
    }
}

/*
 * Checks that the main window refuses a file that is not a GDI image and then opens a valid one,
 * and that GDIExplorer rejects a track list whose count or fields are wrong.
 */
using System.IO;
using GDIUtils;
using Xunit;

namespace GDIExplorerUI.Tests
{
    public class MainFormTests
    {
        /// <summary>
        /// There are three track lines, and the second one quotes a file name that contains a
        /// space.
        /// </summary>
        private const string Tracks = "1 0 4 2352 track01.bin 0\n2 756 0 2352 \"track 02.raw\" 0\n3 45000 4 2352 track03.bin 0\n";

        [Fact]
        public void RefusesAFileThatIsNotAGdiImageThenOpensOne()
        {
            string folder = App.NewFolder();
            string bad = Path.Combine(folder, "bad.gdi"), good = Path.Combine(folder, "disc.gdi");
            File.WriteAllText(bad, "not a GDI image");
            File.WriteAllText(good, "3\n" + Tracks);
            using (App app = new App(bad))
            {
                // The text that Accept returns must name the refused file.
                Assert.Contains("bad.gdi", app.Accept());
                Assert.Equal("GDIExplorerUI", app.OnUI(() => app.Main.Text));
                // The lambda returns 0 only so that it fits OnUI, which yields a value.
                app.OnUI(() => { app.Main.OpenImage(good); return 0; });
                Assert.Equal("GDIExplorerUI - disc.gdi", app.OnUI(() => app.Main.Text));
            }
        }

        [Fact]
        public void RefusesATrackListThatDoesNotMatchItsCountOrFormat()
        {
            string gdi = Path.Combine(App.NewFolder(), "disc.gdi");
            File.WriteAllText(gdi, "4\n" + Tracks);
            Assert.Contains("announces 4 tracks and lists 3", Assert.Throws<InvalidDataException>(() => new GDIExplorer(gdi)).Message);
            File.WriteAllText(gdi, "3\n" + Tracks.Replace("756 0", "756 audio"));
            Assert.Contains("line 3", Assert.Throws<InvalidDataException>(() => new GDIExplorer(gdi)).Message);
        }
    }
}

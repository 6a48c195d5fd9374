using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace GDIExplorerUI.Tests
{
    /// <summary>
    /// Makes GDI images in a folder of their own: track 3 holds an ISO 9660 file system that
    /// genisoimage makes, addressed from LBA 45000.
    /// </summary>
    public static class Image
    {
        /// <summary>
        /// Writes the two files README.TXT and SUB/DATA.BIN into an ISO 9660 data track with
        /// sectors of the given size, and returns the .gdi path. With laterTrack, DATA.BIN's
        /// extent moves past an audio track 4 into a last data track 5.
        /// </summary>
        public static string Make(string folder, byte[] readme, byte[] data, int sectorSize, bool laterTrack = false)
        {
            string source = App.NewFolder();
            Directory.CreateDirectory(Path.Combine(source, "sub"));
            File.WriteAllBytes(Path.Combine(source, "readme.txt"), readme);
            File.WriteAllBytes(Path.Combine(source, "sub", "data.bin"), data);
            string iso = Path.Combine(source, "iso");
            Process.Start(new ProcessStartInfo("genisoimage", "-quiet -C 0,45000 -no-pad -o " + iso + " " + source) { UseShellExecute = false }).WaitForExit();
            byte[] bytes = File.ReadAllBytes(iso);
            string gdi = "1 0 4 2352 track01.bin 0\n2 756 0 2352 track02.raw 0\n3 45000 4 " + sectorSize + " track03.bin 0\n";
            int split = bytes.Length / 2048;
            if (laterTrack)
            {
                // DATA.BIN's directory record: its extent, little endian at 2 and big endian at 6.
                int record = Encoding.ASCII.GetString(bytes).IndexOf("DATA.BIN;1", StringComparison.Ordinal) - 33;
                uint extent = BitConverter.ToUInt32(bytes, record + 2);
                BitConverter.GetBytes(extent + 100).CopyTo(bytes, record + 2);
                BitConverter.GetBytes(extent + 100).Reverse().ToArray().CopyTo(bytes, record + 6);
                split = (int)extent - 45000;
                WriteTrack(folder, "track05.bin", bytes, split, bytes.Length / 2048, sectorSize);
                gdi += "4 " + extent + " 0 2352 track04.raw 0\n5 " + (extent + 100) + " 4 " + sectorSize + " track05.bin 0\n";
            }
            WriteTrack(folder, "track03.bin", bytes, 0, split, sectorSize);
            string path = Path.Combine(folder, "disc.gdi");
            File.WriteAllText(path, (laterTrack ? 5 : 3) + "\n" + gdi);
            return path;
        }

        private static void WriteTrack(string folder, string name, byte[] iso, int first, int end, int sectorSize)
        {
            using (FileStream track = File.Create(Path.Combine(folder, name)))
                for (int sector = first; sector < end; sector++)
                {
                    if (sectorSize == 2352)
                        track.Write(new byte[16], 0, 16);
                    track.Write(iso, sector * 2048, 2048);
                    if (sectorSize == 2352)
                        track.Write(new byte[288], 0, 288);
                }
        }
    }
}

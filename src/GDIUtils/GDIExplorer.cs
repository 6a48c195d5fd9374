using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using GDIUtils.ISO;

namespace GDIUtils
{
    /// <summary>
    /// A GD-ROM image in the GDI format: its track list, read when it is opened, and the runs that
    /// extract its files and convert its audio tracks, each on a worker thread that raises the
    /// run's events.
    /// </summary>
    public class GDIExplorer
    {
        private static readonly Regex TrackLine = new Regex("^\\s*(\\d+)\\s+(\\d+)\\s+(\\d+)\\s+(\\d+)\\s+(\"[^\"]*\"|\\S+)\\s+(\\d+)\\s*$");

        public event GDIExplorerStartExtractionHandler StartExtraction;
        public event GDIExplorerUpdateExtractHandler UpdateExtraction;
        public event EventHandler EndExtraction;
        public event GDIExplorerStartConvertHandler StartConvert;
        public event GDIExplorerUpdateConvertHandler UpdateConvert;
        public event GDIExplorerEndConvertHandler EndConvert;

        private readonly string folder;
        private readonly List<Track> tracks = new List<Track>();

        /// <summary>
        /// Reads the track list of a .gdi file; throws InvalidDataException, saying why, for a
        /// file that is not one.
        /// </summary>
        public GDIExplorer(string gdiPath)
        {
            folder = Path.GetDirectoryName(Path.GetFullPath(gdiPath));
            List<string> lines = new List<string>();
            foreach (string line in File.ReadAllLines(gdiPath))
                if (line.Trim().Length > 0)
                    lines.Add(line);
            int count;
            if (lines.Count == 0 || !int.TryParse(lines[0].Trim(), out count) || count < 1)
                throw new InvalidDataException("Not a GDI image: its first line is not a track count.");
            if (lines.Count - 1 != count)
                throw new InvalidDataException("Not a GDI image: it announces " + count + " tracks and lists " + (lines.Count - 1) + ".");
            for (int i = 1; i <= count; i++)
            {
                Match m = TrackLine.Match(lines[i]);
                if (!m.Success)
                    throw new InvalidDataException("Not a GDI image: line " + (i + 1) + " is not a track line.");
                tracks.Add(new Track
                {
                    Number = int.Parse(m.Groups[1].Value),
                    StartLBA = long.Parse(m.Groups[2].Value),
                    Type = int.Parse(m.Groups[3].Value),
                    SectorSize = int.Parse(m.Groups[4].Value),
                    FileName = m.Groups[5].Value.Trim('"'),
                });
            }
        }

        /// <summary>
        /// Lists the files of the image's ISO 9660 file system, whose primary volume descriptor is
        /// sector 16 of track 3, then writes them under the output folder, in their folders, on a
        /// worker thread.
        /// </summary>
        public void Extract(string outputFolder)
        {
            Track track3 = tracks.Find(t => t.Number == 3);
            if (track3 == null)
                throw new InvalidDataException("The image has no track 3.");
            ISO9660Reader reader = new ISO9660Reader(folder, tracks.FindAll(t => t.Type == 4));
            List<ISO9660File> files;
            try
            {
                files = reader.ListFiles(track3.StartLBA + 16);
            }
            catch
            {
                reader.Dispose();
                throw;
            }
            new Thread(() =>
            {
                using (reader)
                    try
                    {
                        StartExtraction?.Invoke(new GDIExplorerStartProcessEventArgs
                        {
                            CurrentSession = 2,
                            PopupTitle = "Extracting files...",
                            Input = "Current file: {0}",
                            Output = "Output folder: {0}",
                            ShowEndMessageBox = true,
                            SuccessTitle = "Extraction complete",
                            SuccessMessage = files.Count + " files were extracted to \"" + outputFolder + "\".",
                        });
                        for (int i = 0; i < files.Count; i++)
                        {
                            string output = Path.Combine(outputFolder, files[i].Path.Replace('/', Path.DirectorySeparatorChar));
                            Directory.CreateDirectory(Path.GetDirectoryName(output));
                            using (FileStream stream = File.Create(output))
                            {
                                long position = 0;
                                do
                                {
                                    for (int s = 0; s < 64 && position < files[i].Length; s++)
                                    {
                                        int count = (int)Math.Min(2048, files[i].Length - position);
                                        stream.Write(reader.ReadSector(files[i].LBA + position / 2048), 0, count);
                                        position += count;
                                    }
                                    UpdateExtraction?.Invoke(new GDIExplorerProcessExtractionEventArgs
                                    {
                                        File = files[i].Path,
                                        Output = output,
                                        Position = position,
                                        Length = files[i].Length,
                                        CurrentFileIndex = i + 1,
                                        TotalFileCount = files.Count,
                                    });
                                } while (position < files[i].Length);
                            }
                        }
                    }
                    finally
                    {
                        EndExtraction?.Invoke(this, EventArgs.Empty);
                    }
            }) { IsBackground = true }.Start();
        }

        internal class Track
        {
            public int Number, Type, SectorSize;
            public long StartLBA;
            public string FileName;
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using GDIUtils.ISO;

namespace GDIUtils
{
    /// <summary>
    /// A GD-ROM image in the GDI format: its track list, read when it is opened.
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

        private class Track
        {
            public int Number, Type, SectorSize;
            public long StartLBA;
            public string FileName;
        }
    }
}

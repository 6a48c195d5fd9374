/*
 * Parses a .gdi track list into Track records when constructed, then runs one of two jobs over
 * those tracks on a background worker thread. Extract looks up track 3 and lists the ISO 9660
 * files on the calling thread, so a bad image throws to the caller, and only the copying runs on
 * the worker. ConvertGDDA does all of its work on the worker. Each job raises its start event
 * first, progress events as it goes and its end event last, all from the worker thread, so
 * handlers that touch windows must marshal to their own thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using GDIUtils.Events;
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
        /// <summary>
        /// Matches one track line: number, start LBA, type, sector size, a file name that is either
        /// quoted (and may hold spaces) or a run of non-space characters, then a final number. For
        /// example 2 756 0 2352 "track 02.raw" 0 gives 2, 756, 0, 2352 and "track 02.raw" with its
        /// quotes, which the constructor strips.
        /// </summary>
        private static readonly Regex TrackLine = new Regex("^\\s*(\\d+)\\s+(\\d+)\\s+(\\d+)\\s+(\\d+)\\s+(\"[^\"]*\"|\\S+)\\s+(\\d+)\\s*$");

        /// <summary>
        /// Each of these events is raised only inside a job's worker thread, never on the thread
        /// that called Extract or ConvertGDDA.
        /// </summary>
        public event GDIExplorerStartExtractionHandler StartExtraction;
        public event GDIExplorerUpdateExtractHandler UpdateExtraction;
        public event EventHandler EndExtraction;
        public event GDIExplorerStartConvertHandler StartConvert;
        public event GDIExplorerUpdateConvertHandler UpdateConvert;
        public event GDIExplorerEndConvertHandler EndConvert;

        /// <summary>
        /// Absolute folder of the .gdi file; both jobs resolve track file names against it.
        /// </summary>
        private readonly string folder;
        /// <summary>
        /// Tracks in the order the file lists them, filled once by the constructor.
        /// </summary>
        private readonly List<Track> tracks = new List<Track>();

        /// <summary>
        /// Reads the track list of a .gdi file; throws InvalidDataException, saying why, for a
        /// file that is not one.
        /// </summary>
        public GDIExplorer(string gdiPath)
        {
            // GetFullPath comes first so that a relative or bare file name still yields an
            // absolute folder.
            folder = Path.GetDirectoryName(Path.GetFullPath(gdiPath));
            List<string> lines = new List<string>();
            // Blank lines are dropped before counting, so a trailing newline or empty lines
            // between tracks do not upset the count check.
            foreach (string line in File.ReadAllLines(gdiPath))
                if (line.Trim().Length > 0)
                    lines.Add(line);
            int count;
            // The first non-blank line must be a positive integer; 0, a negative number or text is
            // rejected.
            if (lines.Count == 0 || !int.TryParse(lines[0].Trim(), out count) || count < 1)
                throw new InvalidDataException("Not a GDI image: its first line is not a track count.");
            // Exactly count track lines must follow: a count of 3 followed by four track lines
            // fails here, naming 3 and 4.
            if (lines.Count - 1 != count)
                throw new InvalidDataException("Not a GDI image: it announces " + count + " tracks and lists " + (lines.Count - 1) + ".");
            for (int i = 1; i <= count; i++)
            {
                // A line the pattern rejects fails the whole image; the exception leaves the
                // constructor, so no partly read object is returned.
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
            // Track 3 is found by its number, not its position in the list.
            Track track3 = tracks.Find(t => t.Number == 3);
            if (track3 == null)
                throw new InvalidDataException("The image has no track 3.");
            // Only type 4 tracks go to the reader, which sorts them by start LBA and reads each
            // sector from the last one starting at or before it.
            ISO9660Reader reader = new ISO9660Reader(folder, tracks.FindAll(t => t.Type == 4));
            List<ISO9660File> files;
            try
            {
                // The primary volume descriptor is 16 sectors into track 3: with track 3 at LBA
                // 45000 it is read at LBA 45016. Listing runs on the caller's thread, so a missing
                // track file or a bad descriptor throws out of Extract before any event is raised.
                files = reader.ListFiles(track3.StartLBA + 16);
            }
            catch
            {
                // On failure the reader is closed here, because the worker that would own and
                // dispose of it is never started.
                reader.Dispose();
                throw;
            }
            new Thread(() =>
            {
                // From here the worker owns the reader and closes its track streams when copying
                // ends, whether or not it succeeded.
                using (reader)
                    try
                    {
                        // The success text is built before copying, from the number of files
                        // listed.
                        StartExtraction?.Invoke(StartArgs("Extracting files...", "Output folder: {0}", "Extraction complete", files.Count + " files were extracted to \"" + outputFolder + "\"."));
                        for (int i = 0; i < files.Count; i++)
                        {
                            // ISO paths use '/'; they are turned into local separators under
                            // outputFolder, so SUB/DATA.BIN becomes SUB\DATA.BIN on Windows.
                            string output = Path.Combine(outputFolder, files[i].Path.Replace('/', Path.DirectorySeparatorChar));
                            // Creates the file's folder and any parents before the file, which is
                            // how the image's subfolders appear in the output.
                            Directory.CreateDirectory(Path.GetDirectoryName(output));
                            using (FileStream stream = File.Create(output))
                            {
                                long position = 0;
                                // One progress event per batch of up to 64 sectors; the do-while
                                // still raises one for an empty file, which is created with
                                // Position 0 of Length 0.
                                do
                                {
                                    for (int s = 0; s < 64 && position < files[i].Length; s++)
                                    {
                                        // Every sector but the last is written whole, and the last
                                        // is cut to what remains: 300001 bytes are 146 full
                                        // sectors plus 993 bytes, with progress reported at
                                        // 131072, 262144 and 300001.
                                        int count = (int)Math.Min(2048, files[i].Length - position);
                                        // position is a multiple of 2048 here, so position / 2048
                                        // is the index of the next sector within the file's
                                        // extent.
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
                        // Raised in finally, so listeners see the end even when a read or a write
                        // throws.
                        EndExtraction?.Invoke(this, EventArgs.Empty);
                    }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Writes each audio track as a WAV file in the output folder, on a worker thread. A
        /// track that fails stops the run, and the end event says why.
        /// </summary>
        public void ConvertGDDA(string outputFolder)
        {
            // Only type 0 tracks are converted, in the order the .gdi lists them; the list is
            // taken before the thread starts.
            List<Track> audio = tracks.FindAll(t => t.Type == 0);
            new Thread(() =>
            {
                // One end-event object serves the whole run: an empty ExceptionMessage means
                // success, and Filename keeps the last track tried, or null when there are no
                // audio tracks.
                Raw2WavEndConvertionEventArgs end = new Raw2WavEndConvertionEventArgs { ExceptionMessage = "" };
                try
                {
                    StartConvert?.Invoke(StartArgs("Converting GDDA...", "Output file: {0}", "Conversion complete", audio.Count + " GDDA tracks were converted to WAV in \"" + outputFolder + "\"."));
                    for (int i = 0; i < audio.Count; i++)
                    {
                        // Filename is set before the track is opened, so a failure such as a
                        // missing file reports this track.
                        end.Filename = Path.Combine(folder, audio[i].FileName);
                        // Named after the track file with a .wav extension: "track 02.raw" becomes
                        // "track 02.wav" in outputFolder.
                        string output = Path.Combine(outputFolder, Path.ChangeExtension(Path.GetFileName(audio[i].FileName), ".wav"));
                        using (FileStream input = File.OpenRead(end.Filename))
                        using (BinaryWriter writer = new BinaryWriter(File.Create(output)))
                        {
                            // 16-bit stereo PCM at 44,100 Hz: the raw bytes follow the header unchanged.
                            int length = (int)input.Length;
                            // A 44-byte header follows. The RIFF size 36 + length is the file size
                            // minus the 8 bytes of the tag and the size itself, and each char
                            // array is written at one byte per character because it is ASCII.
                            writer.Write("RIFF".ToCharArray());
                            writer.Write(36 + length);
                            writer.Write("WAVEfmt ".ToCharArray());
                            // fmt chunk of 16 bytes: format 1 (PCM), then 2 channels.
                            writer.Write(16);
                            writer.Write((short)1);
                            writer.Write((short)2);
                            writer.Write(44100);
                            // Byte rate 176400 = 44100 samples × 2 channels × 2 bytes; block align
                            // 4 = 2 channels × 2 bytes.
                            writer.Write(176400);
                            writer.Write((short)4);
                            writer.Write((short)16);
                            writer.Write("data".ToCharArray());
                            // The data size is the whole input length, since the track is copied
                            // unchanged.
                            writer.Write(length);
                            // Reads of at most 64 raw sectors (150528 bytes), each followed by a
                            // progress event, so a 164640-byte track takes at least two reads.
                            byte[] buffer = new byte[2352 * 64];
                            for (int position = 0, count; (count = input.Read(buffer, 0, buffer.Length)) > 0; )
                            {
                                writer.Write(buffer, 0, count);
                                position += count;
                                UpdateConvert?.Invoke(new GDIExplorerProcessConvertionEventArgs
                                {
                                    File = end.Filename,
                                    Output = output,
                                    Position = position,
                                    Length = length,
                                    CurrentFileIndex = i + 1,
                                    TotalFileCount = audio.Count,
                                });
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // An exception ends the whole run at the failing track; tracks converted
                    // before it remain written.
                    end.ExceptionMessage = e.Message;
                }
                // Raised once per run, after the loop has finished or stopped.
                EndConvert?.Invoke(end);
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Start arguments shared by both jobs. Input is a format string that takes the current
        /// file name, and ShowEndMessageBox is set for both jobs.
        /// </summary>
        private static GDIExplorerStartProcessEventArgs StartArgs(string title, string output, string successTitle, string successMessage)
        {
            return new GDIExplorerStartProcessEventArgs
            {
                CurrentSession = 2,
                PopupTitle = title,
                Input = "Current file: {0}",
                Output = output,
                ShowEndMessageBox = true,
                SuccessTitle = successTitle,
                SuccessMessage = successMessage,
            };
        }

        /// <summary>
        /// One track line of the .gdi file; this class and the reader treat Type 4 as data and Type
        /// 0 as audio.
        /// </summary>
        internal class Track
        {
            public int Number, Type, SectorSize;
            public long StartLBA;
            public string FileName;
        }
    }
}

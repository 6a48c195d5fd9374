using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace GDIUtils.ISO
{
    /// <summary>
    /// A file of an ISO 9660 file system: its path in the image, the disc LBA of its extent and
    /// its length in bytes.
    /// </summary>
    internal class ISO9660File
    {
        public string Path;
        public long LBA, Length;
    }

    /// <summary>
    /// Reads the ISO 9660 file system of a GD-ROM's high-density area. Its extent LBAs are disc
    /// LBAs, each read from the data track with the largest start LBA not above it.
    /// </summary>
    internal class ISO9660Reader : IDisposable
    {
        private readonly string folder;
        private readonly List<GDIExplorer.Track> dataTracks;
        private readonly Dictionary<GDIExplorer.Track, FileStream> streams = new Dictionary<GDIExplorer.Track, FileStream>();

        public ISO9660Reader(string folder, List<GDIExplorer.Track> dataTracks)
        {
            this.folder = folder;
            this.dataTracks = dataTracks;
            dataTracks.Sort((a, b) => a.StartLBA.CompareTo(b.StartLBA));
        }

        /// <summary>
        /// Lists every file below the root directory of the volume whose primary volume
        /// descriptor is at the given LBA.
        /// </summary>
        public List<ISO9660File> ListFiles(long descriptorLBA)
        {
            byte[] descriptor = ReadSector(descriptorLBA);
            if (descriptor[0] != 1 || Encoding.ASCII.GetString(descriptor, 1, 5) != "CD001")
                throw new InvalidDataException("No ISO 9660 primary volume descriptor at LBA " + descriptorLBA + ".");
            List<ISO9660File> files = new List<ISO9660File>();
            ReadDirectory(BitConverter.ToUInt32(descriptor, 156 + 2), BitConverter.ToUInt32(descriptor, 156 + 10), "", files);
            return files;
        }

        private void ReadDirectory(long lba, long length, string path, List<ISO9660File> files)
        {
            for (long offset = 0; offset < length; offset += 2048)
            {
                byte[] sector = ReadSector(lba + offset / 2048);
                // A record length of 0 means the rest of the sector is unused.
                for (int pos = 0; pos < 2048 && sector[pos] != 0; pos += sector[pos])
                {
                    string name = Encoding.ASCII.GetString(sector, pos + 33, sector[pos + 32]);
                    if (name == "\0" || name == "\u0001")
                        continue;
                    long extent = BitConverter.ToUInt32(sector, pos + 2), size = BitConverter.ToUInt32(sector, pos + 10);
                    if ((sector[pos + 25] & 2) != 0)
                        ReadDirectory(extent, size, path + name + "/", files);
                    else
                        files.Add(new ISO9660File { Path = path + (name.EndsWith(";1") ? name.Substring(0, name.Length - 2) : name), LBA = extent, Length = size });
                }
            }
        }

        /// <summary>
        /// Reads the 2048 user bytes of a disc sector.
        /// </summary>
        public byte[] ReadSector(long lba)
        {
            GDIExplorer.Track track = dataTracks.FindLast(t => t.StartLBA <= lba);
            if (track == null)
                throw new InvalidDataException("No data track holds LBA " + lba + ".");
            FileStream stream;
            if (!streams.TryGetValue(track, out stream))
                streams[track] = stream = File.OpenRead(Path.Combine(folder, track.FileName));
            // A 2352-byte sector holds 12 sync and 4 header bytes before its user data.
            stream.Position = (lba - track.StartLBA) * track.SectorSize + (track.SectorSize == 2352 ? 16 : 0);
            byte[] sector = new byte[2048];
            if (stream.Read(sector, 0, 2048) < 2048)
                throw new EndOfStreamException("LBA " + lba + " lies past the end of " + track.FileName + ".");
            return sector;
        }

        public void Dispose()
        {
            foreach (FileStream stream in streams.Values)
                stream.Dispose();
        }
    }
}

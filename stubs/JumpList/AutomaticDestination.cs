// Stand-in for the JumpList package (not served): an automatic jump-list destinations file of Windows
// ("<AppID>.automaticDestinations-ms"), an OLE compound file whose "DestList" stream lists the application's recent
// files. OpenMcdf reads the compound file; the DestList entries are read here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using OpenMcdf;

namespace JumpList.Automatic
{
    public class AutomaticDestination
    {
        private const int HeaderLength = 32;
        private const int LastModifiedOffset = 0x64;

        public AutomaticDestination(string sourceFile)
        {
            using (var root = RootStorage.OpenRead(sourceFile))
            using (var stream = root.OpenStream("DestList"))
            using (var reader = new BinaryReader(stream, Encoding.Unicode))
            {
                DestListEntries = ReadEntries(reader);
            }
        }

        public List<DestListEntry> DestListEntries { get; }

        private static List<DestListEntry> ReadEntries(BinaryReader reader)
        {
            var version = reader.ReadInt32();
            var count = reader.ReadInt32();
            reader.ReadBytes(HeaderLength - 8);

            // The fixed part of an entry ends with the path's length in characters: at 0x70 in version 1, at 0x80 later,
            // where 4 more bytes follow the path.
            var pathLengthOffset = version == 1 ? 0x70 : 0x80;
            var entries = new List<DestListEntry>();
            for (var i = 0; i < count; i++)
            {
                var fixedPart = reader.ReadBytes(pathLengthOffset + 2);
                var path = new string(reader.ReadChars(BitConverter.ToUInt16(fixedPart, pathLengthOffset)));
                if (version != 1)
                {
                    reader.ReadInt32();
                }

                entries.Add(new DestListEntry(path, DateTime.FromFileTimeUtc(BitConverter.ToInt64(fixedPart, LastModifiedOffset))));
            }

            return entries;
        }
    }
}

using System;
using System.IO;
using System.Linq;

internal static class RecordReader
{
    public static DocumentRecord[] ReadRecords(BinaryReader reader)
    {
        reader.ReadUInt32();
        reader.ReadInt64();
        var numEntries = reader.ReadUInt32();
        return Enumerable.Range(1, (int)numEntries)
            .Select(_ =>
            {
                reader.ReadInt64();
                reader.ReadByte();
                return ReadRecord(reader);
            })
            .ToArray();
    }

    private static DocumentRecord ReadRecord(BinaryReader reader)
    {
        var name = reader.ReadString();
        var path = reader.ReadString();
        var timeModified = new DateTime(reader.ReadInt64());
        var version = reader.ReadInt32();
        var author = reader.ReadString();
        var description = reader.ReadString().Trim();
        return new DocumentRecord(name, path, timeModified, version, author, description);
    }
}

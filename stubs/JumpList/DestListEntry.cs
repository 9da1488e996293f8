// Stand-in for the JumpList package (not served): one recent file of an automatic destinations file's DestList.
using System;

namespace JumpList.Automatic
{
    public class DestListEntry
    {
        public DestListEntry(string path, DateTime lastModified)
        {
            Path = path;
            LastModified = lastModified;
        }

        public string Path { get; }

        public DateTime LastModified { get; }
    }
}

using System;

internal class DocumentRecord
{
    public string Name { get; }
    public string Path { get; }
    public DateTime LastModified { get; }
    public int Version { get; }
    public string Author { get; }
    public string Description { get; }

    public DocumentRecord(string name, string path, DateTime lastModified, int version, string author, string description)
    {
        Name = name;
        Path = path;
        LastModified = lastModified;
        Version = version;
        Author = author;
        Description = description;
    }
}

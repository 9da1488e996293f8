namespace CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking
{
    /// <summary>
    /// The document that an application has open: its title, its path and the program it belongs to. The retrievers
    /// set them under several names; each other name stands for one of these.
    /// </summary>
    public class DocumentInfo
    {
        public string Title { get; set; }

        public string Name { get; set; }

        public string Path { get; set; }

        public PathKind PathKind { get; set; }

        public string Application { get; set; }

        public string DocumentName { get => Title; set => Title = value; }

        public string FileName { get => Title; set => Title = value; }

        public string FilePath { get => Path; set => Path = value; }

        public string Tag { get => Application; set => Application = value; }

        public string Description { get => Application; set => Application = value; }

        public string DocumentGroupName { get => Application; set => Application = value; }

        public void SetName(string name)
        {
            Title = name;
        }

        public void SetFilePath(string filePath)
        {
            Path = filePath;
        }

        public void SetApplication(string application)
        {
            Application = application;
        }
    }
}

// Stand-in for an Outlook category (see OutlookApplication): its name and colour number (0-25), as given.
namespace DesktopPrograms.Outlook
{
    public class OutlookCategory
    {
        public string Name { get; set; }

        public int Color { get; set; }
    }
}

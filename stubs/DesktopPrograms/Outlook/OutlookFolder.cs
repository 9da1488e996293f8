// Stand-in for an Outlook folder (see OutlookApplication): a calendar folder has the item type 1 and holds appointments.
namespace DesktopPrograms.Outlook
{
    public class OutlookFolder
    {
        public const int OlAppointmentItem = 1;

        public string Name { get; set; }

        public string EntryID { get; set; }

        public int DefaultItemType { get; set; }

        public OutlookCollection<OutlookFolder> Folders { get; set; } = new OutlookCollection<OutlookFolder>();

        public OutlookItems Items { get; set; } = new OutlookItems();
    }
}

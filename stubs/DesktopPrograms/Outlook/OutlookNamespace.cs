// Stand-in for Outlook's MAPI namespace (see OutlookApplication): its categories and folders, as given.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace DesktopPrograms.Outlook
{
    public class OutlookNamespace
    {
        public const int OlFolderCalendar = 9;

        public List<OutlookCategory> Categories { get; set; } = new List<OutlookCategory>();

        public OutlookCollection<OutlookFolder> Folders { get; set; } = new OutlookCollection<OutlookFolder>();

        /// <summary>The default calendar: the first calendar folder of the first store.</summary>
        public OutlookFolder GetDefaultFolder(int folderType)
        {
            // Only the calendar type is accepted here; Outlook's GetDefaultFolder also returns
            // other default folders, such as the inbox.
            if (folderType != OlFolderCalendar)
            {
                throw new COMException($"There is no default folder of the type {folderType}.");
            }

            return Descendants(Folders.Take(1)).FirstOrDefault(f => f.DefaultItemType == OutlookFolder.OlAppointmentItem)
                   ?? throw new COMException("There is no calendar folder.");
        }

        public OutlookFolder GetFolderFromID(string entryId)
        {
            return Descendants(Folders).FirstOrDefault(f => f.EntryID == entryId)
                   ?? throw new COMException($"There is no folder of the entry id '{entryId}'.");
        }

        private static IEnumerable<OutlookFolder> Descendants(IEnumerable<OutlookFolder> folders)
        {
            return folders.SelectMany(f => new[] { f }.Concat(Descendants(f.Folders)));
        }
    }
}

// Stand-in for an Outlook appointment (see OutlookApplication): the fields that are read, as given.
using System;

namespace DesktopPrograms.Outlook
{
    public class OutlookAppointment
    {
        public string Subject { get; set; } = "";

        public string Location { get; set; } = "";

        public DateTime Start { get; set; }

        public DateTime End { get; set; }

        public bool AllDayEvent { get; set; }

        /// <summary>The names of the appointment's categories, separated by commas.</summary>
        public string Categories { get; set; } = "";

        public string GlobalAppointmentID { get; set; } = "";

        public string RecurrenceID { get; set; } = "";
    }
}

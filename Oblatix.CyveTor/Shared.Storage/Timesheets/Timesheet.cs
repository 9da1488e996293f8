/*
 * Holds a timesheet's settings as settable properties, stored as a document through
 * TimesheetDatabase.
 */
namespace Shared.Storage.Timesheets
{
    public class Timesheet
    {
        public int StartLocalDate { get; set; }
        public string StartLocalTime { get; set; }
        public string EndLocalTime { get; set; }
        public int Threshold { get; set; }
        public string FilterTagSequence { get; set; }
        public bool FilterExactMatch { get; set; }
        public string FilterTagSource { get; set; }
        public string TagSources { get; set; }
        public bool AggregateTags { get; set; }
        /// <summary>
        /// This and the two nullable hour limits below keep null apart from zero, so a missing
        /// value is stored differently from 0.
        /// </summary>
        public double? AggregateRepeatingHoursTo { get; set; }
        public int AggregateRepeatingTo { get; set; }
        public bool ForceTagRepeating { get; set; }
        public double? WorkHoursLimit { get; set; }
        public bool ShowEmptyDays { get; set; }
        public double? TotalHoursDailyLimit { get; set; }
        public bool RoundTotals { get; set; }
        public bool IsReadOnly { get; set; }
    }
}

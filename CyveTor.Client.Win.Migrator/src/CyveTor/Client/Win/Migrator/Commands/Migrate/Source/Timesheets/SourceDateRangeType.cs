/*
 * Lists fifteen date-range choices, and Today comes first, so it is the default zero value.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Timesheets
{
    public enum SourceDateRangeType
    {
        Today,
        Week,
        Month,
        Year,
        WeekToDate,
        MonthToDate,
        YearToDate,
        PreviousWeek,
        PreviousMonth,
        PreviousYear,
        Last7Days,
        Last30Days,
        LastYear,
        Custom,
        /// <summary>
        /// MaxRange is the last member, so its value, 14, equals the number of members before it.
        /// </summary>
        MaxRange
    }
}

/*
 * Mutable row object for the GroupStatistics table: a statistics id, a group id, an import
 * date-time held as text, and an operator string.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Statistics
{
    public class SourceDbGroupStatistics
    {
        public const string TableName = "GroupStatistics";

        public int GroupId { get; set; }
        /// <summary>
        /// Kept as a string, not a DateTime, so no parsing or format check happens here.
        /// </summary>
        public string ImportDateTime { get; set; }

        private int _GroupStatisticsId;
        private string _Operator;

        public int GroupStatisticsId
        {
            get { return _GroupStatisticsId; }
            set { _GroupStatisticsId = value; }
        }

        public string Operator
        {
            get { return _Operator; }
            set { _Operator = value; }
        }
    }
}

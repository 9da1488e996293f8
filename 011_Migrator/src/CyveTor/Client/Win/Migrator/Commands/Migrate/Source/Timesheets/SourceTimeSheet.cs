using Oblatix.CyveTor.Shared.TimeSheet;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Timesheets
{
	public class SourceTimeSheet
	{
		#region Fields

		private SourceDateRangeViewSave _DateRangeViewSave;

		private TotalType _TotalByViewSave;

		private SourceColumnsViewSave _ColumnsViewSave;

		private SourceTimelineSelectViewSave _TimelineSelectViewSave;

		private SourceRoundViewSave _RoundViewSave;

		private SourceTimeSheetFilter _Filter;

		private bool _UseTimeFormat;

		private string _Name;

		private string _NameTranslationKey;

		#endregion

		#region Properties

		public SourceDateRangeViewSave DateRangeViewSave
		{
			get { return _DateRangeViewSave; }
			set { _DateRangeViewSave = value; }
		}

		public TotalType TotalByViewSave
		{
			get { return _TotalByViewSave; }
			set { _TotalByViewSave = value; }
		}

		public SourceColumnsViewSave ColumnsViewSave
		{
			get { return _ColumnsViewSave; }
			set { _ColumnsViewSave = value; }
		}

		public SourceTimelineSelectViewSave TimelineSelectViewSave
		{
			get { return _TimelineSelectViewSave; }
			set { _TimelineSelectViewSave = value; }
		}

		public SourceRoundViewSave RoundViewSave
		{
			get { return _RoundViewSave; }
			set { _RoundViewSave = value; }
		}

		public SourceTimeSheetFilter Filter
		{
			get { return _Filter; }
			set { _Filter = value; }
		}

		public bool UseTimeFormat
		{
			get { return _UseTimeFormat; }
			set { _UseTimeFormat = value; }
		}

		public string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}

		public string NameTranslationKey
		{
			get { return _NameTranslationKey; }
			set { _NameTranslationKey = value; }
		}


		public long ThresholdMilliseconds { get; set; }
		public SourceTimeSheetAggregation Aggregation { get; set; }
		public double? WorkHoursLimit { get; set; }
		public bool HideEmptyDays { get; set; }
		public double? TotalHoursDailyLimit { get; set; }
		public bool RoundTotals { get; set; }
		#endregion
	}
}

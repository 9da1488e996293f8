/*
 * Mutable root object for one saved time sheet. It groups the saved sub-views (date range,
 * columns, timeline selection, rounding), a total type, a filter and an aggregation with name,
 * format and limit settings. The other Timesheets classes are held by reference, and each stays
 * null until assigned. No property validates or derives anything, so any consistency between
 * settings is up to the code that reads them.
 */
using Oblatix.CyveTor.Shared.TimeSheet;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Timesheets
{
	public class SourceTimeSheet
	{
		#region Fields

		private SourceDateRangeViewSave _DateRangeViewSave;

		/// <summary>
		/// TotalType comes from the shared time sheet namespace rather than a Source type, so the
		/// value is stored as given.
		/// </summary>
		private TotalType _TotalByViewSave;

		private SourceColumnsViewSave _ColumnsViewSave;

		private SourceTimelineSelectViewSave _TimelineSelectViewSave;

		private SourceRoundViewSave _RoundViewSave;

		private SourceTimeSheetFilter _Filter;

		private bool _UseTimeFormat;

		private string _Name;

		/// <summary>
		/// Held next to Name; nothing here chooses between the two.
		/// </summary>
		private string _NameTranslationKey;

		/// <summary>
		/// A long, in milliseconds, so large thresholds do not overflow an int. One hour, for
		/// example, is 3,600,000.
		/// </summary>
		private long _ThresholdMilliseconds;

		private SourceTimeSheetAggregation _Aggregation;

		/// <summary>
		/// Nullable, so null leaves the limit unset instead of meaning zero hours.
		/// </summary>
		private double? _WorkHoursLimit;

		private bool _HideEmptyDays;

		/// <summary>
		/// Nullable like WorkHoursLimit; null means that no daily limit is stored.
		/// </summary>
		private double? _TotalHoursDailyLimit;

		/// <summary>
		/// A separate flag from RoundViewSave.EnableRounding; this class does not link them.
		/// </summary>
		private bool _RoundTotals;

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

		public long ThresholdMilliseconds
		{
			get { return _ThresholdMilliseconds; }
			set { _ThresholdMilliseconds = value; }
		}

		public SourceTimeSheetAggregation Aggregation
		{
			get { return _Aggregation; }
			set { _Aggregation = value; }
		}

		public double? WorkHoursLimit
		{
			get { return _WorkHoursLimit; }
			set { _WorkHoursLimit = value; }
		}

		public bool HideEmptyDays
		{
			get { return _HideEmptyDays; }
			set { _HideEmptyDays = value; }
		}

		public double? TotalHoursDailyLimit
		{
			get { return _TotalHoursDailyLimit; }
			set { _TotalHoursDailyLimit = value; }
		}

		public bool RoundTotals
		{
			get { return _RoundTotals; }
			set { _RoundTotals = value; }
		}

		#endregion
	}
}

/*
 * Mutable saved date range: a SourceDateRangeType plus integer From and To bounds, none of them
 * checked.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Timesheets
{
	public class SourceDateRangeViewSave
	{
		#region Fields

		private SourceDateRangeType _DateRangeType;

		/// <summary>
		/// From and To are plain ints; nothing here makes From come before To.
		/// </summary>
		private int _From;

		private int _To;

		#endregion

		#region Properties

		public SourceDateRangeType DateRangeType
		{
			get { return _DateRangeType; }
			set { _DateRangeType = value; }
		}

		public int From
		{
			get { return _From; }
			set { _From = value; }
		}

		public int To
		{
			get { return _To; }
			set { _To = value; }
		}

		#endregion
	}
}

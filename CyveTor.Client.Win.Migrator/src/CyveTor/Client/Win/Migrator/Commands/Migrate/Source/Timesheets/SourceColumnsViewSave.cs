/*
 * Mutable saved column options for a time sheet: whether to include comments, whether to hide
 * columns with zero results, and the column types as integers.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Timesheets
{
	public class SourceColumnsViewSave
	{
		#region Fields

		private bool _IncludeComments;

		private bool _HideZeroResultColumns;

		/// <summary>
		/// Integer codes rather than an enum, so any value is accepted here.
		/// </summary>
		private int[] _ColumnTypes;

		#endregion

		#region Properties

		public bool IncludeComments
		{
			get { return _IncludeComments; }
			set { _IncludeComments = value; }
		}

		public bool HideZeroResultColumns
		{
			get { return _HideZeroResultColumns; }
			set { _HideZeroResultColumns = value; }
		}

		public int[] ColumnTypes
		{
			get { return _ColumnTypes; }
			set { _ColumnTypes = value; }
		}

		#endregion
	}
}

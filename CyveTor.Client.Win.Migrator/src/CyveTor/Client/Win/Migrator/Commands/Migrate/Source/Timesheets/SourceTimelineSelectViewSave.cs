/*
 * Mutable saved timeline selection: an array of strings for the selected timelines, null until
 * assigned.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Timesheets
{
	public class SourceTimelineSelectViewSave
	{
		#region Fields

		/// <summary>
		/// The array is returned by reference, so callers share and can change it.
		/// </summary>
		private string[] _SelectedTimelines;

		#endregion

		#region Properties

		public string[] SelectedTimelines
		{
			get { return _SelectedTimelines; }
			set { _SelectedTimelines = value; }
		}

		#endregion
	}
}

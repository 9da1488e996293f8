/*
 * Mutable pair of a tag array and notes; it is the element type of
 * SourceTagSourceInstanceCacheDocument.Tags.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TagSource
{
	public class SourceTagSourceItem
	{
		#region Fields

		/// <summary>
		/// The array is shared by reference with whoever assigned it.
		/// </summary>
		private string[] _Tags;

		private string _Notes;

		#endregion

		#region Properties

		public string[] Tags
		{
			get { return _Tags; }
			set { _Tags = value; }
		}

		public string Notes
		{
			get { return _Notes; }
			set { _Notes = value; }
		}

		#endregion
	}
}

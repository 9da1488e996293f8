/*
 * Mutable cache document for a tag source instance: an array of SourceTagSourceItem, a timestamp
 * held as text, the instance id and a GUID held as a string.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TagSource
{
	public class SourceTagSourceInstanceCacheDocument
	{
		#region Fields

		private SourceTagSourceItem[] _Tags;

		/// <summary>
		/// Text, not a DateTime, so the format is not checked here.
		/// </summary>
		private string _Timestamp;

		private int _TagSourceInstanceId;

		/// <summary>
		/// Kept as a string, so any value is accepted on assignment.
		/// </summary>
		private string _Guid;

		#endregion

		#region Properties

		public SourceTagSourceItem[] Tags
		{
			get { return _Tags; }
			set { _Tags = value; }
		}

		public string Timestamp
		{
			get { return _Timestamp; }
			set { _Timestamp = value; }
		}

		public int TagSourceInstanceId
		{
			get { return _TagSourceInstanceId; }
			set { _TagSourceInstanceId = value; }
		}

		public string Guid
		{
			get { return _Guid; }
			set { _Guid = value; }
		}

		#endregion
	}
}

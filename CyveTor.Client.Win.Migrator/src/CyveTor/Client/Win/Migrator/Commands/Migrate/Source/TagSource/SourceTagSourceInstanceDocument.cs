/*
 * Mutable document describing one tag source instance: a service provider id, a name, starting
 * tags, an approval flag, serialized settings, a document id and a GUID string. Every property is
 * a plain get/set pair with no checks.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TagSource
{
	public class SourceTagSourceInstanceDocument
	{
		#region Fields

		private string _ServiceProviderId;

		private string _Name;

		/// <summary>
		/// The getter returns the stored array itself, so edits through it change this document.
		/// </summary>
		private string[] _StartingTags;

		private bool _IsApprovedTagSource;

		/// <summary>
		/// Kept as an opaque string; nothing in this class parses or checks it.
		/// </summary>
		private string _SerializedSettings;

		private int _DocumentId;

		private string _Guid;

		#endregion

		#region Properties

		public string ServiceProviderId
		{
			get { return _ServiceProviderId; }
			set { _ServiceProviderId = value; }
		}

		public string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}

		public string[] StartingTags
		{
			get { return _StartingTags; }
			set { _StartingTags = value; }
		}

		public bool IsApprovedTagSource
		{
			get { return _IsApprovedTagSource; }
			set { _IsApprovedTagSource = value; }
		}

		public string SerializedSettings
		{
			get { return _SerializedSettings; }
			set { _SerializedSettings = value; }
		}

		public int DocumentId
		{
			get { return _DocumentId; }
			set { _DocumentId = value; }
		}

		public string Guid
		{
			get { return _Guid; }
			set { _Guid = value; }
		}

		#endregion
	}
}

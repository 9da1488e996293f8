/*
 * Immutable record of a timeline read from the source: its id, type names, display name and order,
 * source type and address, update interval and a text blob. The constructor sets each value once,
 * and read-only properties expose them. Nothing is validated or converted, so nulls and any
 * integer values pass straight through, and callers must handle them.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
	public class SourceTimeline
	{
		readonly int _TimelineId;
		readonly string _TypeName;
		readonly string _DisplayName;
		readonly int _DisplayOrder;
		readonly string _GenericTypeName;
		readonly string _SourceTypeName;
		readonly string _SourceAddress;
		readonly int _UpdateInterval;
		/// <summary>
		/// Kept as raw text. If it is XML, SourceEntityTextDataHelper.GetMappedValuesFromTextData
		/// can split it into name/value pairs; null or empty text gives none.
		/// </summary>
		readonly string _TextData;

		public int TimelineId
		{
			get { return _TimelineId; }
		}

		public string TypeName
		{
			get { return _TypeName; }
		}

		public string DisplayName
		{
			get { return _DisplayName; }
		}

		public int DisplayOrder
		{
			get { return _DisplayOrder; }
		}

		public string GenericTypeName
		{
			get { return _GenericTypeName; }
		}

		public string SourceTypeName
		{
			get { return _SourceTypeName; }
		}

		public string SourceAddress
		{
			get { return _SourceAddress; }
		}

		public int UpdateInterval
		{
			get { return _UpdateInterval; }
		}

		public string TextData
		{
			get { return _TextData; }
		}

		public SourceTimeline(int timelineId, string typeName, string displayName, int displayOrder, string genericTypeName, string sourceTypeName, string sourceAddress, int updateInterval, string textData)
		{
			_TimelineId = timelineId;
			_TypeName = typeName;
			_DisplayName = displayName;
			_DisplayOrder = displayOrder;
			_GenericTypeName = genericTypeName;
			_SourceTypeName = sourceTypeName;
			_SourceAddress = sourceAddress;
			_UpdateInterval = updateInterval;
			_TextData = textData;
		}
	}
}

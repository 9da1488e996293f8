/*
 * Immutable description of a group read from the source, holding display data (name, color,
 * icons), an optional folder id, a text blob, a key and two flags. The second constructor builds
 * the group from column-style values: it converts a color string to an RGB int and sets extra sync
 * and tag settings that the first constructor leaves at their defaults. WithoutFolder returns a
 * copy whose folder id is cleared.
 */
using Oblatix.CyveTor.Shared.Helpers;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
	public class SourceGroup
	{
		readonly int _GroupId;
		readonly string _DisplayName;
		readonly int _Color;
		readonly byte[] _Icon16;
		readonly byte[] _Icon32;
		readonly int? _FolderId;
		readonly string _TextData;
		readonly string _Key;
		/// <summary>
		/// Always false when built through the second constructor.
		/// </summary>
		readonly bool _DeleteWhenNotUsed;
		readonly bool _SkipColor;

		public int GroupId
		{
			get { return _GroupId; }
		}

		public string DisplayName
		{
			get { return _DisplayName; }
		}

		public int Color
		{
			get { return _Color; }
		}

		public byte[] Icon16
		{
			get { return _Icon16; }
		}

		public byte[] Icon32
		{
			get { return _Icon32; }
		}

		public int? FolderId
		{
			get { return _FolderId; }
		}

		public string TextData
		{
			get { return _TextData; }
		}

		public string Key
		{
			get { return _Key; }
		}

		public bool DeleteWhenNotUsed
		{
			get { return _DeleteWhenNotUsed; }
		}

		public bool SkipColor
		{
			get { return _SkipColor; }
		}

		public SourceGroup(int groupId, string displayName, int color, byte[] icon16, byte[] icon32, int? folderId, string textData, string key, bool deleteWhenNotUsed, bool skipColor)
		{
			_GroupId = groupId;
			_DisplayName = displayName;
			_Color = color;
			_Icon16 = icon16;
			_Icon32 = icon32;
			_FolderId = folderId;
			_TextData = textData;
			_Key = key;
			_DeleteWhenNotUsed = deleteWhenNotUsed;
			_SkipColor = skipColor;
		}

		/// <summary>
		/// Column names come from nameof, so renaming GroupId or Key also changes these strings.
		/// </summary>
		public const string TableName = "Groups";
		public const string GroupId_ColumnName = nameof(GroupId);
		public const string Key_ColumnName = nameof(Key);

		/// <summary>The group's name, as its Name column holds it.</summary>
		public string Name => DisplayName;
		/// <summary>
		/// This property and the ones after it are set only by the second constructor. The first
		/// constructor leaves them false, 0 or null.
		/// </summary>
		public bool DoesAutomaticallyTransferInSync { get; }
		public bool DoesAutomaticallyTransferInSyncToEditor { get; }
		public int AutomaticSyncType { get; }
		public string TagPrefix { get; }
		public int CutOffLimit { get; }
		public int CutOffShow { get; }
		public string SourceDisplayName { get; }
		public string DisplaySource { get; }

		/// <summary>
		/// A null or empty color becomes 0, and any other value is converted by ColorHelper.ToRgb.
		/// Icons and text data are null, and both flags are false.
		/// </summary>
		public SourceGroup(int groupId, string key, string name, bool doesAutomaticallyTransferInSync, bool doesAutomaticallyTransferInSyncToEditor, int automaticSyncType, string color, string tagPrefix, int cutOffLimit, int cutOffShow, int? folderId)
			: this(groupId, name, string.IsNullOrEmpty(color) ? 0 : ColorHelper.ToRgb(color), null, null, folderId, null, key, false, false)
		{
			DoesAutomaticallyTransferInSync = doesAutomaticallyTransferInSync;
			DoesAutomaticallyTransferInSyncToEditor = doesAutomaticallyTransferInSyncToEditor;
			AutomaticSyncType = automaticSyncType;
			TagPrefix = tagPrefix;
			CutOffLimit = cutOffLimit;
			CutOffShow = cutOffShow;
		}

		/// <summary>
		/// The copy goes through the ten-argument constructor, so it keeps only the values that
		/// constructor takes. The sync flags, sync type, TagPrefix and cut-off values read as their
		/// defaults on the copy.
		/// </summary>
		public SourceGroup WithoutFolder()
		{
			return new SourceGroup(GroupId, DisplayName, Color, Icon16, Icon32, null, TextData, Key, DeleteWhenNotUsed, SkipColor);
		}
	}
}

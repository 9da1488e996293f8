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

		public SourceGroup WithoutFolder()
		{
			return new SourceGroup(GroupId, DisplayName, Color, Icon16, Icon32, null, TextData, Key, DeleteWhenNotUsed, SkipColor);
		}
	}
}

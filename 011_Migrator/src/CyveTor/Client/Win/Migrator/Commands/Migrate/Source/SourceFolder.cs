namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
	public class SourceFolder
	{
		readonly int _FolderId;
		readonly string _DisplayName;
		readonly int _Color;
		readonly string _Key;

		public int FolderId
		{
			get { return _FolderId; }
		}

		public string DisplayName
		{
			get { return _DisplayName; }
		}

		public int Color
		{
			get { return _Color; }
		}

		public string Key
		{
			get { return _Key; }
		}

		public SourceFolder(int folderId, string displayName, int color, string key)
		{
			_FolderId = folderId;
			_DisplayName = displayName;
			_Color = color;
			_Key = key;
		}
	}
}

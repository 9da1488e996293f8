/*
 * Immutable description of a folder read from the source. One constructor takes the display name,
 * color and key directly; the other builds the folder from a FolderStructure_v4 and an optional
 * parent id.
 */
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

		/// <summary>
		/// Set only by the second constructor; the first leaves this null, as it does Name.
		/// </summary>
		public int? ParentFolderId { get; }

		/// <summary>The folder's path, as its Name column holds it.</summary>
		public string Name { get; }

		/// <summary>
		/// Color is fixed at 0 here. DisplayName comes from folderStructure.Name while Name takes
		/// its Path, so the two can differ.
		/// </summary>
		public SourceFolder(int folderId, string key, int? parentFolderId, FolderStructure_v4 folderStructure)
			: this(folderId, folderStructure.Name, 0, key)
		{
			ParentFolderId = parentFolderId;
			Name = folderStructure.Path;
		}
	}
}

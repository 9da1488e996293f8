using System;
using System.Linq;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
	/// <summary>A folder's path of names, as the source database writes it ("a\b\c").</summary>
	public class FolderStructure_v4
	{
		private FolderStructure_v4(string path)
		{
			Path = path;
			Name = path?.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries).LastOrDefault();
		}

		public string Path { get; }

		/// <summary>The folder's own name: the path's last part.</summary>
		public string Name { get; }

		public static FolderStructure_v4 ParsePath(string path)
		{
			return new FolderStructure_v4(path);
		}
	}
}

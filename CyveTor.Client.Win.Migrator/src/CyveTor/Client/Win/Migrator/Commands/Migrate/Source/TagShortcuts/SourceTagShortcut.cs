/*
 * Mutable settings for one tag shortcut: a single key character, an array of tag group strings and
 * a notes string.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TagShortcuts
{
	public class SourceTagShortcut
	{
		#region Fields

		private string[] _TagGroups;

		private string _Notes;

		/// <summary>
		/// A char reads '\0' until it is assigned.
		/// </summary>
		private char _Key;

		#endregion

		#region Properties

		public string[] TagGroups
		{
			get { return _TagGroups; }
			set { _TagGroups = value; }
		}

		public string Notes
		{
			get { return _Notes; }
			set { _Notes = value; }
		}

		public char Key
		{
			get { return _Key; }
			set { _Key = value; }
		}

		#endregion
	}
}

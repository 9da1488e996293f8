/*
 * Mutable tag source settings holding only a server id, which reads 0 until set.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TagSource
{
	public class SourceServerTagSourceSettings
	{
		#region Fields

		private int _ServerId;

		#endregion

		#region Properties

		public int ServerId
		{
			get { return _ServerId; }
			set { _ServerId = value; }
		}

		#endregion
	}
}

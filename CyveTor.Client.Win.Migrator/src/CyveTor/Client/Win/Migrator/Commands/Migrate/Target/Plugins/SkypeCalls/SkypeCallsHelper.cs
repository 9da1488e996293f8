/*
 * Gives Skype timelines the fixed schema name "SkypeCallsPlugin" and always succeeds.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins.SkypeCalls
{
	public static class SkypeCallsHelper
	{
		public static bool MigrateTargetValues(out string schemaName)
		{
			schemaName = "SkypeCallsPlugin";
			return true;
		}
	}
}

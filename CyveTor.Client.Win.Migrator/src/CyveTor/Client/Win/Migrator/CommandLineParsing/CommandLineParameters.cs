/*
 * Defines the fixed set of options the migrator understands. Every option except the profiler flag
 * takes the following argument as its value.
 */
namespace CyveTor.Client.Win.Migrator.CommandLineParsing
{
	public static class CommandLineParameters
	{
		/// <summary>
		/// Names have no leading dashes. The parser compares them with the whole argument, ignoring
		/// case, so the argument must read "data-dir", not "--data-dir".
		/// </summary>
		public static readonly CommandLineParameter DataDir = new CommandLineParameter("data-dir", true);
		public static readonly CommandLineParameter LogsDir = new CommandLineParameter("logs-dir", true);
		public static readonly CommandLineParameter TempDir = new CommandLineParameter("temp-dir", true);
		public static readonly CommandLineParameter Profiler = new CommandLineParameter("profiler", false);
		public static readonly CommandLineParameter Password = new CommandLineParameter("password", true);
		public static readonly CommandLineParameter SourceDatabaseFile = new CommandLineParameter("source-database-file", true);

		/// <summary>
		/// Groups every option so they can be passed together to the parser's params list. An
		/// option left out of the list passed in is never matched.
		/// </summary>
		public static readonly CommandLineParameter[] All = new[]
		{
			DataDir,
			LogsDir,
			TempDir,
			Profiler,
			Password,
			SourceDatabaseFile
		};
	}
}

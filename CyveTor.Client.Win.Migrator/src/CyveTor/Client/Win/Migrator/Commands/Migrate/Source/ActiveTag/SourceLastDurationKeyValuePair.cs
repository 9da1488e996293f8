/*
 * Pairs a string key with a duration, as read from the source.
 */
using System;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.ActiveTag
{
	public class SourceLastDurationKeyValuePair
	{
		public string Key { get; set; }
		public TimeSpan Value { get; set; }
	}
}

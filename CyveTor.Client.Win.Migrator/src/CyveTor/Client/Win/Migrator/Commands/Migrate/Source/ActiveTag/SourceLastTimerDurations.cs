/*
 * Holds one settable list of duration entries, which stays null until it is assigned.
 */
using System.Collections.Generic;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.ActiveTag
{
	public class SourceLastTimerDurations
	{
		public List<SourceLastDurationKeyValuePair> LastTimerDurationList { get; set; }
	}
}

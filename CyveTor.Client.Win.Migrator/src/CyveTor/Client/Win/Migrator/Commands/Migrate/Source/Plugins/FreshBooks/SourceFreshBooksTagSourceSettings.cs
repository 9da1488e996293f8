/*
 * A tag source's stored settings: its sign-in and projects kept as raw JSON values, the last
 * synced work range, rounding options with the precision counted in minutes, and the grouping
 * choice.
 */
using System;
using Oblatix.CyveTor.Shared.TimeSheet;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.FreshBooks
{
	public class SourceFreshBooksTagSourceSettings
	{
		public FreshBooksOAuthCredentials FreshBooksOAuthCredentials { get; set; }
		public FreshBooksProjectDto[] ProjectModelItems { get; set; }
		public DateTime? LastWorkUpdateFrom { get; set; }
		public DateTime? LastWorkUpdateTo { get; set; }
		public bool EnableRounding { get; set; }
		public bool NeverRoundToZero { get; set; }
		public int RoundingPrecisionInMinutes { get; set; }
		public RoundingOption RoundingOption { get; set; }
		public FreshBooksSyncGroupOption GroupByOption { get; set; }
	}
}

/*
 * A source address joins three parts with semicolons: the database path, the password passed
 * through the IPE's E (left empty when there is none), and the timeline id. Parse splits it back,
 * running a non-empty middle part through D. Example: "a.sdf;;3" gives path a.sdf, no password and
 * timeline 3.
 */
using System;
using Oblatix.CyveTor.Common.Servers.Repositories;

namespace ClientPlugins.Timelines.CyveTorDatabase
{
	public class CyveTorDatabaseTimelineInfo
	{
		public CyveTorDatabaseInfo Database { get; set; }
		public int TimelineId { get; set; }
		
		public string Format(IPE ipe)
        {
            return $"{Database.Path};{(String.IsNullOrEmpty(Database.Password) ? "" : ipe.E(Database.Password))};{TimelineId}";
        }

		public static CyveTorDatabaseTimelineInfo Parse(string sourceAddress, IPE ipe)
		{
			var parts = sourceAddress.Split(';');
			return new CyveTorDatabaseTimelineInfo { Database = new CyveTorDatabaseInfo(parts[0], string.IsNullOrEmpty(parts[1]) ? null : ipe.D(parts[1])), TimelineId = Convert.ToInt32(parts[2]) };
		}
	}
}

/*
 * Holds an activity's local start and end times and turns them into one change-log column entry.
 */
using System;
using System.Collections.Generic;
using Shared.Storage.Timelines.ChangeLogs.Schema;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Core
{
    /// <summary>When an activity ran, in local time.</summary>
    public class ActivityTimeInterval
    {
        public ActivityTimeInterval(DateTime startLocalTime, DateTime endLocalTime)
        {
            StartLocalTime = startLocalTime;
            EndLocalTime = endLocalTime;
        }

        public DateTime StartLocalTime { get; }

        public DateTime EndLocalTime { get; }

        public KeyValuePair<string, object> ToKeyValuePair()
        {
            // The value is a two-element array, start then end, under the schema's activity
            // time-interval column name.
            return KeyValuePair.Create(SchemaColumns.Activity.TimeInterval, (object)new[] { StartLocalTime, EndLocalTime });
        }
    }
}

using System;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Core
{
    public static partial class EntityValueFactory
    {
        /// <summary>The activity's time, or null when it has no start or end, or ends before it starts.</summary>
        private static ActivityTimeInterval ToActivityTimeInterval(DateTime? startLocalTime, DateTime? endLocalTime)
        {
            return startLocalTime.HasValue && endLocalTime.HasValue && startLocalTime.Value <= endLocalTime.Value
                ? new ActivityTimeInterval(startLocalTime.Value, endLocalTime.Value)
                : null;
        }
    }
}

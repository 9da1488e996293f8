namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Statistics
{
    public static class StatisticsGroupKeys
    {
        /// <summary>How a statistic reports a group: 0 by the group alone, 1 by the group within its folder.</summary>
        public static int GetGroupType(string timelineType, string groupKey, string folderKey)
        {
            return folderKey == null ? 0 : 1;
        }
    }
}

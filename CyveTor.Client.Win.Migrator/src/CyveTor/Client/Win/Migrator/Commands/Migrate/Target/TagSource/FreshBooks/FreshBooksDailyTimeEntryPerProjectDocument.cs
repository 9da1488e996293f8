/*
 * Holds one project's time-entry ids for one day, keyed by an Index that joins an invariant
 * yyyy-MM-dd date and a project id with a comma. CreateNew builds that key with an empty id array,
 * and GetDate and GetProjectId split it back apart.
 */
using System;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagSource.FreshBooks
{
    public class FreshBooksDailyTimeEntryPerProjectDocument
    {
        private string[] pluginOwnedTimeEntryIds;
        private string index;

        public string[] PluginOwnedTimeEntryIds { get => this.pluginOwnedTimeEntryIds; set => this.pluginOwnedTimeEntryIds = value; }

        public string Index { get => this.index; set => this.index = value; }

        public DateTime GetDate() => DateTime.Parse(this.Index.Split(',', StringSplitOptions.None)[0]);

        /// <summary>
        /// Throws if the part after the comma is not an integer, because CreateIndex accepts any
        /// string as the project id.
        /// </summary>
        public int GetProjectId() => int.Parse(this.Index.Split(',', StringSplitOptions.None)[1]);

        public static string CreateIndex(string projectId, DateTime date) => $"{date.ToString(@"yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture)},{projectId}";

        public static FreshBooksDailyTimeEntryPerProjectDocument CreateNew(string projectId, DateTime date)
        {
            var result = new FreshBooksDailyTimeEntryPerProjectDocument();
            result.PluginOwnedTimeEntryIds = new string[0];
            result.Index = CreateIndex(projectId, date);

            return result;
        }
    }
}

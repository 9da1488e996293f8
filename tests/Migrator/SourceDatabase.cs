/*
 * Builds and reads the SQLite files that the migrator tests use. Create writes CyveTor.sdf into a
 * directory, running Schema first and then the caller's INSERT statements on one connection.
 * Documents and Query open a database read-only and return the first column of every row as text.
 * Pooling is off on every connection, so disposing a connection closes the file instead of keeping
 * it in a pool. Later steps that replace, delete or reopen the file then meet no open handle.
 */
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;

namespace CyveTor.Tests.Migrator
{
    /// <summary>Old database files for the migrator: SQLite files with the tables and columns its reader's SQL names.</summary>
    public static class SourceDatabase
    {
        /// <summary>
        /// The whole schema is one command text, and Microsoft.Data.Sqlite runs each statement in
        /// it in turn. SQLite accepts the NVARCHAR, NTEXT and BIT names through type affinity. The
        /// tables have no keys, so duplicate rows are allowed. The test INSERTs give values without
        /// column lists, so changing a table's column order shifts every seeded value.
        /// </summary>
        private const string Schema = @"
CREATE TABLE Settings (SettingsID NVARCHAR(100), Value NTEXT);
CREATE TABLE TagShortcuts (Document NTEXT);
CREATE TABLE TimeSheets (Document NTEXT);
CREATE TABLE Servers (ServerID INT, [Integer] NVARCHAR(100), [String] NVARCHAR(400), Version NVARCHAR(50), AccessToken NVARCHAR(400), LastServerSyncType INT);
CREATE TABLE ServerObjects (ServerObjectID INT, Type NVARCHAR(50), Document NTEXT);
CREATE TABLE TimelineShares (TimelineShareID INT, ServerID INT, TimelineKey NVARCHAR(100), UserID NVARCHAR(100), UserName NVARCHAR(100), UserEmail NVARCHAR(100));
CREATE TABLE TagSourceInstances (TagSourceInstanceGuid NVARCHAR(50), Document NTEXT);
CREATE TABLE TagSourceInstanceCaches (TagSourceInstanceGuid NVARCHAR(50), Document NTEXT);
CREATE TABLE TimelineObjects (TimelineObjectKey NVARCHAR(100), ExportApplicationId NVARCHAR(100), Type NVARCHAR(100), Document NTEXT);
CREATE TABLE StatisticsGroup (StatisticsId INT, ParentGroupId INT, ParentGroupImportDateTime NVARCHAR(50), GroupId INT, GroupImportDateTime NVARCHAR(50), GroupIndex INT, ParentIndex INT, FolderId INT, Name NVARCHAR(100), FirstImportedDate INT, LastImportedDate INT, ImportedStatisticsCount INT, Compact INT);
CREATE TABLE Statistics (Id INT, ComputerName NVARCHAR(100), Memo NVARCHAR(100), FolderId INT, FolderKey NVARCHAR(100), FolderStructurePath NVARCHAR(100), GroupId INT, GroupImportDateTime NVARCHAR(50), StartTime DATETIME, EndTime DATETIME, Duration BIGINT, StatisticsGroupId INT, TimelineId INT, Name NVARCHAR(100), Position INT, Interval NVARCHAR(50), Compact BIT);
CREATE TABLE TopStatistics (ItemId INT, ItemType NVARCHAR(50), ImportDateTime NVARCHAR(50), ItemCount INT, GroupId INT);
CREATE TABLE GroupStatistics (GroupId INT, ImportDateTime NVARCHAR(50), GroupStatisticsId INT, Operator NVARCHAR(10));
CREATE TABLE GroupStatisticsGroup (ParentGroupId INT, GroupId INT, GroupIndex INT, ParentIndex INT, GroupStatisticsId INT, FolderId INT);
CREATE TABLE Timelines (TimelineID INT, Key NVARCHAR(100), Name NVARCHAR(100), LastRefreshTime INT, DuplicateDetectionMinimalDuration NVARCHAR(100), DuplicateDetectionMaximalDistanceFromStartTime NVARCHAR(100), DuplicateDetectionMaximalDistanceFromEndTime NVARCHAR(400), DuplicateDetectionMaximalGapDuration INT, BestPeriodDeterminationMinimalDuration NTEXT);
CREATE TABLE Folders (FolderId INT, Key NVARCHAR(100), ParentFolderId BIGINT, Name NVARCHAR(400), TimelineId INT);
CREATE TABLE Groups (GroupId INT, Key NVARCHAR(100), Name NVARCHAR(400), DoesAutomaticallyTransferInSync BIT, DoesAutomaticallyTransferInSyncToEditor BIT, AutomaticSyncType BIGINT, Color NVARCHAR(20), TagPrefix NVARCHAR(50), CutOffLimit BIGINT, CutOffShow BIGINT, FolderId INT);
CREATE TABLE GroupLists (GroupListID INT, Key NVARCHAR(100), Name NVARCHAR(100), OrderInList BIGINT, Color NVARCHAR(20), IsSystem BIT);
CREATE TABLE GroupListGroups (GroupListID INT, GroupID INT, OrderInList BIGINT);
CREATE TABLE Activities (ActivityId INT, Key NVARCHAR(100), Type INT, ComponentCount INT, SourceType NVARCHAR(100), SourceKey NVARCHAR(100), SourceInfo NVARCHAR(100), TimelineId INT, Guid NVARCHAR(50), GroupId INT, GroupListId INT, StartLocalTime DATETIME, EndLocalTime DATETIME, Title NVARCHAR(400), TextData NTEXT);";

        /// <summary>Makes <c>CyveTor.sdf</c> in the folder, with the schema and the given statements run on it.</summary>
        public static string Create(string directory, params string[] statements)
        {
            // The name is fixed, so a second Create in the same directory opens the existing file.
            // Its CREATE TABLE statements then fail with a SqliteException.
            var path = Path.Combine(directory, "CyveTor.sdf");
            // Without pooling, the using block really closes the file when it ends.
            using (var connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Pooling = false }.ConnectionString))
            {
                connection.Open();
                // The schema always runs before the given statements. With no statements, the file
                // holds only empty tables.
                foreach (var sql in new[] { Schema }.Concat(statements))
                {
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = sql;
                        // No transaction wraps the loop, so a failing statement throws after the
                        // earlier ones are already stored.
                        command.ExecuteNonQuery();
                    }
                }
            }

            // The path is returned so facts can later check whether the migrator kept or deleted
            // the file.
            return path;
        }

        /// <summary>The JSON texts of the target database's documents of a collection, in the order they were written.</summary>
        public static string[] Documents(string databasePath, string collection)
        {
            // ORDER BY rowid gives the order the rows were inserted in. Facts index into the
            // result by that order.
            return Query(databasePath, "SELECT Document FROM Documents WHERE Collection = @collection ORDER BY rowid", new SqliteParameter("@collection", collection));
        }

        public static string[] Query(string databasePath, string sql, params SqliteParameter[] parameters)
        {
            // ReadOnly mode fails on a missing file instead of creating an empty database. The
            // facts cannot write to the target through this method.
            using (var connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = databasePath, Mode = SqliteOpenMode.ReadOnly, Pooling = false }.ConnectionString))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    // With no parameters, AddRange adds nothing, and the SQL must then contain no
                    // placeholders.
                    command.Parameters.AddRange(parameters);
                    using (var reader = command.ExecuteReader())
                    {
                        var rows = new System.Collections.Generic.List<string>();
                        while (reader.Read())
                        {
                            // Only column 0 is read. NULL becomes null and any other value becomes
                            // its ToString() text, so COUNT(*) comes back as "0".
                            rows.Add(reader.IsDBNull(0) ? null : reader.GetValue(0).ToString());
                        }

                        return rows.ToArray();
                    }
                }
            }
        }
    }
}

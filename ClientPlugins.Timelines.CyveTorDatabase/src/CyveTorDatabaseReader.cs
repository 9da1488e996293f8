/*
 * Loads rows from a SQL Server Compact database file and turns them into plugin entities through
 * LegacyEntityMapper. GetActivities, GetGroupLists, GetGroups and GetFolders form a chain. Each
 * reads its rows and collects the ids of referenced groups, group lists or folders missing from
 * the dictionaries the caller passed. It loads those through the next method down and adds them,
 * and only then maps its own rows. The dictionaries are filled in place, so passing the same
 * instances across calls on one connection keeps each entity from being read twice. OpenConnection
 * refuses files of any other schema version.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Linq;
using System.Text.RegularExpressions;
using ClientPlugins.Timelines.CyveTorDatabase.DBQueries;
using Oblatix.CyveTor.Client.Plugins.Legacy;
using Oblatix.CyveTor.Plugins.Activities;
using Oblatix.CyveTor.Plugins.Folders;
using Oblatix.CyveTor.Plugins.GroupLists;
using Oblatix.CyveTor.Plugins.Groups;
using Oblatix.CyveTor.Plugins.Timelines;
using Oblatix.CyveTor.Shared;
using Oblatix.CyveTor.Shared.Database;
using Oblatix.CyveTor.Shared.Logging;
using Group = Oblatix.CyveTor.Plugins.Groups.Group;

namespace ClientPlugins.Timelines.CyveTorDatabase
{
	public class CyveTorDatabaseReader
	{
        /// <summary>
        /// OpenConnection compares the stored version with this exact value, so both older and
        /// newer files are rejected.
        /// </summary>
        private const int SupportedDatabaseVersion = 22;

		private readonly LegacyEntityMapper _legacyEntityMapper;
		
		public CyveTorDatabaseReader(LegacyEntityMapper legacyEntityMapper)
		{
			_legacyEntityMapper = legacyEntityMapper;
		}
        
		/// <summary>
		/// Example: activities with GroupId 5, 5 and 7, while groups already holds 7, lead to one
		/// group query for id 5, and that group is added to groups before mapping.
		/// </summary>
		public Activity[] GetActivities(SqlCeConnection connection, DbActivityQuery query, Dictionary<int, Timeline> timelines,
			Dictionary<int, Folder> folders, Dictionary<int, Group> groups, Dictionary<int, GroupList> groupLists)
		{
			// Materialized once so both missing-id scans and the final mapping see the same rows.
			var dbActivities = query.Enumerate(connection).ToArray();
			// When no activity matches, nothing is queried and the dictionaries are left as they
			// were.
			if (dbActivities.Length == 0)
				return new Activity[0];

			var missingGroupIds = dbActivities.Where(a => a.GroupId.HasValue && !groups.ContainsKey(a.GroupId.Value)).Select(a => a.GroupId.Value).Distinct().ToArray();
			if (missingGroupIds.Length > 0)
				groups.AddRange(GetGroups(connection, new DbGroupQuery().WithGroupIds(missingGroupIds), timelines, folders).Select(g => new KeyValuePair<int, Group>(g.GroupId, g)));

			var missingGroupListIds = dbActivities.Where(a => a.GroupListId.HasValue && !groupLists.ContainsKey(a.GroupListId.Value)).Select(a => a.GroupListId.Value).Distinct().ToArray();
			if (missingGroupListIds.Length > 0)
				groupLists.AddRange(GetGroupLists(connection, new DbGroupListQuery().WithGroupListIds(missingGroupListIds), timelines, folders, groups).Select(gl => new KeyValuePair<int, GroupList>(gl.GroupListId, gl)));

			// By now every referenced group and group list found in the database is in the
			// dictionaries the mapper reads.
			return dbActivities.Select(a => _legacyEntityMapper.CreateActivity(a, timelines, groups, groupLists)).ToArray();
		}

		public GroupList[] GetGroupLists(SqlCeConnection connection, DbGroupListQuery groupListQuery, Dictionary<int, Timeline> timelines, Dictionary<int, Folder> folders, Dictionary<int, Group> groups)
		{
			var dbGroupLists = groupListQuery.Enumerate(connection).ToArray();
			if (dbGroupLists.Length == 0)
				return new GroupList[0];

			IEnumerable<DbGroupListItem> dbGroupListItemsQuery;
			//max input count in the parameter list
			if (dbGroupLists.Length > 1000)
			{
				// Above 1000 lists the ids are not sent as parameters: every group list item is
				// read and filtered in memory, then sorted by list and display order.
				var groupListIds = new HashSet<int>(dbGroupLists.Select(gl => gl.GroupListId));
				dbGroupListItemsQuery = new DbGroupListItemsQuery().Enumerate(connection).Where(i => groupListIds.Contains(i.GroupListId)).OrderBy(i => i.GroupListId).ThenBy(i => i.DisplayOrder);
			}
			else
			{
				// Up to 1000 lists, the ids go into the query itself.
				dbGroupListItemsQuery = new DbGroupListItemsQuery().WithGroupListIds(dbGroupLists.Select(l => l.GroupListId).ToArray()).Enumerate(connection);
			}

			// Items by list id; a list with no items has no entry here.
			var dbGroupListItems = dbGroupListItemsQuery.GroupBy(i => i.GroupListId).ToDictionary(g => g.Key, g => g.ToArray());
			
			//load missing groups
			var missingGroupIds = dbGroupListItems.SelectMany(gi => gi.Value).Select(g => g.GroupId).Distinct().Where(id => !groups.ContainsKey(id)).ToArray();
			if (missingGroupIds.Length > 0)
				groups.AddRange(GetGroups(connection, new DbGroupQuery().WithGroupIds(missingGroupIds), timelines, folders).Select(g => new KeyValuePair<int, Group>(g.GroupId, g)));

			// A list without items is mapped with null instead of an item array.
			return dbGroupLists.Select(gl => _legacyEntityMapper.CreateGroupList(gl, dbGroupListItems.ContainsKey(gl.GroupListId) ? dbGroupListItems[gl.GroupListId] : null, timelines, groups)).ToArray();
		}

		/// <summary>
		/// Before mapping, loads the folders that the groups reference and that are not yet in
		/// folders, just as groups are loaded for activities.
		/// </summary>
		public Group[] GetGroups(SqlCeConnection connection, DbGroupQuery groupQuery, Dictionary<int, Timeline> timelines, Dictionary<int, Folder> folders)
		{
			var dbGroups = groupQuery.Enumerate(connection).ToArray();
			if (dbGroups.Length == 0)
				return new Group[0];

			//load missing folders
			var missingFolderIds = dbGroups.Where(g => g.FolderId.HasValue && !folders.ContainsKey(g.FolderId.Value)).Select(g => g.FolderId.Value).Distinct().ToArray();
			if (missingFolderIds.Length > 0)
				folders.AddRange(GetFolders(connection, new DbFolderQuery().WithFolderIds(missingFolderIds), timelines).Select(f => new KeyValuePair<int, Folder>(f.FolderId, f)));

			return dbGroups.Select(g => _legacyEntityMapper.CreateGroup(g, timelines, folders)).ToArray();
		}

		/// <summary>
		/// Folders reference no other entity here, so rows are mapped directly with no cache check,
		/// and every call queries the database.
		/// </summary>
		public Folder[] GetFolders(SqlCeConnection connection, DbFolderQuery folderQuery, Dictionary<int, Timeline> timelines)
		{
			return folderQuery.Enumerate(connection).Select(f => _legacyEntityMapper.CreateFolder(f, timelines)).ToArray();
		}

		public DeletedEntity[] GetDeletedEntities(SqlCeConnection connection, DbDeletedEntityQuery query, Dictionary<int, Timeline> timelines)
		{
			return query.Enumerate(connection).Select(d =>
			{
				var entity = _legacyEntityMapper.CreateDeletedEntity(d);
				// Replaces the database timeline id with the TimelineId of the mapped Timeline; a
				// deleted entity whose timeline is missing from the dictionary throws
				// KeyNotFoundException.
				entity.TimelineId = timelines[entity.TimelineId].TimelineId;
				return entity;
			}).ToArray();
		}

		/// <summary>
		/// Reads the single DatabaseSettings document and pulls the InstanceName value out of its
		/// text with a regular expression, which needs the key, colon and quotes with no spaces
		/// between them. Example: content {"InstanceName":"Main","Size":1} gives Main. Returns an
		/// empty string when there is no such document, no match, more than one document, or any
		/// other exception.
		/// </summary>
		public string GetDatabaseInstanceName(SqlCeConnection connection)
		{
			try
			{
                // find document in the database
                var document = new DbDocumentQuery().Enumerate(connection, "DatabaseSettings").SingleOrDefault();

                // check if document exists and contains instance name
                var regex = new Regex("\"InstanceName\":\"([^\"]*?)\"");
				if (document != null && regex.IsMatch(document.Content))
				{
					var match = regex.Match(document.Content);
					return match.Groups[1].Value;
				}
			}
			catch
			{
				return "";
			}
			return "";
		}

        public int GetCurrentDatabaseVersion(SqlCeConnection connection)
        {
            return SqlCeDatabaseHelper.GetCurrentDatabaseVersion(connection);
        }

        public int GetTimestamp(SqlCeConnection connection)
        {
	        // Reads the current value of the Sequence row named Timestamp.
	        return connection.ExecuteScalar<int>("select CurrentValue from Sequence where Name = @Name", new KeyValuePair<string, object>("Name", "Timestamp"));
        }

        /// <summary>
        /// On success the caller owns the open connection and must dispose it. If the version check
        /// fails or throws, the error is logged, the connection is closed and the exception is
        /// rethrown.
        /// </summary>
        public SqlCeConnection OpenConnection(string path, string password = null)
        {
            var connection = new SqlCeConnection(CreateConnectionString(path, password));
            connection.Open();
            try
            {
                var databaseVersion = GetCurrentDatabaseVersion(connection);
                if (databaseVersion != SupportedDatabaseVersion)
                    throw new InvalidDatabaseVersionException($"Invalid database version. Required {SupportedDatabaseVersion}, but is {databaseVersion}.");
                return connection;
            }
            catch (Exception exception)
            {
                ApplicationLog.WriteError(exception);
                connection.Close();
                throw;
            }
        }

        public string CreateConnectionString(string databasePath, string password)
        {
            // A null password becomes an empty string for the builder.
            return new SqlCeConnectionStringBuilder { DataSource = databasePath, Password = password ?? string.Empty, MaxDatabaseSize = 4000 }.ConnectionString;
        }
    }
}

/*
 * Stores statistics groups as documents in a document database and defines the read-only DTOs they
 * are built from. The constructor registers the group type with the database: the key comes from
 * the group id, an index named "idx" covers the update time, the revision maps to Timestamp, and
 * an after-read hook writes the stored key, revision and update time back onto the group through
 * SetMetadata. SaveAsync then picks create or update by the id. A group holds a list of
 * statistics, and each statistic is built either as a group statistic or as a top statistic.
 * Because every field is read-only, changes are made by Update and SetMetadata, which return new
 * instances.
 */
using Newtonsoft.Json;
using Shared.Storage.DocumentDb;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Statistics
{
    public class StatisticsDatabase
    {
        private readonly DocumentDatabase _db;

        public StatisticsDatabase(global::Shared.Storage.DocumentDb.DocumentDatabase documentDatabase)
        {
            _db = documentDatabase;

            // AfterRead parses the stored key with int.Parse, so it depends on keys being the
            // decimal id string produced by the Key selector; a non-numeric key would throw
            // FormatException while reading.
            _db.Configure(global::Shared.Storage.DocumentDb.DocumentConfiguration.Create<StatisticsGroupDto>()
                .Key(o => o.StatisticsGroupId.ToString())
                .Index("idx", o => o.UpdatedUtcTime)
                .RevisionAsString(o => o.Timestamp)
                .AfterRead((o, metadata) => o.SetMetadata(int.Parse(metadata.Key), metadata.Revision, metadata.UpdatedUtc)));
        }

        /// <summary>
        /// An id of 0 marks a group that has not been stored yet: the six-argument constructor
        /// leaves the id at 0, so such a group goes to CreateAsync, while a group read back through
        /// AfterRead carries its id and goes to UpdateAsync. The argument is not changed, so the
        /// stored state comes back only in the returned DTO.
        /// </summary>
        public async Task<StatisticsGroupDto> SaveAsync(StatisticsGroupDto statisticsGroup, System.Threading.CancellationToken cancellationToken)
        {
            if (statisticsGroup.StatisticsGroupId == 0)
                return await _db.CreateAsync(statisticsGroup, cancellationToken).ConfigureAwait(false);
            else
                return await _db.UpdateAsync(statisticsGroup, cancellationToken).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// One statistic in a group. The two factory methods fill separate sets of optional fields and
    /// leave the rest null, so which fields are set tells the two kinds apart.
    /// </summary>
    public class StatisticsDto
    {
        private readonly string _key;
        private readonly string _name;
        private readonly int _color;
        private readonly string _schemaName;
        private readonly string _statisticsType;
        private readonly int? _topCount;
        private readonly int? _topType;
        private readonly IReadOnlyList<StatisticsGroupKeyDto> _groupKeys;
        private readonly IReadOnlyList<string> _folderKeys;
        private readonly string _folderKey;
        private readonly string _operator;
        private readonly bool? _isVisible;

        public string Key => _key;

        public string Name => _name;

        public int Color => _color;

        public string SchemaName => _schemaName;

        public string StatisticsType => _statisticsType;

        public int? TopCount => _topCount;

        public int? TopType => _topType;

        public IReadOnlyList<StatisticsGroupKeyDto> GroupKeys => _groupKeys;

        public IReadOnlyList<string> FolderKeys => _folderKeys;
        
        public string FolderKey => _folderKey;

        public string Operator => _operator;

        public bool? IsVisible => _isVisible;

        /// <summary>
        /// Json.NET calls this on deserialization and matches JSON properties to parameters by
        /// name. The arrays are kept as IReadOnlyList without copying.
        /// </summary>
        [JsonConstructor]
        public StatisticsDto(string key, string name, int color, string schemaName,
            string statisticsType, int? topCount, int? topType, StatisticsGroupKeyDto[] groupKeys,
            string[] folderKeys, string folderKey, string @operator, bool? isVisible)
        {
            _key = key;
            _name = name;
            _color = color;
            _schemaName = schemaName;
            _statisticsType = statisticsType;
            _topCount = topCount;
            _topType = topType;
            _groupKeys = groupKeys;
            _folderKeys = folderKeys;
            _folderKey = folderKey;
            _operator = @operator;
            _isVisible = isVisible;
        }

        /// <summary>
        /// Builds a group statistic: topCount, topType and folderKey are always null, and isVisible
        /// is always set, because a non-nullable bool is passed in.
        /// </summary>
        public static StatisticsDto CreateGroupStatisticsDto(string key, string name, int color, string schemaName, 
            string statisticsType, StatisticsGroupKeyDto[] groupKeys, string[] folderKeys, string @operator, bool isVisible)
        {
            return new StatisticsDto(key: key, name: name, color: color, schemaName: schemaName, 
                statisticsType: statisticsType, topCount: null, topType: null, groupKeys: groupKeys, 
                folderKeys: folderKeys, folderKey: null, @operator: @operator, isVisible: isVisible);
        }

        /// <summary>
        /// Builds a top statistic: key, groupKeys, folderKeys, operator and isVisible are always
        /// null, and only the single folderKey names a folder.
        /// </summary>
        public static StatisticsDto CreateTopStatisticsDto(string name, int color, string schemaName, 
            string statisticsType, int topCount, int topType, string folderKey)
        {
            return new StatisticsDto(key: null, name: name, color: color, schemaName: schemaName, 
                statisticsType: statisticsType, topCount: topCount, topType: topType, groupKeys: null, 
                folderKeys: null, folderKey: folderKey, @operator: null, isVisible: null);
        }
    }

    public class StatisticsGroupDto
    {
        private readonly int _statisticsGroupId;
        private readonly string _name;
        private readonly int _displayOrder;
        private readonly int _statisticsGroupType;
        private readonly int? _chartType;
        private readonly int? _groupBy;
        private readonly string _timestamp;
        private readonly DateTime _updatedUtcTime;
        private readonly IReadOnlyList<StatisticsDto> _statistics;

        public int StatisticsGroupId => _statisticsGroupId;
        public string Name => _name;
        public int DisplayOrder => _displayOrder;
        public int StatisticsGroupType => _statisticsGroupType;
        public int? ChartType => _chartType;
        public int? GroupBy => _groupBy;
        public string Timestamp => _timestamp;
        public DateTime UpdatedUtcTime => _updatedUtcTime;
        public IReadOnlyList<StatisticsDto> Statistics => _statistics;

        /// <summary>
        /// Used by Json.NET and by Update and SetMetadata. Arguments are matched by name, so
        /// statisticsGroupType coming before displayOrder here is safe for JSON, but positional
        /// callers must keep that order.
        /// </summary>
        [JsonConstructor]
        public StatisticsGroupDto(int statisticsGroupId, string name, int statisticsGroupType, 
            int displayOrder, int? chartType, int? groupBy, string timestamp, DateTime updatedUtcTime, 
            IReadOnlyList<StatisticsDto> statistics)
        {
            _statisticsGroupId = statisticsGroupId;
            _name = name;
            _displayOrder = displayOrder;
            _statisticsGroupType = statisticsGroupType;
            _chartType = chartType;
            _groupBy = groupBy;
            _timestamp = timestamp;
            _updatedUtcTime = updatedUtcTime;
            _statistics = statistics;
        }

        /// <summary>
        /// For groups not yet saved: the id stays 0, Timestamp stays null and UpdatedUtcTime stays
        /// DateTime.MinValue, which makes SaveAsync create the group.
        /// </summary>
        public StatisticsGroupDto(string name, int statisticsGroupType,
            int displayOrder, int? chartType, int? groupBy, IReadOnlyList<StatisticsDto> statistics)
        {
            _name = name;
            _displayOrder = displayOrder;
            _statisticsGroupType = statisticsGroupType;
            _chartType = chartType;
            _groupBy = groupBy;
            _statistics = statistics;
        }

        /// <summary>
        /// Returns a new group with the same id, Timestamp and update time, so an edited group
        /// still goes to UpdateAsync with the revision it was read with.
        /// </summary>
        public StatisticsGroupDto Update(string name, int statisticsGroupType,
            int displayOrder, int? chartType, int? groupBy, IReadOnlyList<StatisticsDto> statistics)
        {
            return new StatisticsGroupDto(StatisticsGroupId, name, statisticsGroupType, displayOrder,
                chartType, groupBy, Timestamp, UpdatedUtcTime, statistics);
        }

        /// <summary>
        /// Called by the AfterRead hook to return a copy that carries the stored id, revision and
        /// update time.
        /// </summary>
        public StatisticsGroupDto SetMetadata(int statisticsGroupId, string timestamp, DateTime updatedUtcTime)
        {
            return new StatisticsGroupDto(statisticsGroupId, Name, StatisticsGroupType, DisplayOrder,
                ChartType, GroupBy, timestamp, updatedUtcTime, Statistics);
        }
    }

    public class StatisticsGroupKeyDto
    {
        private readonly string _key;
        private readonly int _reportGroupType;

        public string Key => _key;

        public int ReportGroupType => _reportGroupType;

        public StatisticsGroupKeyDto(string key, int reportGroupType)
        {
            _key = key;
            _reportGroupType = reportGroupType;
        }
    }
}

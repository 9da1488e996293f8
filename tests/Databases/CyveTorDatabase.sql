-- An older database file (schema version 22) as the SQL Server Compact stand-in reads it: a SQLite file whose
-- columns carry SQL Server Compact's types. Two timelines; activities on 2024-03-04 (day 738948) and 2024-03-05.
create table DatabaseVersion (Version int);
create table Sequence (Name nvarchar(100), CurrentValue int);
create table Timeline (TimelineId int primary key, TypeName nvarchar(100), DisplayName nvarchar(100), DisplayOrder int, GenericTypeName nvarchar(100), SourceTypeName nvarchar(100), SourceAddress nvarchar(500), UpdateInterval int, TextData ntext, UpdatedTimestamp int);
create table Folder (FolderId int primary key, TimelineId int, DisplayName nvarchar(100), Color int, [Key] nvarchar(100), UpdatedTimestamp int);
create table [Group] (GroupId int primary key, TimelineId int, DisplayName nvarchar(100), Color int, Icon16 image, Icon32 image, FolderId int, TextData ntext, [Key] nvarchar(100), DeleteWhenNotUsed bit, UpdatedTimestamp int, SkipColor bit);
create table GroupList (GroupListId int primary key, TimelineId int, [Key] nvarchar(100), DeleteWhenNotUsed bit, UpdatedTimestamp int, Color int);
create table GroupListItem (GroupListItemId int primary key, GroupListId int, GroupId int, DisplayOrder int);
create table Activity (ActivityId int primary key, TimelineId int, StartLocalDate int, EndLocalDate int, StartLocalTime datetime, StartUtcTime datetime, EndLocalTime datetime, EndUtcTime datetime, DisplayName nvarchar(200), TextData ntext, GroupId int, GroupListId int, UpdatedTimestamp int);
create table DeletedEntity (DeletedEntityId int primary key, TimelineId int, EntityType int, EntityId int, [Key] nvarchar(100), DeletedTimestamp int);

insert into DatabaseVersion values (22);
insert into Sequence values ('Timestamp', 10);
insert into Timeline values (1, 'CyveTor/Generic/Group', 'Projects', 1, 'CyveTor/Generic/Group', 'CyveTor/Local', '', 60, null, 1);
insert into Timeline values (2, 'CyveTor/Generic/GroupList', 'Tags', 2, 'CyveTor/Generic/GroupList', 'CyveTor/Local', '', 60, null, 1);
insert into Folder values (1, 1, 'Clients', 3355647, 'clients', 2);
insert into [Group] values (1, 1, 'Acme website', 16711680, null, null, 1, null, 'acme', 0, 3, 0);
insert into [Group] values (2, 1, 'Internal', 65280, null, null, null, null, 'internal', 0, 3, 0);
insert into [Group] values (3, 2, 'Meeting', 255, null, null, null, null, 'meeting', 0, 4, 0);
insert into [Group] values (4, 2, 'Billable', 16776960, null, null, null, null, 'billable', 0, 4, 0);
insert into GroupList values (1, 2, 'meeting+billable', 0, 5, null);
insert into GroupListItem values (1, 1, 3, 1);
insert into GroupListItem values (2, 1, 4, 2);
insert into Activity values (10, 1, 738948, 738948, '2024-03-04 09:00:00', '2024-03-04 09:00:00', '2024-03-04 10:30:00', '2024-03-04 10:30:00', 'Design review', 'homepage mock-ups', 1, null, 6);
insert into Activity values (11, 1, 738948, 738948, '2024-03-04 11:00:00', '2024-03-04 11:00:00', '2024-03-04 11:30:00', '2024-03-04 11:30:00', 'Mail', null, 2, null, 6);
insert into Activity values (12, 1, 738949, 738949, '2024-03-05 09:00:00', '2024-03-05 09:00:00', '2024-03-05 12:00:00', '2024-03-05 12:00:00', 'Acme deployment', null, 1, null, 7);
insert into Activity values (20, 2, 738948, 738948, '2024-03-04 14:00:00', '2024-03-04 14:00:00', '2024-03-04 15:00:00', '2024-03-04 15:00:00', 'Weekly meeting', null, null, 1, 8);
insert into Activity values (21, 2, 738949, 738949, '2024-03-05 10:00:00', '2024-03-05 10:00:00', '2024-03-05 10:30:00', '2024-03-05 10:30:00', 'Client call', 'acme review', null, 1, 9);

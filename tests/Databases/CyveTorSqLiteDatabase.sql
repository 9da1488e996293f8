-- A SQLite database file with report tables: one timeline (report 7) with a group, a group list and activities.
create table Ar_Group (GroupId integer primary key, ReportId integer, ReportGroupType integer, KeyHash text, [Key] text, Name text, Color text, SkipColor integer, Icon16 blob, Icon32 blob, FolderId integer, GroupType text, IsBillable integer, CommonId integer, SourceId text, CurrentChangeSequence integer, CurrentChangeRandomValue integer, Other text, UpdatedTimestamp integer);
create table Ar_GroupList (GroupListId integer primary key, ReportId integer, ReportGroupType integer, KeyHash text, [Key] text, Name text, Color text, IsBillable integer, CommonId integer, SourceId text, CurrentChangeSequence integer, CurrentChangeRandomValue integer, Other text, UpdatedTimestamp integer);
create table Ar_GroupListItem (ReportId integer, GroupListId integer, GroupId integer, DisplayOrder integer);
create table Ar_Activity (ActivityId integer primary key, ReportId integer, StartLocalDate integer, EndLocalDate integer, StartLocalTime text, StartUtcTime text, EndLocalTime text, EndUtcTime text, Title text, TextData text, GroupId integer, GroupListId integer, UpdatedTimestamp integer);

insert into Ar_Group values (1, 7, 1, 'h1', 'acme', 'Acme website', '#FF0000', 0, null, null, null, null, 1, null, 'g-acme', 1, 17, null, 1);
insert into Ar_Group values (2, 7, 1, 'h2', 'meeting', 'Meeting', '#0000FF', 0, null, null, null, null, 0, null, 'g-meeting', 1, 18, '{"Note":"weekly"}', 1);
insert into Ar_GroupList values (1, 7, 2, 'h3', 'acme+meeting', null, null, null, null, 'gl-1', 1, 19, null, 1);
insert into Ar_GroupListItem values (7, 1, 2, 2);
insert into Ar_GroupListItem values (7, 1, 1, 1);
insert into Ar_Activity values (1, 7, 738948, 738948, '2024-03-04 09:00:00', '2024-03-04 08:00:00', '2024-03-04 10:30:00', '2024-03-04 09:30:00', 'Design review', null, 1, null, 1);
insert into Ar_Activity values (2, 7, 738949, 738949, '2024-03-05 14:00:00', '2024-03-05 13:00:00', '2024-03-05 15:00:00', '2024-03-05 14:00:00', 'Acme kick-off', 'review of the offer', null, 1, 1);
insert into Ar_Activity values (3, 7, 738950, 738950, '2024-03-06 09:00:00', '2024-03-06 08:00:00', '2024-03-06 09:30:00', '2024-03-06 08:30:00', 'Mail', null, 1, null, 1);
insert into Ar_GroupList values (2, 7, 2, 'h4', 'empty', null, null, null, null, 'gl-2', 1, 20, null, 1);
insert into Ar_Activity values (4, 7, 738951, 738951, '2024-03-07 09:00:00', '2024-03-07 08:00:00', '2024-03-07 09:30:00', '2024-03-07 08:30:00', 'Untagged call', null, null, 2, 1);

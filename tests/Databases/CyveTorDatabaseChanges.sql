-- Changes to CyveTorDatabase.sql after its timestamp 10: an activity added (11), another deleted (12).
insert into Activity values (13, 1, 738948, 738948, '2024-03-04 13:00:00', '2024-03-04 13:00:00', '2024-03-04 14:00:00', '2024-03-04 14:00:00', 'Bug fixing', null, 2, null, 11);
delete from Activity where ActivityId = 11;
insert into DeletedEntity values (1, 1, 1, 11, null, 12);
update Sequence set CurrentValue = 12 where Name = 'Timestamp';

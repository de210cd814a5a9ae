-- dungeonRecords.db: best time per dungeon (connectRecordDB inserts id, fasttime, four zeros, empty text, date)
create table dungeons (id integer, fasttime integer, value1 integer, value2 integer, value3 integer, value4 integer, memo text, date integer);

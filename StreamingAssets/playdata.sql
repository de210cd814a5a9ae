-- playdata.db: play count, clear count and star flags per dungeon (connectDB inserts id, play, clear, star, date)
create table dungeon (id integer, play integer, clear integer, star integer, date integer);

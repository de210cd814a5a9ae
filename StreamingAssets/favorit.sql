-- favorit.db: favourite creators (kind 0) and dungeons (kind 1) (connectFavDB inserts kind, id, dname, bname, date)
create table favorits (kind integer, id integer, dname text, bname text, date integer);

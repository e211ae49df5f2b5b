create table mList (ID integer primary key autoincrement, mType text, mID text, mName text, mPath text, mCover text);
create table sys (ID integer, skin integer, bgImg text, bgMusic text);
insert into sys values (1, 1, '', '');

-- Stand-in for SQL Server: seed of the 'master' catalog (SQLite syntax), run into a fresh SQLite database at start; no md_table.
create table lookup_country (code nvarchar(2) primary key, name nvarchar(60) not null);
insert into lookup_country values ('US', 'United States'), ('CA', 'Canada'), ('GB', 'United Kingdom');
create table server_setting (name nvarchar(60) primary key, value nvarchar(100));
insert into server_setting values ('product', 'SQL Server stand-in (SQLite)'), ('default_database', 'master');

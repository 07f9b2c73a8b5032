// Stand-in for SQL Server: builds one in-memory SQLite database per seed/<catalog>.sql, adds sys_* views that
// mimic SQL Server's catalog views, then serves TDS clients on 127.0.0.1 (one thread per connection, see Tds.cs).
using System.Net;
using System.Net.Sockets;
using Microsoft.Data.Sqlite;

// SQL Server's sys.indexes lists every index, but sys_indexes here holds only primary keys, one
// per table with index_id 1. Names compare case-insensitively through collate nocase.
const string SysViews = @"
create view sys_tables as select rowid as object_id, name collate nocase as name from sqlite_master where type = 'table' and name not like 'sqlite%';
create view sys_columns as select t.object_id, c.cid + 1 as column_id, c.name collate nocase as name from sys_tables t join pragma_table_info(t.name) c;
create view sys_indexes as select object_id, 1 as index_id, 'PK_' || name as name, 1 as is_primary_key from sys_tables t
  where exists (select 1 from pragma_table_info(t.name) where pk > 0);
create view sys_index_columns as select t.object_id, 1 as index_id, c.cid + 1 as column_id from sys_tables t join pragma_table_info(t.name) c where c.pk > 0;
create view sys_foreign_key_columns as select t.object_id as parent_object_id, pc.column_id as parent_column_id,
  r.object_id as referenced_object_id, rc.column_id as referenced_column_id from sys_tables t join pragma_foreign_key_list(t.name) f
  join sys_columns pc on pc.object_id = t.object_id and pc.name = f.""from"" join sys_tables r on r.name = f.""table""
  join sys_columns rc on rc.object_id = r.object_id and rc.name = f.""to"";";

var port = args.Length > 0 ? int.Parse(args[0]) : 14330;
foreach (var file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "seed"), "*.sql"))
{
    var name = Path.GetFileNameWithoutExtension(file).ToLowerInvariant();
    var keep = new SqliteConnection(Tds.ConnectionString(name)); // keeps the shared in-memory database alive
    keep.Open();
    using (var cmd = keep.CreateCommand())
    {
        cmd.CommandText = File.ReadAllText(file) + SysViews;
        cmd.ExecuteNonQuery();
    }
    Tds.Catalogs[name] = keep;
}
var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"SqlServer stand-in listening on 127.0.0.1:{port}");
Console.Out.Flush();
while (true)
{
    var client = listener.AcceptTcpClient();
    new Thread(() => new Tds(client).Run()) { IsBackground = true }.Start();
}

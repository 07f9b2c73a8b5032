/*
 * Captures netFORUM metadata for a server and database and keeps it under the key from
 * GetServerAndDatabaseString, both in a dictionary and as a JSON file. RetrieveConfigurationData
 * queries the catalog views, md_table and md_column and builds NetForumTable objects from them,
 * and RetrieveAndSaveConfiguration stores the result in both places. TryGetConfiguration looks in
 * memory first and loads the file on a miss, so a capture from an earlier run is found without a
 * database query.
 */
using LiteDB;
using Microsoft.SqlServer.Management.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace NetForumBuddy.NetForum
{
    /// <summary>
    /// Captures the netFORUM configuration of a server and database and caches it, one file per
    /// server and database in the application data folder, so it is read from the database once.
    /// </summary>
    public class NetForumConfigurationManager
    {
        private readonly string _folderPath;
        private readonly Dictionary<string, NetForumConfiguration> _configurations = new Dictionary<string, NetForumConfiguration>();
        /// <summary>
        /// Held around every dictionary access and every file read or write, so a load and a save
        /// of one key cannot interleave.
        /// </summary>
        private readonly object _syncroot = new object();

        public NetForumConfigurationManager(string applicationDataFolderPath)
        {
            _folderPath = applicationDataFolderPath;
            // Creates the folder and any missing parents, and does nothing if the folder exists.
            Directory.CreateDirectory(_folderPath);
        }

        /// <summary>
        /// Finds the configuration in memory, else in its cached file from an earlier capture.
        /// </summary>
        public bool TryGetConfiguration(SqlConnectionInfo sqlConnectionInfo, out NetForumConfiguration configuration)
        {
            var key = sqlConnectionInfo.GetServerAndDatabaseString();
            lock (_syncroot)
            {
                // When neither memory nor the folder has the key, TryGetValue leaves configuration
                // null and the method returns false.
                if (!_configurations.TryGetValue(key, out configuration) && File.Exists(GetFilePath(key)))
                {
                    // Read back with LiteDB's JsonSerializer and BsonMapper.Global, the same pair
                    // used to write it. BsonIgnore members are therefore not stored; NetForumTable
                    // derives them again from the stored members.
                    var document = JsonSerializer.Deserialize(File.ReadAllText(GetFilePath(key))).AsDocument;
                    configuration = new NetForumConfiguration((NetForumConfigurationData)BsonMapper.Global.ToObject(typeof(NetForumConfigurationData), document));
                    _configurations[key] = configuration;
                }

                return configuration != null;
            }
        }

        /// <summary>
        /// Reads the configuration from the database, replacing any cached one.
        /// </summary>
        public void RetrieveAndSaveConfiguration(SqlConnectionInfo sqlConnectionInfo)
        {
            // The database queries run before the lock is taken, so a slow capture does not hold
            // up lookups.
            var data = RetrieveConfigurationData(sqlConnectionInfo);
            var key = sqlConnectionInfo.GetServerAndDatabaseString();
            // Written before the configuration is built, because building it inserts each extender
            // key into the table's foreign keys.
            var json = JsonSerializer.Serialize(BsonMapper.Global.ToDocument(typeof(NetForumConfigurationData), data));
            lock (_syncroot)
            {
                // The file is written before the dictionary entry is replaced. If the write
                // throws, the earlier in-memory configuration stays.
                File.WriteAllText(GetFilePath(key), json);
                _configurations[key] = new NetForumConfiguration(data);
            }
        }

        private string GetFilePath(string serverAndDatabase) => Path.Combine(_folderPath, serverAndDatabase + ".json");

        private static NetForumConfigurationData RetrieveConfigurationData(SqlConnectionInfo sqlConnectionInfo)
        {
            var connectionString = sqlConnectionInfo.ConnectionString;

            // Holds the names of the tables that exist, compared case-insensitively. It is used to
            // drop md_table rows that have no table and to find each _ext table.
            var tableNames = new HashSet<string>(SqlHelper.Query<StringDto>("select Value = name from sys.tables", connectionString).Select(x => x.Value), StringComparer.OrdinalIgnoreCase);
            // An ILookup gives an empty sequence for a name it does not hold. So an extender that
            // is absent, or has no md_column rows, adds nothing below.
            var columns = SqlHelper.Query<NetForumColumn>("select NetForumTableName = mdc_table_name, Name = mdc_name, Description = mdc_description, SortOrder = mdc_sort_order from md_column (nolock)", connectionString)
                .ToLookup(x => x.NetForumTableName, StringComparer.OrdinalIgnoreCase);
            // A composite primary key gives one row per column, and only the first of them is kept
            // below.
            var primaryKeyColumns = SqlHelper.Query<NetForumColumn>("select NetForumTableName = t.name, Name = c.name from sys.indexes i join sys.index_columns ic on ic.object_id = i.object_id and ic.index_id = i.index_id join sys.columns c on c.object_id = ic.object_id and c.column_id = ic.column_id join sys.tables t on t.object_id = i.object_id where i.is_primary_key = 1", connectionString)
                .ToLookup(x => x.NetForumTableName, StringComparer.OrdinalIgnoreCase);
            // Grouped by the referenced table, so foreignKeys[table.Name] holds the keys that
            // point at that table.
            var foreignKeys = SqlHelper.Query<ForeignKey>("select PrimaryKeyTable = pt.name, PrimaryKeyColumn = pc.name, ForeignKeyTable = ft.name, ForeignKeyColumn = fc.name from sys.foreign_key_columns fkc join sys.tables pt on pt.object_id = fkc.referenced_object_id join sys.columns pc on pc.object_id = fkc.referenced_object_id and pc.column_id = fkc.referenced_column_id join sys.tables ft on ft.object_id = fkc.parent_object_id join sys.columns fc on fc.object_id = fkc.parent_object_id and fc.column_id = fkc.parent_column_id", connectionString)
                .ToLookup(x => x.PrimaryKeyTable, StringComparer.OrdinalIgnoreCase);

            // md_table may name tables the database does not have.
            var tables = SqlHelper.Query<NetForumTable>("select Name = mdt_name, Prefix = mdt_prefix from md_table (nolock)", connectionString)
                .Where(x => tableNames.Contains(x.Name))
                .ToList();

            foreach (var table in tables)
            {
                // Example: table ind gets ExtenderName ind_ext only when that table exists.
                // Otherwise the lookups below still use ind_ext but find nothing.
                var extenderName = table.Name + "_ext";
                table.ExtenderName = tableNames.Contains(extenderName) ? extenderName : null;
                table.PrimaryKeyColumn = primaryKeyColumns[table.Name].FirstOrDefault()?.Name;

                // Set before the concatenation so that NetForumTable.FindColumn skips extender
                // columns when it looks for the prefix-named date and delete-flag columns.
                foreach (var column in columns[extenderName])
                    column.Extender = true;
                table.Columns = columns[table.Name].Concat(columns[extenderName]).ToList();

                // The extender's own key is left out; NetForumConfiguration adds it as ExtenderForeignKey.
                table.ForeignKeys = foreignKeys[table.Name].Where(x => !string.Equals(x.ForeignKeyTable, extenderName, StringComparison.OrdinalIgnoreCase)).ToList();
            }

            // SupportsTableCodeColumn records whether md_table has an mdt_code column in this
            // database. CaptureDate is local time.
            return new NetForumConfigurationData
            {
                Version = NetForumConfiguration.CURRENT_VERSION,
                CaptureDate = DateTime.Now,
                Server = sqlConnectionInfo.ServerName,
                DatabaseName = sqlConnectionInfo.DatabaseName,
                SupportsTableCodeColumn = SqlHelper.ColumnExists("md_table", "mdt_code", connectionString),
                Tables = tables
            };
        }
    }
}

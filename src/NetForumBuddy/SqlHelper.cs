/*
 * Runs SQL through Dapper or a data adapter. Each call opens and disposes its own connection,
 * after passing the connection string through NormalizeToLegacyConnectionString. TableExists and
 * ColumnExists query the system catalog with parameters and map the single 1 or 0 result through
 * FlagDto.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace NetForumBuddy
{
    /// <summary>
    /// Dapper maps a result column named Value onto this property, and the existence queries below
    /// alias their result that way.
    /// </summary>
    public class FlagDto
    {
        public bool Value { get; set; }
    }

    public class StringDto
    {
        public string Value { get; set; }
    }

    public static class SqlHelper
    {
        /// <summary>
        /// Each pair maps a connection string keyword written with spaces to its spelling without
        /// spaces.
        /// </summary>
        private static readonly (string Old, string New)[] SqlPropertyRenames =
        {
            ("Application Intent",                   "ApplicationIntent"),
            ("Connect Retry Count",                  "ConnectRetryCount"),
            ("Connect Retry Interval",               "ConnectRetryInterval"),
            ("Pool Blocking Period",                 "PoolBlockingPeriod"),
            ("Multiple Active Result Sets",          "MultipleActiveResultSets"),
            ("Multi Subnet Failover",                "MultiSubnetFailover"),
            ("Transparent Network IP Resolution",    "TransparentNetworkIPResolution"),
            ("Trust Server Certificate",             "TrustServerCertificate")
        };

        public static IEnumerable<T> Query<T>(string sql, string connectionString)
        {
            using (var connection = new SqlConnection(NormalizeToLegacyConnectionString(connectionString)))
            {
                // Dapper's default buffered query reads every row before the using block disposes
                // the connection.
                return connection.Query<T>(sql);
            }
        }

        private static IEnumerable<T> Query<T>(string sql, string connectionString, object parameters)
        {
            using (var connection = new SqlConnection(NormalizeToLegacyConnectionString(connectionString)))
            {
                return connection.Query<T>(sql, parameters);
            }
        }

        public static DataTable GetDataTable(string sql, string connectionString)
        {
            using (var connection = new SqlConnection(NormalizeToLegacyConnectionString(connectionString)))
            {
                var command = new SqlCommand(sql)
                {
                    Connection = connection
                };
                command.Connection.Open();
                var adapter = new SqlDataAdapter(command);
                var result = new DataTable();
                adapter.Fill(result);
                command.Connection.Close();
                return result;
            }
        }

        /// <summary>
        /// The case expression always yields exactly one row, as Single requires. sys.tables
        /// matches the name in any schema.
        /// </summary>
        public static bool TableExists(string table, string connectionString) => Query<FlagDto>("select Value = case when exists(select * from Sys.Tables where name = @table) then 1 else 0 end", connectionString, new { table }).Single().Value;

        /// <summary>
        /// Uses the same single-row pattern; the result is true only when a table with that name
        /// has a column with that name.
        /// </summary>
        public static bool ColumnExists(string table, string column, string connectionString) => Query<FlagDto>("select Value = case when exists(select top 1 Sys.Columns.name from Sys.Tables join Sys.Columns on Sys.Columns.object_id = Sys.Tables.object_id where Sys.Tables.name = @table and Sys.Columns.name = @column) then 1 else 0 end", connectionString, new { table, column }).Single().Value;

        public static string NormalizeToLegacyConnectionString(string connectionString)
        {
            // A null, empty or whitespace-only string comes back unchanged.
            if (!string.IsNullOrWhiteSpace(connectionString))
            {
                foreach (var tuple in SqlPropertyRenames)
                {
                    // This is a plain case-sensitive replacement: Multiple Active Result Sets=True
                    // becomes MultipleActiveResultSets=True, and any other spelling passes through
                    // unchanged.
                    connectionString = connectionString.Replace(tuple.Old, tuple.New);
                }
            }

            return connectionString;
        }
    }
}

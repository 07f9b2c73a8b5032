/*
 * Connection helpers: a file-name-safe server.database key, and a check for whether an md_table
 * table exists.
 */
using Microsoft.SqlServer.Management.Common;
using System.IO;

namespace NetForumBuddy
{
    public static class SqlConnectionInfoExtensions
    {
        public static string GetServerAndDatabaseString(this SqlConnectionInfo sqlConnectionInfo)
        {
            // For example, server HOST\SQL1 with database db1 gives HOST_SQL1.db1, because a
            // backslash is not allowed in file names.
            var result = sqlConnectionInfo.ServerName + "." + sqlConnectionInfo.DatabaseName;
            var invalidChars = Path.GetInvalidFileNameChars();
            foreach (var invalidChar in invalidChars)
            {
                result = result.Replace(invalidChar, '_');
            }
            return result;
        }

        public static bool IsNetForum(this SqlConnectionInfo sqlConnectionInfo) => SqlHelper.TableExists("md_table", sqlConnectionInfo.ConnectionString);
    }
}

/*
 * Finds, in one round trip, which common table holds the clipboard GUID as its primary key, then
 * hands that table to SelectByKeyCommand for the final query.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using NetForumBuddy;
using NetForumBuddy.NetForum;

namespace AutoHotKey.Command
{
    [HotKeyCommand("Select By Anonymous Key", HotKeyCommandCategory.FullStatement, "Search for a record, with the key value currently copied to the clipboard, in a collection of common tables", "k\\?", "k?")]
    public class SelectByAnonymousKeyCommand : HotKeyCommand
    {
        public SelectByAnonymousKeyCommand()
        {
            AutoExecuteQuery = true;
        }

        public override string Execute(int iteration)
        {
            // Fetch clipboard item
            if (!CommandUtility.TryParseGuidFromClipboard(out Guid guid))
            {
                throw new HotKeyCommandExecutionException(this, "No GUID copied to clipboard");
            }

            // Build Query
            NetForumTable table = null;
            List<NetForumTable> tables = NetForumConfiguration.GetCommonTables();

            // One column per table, named by its prefix, worth 1 when the key exists there. For
            // example: [xyz] = case when exists(select ... where pk = 'guid') then 1 else 0 end.
            IEnumerable<string> columnClauses = tables.Select(x => $"[{x.Prefix}] = case when exists(select {x.PrimaryKeyColumn} from {x.Name} (nolock) where {x.PrimaryKeyColumn} = '{guid}') then 1 else 0 end");

            DataTable dataTable = SqlHelper.GetDataTable("select " + string.Join(", ", columnClauses), SqlConnectionInfo.ConnectionString);

            // The query has no FROM, so it returns a single row. Each column index matches its
            // table index, and the first table in GetCommonTables order with a hit wins.
            for (int index = 0; index < tables.Count; index++)
            {
                if (Convert.ToString(dataTable.Rows[0][index]) == "1")
                {
                    table = tables[index];
                    break;
                }
            }

            if(table == null)
            {
                throw new HotKeyCommandExecutionException(this, $"No record found with key '{guid}'");
            }

            // The inner command reads the clipboard GUID again.
            SelectByKeyCommand command = new SelectByKeyCommand(table);
            return command.Execute(iteration);
        }
    }
}

/*
 * Builds a select of one record by primary key, using the GUID on the clipboard and appending a
 * WHERE line to SelectCommand's output.
 */
using System;
using static System.Environment;
using NetForumBuddy.NetForum;

namespace AutoHotKey.Command
{
    [HotKeyCommand("Select By Key", HotKeyCommandCategory.FullStatement, "Select a record, with the key value currently copied to the clipboard, from the prefix specified table", "k{prefix}")]
    public class SelectByKeyCommand : PrefixCommand
    {
        public SelectByKeyCommand()
        {
            AutoExecuteQuery = true;
        }

        /// <summary>
        /// Used when the table is already known; this constructor leaves AutoExecuteQuery false and
        /// skips prefix parsing.
        /// </summary>
        public SelectByKeyCommand(NetForumTable netForumTable) : base(netForumTable) { }

        public override string Execute(int iteration)
        {
            // Fetch clipboard item
            if (!CommandUtility.TryParseGuidFromClipboard(out Guid guid))
            {
                throw new HotKeyCommandExecutionException(this, "No GUID copied to clipboard");
            }

            // Build Query
            string singleWhereEntity = $"{NetForumTable.PrimaryKeyColumn} = '{guid}'";

            return
                    new SelectCommand(NetForumTable).Execute(iteration) + NewLine +
                    "where" + NewLine +
                    "\t" + singleWhereEntity;
        }
    }
}

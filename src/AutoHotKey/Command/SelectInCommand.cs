/*
 * Builds a select for several records whose primary keys are listed one per line on the clipboard,
 * reusing SelectCommand's output and adding an IN filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static System.Environment;

namespace AutoHotKey.Command
{
    [HotKeyCommand("Select In", HotKeyCommandCategory.FullStatement, "Select record, with key values currently copied to the clipboard in a \\n delimited format, from the prefix specified table", "si{prefix}")]
    public class SelectInCommand : PrefixCommand
    {
        public SelectInCommand()
        {
            AutoExecuteQuery = true;
        }
        
        public override string Execute(int iteration)
        {
            // Fetch clipboard item
            if (!CommandUtility.TryParseGuidListFromClipboard(out List<Guid> guids))
            {
                throw new HotKeyCommandExecutionException(this, "No new-line delimited list of GUIDs is copied to the clipboard");
            }

            // Build Query
            IEnumerable<string> primaryKeyForComparison = guids.Select(x => $"'{x}'");
            // E.g. two GUIDs g1 and g2 give pk in ('g1','g2'), joined by commas without spaces.
            string multilineWhereEntity = NetForumTable.PrimaryKeyColumn + " in (" + string.Join(",", primaryKeyForComparison) + ")";
            
            // SelectCommand is built with the table, so the prefix is not parsed a second time.
            return
                    new SelectCommand(NetForumTable).Execute(iteration) + NewLine +
                    "where" + NewLine +
                    "\t" + multilineWhereEntity;
        }
    }
}

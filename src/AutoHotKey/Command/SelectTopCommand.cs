/*
 * Builds a select of the first 40 rows of the prefix table, with the extender join when present,
 * and marks the query for automatic execution.
 */
using System.Collections.Generic;
using static System.Environment;

namespace AutoHotKey.Command
{
    [HotKeyCommand("Select Top", HotKeyCommandCategory.FullStatement, "Selects the 40 most recently edited records from the prefix specified table", "t{prefix}")]
    public class SelectTopCommand : PrefixCommand
    {
        private readonly int _count;
        
        public SelectTopCommand()
        {
            AutoExecuteQuery = true;
            // Fixed at 40, which the attribute's description also states.
            _count = 40;
        }

        public override string Execute(int iteration)
        {
            List<string> lines = new List<string>
            {
                $"select top {_count}",
                "\t*",
                "from",
                "\t" + NetForumTable.Name + " (nolock)",
            };

            if (NetForumTable.HasExtender)
            {
                lines.Add("\t" + NetForumTable.ExtenderJoinStatement);
            }

            // Ordering is added only if an add or change date column exists; without one, the 40
            // rows come back in no set order.
            if (NetForumTable.HasAddDateColumn || NetForumTable.HasChangeDateColumn)
            {
                lines.Add("order by");
                lines.Add("\t" + NetForumTable.OrderByRevisionDateClause);
            }

            return string.Join(NewLine, lines);
        }
    }
}

/*
 * Builds a select on the prefix table that ends with an open WHERE line, filtering deleted rows
 * when a delete flag column exists. Repeating the command puts the next column name on that open
 * line.
 */
using System.Collections.Generic;
using static System.Environment;

namespace AutoHotKey.Command
{
    [HotKeyCommand("Select Where", HotKeyCommandCategory.PartialStatement, "Generates a SELECT statement for the prefix specified table, filtering out deleted records. Re-executing the command will cycle through the columns in the prefix specified table as a starting point for an additional WHERE condition", "w{prefix}")]
    public class SelectWhereCommand : PrefixCommand
    {
        public override string Execute(int iteration)
        {
            List<string> lines = new List<string>
            {
                "select",
                "\t*",
                "from",
                "\t" + NetForumTable.Name + " (nolock)",
            };
            
            if (NetForumTable.HasExtender)
            {
                lines.Add("\t" + NetForumTable.ExtenderJoinStatement);
            }

            lines.Add("where");

            string additionalWhereConditionLine = "\t";

            if (NetForumTable.HasDeleteFlagColumn)
            {
                lines.Add("\t" + NetForumTable.DeleteFlagColumn.Name + " = 0");
                // The extra condition follows the delete filter, so it needs a leading and.
                additionalWhereConditionLine += "and ";
            }

            if (iteration > 1)
            {
                // Iteration 1 leaves the line empty; iteration 2 uses column 0, and with 5 columns
                // iteration 7 wraps back to 0.
                int cycleIndex = (iteration - 2) % NetForumTable.Columns.Count;
                additionalWhereConditionLine += NetForumTable.Columns[cycleIndex].Name;
            }

            lines.Add(additionalWhereConditionLine);

            return string.Join(NewLine, lines);
        }
    }
}

/*
 * Expands typed text such as a table prefix plus underscore into a full column name of that table,
 * returning the next matching column each time the command is repeated.
 */
using System.Collections.Generic;
using System.Linq;
using NetForumBuddy.NetForum;

namespace AutoHotKey.Command
{
    [HotKeyCommand("Column Expansion By Prefix", HotKeyCommandCategory.PartialStatement, "Cycles through the columns of the prefix specified table.", "{prefix}_\\w*", "{prefix}_")]
    public class ColumnExpansionByPrefixCommand : PrefixCommand
    {
        /// <summary>
        /// Filled once, on iteration 1, and reused so that later iterations cycle through the same
        /// list.
        /// </summary>
        private List<NetForumColumn> _columnsMatchingInitialTriggerText;

        public override string Execute(int iteration)
        {
            if (iteration == 1 && _columnsMatchingInitialTriggerText == null)
            {
                // Keeps columns whose names start with the whole trigger text, e.g. "xyz_na" keeps
                // a column named xyz_name.
                _columnsMatchingInitialTriggerText = NetForumTable
                    .Columns
                    .Where(x => x.Name.StartsWith(AutoHotKeyContext.TriggerText))
                    .ToList();
            }

            // With no matching column there is nothing to insert.
            if (_columnsMatchingInitialTriggerText.Count == 0)
                return string.Empty;

            // Iteration 1 uses index 0; with 3 matches, iteration 4 wraps back to 0.
            int cycleIndex = (iteration - 1) % _columnsMatchingInitialTriggerText.Count;

            return _columnsMatchingInitialTriggerText[cycleIndex].Name;
        }
    }
}

/*
 * Builds a SELECT over the prefix's table with a LIKE filter on one text-like column, and picks a
 * different column on each repeat run. The constructor collects the candidate columns once.
 * Execute then uses the run number to pick one of them, wraps it in a "like '%%'" condition and
 * appends that as a WHERE clause to the table's SELECT.
 */
using System.Collections.Generic;
using System.Text;
using System;
using System.Linq;
using NetForumBuddy;
using NetForumBuddy.NetForum;

namespace AutoHotKey.Command {
    [HotKeyCommand("Select By Name", HotKeyCommandCategory.PartialStatement, "Generates a SELECT statement for the prefix specified table, building a WHERE clause for \"name\", \"code\" and \"title\" columns. Re-executing this command will iterate through \"name\" columns first, then \"code\" columns and finally \"title\" columns. Each group of columns is ordered by mdc_sort_order.", "n{prefix}")]
    public class SelectByNameCommand : PrefixCommand {
        private List<NetForumColumn> _nameColumns;

        public SelectByNameCommand() : base() {
            PostExecutionBehavior = PostHotKeyCommandExecutionBehavior.PositionCursor;
            PostExecutionCursorPosition = -2; // set cursor on % of like clause

            // Matching is a case-sensitive substring test, so a name like "cst_name_cp" counts as
            // a name column.
            var nameColumns = NetForumTable.Columns.Where(x => x.Name.Contains("name")).OrderBy(x => x.SortOrder);
            var codeColumns = NetForumTable.Columns.Where(x => x.Name.Contains("code")).OrderBy(x => x.SortOrder);
            var titleColumns = NetForumTable.Columns.Where(x => x.Name.Contains("title")).OrderBy(x => x.SortOrder);

            // Union keeps the first occurrence of each column, so a column matching both "name"
            // and "code" stays in the name group and is not listed twice.
            _nameColumns = nameColumns.Union(codeColumns).Union(titleColumns).ToList();
        }

        public override string Execute(int iteration) {
            if (_nameColumns.Any() == false) {
                throw new HotKeyCommandExecutionException(this, "No \"name\" columns exist on table '" + NetForumTable.Name + "'");
            }

            // Cycles through the list starting at one: with 5 columns, run 1 picks index 0, and
            // run 7 gives 6 % 5 = 1.
            var indexMod = ((iteration - 1) % _nameColumns.Count);
            var column = _nameColumns[indexMod];

            var builder = new StringBuilder();
            builder.Append(SqlFormatter.Select(NetForumTable));
            var clause = column.Name + " " + SqlKeywords.Like + " '%%'";
            builder.Append(Environment.NewLine + SqlFormatter.Where(clause ));
            return builder.ToString();
        }
    }
}

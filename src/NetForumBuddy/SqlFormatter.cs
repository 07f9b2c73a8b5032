/*
 * Builds SQL text fragments as plain strings for callers to concatenate: select, joins, where,
 * order by and a terminator. Every keyword comes from SqlKeywords, and every layout choice comes
 * from NetForumBuddySettingsManager.Current at the moment of the call. The same call can therefore
 * give dense one-line or tab-indented multi-line text, upper- or lower-case keywords, and (nolock)
 * hints or none. A table with an extender gets its extender join added to the select when the
 * settings ask for one.
 */
using System;
using System.Linq;
using System.Text;

namespace NetForumBuddy
{
    public static class SqlFormatter
    {
        // Select

        public static string Select(NetForum.NetForumTable netForumTable, int? top)
        {
            // An empty column list makes the select use *.
            return Select(netForumTable, top, new string[0]);
        }

        public static string Select(NetForum.NetForumTable netForumTable, params string[] columns)
        {
            return Select(netForumTable, null, columns);
        }

        private static string Select(NetForum.NetForumTable netForumTable, int? top, params string[] columns)
        {
            var sql = Select(netForumTable.Name, top, columns);

            // ExtenderJoin throws for a table without an extender, so HasExtender is checked
            // first. The join goes on its own tab-indented line after the from clause.
            if (netForumTable.HasExtender && NetForumBuddySettingsManager.Current.ExtenderJoinBehavior != ExtenderJoinBehavior.None)
                sql = sql + Environment.NewLine + "\t" + ExtenderJoin(netForumTable);

            return sql;
        }

        private static string Select(string table, int? top)
        {
            return Select(table, top, new string[0]);
        }

        private static string Select(string table, int? top, params string[] columns)
        {
            var builder = new StringBuilder(SqlKeywords.Select);

            // The word top is a literal here, so it stays lower case whatever UppercaseKeywords
            // says. A top of 10 gives "select top 10".
            if (top != null)
                builder.Append($" top {top.Value}");

            if (NetForumBuddySettingsManager.Current.DenseFormatting)
            {
                // Dense example: table abc, top 5, columns a and b gives "select top 5 a,b", a
                // newline, then "from abc (nolock)".
                var columnText = columns.Length != 0 ? string.Join(",", columns) : "*";

                builder.Append(" " + columnText);
                builder.Append(Environment.NewLine);
                builder.Append(SqlKeywords.From + " " + table + " " + SqlKeywords.NoLock);
            }
            else
            {
                // The expanded layout puts each column on its own tab-indented line, such as
                // "\ta," then "\tb". From and the table also go on separate lines.
                var columnText = columns.Length != 0 ? string.Join("," + Environment.NewLine + "\t", columns) : "*";

                builder.Append(Environment.NewLine);
                builder.Append("\t" + columnText);
                builder.Append(Environment.NewLine);
                builder.Append(SqlKeywords.From);
                builder.Append(Environment.NewLine);
                builder.Append("\t" + table + " " + SqlKeywords.NoLock);
            }

            return builder.ToString();
        }

        // Join

        public static string Join(string table, string condition)
        {
            // When SuppressNoLock empties NoLock, the surrounding spaces leave a double space
            // before on, which Clean collapses.
            return SqlKeywords.Join + " " + table + " " + SqlKeywords.NoLock + " " + SqlKeywords.On + " " + condition;
        }

        public static string LeftJoin(string table, string condition)
        {
            return SqlKeywords.LeftJoin + " " + table + " " + SqlKeywords.NoLock + " " + SqlKeywords.On + " " + condition;
        }

        private static string ExtenderJoin(NetForum.NetForumTable netForumTable)
        {
            if (!netForumTable.HasExtender)
                throw new ArgumentException("NetForum table has no extender table", nameof(netForumTable));

            switch (NetForumBuddySettingsManager.Current.ExtenderJoinBehavior)
            {
                case ExtenderJoinBehavior.InnerJoin:
                    // The condition matches the key column against the same name plus _ext. With
                    // key abc_key and extender abc_ext this gives "join abc_ext (nolock) on
                    // abc_key = abc_key_ext".
                    return Join(netForumTable.ExtenderName, netForumTable.PrimaryKeyColumn + " = " + netForumTable.PrimaryKeyColumn + "_ext");
                case ExtenderJoinBehavior.LeftJoin:
                    return LeftJoin(netForumTable.ExtenderName, netForumTable.PrimaryKeyColumn + " = " + netForumTable.PrimaryKeyColumn + "_ext");
            }

            // Reached for None or any value without a case, so nothing is added to the select.
            return string.Empty;
        }

        // Where

        public static string Where(params string[] clauses)
        {
            // Clauses are joined with and. Expanded, clauses a and b give "where", then "\ta" and
            // "\tand b" on separate lines. With no clauses only the keyword and a trailing space
            // or newline-tab remain.
            var builder = new StringBuilder(SqlKeywords.Where);

            if (NetForumBuddySettingsManager.Current.DenseFormatting)
                builder.Append(" " + string.Join(" and ", clauses));
            else
            {
                builder.Append(Environment.NewLine + "\t");
                builder.Append(string.Join(Environment.NewLine + "\tand ", clauses));
            }

            return builder.ToString();
        }

        // Order

        public static string OrderBy(string column, bool ascending)
        {
            var builder = new StringBuilder(SqlKeywords.OrderBy);

            var direction = ascending ? SqlKeywords.Asc : SqlKeywords.Desc;

            if (NetForumBuddySettingsManager.Current.DenseFormatting)
                builder.Append(" " + column + " " + direction);
            else
                builder.Append(Environment.NewLine + "\t" + column + " " + direction);

            return builder.ToString();
        }

        public static string OrderByRevisionDate(NetForum.NetForumTable netForumTable)
        {
            // Sorts by the change date, newest first, falling back to the add date where the
            // change date is null. Prefixes listed in TablePrefixesToIgnoreChangeDate skip
            // straight to the add date.
            if (netForumTable.HasChangeDateColumn && !NetForum.NetForumTable.TablePrefixesToIgnoreChangeDate.Contains(netForumTable.Prefix))
                return OrderBy(SqlKeywords.IsNull + "(" + netForumTable.ChangeDateColumn.Name + ", " + netForumTable.AddDateColumn.Name + ")", false);
            if (netForumTable.HasAddDateColumn)
                return OrderBy(netForumTable.AddDateColumn.Name, false);
            // A table with neither date column throws a plain Exception. Callers that cannot be
            // sure should check the Has properties first.
            throw new Exception("No Add or Change Date Column");
        }

        public static string OrderByAddDate(NetForum.NetForumTable netForumTable)
        {
            if (netForumTable.HasAddDateColumn)
                return OrderBy(netForumTable.AddDateColumn.Name, false);
            throw new Exception("No Add Date Column");
        }

        public static string OrderByChangeDate(NetForum.NetForumTable netForumTable)
        {
            // The same prefix exclusion applies here, so a listed table throws even when it has a
            // change date column.
            if (netForumTable.HasChangeDateColumn && !NetForum.NetForumTable.TablePrefixesToIgnoreChangeDate.Contains(netForumTable.Prefix))
                return OrderBy(netForumTable.ChangeDateColumn.Name, false);
            throw new Exception("No Change Date Column");
        }

        // Terminate

        public static string Terminate()
        {
            // Adds only a line break; no semicolon is written.
            return Environment.NewLine;
        }

        public static string Clean(string sql)
        {
            // This is a single pass: each pair of spaces becomes one. Two spaces become one, but
            // four become two.
            return sql.Replace("  ", " ");
        }
    }

    /// <summary>
    /// Supplies each SQL keyword as a property that applies the current casing setting on every
    /// read. The constants hold the lower-case text.
    /// </summary>
    public static class SqlKeywords
    {
        private const string SELECT = "select";
        private const string TOP = "top";
        private const string FROM = "from";
        private const string NO_LOCK = "(nolock)";
        private const string JOIN = "join";
        private const string LEFT_JOIN = "left join";
        private const string ON = "on";
        private const string WHERE = "where";
        private const string IS_NULL = "isnull";
        private const string LIKE = "like";
        private const string IN = "in";
        private const string ORDER_BY = "order by";
        private const string ASC = "asc";
        private const string DESC = "desc";

        public static string Select => CaseKeywordAccordingToSetting(SELECT);

        public static string Top => CaseKeywordAccordingToSetting(TOP);

        public static string From => CaseKeywordAccordingToSetting(FROM);

        /// <summary>
        /// Returns an empty string when SuppressNoLock is set, so fragments built from it keep both
        /// separating spaces around the gap.
        /// </summary>
        public static string NoLock => NetForumBuddySettingsManager.Current.SuppressNoLock ? string.Empty : CaseKeywordAccordingToSetting(NO_LOCK);

        public static string Join => CaseKeywordAccordingToSetting(JOIN);

        public static string LeftJoin => CaseKeywordAccordingToSetting(LEFT_JOIN);

        public static string On => CaseKeywordAccordingToSetting(ON);

        public static string Where => CaseKeywordAccordingToSetting(WHERE);

        public static string IsNull => CaseKeywordAccordingToSetting(IS_NULL);

        public static string Like => CaseKeywordAccordingToSetting(LIKE);

        public static string In => CaseKeywordAccordingToSetting(IN);

        public static string OrderBy => CaseKeywordAccordingToSetting(ORDER_BY);

        public static string Asc => CaseKeywordAccordingToSetting(ASC);

        public static string Desc => CaseKeywordAccordingToSetting(DESC);

        private static string CaseKeywordAccordingToSetting(string keyword)
        {
            // Called on every property read, so a change to the setting takes effect on the next
            // fragment built. The invariant culture keeps the letter i a plain I under any culture.
            return NetForumBuddySettingsManager.Current.UppercaseKeywords ? keyword.ToUpperInvariant() : keyword.ToLowerInvariant();
        }
    }
}

/*
 * Builds SQL text fragments as strings for the hot-key commands. Every keyword comes from
 * SqlKeywords, so its casing and the (nolock) hint follow the settings, and DenseFormatting picks
 * between single-line and tab-indented layouts. All SELECT overloads end in the string/top/columns
 * version. The table versions add a left join to an extender table when one exists.
 */
using AutoHotKey.NetForum;
using System;
using System.Text;

namespace AutoHotKey {
    public static class SqlFormatter {
        private const string EXTENDER_JOIN_ALIAS = "_ext";

        public static string Select(string table, int? top) {
            return Select(table, top, new string[] { });
        }

        public static string Select(string table, params string[] columns) {
            return Select(table, null, columns);
        }

        /// <summary>
        /// With no columns this gives "*". In dense mode, top 5 with columns a and b gives "select
        /// top 5 a,b from", then a new line with a tab and "table (nolock)". Otherwise each column
        /// goes on its own tabbed line. The table always starts a new line.
        /// </summary>
        public static string Select(string table, int? top, params string[] columns) {
            var builder = new StringBuilder(SqlKeywords.Select);

            if (top.HasValue) {
                builder.Append(string.Format(" top {0}", top.Value));
            }

            if (NetForumBuddySettingsManager.Current.DenseFormatting == true) {
                var c = columns.Length > 0 ? String.Join(",", columns) : "*";
                builder.Append(" " + c);
                builder.Append(" " + SqlKeywords.From);
            } else {
                var c = columns.Length > 0 ? String.Join("," + Environment.NewLine + "\t", columns) : "*";
                builder.Append(Environment.NewLine + "\t" + c);
                builder.Append(Environment.NewLine + SqlKeywords.From);
            }

            builder.Append(Environment.NewLine + "\t" + table + " " + SqlKeywords.NoLock);

            return builder.ToString();
        }

        public static string Select(NetForumTable netForumTable, int? top) {
            return Select(netForumTable, top, new string[] { });
        }

        public static string Select(NetForumTable netForumTable, params string[] columns) {
            return Select(netForumTable, null, columns);
        }

        public static string Select(NetForumTable netForumTable, int? top, params string[] columns) {
            var select = Select(netForumTable.Name, top, columns);
            if (netForumTable.HasExtender) {
                select = select + Environment.NewLine + "\t" + ExtenderJoin(netForumTable);
            }
            return select;
        }

        public static string Join(string table, string condition) {
            return SqlKeywords.Join + " " + table + " " + SqlKeywords.NoLock + " " + SqlKeywords.On + " " + condition;
        }

        public static string LeftJoin(string table, string condition) {
            return SqlKeywords.LeftJoin + " " + table + " " + SqlKeywords.NoLock + " " + SqlKeywords.On + " " + condition;
        }

        public static string ExtenderJoin(NetForumTable netForumTable) {
            // The join condition pairs the primary key with the same name plus "_ext", so
            // "cst_key" gives "cst_key = cst_key_ext".
            return LeftJoin(netForumTable.ExtenderName, netForumTable.PrimaryKeyColumn + " = " + netForumTable.PrimaryKeyColumn + EXTENDER_JOIN_ALIAS);
        }

        /// <summary>
        /// Clauses are joined with "and". Dense mode gives "where a and b". Otherwise it gives
        /// "where", then a tabbed a, then "and b" on its own tabbed line. With no clauses only the
        /// keyword, plus a new line and tab when not dense, is returned.
        /// </summary>
        public static string Where(params string[] clauses) {
            var builder = new StringBuilder(SqlKeywords.Where);
            if (NetForumBuddySettingsManager.Current.DenseFormatting == true) {
                builder.Append(" " + String.Join(" and ", clauses));
            } else {
                builder.Append(Environment.NewLine + "\t");
                builder.Append(String.Join(Environment.NewLine + "\tand ", clauses) ?? "");
            }
            return builder.ToString();
        }

        public static string OrderBy(string column, bool ascending) {
            var builder = new StringBuilder(SqlKeywords.OrderBy);
            var direction = ascending ? SqlKeywords.Asc : SqlKeywords.Desc;
            if (NetForumBuddySettingsManager.Current.DenseFormatting == true) {
                builder.Append(" " + column + " " + direction);
            } else {
                builder.Append(Environment.NewLine + "\t" + column + " " + direction);
            }
            return builder.ToString();
        }

        /// <summary>
        /// The change date is preferred, with the add date as fallback per row, unless the table's
        /// prefix is in the ignore list. Both orders are descending. A table with neither date
        /// column throws.
        /// </summary>
        public static string OrderByRevisionDate(NetForumTable netForumTable) {
            if (netForumTable.HasChangeDateColumn && !NetForumTable.TablePrefixesToIgnoreChangeDate.Contains(netForumTable.Prefix)) {
                return OrderBy(SqlKeywords.IsNull + "(" + netForumTable.ChangeDateColumn.Name + ", " + netForumTable.AddDateColumn.Name + ")", false);
            }

            if (netForumTable.HasAddDateColumn) {
                return OrderBy(netForumTable.AddDateColumn.Name, false);
            }
            throw new Exception("No Add or Change Date Column");
        }

        public static string Terminate() {
            return Environment.NewLine;
        }

        /// <summary>
        /// String.Replace does not rescan, so each pair of spaces becomes one and a run of four
        /// becomes two. Double spaces appear, for example, in join text when NoLock is empty.
        /// </summary>
        public static string Clean(string sql) {
            return sql.Replace("  ", " ");
        }
    }
}

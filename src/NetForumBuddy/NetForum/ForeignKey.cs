/*
 * Describes one foreign-key link: a primary-key table and column, and a foreign-key table and
 * column. Two links are equal when all four names match. NetForumConfiguration relies on this
 * equality when it checks its key lists.
 */
using System;
using System.Diagnostics;

namespace NetForumBuddy.NetForum
{
    [DebuggerDisplay("{ForeignKeyTable}.{ForeignKeyColumn}")]
    public class ForeignKey
    {
        public string PrimaryKeyTable { get; set; }

        public string PrimaryKeyColumn { get; set; }

        public string ForeignKeyTable { get; set; }

        public string ForeignKeyColumn { get; set; }

        public override bool Equals(object obj)
        {
            if (!(obj is ForeignKey other))
                return false;

            // Each name is compared ignoring case under the current culture, so "ABC_KEY" equals
            // "abc_key". Two null names also count as equal.
            return
                string.Equals(PrimaryKeyTable, other.PrimaryKeyTable, StringComparison.CurrentCultureIgnoreCase) &&
                string.Equals(PrimaryKeyColumn, other.PrimaryKeyColumn, StringComparison.CurrentCultureIgnoreCase) &&
                string.Equals(ForeignKeyTable, other.ForeignKeyTable, StringComparison.CurrentCultureIgnoreCase) &&
                string.Equals(ForeignKeyColumn, other.ForeignKeyColumn, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}

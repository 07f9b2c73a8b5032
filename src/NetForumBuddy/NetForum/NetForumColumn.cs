/*
 * A plain settable record of one column's name, its table's name, a description, a sort order and
 * a flag named Extender.
 */
using System.Diagnostics;

namespace NetForumBuddy.NetForum
{
    [DebuggerDisplay("{Name}")]
    public class NetForumColumn
    {
        public string Name { get; set; }

        public string NetForumTableName { get; set; }

        public bool Extender { get; set; }

        public string Description { get; set; }

        public int SortOrder { get; set; }
    }
}

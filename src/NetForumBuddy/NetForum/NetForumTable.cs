using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using LiteDB;

namespace NetForumBuddy.NetForum
{
    /// <summary>
    /// A netFORUM table as captured from md_table, md_column and the database catalog. Name, Prefix,
    /// ExtenderName, PrimaryKeyColumn, Columns and ForeignKeys are what the cache file holds; the
    /// other members derive from them.
    /// </summary>
    [DebuggerDisplay("{Name}")]
    public class NetForumTable
    {
        /// <summary>
        /// Prefixes whose change date does not mark a revision, so ordering by revision date uses the
        /// add date alone. Empty unless a netFORUM table is known to need it.
        /// </summary>
        public static readonly HashSet<string> TablePrefixesToIgnoreChangeDate = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public string Name { get; set; }

        public string Prefix { get; set; }

        /// <summary>
        /// The "{Name}_ext" table when the database has one, else null.
        /// </summary>
        public string ExtenderName { get; set; }

        public string PrimaryKeyColumn { get; set; }

        /// <summary>
        /// The table's columns followed by its extender's, which have Extender set.
        /// </summary>
        public List<NetForumColumn> Columns { get; set; } = new List<NetForumColumn>();

        /// <summary>
        /// The foreign keys that reference this table, so PrimaryKeyTable is always Name.
        /// </summary>
        public List<ForeignKey> ForeignKeys { get; set; } = new List<ForeignKey>();

        [BsonIgnore]
        public bool HasExtender => !string.IsNullOrEmpty(ExtenderName);

        /// <summary>
        /// The extender's key is the primary key column's name plus "_ext", for example ind_cst_key_ext.
        /// </summary>
        [BsonIgnore]
        public ForeignKey ExtenderForeignKey => HasExtender ? new ForeignKey { PrimaryKeyTable = Name, PrimaryKeyColumn = PrimaryKeyColumn, ForeignKeyTable = ExtenderName, ForeignKeyColumn = PrimaryKeyColumn + "_ext" } : null;

        [BsonIgnore]
        public string ExtenderJoinStatement => HasExtender ? "left join " + ExtenderName + " (nolock) on " + PrimaryKeyColumn + " = " + ExtenderForeignKey.ForeignKeyColumn : null;

        [BsonIgnore]
        public NetForumColumn AddDateColumn => FindColumn("_add_date");

        [BsonIgnore]
        public bool HasAddDateColumn => AddDateColumn != null;

        [BsonIgnore]
        public NetForumColumn ChangeDateColumn => FindColumn("_change_date");

        [BsonIgnore]
        public bool HasChangeDateColumn => ChangeDateColumn != null;

        [BsonIgnore]
        public NetForumColumn DeleteFlagColumn => FindColumn("_delete_flag");

        [BsonIgnore]
        public bool HasDeleteFlagColumn => DeleteFlagColumn != null;

        /// <summary>
        /// Newest first: "isnull(change date, add date) desc", or the one date column there is.
        /// </summary>
        [BsonIgnore]
        public string OrderByRevisionDateClause
        {
            get
            {
                var useChangeDate = HasChangeDateColumn && !TablePrefixesToIgnoreChangeDate.Contains(Prefix);
                if (useChangeDate && HasAddDateColumn)
                    return "isnull(" + ChangeDateColumn.Name + ", " + AddDateColumn.Name + ") desc";
                if (HasAddDateColumn)
                    return AddDateColumn.Name + " desc";
                return useChangeDate ? ChangeDateColumn.Name + " desc" : null;
            }
        }

        /// <summary>
        /// netFORUM names these columns after the prefix, for example ind_add_date.
        /// </summary>
        private NetForumColumn FindColumn(string suffix) => Columns?.FirstOrDefault(x => !x.Extender && string.Equals(x.Name, Prefix + suffix, StringComparison.OrdinalIgnoreCase));
    }
}

/*
 * Wraps a captured table snapshot in a name-sorted list and in case-insensitive lookups by table
 * name, extender name and prefix. The constructor does all the preparation once. It sorts the
 * tables and their columns, puts each extender foreign key first in its table's key list, builds
 * the three lookups and resolves a fixed set of common tables. The Try methods and
 * IntellisenseTables only read those lookups afterwards, and ToData hands the prepared list back
 * in data form.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NetForumBuddy.NetForum
{
    public class NetForumConfiguration
    {
        public const int DEFAULT_VERSION = 1;
        public const int CURRENT_VERSION = 2;

        private readonly List<NetForumTable> _tables;

        /// <summary>
        /// Each lookup maps a key to every table sharing it, in name-sorted order. A missing key
        /// yields an empty group, not an exception.
        /// </summary>
        private readonly ILookup<string, NetForumTable> _nameToTableLookup;
        private readonly ILookup<string, NetForumTable> _extenderNameToTableLookup;
        private readonly ILookup<string, NetForumTable> _prefixToTableLookup;

        /// <summary>
        /// Each of these prefixes must match exactly one table, or the constructor fails when it
        /// builds _commonTables.
        /// </summary>
        private static readonly string[] _commonTablePrefixes = new string[]
        {
            "ind",
            "org",
            "cxa",
            "adr",
            "prd",
            "mbr",
            "evt",
            "reg",
            "ses",
            "rgs",
            "inv",
            "ivd"
        };

        private readonly List<NetForumTable> _commonTables;

        public int Version { get; }

        public bool IsCurrentVersion => Version == CURRENT_VERSION;

        public DateTime CaptureDate { get; }

        public string Server { get; }

        public string DatabaseName { get; }

        public bool SupportsTableCodeColumn { get; private set; }

        public NetForumConfiguration(NetForumConfigurationData data)
        {
            Version = data.Version;
            CaptureDate = data.CaptureDate;
            Server = data.Server;
            DatabaseName = data.DatabaseName;
            SupportsTableCodeColumn = data.SupportsTableCodeColumn;

            // OrderBy throws if data.Tables is null. The sort uses the default string comparer,
            // and the lookups list duplicate keys in this order.
            _tables = data.Tables.OrderBy(x => x.Name).ToList();

            foreach (var table in _tables)
            {
                if (table.Columns != null)
                    table.Columns = table.Columns.OrderBy(x => x.Name).ToList();

                // Inserting mutates the table objects passed in, so a key already there (data built
                // into a configuration before, or saved from ToData) is not inserted again.
                if (table.HasExtender && !table.ForeignKeys.Contains(table.ExtenderForeignKey))
                    table.ForeignKeys.Insert(0, table.ExtenderForeignKey);
            }

            _nameToTableLookup = _tables.ToLookup(x => x.Name, StringComparer.OrdinalIgnoreCase);
            _extenderNameToTableLookup = _tables.Where(x => x.HasExtender).ToLookup(x => x.ExtenderName, StringComparer.OrdinalIgnoreCase);
            _prefixToTableLookup = _tables.ToLookup(x => x.Prefix, StringComparer.OrdinalIgnoreCase);

            // Single throws InvalidOperationException when a prefix matches no table or several,
            // so a snapshot lacking any of these prefixes cannot become a configuration.
            _commonTables = _commonTablePrefixes
                .Select(x => _prefixToTableLookup[x].Single())
                .ToList();
        }

        public IEnumerable<NetForumTable> IntellisenseTables(string prefixPartial)
        {
            // Matching ignores case and is deferred until the result is enumerated. An empty
            // partial returns every table, and "in" returns the tables prefixed "ind" and "inv".
            return _prefixToTableLookup
                .Where(x => x.Key.StartsWith(prefixPartial, StringComparison.OrdinalIgnoreCase))
                .SelectMany(x => x);
        }
            
        public bool TryGetNetForumTableByName(string name, out NetForumTable table)
        {
            // With duplicate names the first in sorted order wins. An unknown name gives null and
            // false.
            table = _nameToTableLookup[name].FirstOrDefault();
            return table != null;
        }

        public bool TryGetNetForumTableByExtenderName(string extenderName, out NetForumTable table)
        {
            table = _extenderNameToTableLookup[extenderName].FirstOrDefault();
            return table != null;
        }

        public bool TryGetNetForumTableByPrefix(string prefix, out NetForumTable table)
        {
            table = _prefixToTableLookup[prefix].FirstOrDefault();
            return table != null;
        }

        public List<NetForumTable> GetCommonTables()
        {
            return _commonTables;
        }

        public NetForumConfigurationData ToData()
        {
            // Returns the live sorted list, not a copy, including any inserted extender keys.
            return new NetForumConfigurationData
            {
                Version = Version,
                CaptureDate = CaptureDate,
                Server = Server,
                DatabaseName = DatabaseName,
                SupportsTableCodeColumn = SupportsTableCodeColumn,
                Tables = _tables
            };
        }

        public override string ToString()
        {
            // The hour is not zero-padded, the minute is, so 9:05 AM appears as "9:05 AM".
            return $"{Server}.{DatabaseName} - {CaptureDate:M/d/yyyy h:mm tt}";
        }
    }
}

/*
 * Builds NetForumConfiguration objects in memory and checks the SQL text and lookups that
 * NetForumTable derives from its columns and extender name. A configuration must hold a table for
 * each common prefix, so the helpers fill in placeholder tables for any the test does not give.
 */
using System.Collections.Generic;
using System.Linq;
using NetForumBuddy.NetForum;
using Xunit;

namespace AutoHotKey.Tests
{
    public class NetForumConfigurationTests
    {
        /// <summary>
        /// The common prefixes in the order GetCommonTables is expected to return them; a
        /// configuration lacking any of them throws.
        /// </summary>
        private static readonly string[] CommonPrefixes = { "ind", "org", "cxa", "adr", "prd", "mbr", "evt", "reg", "ses", "rgs", "inv", "ivd" };

        /// <summary>
        /// ForeignKeys starts empty, so any key seen later was added by the configuration, such as
        /// the extender key.
        /// </summary>
        private static NetForumTable Table(string name, string prefix, string primaryKey, string extenderName, params string[] columns) => new NetForumTable
        {
            Name = name,
            Prefix = prefix,
            PrimaryKeyColumn = primaryKey,
            ExtenderName = extenderName,
            Columns = columns.Select(x => new NetForumColumn { Name = x, NetForumTableName = name }).ToList(),
            ForeignKeys = new List<ForeignKey>()
        };

        private static NetForumConfiguration Configuration(params NetForumTable[] tables)
        {
            // Each missing common prefix gets a placeholder table named "t_" plus the prefix,
            // keyed on prefix plus "_key".
            var all = tables.Concat(CommonPrefixes.Where(x => tables.All(t => t.Prefix != x)).Select(x => Table("t_" + x, x, x + "_key", null, x + "_key")));
            return new NetForumConfiguration(new NetForumConfigurationData { Version = NetForumConfiguration.CURRENT_VERSION, Tables = all.ToList() });
        }

        [Fact]
        public void TablesDeriveExtenderJoinAndRevisionDateOrder()
        {
            var individual = Table("co_individual", "ind", "ind_cst_key", "co_individual_ext", "ind_cst_key", "ind_add_date", "ind_change_date", "ind_delete_flag");
            var address = Table("co_address", "adr", "adr_key", null, "adr_key", "adr_add_date");
            var configuration = Configuration(individual, address);

            // "IND" finds the "ind" table, so prefix lookup ignores case.
            Assert.True(configuration.TryGetNetForumTableByPrefix("IND", out var table));
            Assert.Equal("left join co_individual_ext (nolock) on ind_cst_key = ind_cst_key_ext", table.ExtenderJoinStatement);
            // Building the configuration added the extender foreign key as the table's only key.
            Assert.Equal(table.ExtenderForeignKey, table.ForeignKeys.Single());
            Assert.Equal("isnull(ind_change_date, ind_add_date) desc", table.OrderByRevisionDateClause);
            Assert.Equal("ind_delete_flag", table.DeleteFlagColumn.Name);
            Assert.True(configuration.TryGetNetForumTableByExtenderName("co_individual_ext", out _));
            // Built again from its own data, the extender key is not added twice.
            new NetForumConfiguration(configuration.ToData());
            Assert.Equal(table.ExtenderForeignKey, table.ForeignKeys.Single());

            Assert.False(address.HasExtender);
            Assert.Null(address.ExtenderJoinStatement);
            Assert.False(address.HasChangeDateColumn);
            // Without a change date column the order uses the add date alone.
            Assert.Equal("adr_add_date desc", address.OrderByRevisionDateClause);

            Assert.Equal(CommonPrefixes, configuration.GetCommonTables().Select(x => x.Prefix));
        }

        [Fact]
        public void ChangeDateIsIgnoredForListedPrefixes()
        {
            var eventTable = Table("ev_event", "evt", "evt_key", null, "evt_key", "evt_add_date", "evt_change_date");
            // The ignore list is static and shared, so "evt" is removed again in finally.
            NetForumTable.TablePrefixesToIgnoreChangeDate.Add("evt");
            try
            {
                Assert.Equal("evt_add_date desc", eventTable.OrderByRevisionDateClause);
            }
            finally
            {
                NetForumTable.TablePrefixesToIgnoreChangeDate.Remove("evt");
            }
        }

        [Fact]
        public void MissingCommonTableFailsTheConfiguration()
        {
            // Only ind is given, so the other common prefixes are missing.
            var data = new NetForumConfigurationData { Tables = new List<NetForumTable> { Table("co_individual", "ind", "ind_cst_key", null) } };
            Assert.Throws<System.InvalidOperationException>(() => new NetForumConfiguration(data));
        }
    }
}

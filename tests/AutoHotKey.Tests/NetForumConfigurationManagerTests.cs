/*
 * Captures the configuration from the netforum database into a fresh temporary folder, then checks
 * that a new manager over the same folder reads an equal configuration from the cached file. Also
 * checks that IsNetForum and SqlHelper.ColumnExists tell the netforum database apart from master.
 */
using System;
using System.IO;
using System.Linq;
using NetForumBuddy;
using NetForumBuddy.NetForum;
using Xunit;

namespace AutoHotKey.Tests
{
    /// <summary>
    /// Capture and cache of the configuration, against the SQL Server stand-in.
    /// </summary>
    public class NetForumConfigurationManagerTests
    {
        [Fact]
        public void CapturedConfigurationIsFoundAgainFromItsCachedFile()
        {
            var folder = Path.Combine(Path.GetTempPath(), "netforum-buddy-cache-" + Guid.NewGuid().ToString("N"));
            var connection = HostFixture.Connection("netforum");
            var manager = new NetForumConfigurationManager(folder);
            manager.RetrieveAndSaveConfiguration(connection);
            // A second capture over the same folder lets the single-key check below cover a repeat
            // capture.
            manager.RetrieveAndSaveConfiguration(connection);
            Assert.True(manager.TryGetConfiguration(connection, out var captured));

            // A new manager has nothing in memory, so this lookup can only come from the cached
            // file.
            Assert.True(new NetForumConfigurationManager(folder).TryGetConfiguration(connection, out var cached));

            Assert.True(cached.TryGetNetForumTableByPrefix("ind", out var individual));
            Assert.Equal("co_individual", individual.Name);
            Assert.Equal("ind_cst_key", individual.PrimaryKeyColumn);
            Assert.Equal("co_individual_ext", individual.ExtenderName);
            // Columns of the extender table are listed on the base table and flagged Extender.
            Assert.Contains(individual.Columns, x => x.Name == "ind_nickname_ext" && x.Extender);
            Assert.Contains(individual.Columns, x => x.Name == "ind_first_name" && !x.Extender && x.SortOrder > 0);
            Assert.True(cached.TryGetNetForumTableByPrefix("cst", out var customer));
            Assert.Contains(customer.ForeignKeys, x => x.ForeignKeyTable == "co_individual" && x.ForeignKeyColumn == "ind_cst_key" && x.PrimaryKeyColumn == "cst_key");

            // The cached tables must match the captured ones by name and order, and by foreign key
            // count.
            var capturedTables = captured.ToData().Tables;
            Assert.Equal(capturedTables.Select(x => x.Name), cached.ToData().Tables.Select(x => x.Name));
            foreach (var table in cached.ToData().Tables)
            {
                Assert.Equal(capturedTables.Single(x => x.Name == table.Name).ForeignKeys.Count, table.ForeignKeys.Count);
                // Every foreign key must appear once, so a repeat capture or reload adds no
                // duplicates.
                Assert.All(table.ForeignKeys, key => Assert.Single(table.ForeignKeys, x => x.Equals(key)));
            }
        }

        [Fact]
        public void IsNetForumTellsANetForumDatabase()
        {
            Assert.True(HostFixture.Connection("netforum").IsNetForum());
            Assert.False(HostFixture.Connection("master").IsNetForum());
            Assert.True(SqlHelper.ColumnExists("md_column", "mdc_sort_order", HostFixture.Connection("netforum").ConnectionString));
            Assert.False(SqlHelper.ColumnExists("md_column", "mdc_nothing", HostFixture.Connection("netforum").ConnectionString));
        }
    }
}

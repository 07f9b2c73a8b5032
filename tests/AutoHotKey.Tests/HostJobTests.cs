/*
 * Drives the package through the shared HostFixture window: each test resets the editor, types a
 * trigger and a Tab, then checks the editor text, the cursor offset, the status bar or the result
 * grid against the netforum database. Expected row counts and keys are read from that same
 * database through SqlHelper, so they follow its contents rather than fixed numbers. Because the
 * fixture's window, active connection and settings are shared by every test in the "Host"
 * collection, the tests that change the connection or the settings put them back in finally
 * blocks.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.SqlServer.Management.Smo.RegSvrEnum;
using Microsoft.SqlServer.Management.UI.VSIntegration;
using Microsoft.SqlServer.Management.UI.VSIntegration.Editors;
using NetForumBuddy;
using Xunit;

namespace AutoHotKey.Tests
{
    /// <summary>
    /// Each Tab command and menu command through the package as the SSMS stand-in hosts it, on the
    /// SQL Server stand-in's netforum database.
    /// </summary>
    [Collection("Host")]
    public class HostJobTests
    {
        /// <summary>
        /// The expansion of a select on co_individual, with its extender table left-joined on the
        /// primary key; later tests append their where or order by parts to it.
        /// </summary>
        private const string IndividualFrom = "select\n\t*\nfrom\n\tco_individual (nolock)\n\tleft join co_individual_ext (nolock) on ind_cst_key = ind_cst_key_ext";
        private readonly HostFixture _host;

        public HostJobTests(HostFixture host)
        {
            _host = host;
        }

        /// <summary>
        /// Reads the lowest value of a column straight from the database, so a test can feed a key
        /// that exists; Single throws when the table has no rows. The table and column are spliced
        /// into the SQL text, so only the tests' fixed names are passed in.
        /// </summary>
        private string FirstKey(string table, string column) => SqlHelper.Query<StringDto>($"select top 1 Value = {column} from {table} order by {column}", HostFixture.Connection("netforum").ConnectionString).Single().Value;

        [Fact]
        public void TableExpansion()
        {
            // A prefix at the end of a longer query is expanded in place; the text before it is
            // left as it is.
            _host.Reset("select * from ind");
            _host.Type("\t");
            Assert.Equal("select * from co_individual", _host.Text);
            // The trailing "e" picks the extender table instead of the base table.
            _host.Reset("inde");
            _host.Type("\t");
            Assert.Equal("co_individual_ext", _host.Text);
        }

        [Fact]
        public void ColumnExpansionCyclesThroughMatchingColumns()
        {
            // Each Tab replaces the previous expansion with the next column that starts with
            // "ind_", here ind_add_date and then ind_add_user.
            _host.Reset("ind_");
            _host.Type("\t");
            Assert.Equal("ind_add_date", _host.Text);
            _host.Type("\t");
            Assert.Equal("ind_add_user", _host.Text);

            // No matching column: the Tab is taken and the text stays as it is.
            _host.Reset("ind_zz");
            // KeyPress is called directly rather than through Type, since Type waits for the text
            // or status to change and neither does here, so it would time out.
            _host.Ui(() => _host.Host.Editor.KeyPress('\t'));
            Assert.Equal("ind_zz", _host.Text);
            Assert.Equal("", _host.Status);
        }

        [Fact]
        public void JoinsUseTheTablesOfTheQueryBeforeTheCursor()
        {
            // The on clause comes from the foreign key between the joined table and the table
            // already in the query, with the columns in the order that key gives.
            _host.Reset("select * from co_individual (nolock)\njcst");
            _host.Type("\t");
            Assert.Equal("select * from co_individual (nolock)\njoin co_customer (nolock) on cst_key = ind_cst_key", _host.Text);
            // "lj" gives a left join; here the foreign key column is on the joined table, so
            // org_cst_key comes first.
            _host.Reset("select * from co_customer (nolock)\nljorg");
            _host.Type("\t");
            Assert.Equal("select * from co_customer (nolock)\nleft join co_organization (nolock) on org_cst_key = cst_key", _host.Text);
        }

        [Fact]
        public void SelectLeavesTheCursorOnANewIndentedLine()
        {
            _host.Reset("sind");
            _host.Type("\t");
            Assert.Equal(IndividualFrom + "\n\t", _host.Text);
            // Cursor reads AbsoluteCharOffset, which counts from 1, so Length + 1 means the cursor
            // sits after the final tab.
            Assert.Equal(_host.Text.Length + 1, _host.Cursor);
        }

        [Fact]
        public void SelectTopOrdersByRevisionDateAndRunsTheQuery()
        {
            _host.Reset("tind");
            _host.Type("\t");
            // The order by puts the latest change first and falls back to the add date where no
            // change date is set.
            Assert.Equal("select top 40\n\t*\nfrom\n\tco_individual (nolock)\n\tleft join co_individual_ext (nolock) on ind_cst_key = ind_cst_key_ext\norder by\n\tisnull(ind_change_date, ind_add_date) desc\n", _host.Text);
            var rows = _host.Ui(() => _host.Host.Results.Rows.Count);
            // The grid is compared with every row of co_individual, so this holds only while the
            // table has no more than 40 rows.
            Assert.Equal(SqlHelper.GetDataTable("select ind_cst_key from co_individual", HostFixture.Connection("netforum").ConnectionString).Rows.Count, rows);
        }

        [Fact]
        public void SelectWhereFiltersDeletedRowsThenCyclesColumns()
        {
            _host.Reset("wind");
            _host.Type("\t");
            // The delete-flag filter is added and an open "and " is left for a column.
            Assert.Equal(IndividualFrom + "\nwhere\n\tind_delete_flag = 0\n\tand ", _host.Text);
            // The Tab after "and " fills in the first matching column, as column expansion does.
            _host.Type("\t");
            Assert.Equal(IndividualFrom + "\nwhere\n\tind_delete_flag = 0\n\tand ind_add_date", _host.Text);
        }

        [Fact]
        public void SelectByNamePlacesTheCursorInTheLikeAndStillCycles()
        {
            _host.Reset("nind");
            _host.Type("\t");
            var first = _host.Text;
            Assert.StartsWith(IndividualFrom + "\nwhere\n\tind_", first);
            Assert.EndsWith(" like '%%'", first);
            // With 1-based offsets, Length - 1 puts the cursor between the two percent signs.
            Assert.Equal(first.Length - 1, _host.Cursor);
            // A further Tab swaps in another name column and still leaves the cursor inside the
            // like.
            _host.Type("\t");
            Assert.NotEqual(first, _host.Text);
            Assert.EndsWith(" like '%%'", _host.Text);
            Assert.Equal(_host.Text.Length - 1, _host.Cursor);
        }

        [Fact]
        public void SelectByKeyAndSelectInRunWithTheClipboardKeys()
        {
            var key = FirstKey("co_individual", "ind_cst_key");
            _host.SetClipboard(key);
            _host.Reset("kind");
            _host.Type("\t");
            Assert.Equal(IndividualFrom + "\nwhere\n\tind_cst_key = '" + key + "'\n", _host.Text);
            // The query runs at once, and the clipboard key matches one row.
            Assert.Equal(1, _host.Ui(() => _host.Host.Results.Rows.Count));

            // Take(2) needs at least two addresses; the keys go on separate clipboard lines, which
            // the command turns into an in list.
            var keys = SqlHelper.Query<StringDto>("select Value = adr_key from co_address", HostFixture.Connection("netforum").ConnectionString).Select(x => x.Value).Take(2).ToList();
            _host.SetClipboard(string.Join(Environment.NewLine, keys));
            _host.Reset("siadr");
            _host.Type("\t");
            Assert.EndsWith("where\n\tadr_key in ('" + string.Join("','", keys) + "')\n", _host.Text);
            Assert.Equal(2, _host.Ui(() => _host.Host.Results.Rows.Count));
        }

        [Fact]
        public void SelectByAnonymousKeyFindsTheTableThatHoldsTheKey()
        {
            // "k?" carries no prefix; the command finds the table by looking for the clipboard
            // key, here an organization key.
            var key = FirstKey("co_organization", "org_cst_key");
            _host.SetClipboard(key);
            _host.Reset("k?");
            _host.Type("\t");
            Assert.StartsWith("select\n\t*\nfrom\n\tco_organization (nolock)", _host.Text);
            Assert.EndsWith("where\n\torg_cst_key = '" + key + "'\n", _host.Text);
            Assert.Equal(1, _host.Ui(() => _host.Host.Results.Rows.Count));

            // A fresh Guid is in no table, so the text stays and the status reports the missing
            // record.
            var unknown = Guid.NewGuid().ToString();
            _host.SetClipboard(unknown);
            _host.Reset("k?");
            _host.Type("\t");
            Assert.Equal("k?", _host.Text);
            Assert.Equal("Select By Anonymous Key command did not execute: No record found with key '" + unknown + "'", _host.Status);
        }

        [Fact]
        public void CustomCommandTriggerComesBeforeTablePrefixesAndPlacesTheCursor()
        {
            // LoadDialogText was captured while the fixture built the package; the commands.json
            // entry without a trigger is reported with an empty name.
            Assert.Contains("'bad-one' is an invalid trigger", _host.LoadDialogText);
            Assert.Contains("'' is an invalid trigger", _host.LoadDialogText);
            // "cnt" is defined twice in commands.json and the second definition is applied; the
            // <Cursor> marker is removed, which leaves two spaces after "where".
            _host.Reset("cnt");
            _host.Type("\t");
            Assert.Equal("select count(*) from co_individual (nolock) where  and ind_delete_flag = 0", _host.Text);
            // The 1-based offset lands just after "where ", where the marker stood.
            Assert.Equal("select count(*) from co_individual (nolock) where ".Length + 1, _host.Cursor);
            // A repeat Tab runs the command again; its empty output leaves the text as it is.
            _host.Ui(() => _host.Host.Editor.KeyPress('\t'));
            Assert.Equal("select count(*) from co_individual (nolock) where  and ind_delete_flag = 0", _host.Text);
        }

        [Fact]
        public void CommandErrorsAreShownOnTheStatusBar()
        {
            _host.Reset("szzz");
            _host.Type("\t");
            Assert.Equal("szzz", _host.Text);
            // On a failed command the typed text is kept and the status names the command and its
            // error.
            Assert.Equal("Select command did not execute: \"zzz\" is an unknown NetForum table prefix", _host.Status);

            // With the clipboard cleared, Select By Key has no GUID to read.
            _host.SetClipboard(null);
            _host.Reset("kind");
            _host.Type("\t");
            Assert.Equal("Select By Key command did not execute: No GUID copied to clipboard", _host.Status);
        }

        [Fact]
        public void OnANonNetForumDatabaseTabStaysATab()
        {
            // The fixture is shared, so the netforum connection is saved here and restored in
            // finally.
            var netforum = _host.Ui(() => ServiceCache.ScriptFactory.CurrentlyActiveWndConnectionInfo);
            var master = new UIConnectionInfo { ServerName = HostFixture.Server, UserName = "sa", Password = "stand-in" };
            // The database is chosen through the DATABASE advanced option.
            master.AdvancedOptions["DATABASE"] = "master";
            try
            {
                _host.Ui(() => ServiceCache.ScriptFactory.CurrentlyActiveWndConnectionInfo = new CurrentlyActiveWndConnectionInfo(master));
                _host.Reset("sind");
                _host.Type("\t");
                // Off netforum the package leaves the Tab alone and the key inserts a literal tab.
                Assert.Equal("sind\t", _host.Text);

                _host.Menu("Reload Configuration");
                Assert.Contains("You are not connected to a netFORUM environment", _host.CloseDialog());
            }
            finally
            {
                _host.Ui(() => ServiceCache.ScriptFactory.CurrentlyActiveWndConnectionInfo = netforum);
            }
        }

        [Fact]
        public void ReloadConfigurationRecapturesTheCachedFile()
        {
            // Expanding a prefix loads the configuration for this connection before its cache
            // file's time is read.
            _host.Reset("ind");
            _host.Type("\t");
            // The cache file is named after the server-and-database string, in the app-data
            // folder.
            var cacheFile = Path.Combine(_host.AppDataFolder, HostFixture.Connection("netforum").GetServerAndDatabaseString() + ".json");
            var capturedAt = File.GetLastWriteTimeUtc(cacheFile);
            _host.Menu("Reload Configuration");
            // Reload writes the file again, which shows as a later write time.
            _host.WaitFor(() => File.GetLastWriteTimeUtc(cacheFile) > capturedAt);

            // Work that ends before the dialog is shown still closes it and completes.
            var completed = new System.Threading.ManualResetEventSlim();
            // A progress dialog left from the reload disables the window; starting another before
            // it closes would overlap with it.
            _host.WaitFor(() => _host.Host.Enabled);
            // The work does nothing and so ends before the dialog shows; completed.Set is the
            // completion callback, started on the UI thread.
            _host.Host.BeginInvoke((Action)(() => new ProgressDialog("Loading", "", () => { }, completed.Set).Start()));
            Assert.True(completed.Wait(TimeSpan.FromSeconds(10)), "the progress dialog did not complete");
            // Waiting for the window to be enabled again keeps the next test's Menu call from
            // being blocked by this dialog.
            _host.WaitFor(() => _host.Host.Enabled);
        }

        [Fact]
        public void AboutShowsTheVersion()
        {
            _host.Menu("About");
            Assert.Contains("Version 1.0.0.0", _host.CloseDialog());
        }

        [Fact]
        public void HotKeysListsEveryCommand()
        {
            _host.Menu("Hot Keys");
            var text = _host.CloseDialog();
            // CloseDialog joins each list row's cells with " ; ", so a row reads as name, trigger,
            // kind and description.
            Assert.Contains("Select Top ; t{prefix} ; FullStatement ; Selects the 40 most recently edited records", text);
            Assert.All(Command.HotKeyCommand.HotKeyAttributes, x => Assert.Contains(x.Name + " ; " + x.TriggerDisplay, text));
        }

        [Fact]
        public void SettingsAreSavedAndUsedByTheNextCommand()
        {
            // Finds the Settings controls by their text, sets the box and clicks Save; CloseDialog
            // then closes the dialog only if Save left it open.
            void SetUppercase(bool value) => _host.CloseDialog(dialog =>
            {
                ((CheckBox)HostFixture.Controls(dialog).Single(x => x.Text == "Uppercase Keywords")).Checked = value;
                ((Button)HostFixture.Controls(dialog).Single(x => x.Text == "Save")).PerformClick();
            });

            _host.Menu("Settings");
            SetUppercase(true);
            try
            {
                // Saving writes settings.json at once, in compact JSON.
                Assert.Contains("\"UppercaseKeywords\":true", File.ReadAllText(Path.Combine(_host.AppDataFolder, "settings.json")));
                _host.Reset("nind");
                _host.Type("\t");
                // Keywords and NOLOCK turn uppercase, while table names keep their case.
                Assert.StartsWith("SELECT\n\t*\nFROM\n\tco_individual (NOLOCK)\n\tLEFT JOIN co_individual_ext (NOLOCK)", _host.Text);
                Assert.Contains(" LIKE '%%'", _host.Text);
            }
            finally
            {
                // Unchecking again in finally keeps later tests on lowercase output.
                _host.Menu("Settings");
                SetUppercase(false);
            }
        }
    }
}

// Part of the SSMS stand-in: the main window. A query editor connected to a server and database
// (through ServiceCache.ScriptFactory, as SSMS tells the package), the package's menu read from its
// command table resource, a status bar and a results pane. It loads the package as SSMS does and
// writes the editor text, cursor and status to standard output after every change.
using System;
using System.ComponentModel.Design;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;
using AutoHotKey;
using EnvDTE;
using Microsoft.SqlServer.Management.Smo.RegSvrEnum;
using Microsoft.SqlServer.Management.UI.VSIntegration;
using Microsoft.SqlServer.Management.UI.VSIntegration.Editors;
using Microsoft.VisualStudio.Shell;

namespace SsmsHost
{
    public class HostForm : Form
    {
        private readonly string _connectionString;
        private readonly TextBox _editorBox = new TextBox { Multiline = true, AcceptsTab = true, AcceptsReturn = true, Dock = DockStyle.Fill, ScrollBars = ScrollBars.Both, WordWrap = false, Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 10) };
        private readonly DataGridView _resultsGrid = new DataGridView { Dock = DockStyle.Bottom, Height = 180, ReadOnly = true, AllowUserToAddRows = false };
        private readonly ToolStripStatusLabel _statusLabel = new ToolStripStatusLabel("Ready");
        private readonly MenuStrip _menu = new MenuStrip();
        private readonly TaskCompletionSource<bool> _loaded = new TaskCompletionSource<bool>();
        private bool _changed;
        private bool _changeWritePosted;
        private (int, int) _shownSelection;

        public HostForm(string server, string database, string user, string password)
        {
            Text = "SSMS stand-in - " + server + "." + database;
            Width = 1000;
            Height = 700;
            Controls.Add(_editorBox);
            Controls.Add(_resultsGrid);
            Controls.Add(new StatusStrip { Items = { _statusLabel } });
            Controls.Add(_menu);
            MainMenuStrip = _menu;

            var uiConnectionInfo = new UIConnectionInfo { ServerName = server, UserName = user, Password = password };
            uiConnectionInfo.AdvancedOptions["DATABASE"] = database;
            ServiceCache.ScriptFactory.CurrentlyActiveWndConnectionInfo = new CurrentlyActiveWndConnectionInfo(uiConnectionInfo);
            _connectionString = new SqlConnectionStringBuilder { DataSource = server, InitialCatalog = database, UserID = user, Password = password, ConnectTimeout = 5 }.ConnectionString;

            // As the shell does, an exception from a command or the package's UI is reported instead of
            // ending the host.
            Application.ThreadException += (sender, e) => StatusText = "Command failed: " + e.Exception.Message;

            Editor = new TextEditor();
            // A change outside a key, such as a command finishing after the configuration capture.
            Editor.Changed += () =>
            {
                _changed = true;
                if (_changeWritePosted || !IsHandleCreated)
                    return;
                _changeWritePosted = true;
                BeginInvoke((Action)(() =>
                {
                    _changeWritePosted = false;
                    if (_changed)
                        WriteState("change");
                }));
            };
            _editorBox.KeyPress += (sender, e) =>
            {
                e.Handled = true;
                if (!char.IsControl(e.KeyChar) || "\r\b".IndexOf(e.KeyChar) >= 0)
                    TypeKey(e.KeyChar);
            };
            // Tab is taken on key down: Mono's box moves its caret for it before KeyPress, and gives
            // Shift+Tab no KeyPress at all (SSMS hands that to the package as a Tab with Shift down).
            _editorBox.KeyDown += (sender, e) =>
            {
                if (e.KeyCode == Keys.Tab)
                {
                    e.Handled = e.SuppressKeyPress = true;
                    TypeKey('\t');
                }
            };
        }

        private void TypeKey(char key)
        {
            // The editor's caret stays as the package left it unless the user moved the box's caret.
            if ((_editorBox.SelectionStart, _editorBox.SelectionLength) != _shownSelection)
                Editor.MoveCaret(_editorBox.SelectionStart, _editorBox.SelectionStart + _editorBox.SelectionLength);
            Editor.KeyPress(key);
            WriteState("key " + (key == '\t' ? (ModifierKeys == Keys.Shift ? "Shift+Tab" : "Tab") : ((int)key).ToString("x2")));
        }

        public TextEditor Editor { get; }

        /// <summary>
        /// Completes when the package has run InitializeAsync.
        /// </summary>
        public Task Loaded => _loaded.Task;

        public DataTable Results { get; private set; }

        public string StatusText
        {
            get => _statusLabel.Text;
            set
            {
                _statusLabel.Text = value;
                WriteState("status");
            }
        }

        protected override async void OnShown(EventArgs e)
        {
            base.OnShown(e);
            try
            {
                var services = new ServiceContainer();
                var menuCommandService = new OleMenuCommandService(services);
                services.AddService(typeof(IMenuCommandService), menuCommandService);
                services.AddService(typeof(DTE), ComObject.Wrap<EnvDTE80.DTE2>(new Dte(this, Editor)));

                var package = new AutoHotKeyPackage();
                await package.LoadAsync(services);
                AddPackageMenu(package.GetType(), menuCommandService);
                Console.WriteLine("package loaded");
                _loaded.SetResult(true);
            }
            catch (Exception ex)
            {
                Console.WriteLine("package failed to load: " + ex);
                _loaded.SetException(ex);
            }
        }

        /// <summary>
        /// Query.Execute: runs the selected text, or all of it when nothing is selected.
        /// </summary>
        public void ExecuteQuery()
        {
            var sql = Editor.SelectedText.Length > 0 ? Editor.SelectedText : Editor.Text;
            try
            {
                var table = new DataTable();
                using (var adapter = new SqlDataAdapter(sql, _connectionString))
                    adapter.Fill(table);
                Results = table;
                _resultsGrid.DataSource = table;
                Console.WriteLine("results: " + string.Join(" | ", table.Columns.Cast<DataColumn>().Select(x => x.ColumnName)));
                foreach (DataRow row in table.Rows)
                    Console.WriteLine("  " + string.Join(" | ", row.ItemArray));
                Console.WriteLine("(" + table.Rows.Count + " rows)");
            }
            catch (SqlException ex)
            {
                Results = null;
                Console.WriteLine("results: error: " + ex.Message);
                StatusText = "Query failed: " + ex.Message;
            }
        }

        /// <summary>
        /// Builds the menu from the command table the package names in ProvideMenuResource, as the
        /// shell merges it; this stand-in reads the .vsct source that the resource holds. A click
        /// invokes the command through the command service by its set and id.
        /// </summary>
        private void AddPackageMenu(Type packageType, OleMenuCommandService menuCommandService)
        {
            var resourceName = packageType.GetCustomAttribute<ProvideMenuResourceAttribute>().ResourceID;
            XNamespace ns = "http://schemas.microsoft.com/VisualStudio/2005-10-18/CommandTable";
            XDocument commandTable;
            using (var stream = packageType.Assembly.GetManifestResourceStream(resourceName))
                commandTable = XDocument.Load(stream);

            var symbols = commandTable.Descendants(ns + "GuidSymbol").ToDictionary(x => (string)x.Attribute("name"));
            var menu = new ToolStripMenuItem(commandTable.Descendants(ns + "Menu").Select(x => (string)x.Descendants(ns + "ButtonText").First()).First());
            foreach (var button in commandTable.Descendants(ns + "Button").OrderBy(x => Convert.ToInt32((string)x.Attribute("priority"), 16)))
            {
                var guidSymbol = symbols[(string)button.Attribute("guid")];
                var idSymbol = guidSymbol.Elements(ns + "IDSymbol").First(x => (string)x.Attribute("name") == (string)button.Attribute("id"));
                var commandId = new CommandID(new Guid((string)guidSymbol.Attribute("value")), Convert.ToInt32((string)idSymbol.Attribute("value"), 16));
                menu.DropDownItems.Add((string)button.Descendants(ns + "ButtonText").First(), null, (sender, e) =>
                {
                    if (!menuCommandService.GlobalInvoke(commandId))
                        StatusText = "No command " + commandId;
                });
            }
            _menu.Items.Add(menu);
        }

        /// <summary>
        /// Shows the editor's text and caret, and writes them with the status text to standard
        /// output.
        /// </summary>
        private void WriteState(string reason)
        {
            if (!IsHandleCreated)
                return;
            _changed = false;
            _editorBox.Text = Editor.Text;
            _editorBox.Select(Math.Min(Editor.Anchor.Offset, Editor.Active.Offset), Math.Abs(Editor.Anchor.Offset - Editor.Active.Offset));
            _shownSelection = (_editorBox.SelectionStart, _editorBox.SelectionLength);
            Console.WriteLine("[" + reason + "] cursor=" + Editor.Active.AbsoluteCharOffset + " status=" + StatusText);
            Console.WriteLine(Editor.Text.Insert(Editor.Active.Offset, "<|>"));
            Console.WriteLine("----");
        }
    }
}

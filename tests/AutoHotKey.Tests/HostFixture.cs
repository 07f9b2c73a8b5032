using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.SqlServer.Management.Common;
using SsmsHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AutoHotKey.Tests
{
    /// <summary>
    /// One SSMS stand-in window with the package loaded, on its own UI thread, connected to the
    /// SQL Server stand-in's netforum database; its app-data folder is a fresh temporary one with a
    /// commands.json (a definition without a trigger, a trigger given twice, an invalid trigger).
    /// Shared by every test, since the package's managers are static.
    /// </summary>
    public class HostFixture : IDisposable
    {
        public static readonly string Server = Environment.GetEnvironmentVariable("NETFORUM_BUDDY_SERVER") ?? "127.0.0.1,14330";

        public HostFixture()
        {
            var configHome = Path.Combine(Path.GetTempPath(), "netforum-buddy-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", configHome);
            AppDataFolder = Path.Combine(configHome, "TelviLor.SSMS.Extensions", "AutoHotKey");
            Directory.CreateDirectory(AppDataFolder);
            File.WriteAllText(Path.Combine(AppDataFolder, "commands.json"), "{ \"Commands\": [ { \"Sql\": \"select 0\" }, { \"Trigger\": \"cnt\", \"Sql\": \"select 1\" }, { \"Trigger\": \"cnt\", \"Sql\": \"select count(*) from co_individual (nolock) where <Cursor> and ind_delete_flag = 0\" }, { \"Trigger\": \"bad-one\", \"Sql\": \"select 1\" } ] }");

            var created = new TaskCompletionSource<HostForm>();
            var uiThread = new Thread(() =>
            {
                HostForm host;
                try { host = new HostForm(Server, "netforum", "sa", "stand-in"); }
                catch (Exception exception) { created.SetException(exception); return; }
                created.SetResult(host);
                Application.Run(host);
            });
            uiThread.SetApartmentState(ApartmentState.STA);
            uiThread.IsBackground = true;
            uiThread.Start();
            Host = created.Task.Result;

            // The package reports the invalid commands.json entry while it is constructed.
            LoadDialogText = CloseDialog();
            Assert.True(Host.Loaded.Wait(TimeSpan.FromSeconds(60)), "package did not load");
        }

        public HostForm Host { get; }

        public string AppDataFolder { get; }

        public string LoadDialogText { get; }

        public static SqlConnectionInfo Connection(string database) => new SqlConnectionInfo { ServerName = Server, DatabaseName = database, UserName = "sa", Password = "stand-in", ConnectionTimeout = 3, QueryTimeout = 5 };

        public T Ui<T>(Func<T> function)
        {
            WaitFor(() => Host.IsHandleCreated, direct: true);
            return (T)Host.Invoke(function);
        }

        public void Ui(Action action) => Ui(() => { action(); return true; });

        /// <summary>
        /// Starts with an empty editor holding the given text and the cursor at its end.
        /// </summary>
        public void Reset(string text = "")
        {
            Ui(() =>
            {
                Host.Editor.KeyPress('\u001b');
                Host.Editor.Clear();
                foreach (var key in text)
                    Host.Editor.KeyPress(key);
                Host.StatusText = "";
            });
        }

        /// <summary>
        /// Types the keys one by one and waits until the last one changed the text or the status.
        /// </summary>
        public void Type(string keys)
        {
            foreach (var key in keys)
            {
                var before = Ui(() => { Host.StatusText = ""; return Host.Editor.Text; });
                Ui(() => Host.Editor.KeyPress(key));
                WaitFor(() => Host.Editor.Text != before || Host.StatusText != "");
            }
        }

        public string Text => Ui(() => Host.Editor.Text);

        public int Cursor => Ui(() => Host.Editor.Active.AbsoluteCharOffset);

        public string Status => Ui(() => Host.StatusText);

        public void SetClipboard(string text) => Ui(() => { if (text == null) Clipboard.Clear(); else Clipboard.SetText(text); });

        /// <summary>
        /// Clicks the item of the package's menu once no modal dialog (such as the progress dialog,
        /// which closes up to a second after its work) disables the window; a dialog it opens is
        /// left for CloseDialog.
        /// </summary>
        public void Menu(string text)
        {
            WaitFor(() => Host.IsHandleCreated, direct: true);
            WaitFor(() => Host.Enabled);
            Host.BeginInvoke((Action)(() => Host.MainMenuStrip.Items.Cast<ToolStripMenuItem>().SelectMany(x => x.DropDownItems.Cast<ToolStripItem>()).Single(x => x.Text == text).PerformClick()));
        }

        /// <summary>
        /// Waits for a dialog, returns its title and texts, then closes it. An optional action runs
        /// on the dialog first. Returns once its modal loop has ended: Mono's loop looks for the
        /// close only after a window message, which a repaint of the host supplies.
        /// </summary>
        public string CloseDialog(Action<Form> act = null)
        {
            Form dialog = null;
            WaitFor(() => (dialog = Application.OpenForms.Cast<Form>().ToList().FirstOrDefault(x => x != Host && x.Visible && x.Name != "ProgressDialog")) != null, direct: !Host.IsHandleCreated);
            var text = Ui(() =>
            {
                var message = dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(dialog);
                var texts = string.Join(" | ", new[] { dialog.Text, message }.Concat(Controls(dialog).SelectMany(Texts)).Where(x => x != null && x.ToString().Length > 0));
                act?.Invoke(dialog);
                if (dialog.Visible)
                    dialog.Close();
                return texts;
            });
            WaitFor(() => { Host.Invalidate(); return !dialog.Modal; });
            return text;
        }

        public static IEnumerable<Control> Controls(Control parent) => parent.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(Controls(x)));

        private static IEnumerable<object> Texts(Control control) => control is ListView listView
            ? listView.Items.Cast<ListViewItem>().Select(x => string.Join(" ; ", x.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(y => y.Text)))
            : new object[] { control.Text };

        public void WaitFor(Func<bool> condition, bool direct = false)
        {
            var deadline = DateTime.Now.AddSeconds(60);
            while (!(direct ? condition() : Ui(condition)))
            {
                Assert.True(DateTime.Now < deadline, "timed out waiting");
                Thread.Sleep(50);
            }
        }

        public void Dispose()
        {
            if (Host.IsHandleCreated)
                Host.Invoke((Action)Host.Close);
        }
    }

    [CollectionDefinition("Host")]
    public class HostCollection : ICollectionFixture<HostFixture>
    {
    }
}

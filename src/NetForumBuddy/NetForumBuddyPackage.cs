/*
 * Loads in the background as a package. The constructor reads settings and custom commands and
 * starts loading saved NetForum configurations on a worker task. InitializeAsync registers two
 * menu commands, hooks the before-key-press event and deletes cached configurations below the
 * minimum build. A Tab press looks up a hot key command by the word before the cursor. It skips
 * databases without md_table, caches a missing or outdated configuration, then replaces the word
 * with the command's output. Another Tab where the last run left the cursor repeats the command
 * with the next iteration, or with the previous one when Shift is held.
 */
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using NetForumBuddy.Command;
using NetForumBuddy.Custom;
using NetForumBuddy.NetForum;
using NetForumBuddy.Updater;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace NetForumBuddy
{
    [PackageRegistration(UseManagedResourcesOnly = true, AllowsBackgroundLoading = true)]
    [InstalledProductRegistration("#110", "#112", "1.0", IconResourceID = 400)]
    [Guid(PackageGuidString)]
    [ProvideAutoLoad("{ADFC4E64-0397-11D1-9F4E-00A0C911004F}", PackageAutoLoadFlags.BackgroundLoad)]
    [ProvideMenuResource("Menus.ctmenu", 1)]
    public sealed class NetForumBuddyPackage : AsyncPackage
    {
        public const string PackageGuidString = "7626ee5f-eaad-42f2-9fa7-82be4047a23e";
        public static readonly Guid CommandSet = new Guid("13a05498-5a70-4515-9101-b849af016c33");

        /// <summary>
        /// Folder under the roaming application data folder, shared by the configuration manager,
        /// the settings and the custom commands.
        /// </summary>
        public string ApplicationDataFolderPath { get; }

        private readonly Task _loadNetForumConfigurationsTask;
        private readonly NetForumConfigurationManager _netForumConfigurationManager;

        private void ShowErrorMessageBox(string caption, string text) => System.Windows.Forms.MessageBox.Show(text, "NetFORUM Buddy Error - " + caption, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);

        public NetForumBuddyPackage()
        {
            ApplicationDataFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TelviLor.SSMS.Extensions", "AutoHotKey");
            _netForumConfigurationManager = new NetForumConfigurationManager(ApplicationDataFolderPath);
            // Loading runs off the calling thread, and InitializeAsync awaits this task before it
            // reads NetForumConfigurations.
            _loadNetForumConfigurationsTask = Task.Run(() =>
            {
                _loadNetForumConfigurationsStopwatch.Start();
                _netForumConfigurationManager.LoadSavedConfigurations();
                _loadNetForumConfigurationsStopwatch.Stop();
            });
            NetForumBuddySettingsManager.Initialize(ApplicationDataFolderPath);
            try
            {
                CustomCommandManager.Initialize(ApplicationDataFolderPath);
            }
            catch (Exception ex)
            {
                // A parse failure is shown, but the package still loads and the validation check
                // below still runs.
                ShowErrorMessageBox("Malformed commands.json File", ex.Message);
            }
            var invalidCustomCommands = CustomCommandManager.Validations.Where(x => !x.Valid);
            if (invalidCustomCommands.Any()) ShowErrorMessageBox("Invalid Custom Commands", string.Join(Environment.NewLine + Environment.NewLine, invalidCustomCommands.Select(y => y.InvalidMessage)));
        }

        protected override async Task InitializeAsync(CancellationToken cancellationToken, IProgress<ServiceProgressData> progress)
        {
            await base.InitializeAsync(cancellationToken, progress);
            await JoinableTaskFactory.SwitchToMainThreadAsync(DisposalToken);

            _dte = await GetServiceAsync(typeof(DTE)) as DTE2;
            _events = _dte.Events as Events2;
            // The event object is kept in a field so it stays referenced for as long as the
            // handler is attached.
            _textDocumentKeyPressEvents = _events.get_TextDocumentKeyPressEvents();
            _textDocumentKeyPressEvents.BeforeKeyPress += OnBeforeKeyPress;

            await AboutCommand.InitializeAsync(this);
            await HotKeyDocumentationCommand.InitializeAsync(this);

            await _loadNetForumConfigurationsTask;

            foreach (var netForumConfiguration in _netForumConfigurationManager.NetForumConfigurations)
            {
                netForumConfiguration.RequiresUpdate = !netForumConfiguration.IsCurrentVersion;
            }

            var oldBuildsRemoved = false;

            // Each pass deletes only the first outdated configuration and then queries again. The
            // loop ends when none are left, or when the dialog reports that a deletion failed.
            while (!oldBuildsRemoved)
            {
                // Build is compared with CustomQueryManager.MinimumRequiredBuildVersion. The array
                // is queried again on each pass, so a deleted configuration drops out of it.
                var oldBuilds = _netForumConfigurationManager.NetForumConfigurations.Where(x => x.Version.Build < CustomQueryManager.MinimumRequiredBuildVersion).ToArray();
                oldBuildsRemoved = oldBuilds.Length == 0 || !ProgressDialog.RunTask("Rebuilding Cached NetFORUM Definitions", "The cached NetFORUM is for a version of NetFORUM that is out of date and is no longer supported.  These caches are being rebuild now, this may take up to 30 seconds depending on the age of the cached data.", () => _netForumConfigurationManager.DeleteConfiguration(oldBuilds.First().SqlConnectionInfo));
            }
        }

        private readonly Stopwatch _loadNetForumConfigurationsStopwatch = new Stopwatch();
        /// <summary>
        /// Server.database keys, from GetServerAndDatabaseString, that were found not to be
        /// NetForum databases; they are skipped without querying the server again.
        /// </summary>
        private readonly HashSet<string> _nonNetForumSqlConnections = new HashSet<string>();
        /// <summary>
        /// Handles each key press in a text document. Only Tab can run a command, and
        /// cancelKeyPress is set only after every bail-out check has passed; on every earlier
        /// return the key is typed normally.
        /// </summary>
        private void OnBeforeKeyPress(string key, TextSelection textSelection, bool inStatementCompletion, ref bool cancelKeyPress)
        {
            try
            {
                // Any other key ends a repeat chain by resetting the remembered span, the command,
                // the iteration, the cursor offset and the shared context.
                if (key != "\t")
                {
                    _editPointPair = null;
                    _absoluteCharOffset = -1;
                    _command = null;
                    _iteration = -1;
                    NetForumBuddyContext.Clear();
                    return;
                }

                EditPointPair editPointPair = null;
                string triggerText = null;
                Type hotKeyCommandType = null;
                string triggerSyntax = null;

                // True when the cursor is still where the previous run left it, which skips the
                // trigger word lookup.
                var shouldReExecuteCommand = ShouldReExecuteCommand(textSelection);
                if (!shouldReExecuteCommand)
                {
                    editPointPair = textSelection.CreateEditPointPairForWordBeforeCursor();
                    triggerText = editPointPair.GetText();

                    // On success this gives the command type to instantiate and the trigger syntax
                    // that is stored in the context.
                    var noCommand = !HotKeyCommand.TryGetByTriggerText(triggerText, out hotKeyCommandType, out triggerSyntax);

                    if (noCommand)
                    {
                        _editPointPair = null;
                        _command = null;
                        _iteration = -1;
                        NetForumBuddyContext.Clear();
                        return;
                    }
                }

                var connInfo = QueryWindowContext.GetActiveWindowConnectionInfo();
                // A database already known not to be NetForum leaves the Tab to the editor without
                // touching the server.
                if (_nonNetForumSqlConnections.Contains(connInfo.GetServerAndDatabaseString()))
                {
                    _editPointPair = null;
                    _command = null;
                    _iteration = -1;
                    NetForumBuddyContext.Clear();
                    return;
                }

                // With nothing cached, the md_table check decides between caching below and
                // marking the connection as non-NetForum.
                if (!_netForumConfigurationManager.TryGetConfiguration(connInfo, out var netForumConfiguration))
                {
                    if (!connInfo.IsNetForum())
                    {
                        _nonNetForumSqlConnections.Add(connInfo.GetServerAndDatabaseString());
                        _editPointPair = null;
                        _command = null;
                        _iteration = -1;
                        NetForumBuddyContext.Clear();
                        return;
                    }
                }

                // Caching is needed when nothing is cached for a connection that passed the
                // md_table check, or when the cached configuration is not current.
                var requiresCaching = netForumConfiguration == null || !netForumConfiguration.IsCurrentVersion;

                cancelKeyPress = true;

                if (shouldReExecuteCommand)
                {
                    // On a repeat the trigger text is read again from the remembered span, not
                    // from the word before the cursor.
                    NetForumBuddyContext.TriggerText = _editPointPair.GetText();

                    // Only Shift on its own steps back, never below 1: iteration 3 becomes 2, and
                    // 1 stays 1. Any other modifier state steps forward.
                    if (System.Windows.Forms.Control.ModifierKeys == System.Windows.Forms.Keys.Shift) _iteration = Math.Max(1, _iteration - 1);
                    else _iteration++;
                }
                else
                {
                    NetForumBuddyContext.TriggerText = triggerText;
                    _editPointPair = editPointPair;
                    _iteration = 1;
                }

                // A repeat keeps the trigger syntax of the run it repeats.
                if (!shouldReExecuteCommand) NetForumBuddyContext.TriggerSyntax = triggerSyntax;
                NetForumBuddyContext.SqlConnectionInfo = connInfo;

                // Document text up to the start of the trigger word, not including the word
                // itself.
                NetForumBuddyContext.TextBeforeTriggerText = _editPointPair.Start.GetTextFromStartOfDocument();

                if (requiresCaching)
                {
                    BeginCacheingNetForumConfiguration(onComplete: () =>
                    {
                        // Runs after the progress dialog finishes. If the configuration still
                        // cannot be found, for example because caching failed, no command runs.
                        if (_netForumConfigurationManager.TryGetConfiguration(NetForumBuddyContext.SqlConnectionInfo, out netForumConfiguration))
                        {
                            NetForumBuddyContext.NetForumConfiguration = netForumConfiguration;
                            _command = (HotKeyCommand)Activator.CreateInstance(hotKeyCommandType);
                            JoinableTaskFactory.RunAsync(() => ExecuteHotKeyCommand(textSelection));
                        }
                    });
                }
                else
                {
                    // A repeat keeps the existing command instance and the configuration already
                    // in the context.
                    if (!shouldReExecuteCommand)
                    {
                        NetForumBuddyContext.NetForumConfiguration = netForumConfiguration;
                        _command = (HotKeyCommand)Activator.CreateInstance(hotKeyCommandType);
                    }

                    // The command runs later through the joinable task factory; this handler
                    // returns without waiting for it.
                    JoinableTaskFactory.RunAsync(() => ExecuteHotKeyCommand(textSelection));
                }
            }
            catch (HotKeyCommandExecutionException hkcee)
            {
                JoinableTaskFactory.RunAsync(() => SetStatusBarText(hkcee));
            }
            catch (Exception ex)
            {
                JoinableTaskFactory.RunAsync(() => SetStatusBarText(ex));
            }
        }

        /// <summary>
        /// All three must hold: a remembered span, a command, and a cursor offset equal to the one
        /// recorded after the last run.
        /// </summary>
        private bool ShouldReExecuteCommand(TextSelection textSelection) => _editPointPair != null && _command != null && _absoluteCharOffset == textSelection.ActivePoint.AbsoluteCharOffset;

        /// <summary>
        /// Runs the current command at the current iteration, replaces the remembered span with the
        /// output, then applies the command's post-execution behavior. A failure goes to the status
        /// bar and leaves the text unchanged.
        /// </summary>
        private async Task ExecuteHotKeyCommand(TextSelection textSelection)
        {
            string commandOutput;
            

            await JoinableTaskFactory.SwitchToMainThreadAsync(DisposalToken);
            try
            {
                commandOutput = SqlFormatter.Clean(_command.Execute(_iteration));
            }
            catch (HotKeyCommandExecutionException hkcee)
            {
                await SetStatusBarText(hkcee);
                return;
            }
            catch (Exception ex)
            {
                await SetStatusBarText(ex);
                return;
            }

            // Null or empty output leaves the text alone and records no new cursor offset.
            if (string.IsNullOrEmpty(commandOutput)) return;

            _dte.StatusBar.Text = "Ready";

            _editPointPair.ReplaceText(commandOutput);

            // Only the first iteration runs as a query. The new text is selected from Start to
            // End, Query.Execute runs on that selection, and the cursor is then placed at End.
            if (_iteration == 1 && _command.PostExecutionBehavior == PostHotKeyCommandExecutionBehavior.ExecuteAsQuery)
            {
                textSelection.MoveToAbsoluteOffset(_editPointPair.Start.AbsoluteCharOffset);
                textSelection.MoveToAbsoluteOffset(_editPointPair.End.AbsoluteCharOffset, true);
                _dte.ExecuteCommand("Query.Execute");
                textSelection.MoveToAbsoluteOffset(_editPointPair.End.AbsoluteCharOffset);
            }
            else if (_command.PostExecutionBehavior == PostHotKeyCommandExecutionBehavior.PositionCursor)
            {
                // A non-negative position counts from Start and a negative one counts back from
                // End. With Start 100 and End 130, position 5 gives 105 and -3 gives 127.
                var textSelectionOffset = _command.PostExecutionCursorPosition >= 0 ? _editPointPair.Start.AbsoluteCharOffset + _command.PostExecutionCursorPosition : _editPointPair.End.AbsoluteCharOffset + _command.PostExecutionCursorPosition;
                textSelection.MoveToAbsoluteOffset(textSelectionOffset);
            }

            // ShouldReExecuteCommand compares against this offset on the next Tab.
            _absoluteCharOffset = textSelection.ActivePoint.AbsoluteCharOffset;
        }

        public void BeginCacheingNetForumConfiguration(Action onComplete = null)
        {
            var progress = new ProgressDialog("Loading netFORUM Configuration", "The netFORUM configuration is being loaded and cached for this server, this should only take a few seconds.", CacheActiveNetForumConfiguration, onComplete);
            progress.Start();
        }

        private void CacheActiveNetForumConfiguration()
        {
            try
            {
                // Fetches and saves the configuration for whichever connection is active when this
                // runs.
                _netForumConfigurationManager.RetrieveAndSaveConfiguration(QueryWindowContext.GetActiveWindowConnectionInfo());
            }
            catch (HotKeyCommandExecutionException hkcee)
            {
                JoinableTaskFactory.RunAsync(() => SetStatusBarText(hkcee));
            }
            catch (Exception ex)
            {
                JoinableTaskFactory.RunAsync(() => SetStatusBarText(ex));
            }
        }

        private async Task SetStatusBarText(Exception ex)
        {
            // Follows InnerException down the chain and shows only the innermost exception's
            // message.
            if (ex.InnerException != null) await SetStatusBarText(ex.InnerException);
            else await SetStatusBarText(ex.Message);
        }

        private async Task SetStatusBarText(string text)
        {
            await JoinableTaskFactory.SwitchToMainThreadAsync(DisposalToken);
            _dte.StatusBar.Text = text;
        }

        private DTE2 _dte;
        private Events2 _events;
        private TextDocumentKeyPressEvents _textDocumentKeyPressEvents;
        private OutputWindowPane _outputWindowPane;
        /// <summary>
        /// -1 means no cursor position is recorded, so no repeat can match it.
        /// </summary>
        private int _absoluteCharOffset = -1;
        /// <summary>
        /// Iteration number passed to the command's Execute; a new trigger starts it at 1.
        /// </summary>
        private int _iteration = 1;
        private EditPointPair _editPointPair;
        private HotKeyCommand _command;
    }
}

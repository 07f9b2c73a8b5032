using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using AutoHotKey.Command;
using NetForumBuddy.NetForum;
using NetForumBuddy;
using EnvDTE;
using EnvDTE80;
using Microsoft.SqlServer.Management.Common;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Threading;

namespace AutoHotKey
{
	/// <summary>
	/// This is the class that implements the package exposed by this assembly.
	///
	/// The minimum requirement for a class to be considered a valid package for Visual Studio
	/// is to implement the IVsPackage interface and register itself with the shell.
	/// This package uses the helper classes defined inside the Managed Package Framework (MPF)
	/// to do it: it derives from the Package class that provides the implementation of the
	/// IVsPackage interface and uses the registration attributes defined in the framework to
	/// register itself and its components with the shell. These attributes tell the pkgdef creation
	/// utility what data to put into .pkgdef file.
	///
	/// To get loaded into VS, the package must be referred by &lt;Asset Type="Microsoft.VisualStudio.VsPackage" ...&gt; in .vsixmanifest file.
	/// </summary>
	[PackageRegistration(UseManagedResourcesOnly = true, AllowsBackgroundLoading = true)]
	[Guid(AutoHotKeyPackage.PackageGuidString)]
	[InstalledProductRegistration("#110", "#112", "1.0", IconResourceID = 400)]
	[ProvideMenuResource("Menus.ctmenu", 1)]
	[ProvideAutoLoad(VSConstants.UICONTEXT.NoSolution_string, PackageAutoLoadFlags.BackgroundLoad)]
	public sealed class AutoHotKeyPackage : AsyncPackage
	{
		/// <summary>
		/// AutoHotKeyPackage GUID string.
		/// </summary>
		public const string PackageGuidString = "7626ee5f-eaad-42f2-9fa7-82be4047a23e";

		/// <summary>
		/// Command menu group (command set GUID).
		/// </summary>
		public static readonly Guid CommandSet = new Guid("13a05498-5a70-4515-9101-b849af016c33");

		/// <summary>
		/// Reads and writes the cached configuration under ApplicationDataFolderPath.
		/// </summary>
		private readonly NetForumConfigurationManager _netForumConfigurationManager;
		private DTE2 _dte;
		private Events2 _events;
		/// <summary>
		/// Held in a field so the COM event source stays alive; without it the BeforeKeyPress
		/// handler can stop firing.
		/// </summary>
		private TextDocumentKeyPressEvents _textDocumentKeyPressEvents;
		private OutputWindowPane _outputWindowPane;
		private EditPointPair _editPointPair;
		private HotKeyCommand _command;

		public string ApplicationDataFolderPath { get; }

		#region Package Members

		public AutoHotKeyPackage()
		{
			// Per-user roaming folder; the configuration cache is kept here.
			ApplicationDataFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TelviLor.SSMS.Extensions", "AutoHotKey");
			_netForumConfigurationManager = new NetForumConfigurationManager(ApplicationDataFolderPath);
			NetForumBuddySettingsManager.Initialize(ApplicationDataFolderPath);
			try
			{
				CustomCommandManager.Initialize(ApplicationDataFolderPath);
			}
			catch (Exception ex)
			{
				ShowErrorMessageBox("Malformed commands.json File", ex.Message);
			}
			var invalidCustomCommands = CustomCommandManager.Validations.Where(x => !x.Valid);
			if (invalidCustomCommands.Any()) ShowErrorMessageBox("Invalid Custom Commands", string.Join(Environment.NewLine + Environment.NewLine, invalidCustomCommands.Select(y => y.InvalidMessage)));
		}

		private void ShowErrorMessageBox(string caption, string text) => System.Windows.Forms.MessageBox.Show(text, "NetFORUM Buddy Error - " + caption, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);

		/// <summary>
		/// Initialization of the package; this method is called right after the package is sited, so this is the place
		/// where you can put all the initialization code that rely on services provided by VisualStudio.
		/// </summary>
		/// <param name="cancellationToken">A cancellation token to monitor for initialization cancellation, which can occur when VS is shutting down.</param>
		/// <param name="progress">A provider for progress updates.</param>
		/// <returns>A task representing the async work of package initialization, or an already completed task if there is none. Do not return null from this method.</returns>
		protected override async Task InitializeAsync(CancellationToken cancellationToken, IProgress<ServiceProgressData> progress)
		{
			// When initialized asynchronously, the current thread may be a background thread at this point.
			// Do any initialization that requires the UI thread after switching to the UI thread.
			await JoinableTaskFactory.SwitchToMainThreadAsync(DisposalToken);

			// The commands are registered before the key hook, so the menu works even when the DTE
			// events are unavailable and the method returns early.
			await HotKeyDocumentationCommand.InitializeAsync(this);
			await ReloadConfigurationCommand.InitializeAsync(this);
			await AboutCommand.InitializeAsync(this);
			await OpenSettingsFormCommand.InitializeAsync(this);
			await OpenApplicationDataFolderCommand.InitializeAsync(this, ApplicationDataFolderPath);
			await Updater.CheckForUpdateCommand.InitializeAsync(this);

			_dte = (DTE2)await GetServiceAsync(typeof(DTE));
			_events = _dte.Events as Events2;
			// Without Events2 no key hook is attached and Tab expansion stays off.
			if (_events == null) return;

			_textDocumentKeyPressEvents = _events.TextDocumentKeyPressEvents;
			_textDocumentKeyPressEvents.BeforeKeyPress += OnBeforeKeyPress;
		}

		/// <summary>
		/// Runs before each key reaches the editor. Only Tab is handled; setting cancelKeyPress
		/// keeps the tab character out of the text.
		/// </summary>
		private void OnBeforeKeyPress(string key, TextSelection textSelection, bool inStatementCompletion, ref bool cancelKeyPress)
		{
            
			try
			{
				// Any other key ends the current expansion, so the next Tab starts over from the
				// word before the cursor.
				if (key != "\t")
				{
					_editPointPair = null;
					_command = null;
					_iteration = -1;
					AutoHotKeyContext.Clear();
					return;
				}

				EditPointPair triggerTextEditPointPair = null;
				string triggerText = null;
				Type hotKeyCommandType = null;
				HotKeyCommandAttribute commandAttribute = null;

				// True when the cursor still sits where the last run left it (inside the text after a
				// <Cursor> marker), so Tab cycles to another result instead of reading a new trigger word.
				bool reExecuteCommand = ShouldReExecuteCommand(textSelection);
				if (!reExecuteCommand)
				{
					triggerTextEditPointPair = textSelection.CreateEditPointPairForWordBeforeCursor();
					triggerText = triggerTextEditPointPair.GetText();
					
					if (!HotKeyCommand.TryGetByTriggerText(triggerText, out hotKeyCommandType, out commandAttribute))
					{
						_editPointPair = null;
						_command = null;
						_iteration = -1;
						AutoHotKeyContext.Clear();
						return;
					}
				}

				SqlConnectionInfo sqlConnectionInfo = QueryWindowContext.GetActiveWindowConnectionInfo();
				// Connections known not to be netFORUM are skipped without a query; the set lasts
				// for the package's lifetime.
				if (_nonNetForumSqlConnections.Contains(sqlConnectionInfo.GetServerAndDatabaseString()))
				{
					_editPointPair = null;
					_command = null;
					_iteration = -1;
					AutoHotKeyContext.Clear();
					return;
				}

				// A cached configuration is enough. Only with no cache is the database checked,
				// and a negative answer is remembered in the set.
				if (!_netForumConfigurationManager.TryGetConfiguration(sqlConnectionInfo, out NetForumConfiguration netForumConfiguration) && !sqlConnectionInfo.IsNetForum())
				{
					_nonNetForumSqlConnections.Add(sqlConnectionInfo.GetServerAndDatabaseString());
					_editPointPair = null;
					_command = null;
					_iteration = -1;
					AutoHotKeyContext.Clear();
					return;
				}

				// Set only after all checks pass, so for ordinary text Tab still inserts a tab.
				cancelKeyPress = true;

				if (reExecuteCommand)
				{
					AutoHotKeyContext.TriggerText = _editPointPair.GetText();
					if (System.Windows.Forms.Control.ModifierKeys == System.Windows.Forms.Keys.Shift)
					{
						// Shift+Tab steps back but never below 1. Example: 3 goes to 2, and 1
						// stays at 1.
						_iteration = Math.Max(1, _iteration - 1);
					}
					else
					{
						_iteration++;
					}
				}
				else
				{
					AutoHotKeyContext.TriggerText = triggerText;
					_editPointPair = triggerTextEditPointPair;
					// A new expansion always starts at iteration 1; the auto-execute code in
					// ExecuteHotKeyCommand depends on this.
					_iteration = 1;
				}

				// A repeat keeps the attribute of the run it repeats.
				if (!reExecuteCommand) AutoHotKeyContext.CommandAttribute = commandAttribute;
				AutoHotKeyContext.SqlConnectionInfo = sqlConnectionInfo;
				// Taken from the start of the replaced range, so on a repeat it is the text before
				// the first inserted output.
				AutoHotKeyContext.TextBeforeTriggerText = _editPointPair.Start.GetTextFromStartOfDocument();

				if (netForumConfiguration != null)
				{
					// On a repeat the existing _command is reused so its state carries over
					// between iterations.
					if (!reExecuteCommand)
					{
						AutoHotKeyContext.NetForumConfiguration = netForumConfiguration;
						_command = (HotKeyCommand)Activator.CreateInstance(hotKeyCommandType);
					}
					_ = JoinableTaskFactory.RunAsync(async () => await ExecuteHotKeyCommand(textSelection));
				}
				else
				{
					// No cache yet: load it behind a progress dialog, then run the command in the
					// completion callback only if loading produced a configuration.
					BeginCacheingNetForumConfiguration(() =>
					{
						// This callback runs on the dialog's monitor thread, not the UI thread;
						// ExecuteHotKeyCommand switches back before touching the editor. An error here
						// would end the process, so it goes to the status bar instead.
						try
						{
							if (_netForumConfigurationManager.TryGetConfiguration(AutoHotKeyContext.SqlConnectionInfo, out netForumConfiguration))
							{
								AutoHotKeyContext.NetForumConfiguration = netForumConfiguration;
								_command = (HotKeyCommand)Activator.CreateInstance(hotKeyCommandType);
								_ = JoinableTaskFactory.RunAsync(async () => await ExecuteHotKeyCommand(textSelection));
							}
						}
						catch (Exception ex)
						{
							_ = JoinableTaskFactory.RunAsync(() => SetStatusBarText(ex));
						}
					});
				}
			}
			catch (HotKeyCommandExecutionException hkcee)
			{
				_ = JoinableTaskFactory.RunAsync(async () => await SetStatusBarText(hkcee));
			}
			catch (Exception ex)
			{
				_ = JoinableTaskFactory.RunAsync(async () => await SetStatusBarText(ex));
			}
		}

		private bool ShouldReExecuteCommand(TextSelection textSelection)
		{
			// Compares absolute character offsets; any cursor move after an expansion makes the
			// next Tab read a new trigger word.
			return _command != null && _editPointPair != null && _absoluteCharOffset == textSelection.ActivePoint.AbsoluteCharOffset;
		}

		private async Task ExecuteHotKeyCommand(TextSelection textSelection)
		{
			string commandOutput;
			// _command, _iteration and the editor objects are read only after the switch to the UI
			// thread.
			await JoinableTaskFactory.SwitchToMainThreadAsync(DisposalToken);
			try
			{
				commandOutput = _command.Execute(_iteration);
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

			// Empty output leaves the editor text untouched, as a custom command gives on a repeat.
			if (string.IsNullOrEmpty(commandOutput)) return;

			if (!string.IsNullOrEmpty(_command.PostExecutionText))
			{
				commandOutput += _command.PostExecutionText;
			}
			else if (_iteration == 1 && _command.AutoExecuteQuery)
			{
				commandOutput += Environment.NewLine;
			}

			_dte.StatusBar.Text = "Ready";
			_editPointPair.ReplaceText(commandOutput);

			if (_iteration == 1 && _command.AutoExecuteQuery)
			{
				// Selects exactly the inserted text so Query.Execute runs only it, then collapses
				// the selection to its end.
				textSelection.MoveToAbsoluteOffset(_editPointPair.Start.AbsoluteCharOffset);
				textSelection.MoveToAbsoluteOffset(_editPointPair.End.AbsoluteCharOffset, true);
				_dte.ExecuteCommand("Query.Execute", "");
				textSelection.MoveToAbsoluteOffset(_editPointPair.End.AbsoluteCharOffset);
			}
			else if (_command.PostExecutionBehavior == PostHotKeyCommandExecutionBehavior.PositionCursor)
			{
				textSelection.MoveToAbsoluteOffset(_command.PostExecutionCursorPosition >= 0 ? _editPointPair.Start.AbsoluteCharOffset + _command.PostExecutionCursorPosition : _editPointPair.End.AbsoluteCharOffset + _command.PostExecutionCursorPosition);
			}

			// Recorded after the cursor is placed, so the next Tab from here cycles this command.
			_absoluteCharOffset = textSelection.ActivePoint.AbsoluteCharOffset;
		}

		private readonly HashSet<string> _nonNetForumSqlConnections = new HashSet<string>();
		private int _iteration = 1;
		private int _absoluteCharOffset = -1;

		/// <summary>
		/// Blocks on a modal dialog until loading ends or is cancelled. onComplete runs only when
		/// the worker finishes without cancel.
		/// </summary>
		public void BeginCacheingNetForumConfiguration(Action onComplete = null)
		{
			var progressDialog = new ProgressDialog("Loading netFORUM Configuration", "The netFORUM configuration is being loaded and cached for this server, this should only take a few seconds.", CacheActiveNetForumConfiguration, onComplete);
			progressDialog.Start();
		}

		private void CacheActiveNetForumConfiguration()
		{
			try
			{
				// Errors are reported in the status bar, not thrown, so the dialog always reaches
				// its completion step.
				_netForumConfigurationManager.RetrieveAndSaveConfiguration(QueryWindowContext.GetActiveWindowConnectionInfo());
			}
			catch (HotKeyCommandExecutionException hkcee)
			{
				_ = JoinableTaskFactory.RunAsync(() => SetStatusBarText(hkcee));
			}
			catch (Exception ex)
			{
				_ = JoinableTaskFactory.RunAsync(() => SetStatusBarText(ex));
			}
		}

		/// <summary>
		/// Shows the innermost exception's message, following InnerException until it reaches one
		/// with none.
		/// </summary>
		private async Task SetStatusBarText(Exception ex)
		{
			if (ex.InnerException != null)
			{
				await SetStatusBarText(ex.InnerException);
			}
			else
			{
				await SetStatusBarText(ex.Message);
			}
		}

		private async Task SetStatusBarText(string text)
		{
			await JoinableTaskFactory.SwitchToMainThreadAsync(DisposalToken);
			_dte.StatusBar.Text = text;
		}

		#endregion
	}
}

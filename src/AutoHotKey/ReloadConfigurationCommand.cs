using System;
using System.ComponentModel.Design;
using System.Threading.Tasks;
using NetForumBuddy;
using Microsoft.SqlServer.Management.Common;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace AutoHotKey
{
    /// <summary>
    /// Command handler
    /// </summary>
    internal sealed class ReloadConfigurationCommand
    {
        /// <summary>
        /// Command ID.
        /// </summary>
        public const int CommandId = 0x0100;

        /// <summary>
        /// Command menu group (command set GUID).
        /// </summary>
        public static readonly Guid CommandSet = AutoHotKeyPackage.CommandSet;

        /// <summary>
        /// VS Package that provides this command, not null.
        /// </summary>
        private readonly AutoHotKeyPackage _package;

        /// <summary>
        /// Public so other code can reach the registered command, for example to change its Enabled
        /// or Visible state.
        /// </summary>
        public MenuCommand MenuCommand;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReloadConfigurationCommand"/> class.
        /// Adds our command handlers for menu (commands must exist in the command table file)
        /// </summary>
        /// <param name="package">Owner package, not null.</param>
        /// <param name="commandService">Command service to add command to, not null.</param>
        private ReloadConfigurationCommand(AutoHotKeyPackage package, OleMenuCommandService commandService)
        {
            // Typed as AutoHotKeyPackage rather than AsyncPackage because Execute calls
            // BeginCacheingNetForumConfiguration on it.
            _package = package ?? throw new ArgumentNullException(nameof(package));
            commandService = commandService ?? throw new ArgumentNullException(nameof(commandService));

            // Set and ID must match the command table entry for the click to reach Execute.
            var menuCommandId = new CommandID(CommandSet, CommandId);
            MenuCommand = new MenuCommand(Execute, menuCommandId);
            commandService.AddCommand(MenuCommand);
        }

        /// <summary>
        /// Gets the instance of the command.
        /// </summary>
        public static ReloadConfigurationCommand Instance
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the service provider from the owner package.
        /// </summary>
        private Microsoft.VisualStudio.Shell.IAsyncServiceProvider ServiceProvider
        {
            get
            {
                return _package;
            }
        }

        /// <summary>
        /// Initializes the singleton instance of the command.
        /// </summary>
        /// <param name="package">Owner package, not null.</param>
        public static async Task InitializeAsync(AutoHotKeyPackage package)
        {
            // Switch to the main thread - the call to AddCommand in ReloadConfigurationCommand's constructor requires
            // the UI thread.
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync(package.DisposalToken);

            // Null when the service is missing or of another type; the constructor then throws.
            OleMenuCommandService commandService = await package.GetServiceAsync(typeof(IMenuCommandService)) as OleMenuCommandService;
            Instance = new ReloadConfigurationCommand(package, commandService);
        }

        /// <summary>
        /// Reloads the cached configuration for the active query window's connection.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event args.</param>
        private void Execute(object sender, EventArgs e)
        {
            ThreadHelper.ThrowIfNotOnUIThread();

            // Null when no query window is active or it has no connection; the first test below
            // covers that case.
            SqlConnectionInfo sqlConnectionInfo = QueryWindowContext.GetActiveWindowConnectionInfo();
            // All three conditions are required: a connection, a named database, and a netFORUM
            // database. Short-circuiting keeps IsNetForum from running on a null connection.
            if (sqlConnectionInfo != null && !string.IsNullOrEmpty(sqlConnectionInfo.DatabaseName) && sqlConnectionInfo.IsNetForum())
            {
                // Shows a modal progress dialog until the configuration has been fetched and
                // saved; no completion action is passed.
                _package.BeginCacheingNetForumConfiguration();
                return;
            }

            // Reached for any failed condition, including no connection and an empty database
            // name.
            VsShellUtilities.ShowMessageBox(_package, "You are not connected to a netFORUM environment", "", OLEMSGICON.OLEMSGICON_INFO, OLEMSGBUTTON.OLEMSGBUTTON_OK, OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST);
        }
    }
}

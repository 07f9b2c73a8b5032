using System;
using System.ComponentModel.Design;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.SqlServer.Management.Common;
using Microsoft.VisualStudio.Shell;

namespace NetForumBuddy
{
    /// <summary>
    /// Command handler
    /// </summary>
    internal sealed class ReloadConfigurationCommand
    {
        /// <summary>
        /// Same command set as the other menu commands; ID 256 must match the command table.
        /// </summary>
        public static readonly Guid CommandSet = NetForumBuddyPackage.CommandSet;

        /// <summary>
        /// Command ID.
        /// </summary>
        public const int CommandId = 256;

        /// <summary>
        /// VS Package that provides this command, not null.
        /// </summary>
        private readonly NetForumBuddyPackage _package;

        /// <summary>
        /// Kept public so other code can reach the menu item after registration, for example to
        /// change its state.
        /// </summary>
        public MenuCommand MenuCommand;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReloadConfigurationCommand"/> class.
        /// Adds our command handlers for menu (commands must exist in the command table file)
        /// </summary>
        /// <param name="package">Owner package, not null.</param>
        /// <param name="commandService">Command service to add command to, not null.</param>
        private ReloadConfigurationCommand(NetForumBuddyPackage package, OleMenuCommandService commandService)
        {
            // This field is typed as the concrete package, not AsyncPackage, because Execute calls
            // its caching method.
            _package = package ?? throw new ArgumentNullException(nameof(package));
            commandService = commandService ?? throw new ArgumentNullException(nameof(commandService));

            var menuCommandID = new CommandID(CommandSet, CommandId);
            MenuCommand = new MenuCommand(Execute, menuCommandID);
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
        public static async Task InitializeAsync(NetForumBuddyPackage package)
        {
            // The switch to the main thread comes first, because the service lookup and command
            // registration expect the UI thread.
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync(package.DisposalToken);
            
            var commandService = await package.GetServiceAsync(typeof(IMenuCommandService)) as OleMenuCommandService;

            Instance = new ReloadConfigurationCommand(package, commandService);
        }

        /// <summary>
        /// This function is the callback used to execute the command when the menu item is clicked.
        /// See the constructor to see how the menu item is associated with this function using
        /// OleMenuCommandService service and MenuCommand class.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event args.</param>
        private void Execute(object sender, EventArgs e)
        {
            ThreadHelper.ThrowIfNotOnUIThread();

            var connectionInfo = QueryWindowContext.GetActiveWindowConnectionInfo();
            // Caching starts only when the active query window has a connection, a non-empty
            // database name, and that database passes IsNetForum; anything else shows the message
            // instead.
            if (connectionInfo != null && !string.IsNullOrEmpty(connectionInfo.DatabaseName) && connectionInfo.IsNetForum())
            {
                // The null argument is passed straight through to the package's caching method.
                _package.BeginCacheingNetForumConfiguration(null);
            }
            else
            {
                // Shown with the package as the service provider, so the message box is parented
                // to the shell.
                Microsoft.VisualStudio.Shell.VsShellUtilities.ShowMessageBox(
                    _package,
                    "You are not connected to a netFORUM environment",
                    "",
                    Microsoft.VisualStudio.Shell.Interop.OLEMSGICON.OLEMSGICON_INFO,
                    Microsoft.VisualStudio.Shell.Interop.OLEMSGBUTTON.OLEMSGBUTTON_OK,
                    Microsoft.VisualStudio.Shell.Interop.OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST);
            }
        }
    }
}

using System;
using System.Diagnostics;
using System.ComponentModel.Design;
using System.Threading.Tasks;
using Microsoft.VisualStudio.Shell;

namespace NetForumBuddy
{
    /// <summary>
    /// Command handler
    /// </summary>
    internal sealed class OpenApplicationDataFolderCommand
    {
        /// <summary>
        /// All three menu commands share the package's command set, so the CommandId alone must be
        /// unique among them and match the command table entry.
        /// </summary>
        public static readonly Guid CommandSet = NetForumBuddyPackage.CommandSet;

        /// <summary>
        /// Command ID.
        /// </summary>
        public const int CommandId = 4131;

        /// <summary>
        /// VS Package that provides this command, not null.
        /// </summary>
        private readonly AsyncPackage package;

        /// <summary>
        /// Set once in the constructor and never changed afterwards, so the folder opened is the
        /// one given when the package initialised.
        /// </summary>
        private string _applicationDataFolderPath;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpenApplicationDataFolderCommand"/> class.
        /// Adds our command handlers for menu (commands must exist in the command table file)
        /// </summary>
        /// <param name="package">Owner package, not null.</param>
        /// <param name="commandService">Command service to add command to, not null.</param>
        private OpenApplicationDataFolderCommand(AsyncPackage package, OleMenuCommandService commandService, string applicationDataFolderPath)
        {
            this.package = package ?? throw new ArgumentNullException(nameof(package));
            commandService = commandService ?? throw new ArgumentNullException(nameof(commandService));

            // The GUID and ID pair must match an entry in the command table, or the handler is
            // registered but never reached from the menu.
            CommandID menuCommandID = new CommandID(CommandSet, CommandId);
            MenuCommand menuItem = new MenuCommand(this.Execute, menuCommandID);
            commandService.AddCommand(menuItem);

            this._applicationDataFolderPath = applicationDataFolderPath;
        }

        /// <summary>
        /// Gets the instance of the command.
        /// </summary>
        public static OpenApplicationDataFolderCommand Instance { get; private set; }

        /// <summary>
        /// Gets the service provider from the owner package.
        /// </summary>
        private Microsoft.VisualStudio.Shell.IAsyncServiceProvider ServiceProvider
        {
            get
            {
                return this.package;
            }
        }

        /// <summary>
        /// Initializes the singleton instance of the command.
        /// </summary>
        /// <param name="package">Owner package, not null.</param>
        public static async Task InitializeAsync(AsyncPackage package, string applicationDataFolderPath)
        {
            // Command registration touches UI-bound services, so the switch to the main thread
            // must come before the service lookup; the disposal token cancels it if the package is
            // unloading.
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync(package.DisposalToken);

            // The as cast yields null if the service is missing or of another type, and the
            // constructor then throws ArgumentNullException.
            OleMenuCommandService commandService = await package.GetServiceAsync(typeof(IMenuCommandService)) as OleMenuCommandService;

            Instance = new OpenApplicationDataFolderCommand(package, commandService, applicationDataFolderPath);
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

            // Passing a folder path to Process.Start opens it with the shell's default handler,
            // normally a file explorer window.
            Process.Start(_applicationDataFolderPath);
        }
    }
}

using Microsoft.VisualStudio.Shell;
using System;
using System.Threading.Tasks;
using Process = System.Diagnostics.Process;

namespace AutoHotKey {
    /// <summary>
    /// Command handler
    /// </summary>
    internal sealed class OpenApplicationDataFolderCommand {
        /// <summary>
        /// Command ID.
        /// </summary>
        public const int CommandId = 4131;

        /// <summary>
        /// Command menu group (command set GUID).
        /// </summary>
        public static readonly Guid CommandSet = AutoHotKeyPackage.CommandSet;

        /// <summary>
        /// VS Package that provides this command, not null.
        /// </summary>
        private readonly AsyncPackage package;
        /// <summary>
        /// Set once by the constructor and passed straight to Process.Start, which opens the folder
        /// in the shell.
        /// </summary>
        private string _applicationDataFolderPath;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpenApplicationDataFolderCommand"/> class.
        /// Adds our command handlers for menu (commands must exist in the command table file)
        /// </summary>
        /// <param name="package">Owner package, not null.</param>
        /// <param name="commandService">Command service to add command to, not null.</param>
        private OpenApplicationDataFolderCommand(AsyncPackage package, OleMenuCommandService commandService, string applicationDataFolderPath) {
            // The service lookup in InitializeAsync uses an "as" cast, so a missing or differently
            // typed service arrives as null and is rejected here.
            this.package = package ?? throw new ArgumentNullException(nameof(package));
            commandService = commandService ?? throw new ArgumentNullException(nameof(commandService));

            var menuCommandID = new System.ComponentModel.Design.CommandID(CommandSet, CommandId);
            var menuItem = new System.ComponentModel.Design.MenuCommand(Execute, menuCommandID);
            // Registration has to happen on the UI thread, which InitializeAsync switches to
            // before constructing this instance.
            commandService.AddCommand(menuItem);

            _applicationDataFolderPath = applicationDataFolderPath;
        }

        /// <summary>
        /// Gets the instance of the command.
        /// </summary>
        public static OpenApplicationDataFolderCommand Instance {
            get;
            private set;
        }

        /// <summary>
        /// Gets the service provider from the owner package.
        /// </summary>
        private IAsyncServiceProvider ServiceProvider {
            get {
                return this.package;
            }
        }

        /// <summary>
        /// Initializes the singleton instance of the command.
        /// </summary>
        /// <param name="package">Owner package, not null.</param>
        public static async Task InitializeAsync(AsyncPackage package, string applicationDataFolderPath) {
            // Switch to the main thread - the call to AddCommand in OpenApplicationDataFolderCommand's constructor requires
            // the UI thread.
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync(package.DisposalToken);

            OleMenuCommandService commandService = await package.GetServiceAsync((typeof(System.ComponentModel.Design.IMenuCommandService))) as OleMenuCommandService;
            // Only the last call's instance is kept; calling this twice would register the command
            // a second time.
            Instance = new OpenApplicationDataFolderCommand(package, commandService, applicationDataFolderPath);
        }

        /// <summary>
        /// Opens the application data folder when the menu item is clicked.
        /// </summary>
        /// <param name="sender">event sender.</param>
        /// <param name="e">event args.</param>
        private void Execute(object sender, EventArgs e) {
            ThreadHelper.ThrowIfNotOnUIThread();

            // Process.Start with a directory path opens it in Explorer; a null or missing path
            // throws from here.
            Process.Start(_applicationDataFolderPath);
        }
    }
}

using System;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using AutoHotKey.Command;
using AutoHotKey.Controls;
using EnvDTE80;
using Microsoft.VisualStudio.Shell;

namespace AutoHotKey
{
    /// <summary>
    /// Command handler
    /// </summary>
    internal sealed class HotKeyDocumentationCommand
    {
        /// <summary>
        /// Command ID.
        /// </summary>
        public const int CommandId = 0x0101;

        /// <summary>
        /// Command menu group (command set GUID).
        /// </summary>
        public static readonly Guid CommandSet = AutoHotKeyPackage.CommandSet;

        /// <summary>
        /// VS Package that provides this command, not null.
        /// </summary>
        private readonly AsyncPackage package;

        /// <summary>
        /// Built once and reused by every click, so the form keeps any state between openings.
        /// </summary>
        private readonly CommandsForm _commandsForm;

        /// <summary>
        /// Initializes a new instance of the <see cref="HotKeyDocumentationCommand"/> class.
        /// Adds our command handlers for menu (commands must exist in the command table file)
        /// </summary>
        /// <param name="package">Owner package, not null.</param>
        /// <param name="commandService">Command service to add command to, not null.</param>
        private HotKeyDocumentationCommand(AsyncPackage package, OleMenuCommandService commandService)
        {
            // Checked before AddCommand so a missing package or service fails during
            // initialization instead of leaving the menu item without a handler.
            this.package = package ?? throw new ArgumentNullException(nameof(package));
            commandService = commandService ?? throw new ArgumentNullException(nameof(commandService));

            // The set GUID and ID must match the command table entry, or Execute is never called.
            var menuCommandId = new CommandID(CommandSet, CommandId);
            var menuCommand = new MenuCommand(Execute, menuCommandId);
            commandService.AddCommand(menuCommand);
            _commandsForm = new CommandsForm();
        }

        /// <summary>
        /// Gets the instance of the command.
        /// </summary>
        public static HotKeyDocumentationCommand Instance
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
                return this.package;
            }
        }

        /// <summary>
        /// Initializes the singleton instance of the command.
        /// </summary>
        /// <param name="package">Owner package, not null.</param>
        public static async Task InitializeAsync(AsyncPackage package)
        {
            // Switch to the main thread - the call to AddCommand in HotKeyDocumentationCommand's constructor requires
            // the UI thread.
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync(package.DisposalToken);

            // The "as" cast gives null when the service has another type, which the constructor
            // turns into ArgumentNullException.
            OleMenuCommandService commandService = await package.GetServiceAsync(typeof(IMenuCommandService)) as OleMenuCommandService;
            Instance = new HotKeyDocumentationCommand(package, commandService);
        }

        /// <summary>
        /// This function is the callback used to execute the command when the menu item is clicked.
        /// See the constructor to see how the menu item is associated with this function using
        /// OleMenuCommandService service and MenuCommand class.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event args.</param>
        [SuppressMessage("Performance", "AsyncFixer02:Long-running or blocking operations inside an async method")]
        private void Execute(object sender, EventArgs e)
        {
            // The form was created on the UI thread and ShowDialog must be called from it.
            ThreadHelper.ThrowIfNotOnUIThread();

            // Modal, so the editor waits until the list is closed.
            _commandsForm.ShowDialog();
        }
    }
}

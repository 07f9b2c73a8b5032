using System;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using AutoHotKey.Controls;
using Microsoft.VisualStudio.Shell;

namespace AutoHotKey
{
    /// <summary>
    /// Command handler
    /// </summary>
    internal sealed class AboutCommand
    {
        /// <summary>
        /// Command ID.
        /// </summary>
        public const int CommandId = 0x0102;

        /// <summary>
        /// Command menu group (command set GUID).
        /// </summary>
        public static readonly Guid CommandSet = AutoHotKeyPackage.CommandSet;

        /// <summary>
        /// VS Package that provides this command, not null.
        /// </summary>
        private readonly AsyncPackage _package;

        /// <summary>
        /// Created once in the constructor and reused, so every click shows the same form instance
        /// and any state it holds carries over between openings.
        /// </summary>
        private readonly AboutForm _aboutForm;

        /// <summary>
        /// Initializes a new instance of the <see cref="AboutCommand"/> class.
        /// Adds our command handlers for menu (commands must exist in the command table file)
        /// </summary>
        /// <param name="package">Owner package, not null.</param>
        /// <param name="commandService">Command service to add command to, not null.</param>
        private AboutCommand(AsyncPackage package, OleMenuCommandService commandService)
        {
            // Both arguments are checked before AddCommand so a missing service fails here, during
            // package initialization, rather than leaving the menu item silently unregistered.
            _package = package ?? throw new ArgumentNullException(nameof(package));
            commandService = commandService ?? throw new ArgumentNullException(nameof(commandService));

            // CommandSet and CommandId together must match the entry in the command table,
            // otherwise the click never reaches Execute.
            var menuCommandId = new CommandID(CommandSet, CommandId);
            var menuCommand = new MenuCommand(Execute, menuCommandId);
            commandService.AddCommand(menuCommand);
            _aboutForm = new AboutForm();
        }

        /// <summary>
        /// Gets the instance of the command.
        /// </summary>
        public static AboutCommand Instance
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
        public static async Task InitializeAsync(AsyncPackage package)
        {
            // Switch to the main thread - the call to AddCommand in AboutCommand's constructor requires
            // the UI thread.
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync(package.DisposalToken);

            // The "as" cast yields null if the service is not an OleMenuCommandService; the
            // constructor then throws ArgumentNullException.
            OleMenuCommandService commandService = await package.GetServiceAsync(typeof(IMenuCommandService)) as OleMenuCommandService;
            Instance = new AboutCommand(package, commandService);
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
            // ShowDialog is a Windows Forms call and must run on the UI thread that created the
            // form.
            ThreadHelper.ThrowIfNotOnUIThread();

            // Modal: the editor is blocked until the about box is closed.
            _aboutForm.ShowDialog();
        }
    }
}

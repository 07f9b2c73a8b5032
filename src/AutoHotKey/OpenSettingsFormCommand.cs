using AutoHotKey.Controls;
using Microsoft.VisualStudio.Shell;
using System;
using System.Threading.Tasks;

namespace AutoHotKey {
    /// <summary>
    /// Command handler
    /// </summary>
    internal sealed class OpenSettingsFormCommand {
        /// <summary>
        /// Command ID.
        /// </summary>
        public const int CommandId = 4130;

        /// <summary>
        /// Command menu group (command set GUID).
        /// </summary>
        public static readonly Guid CommandSet = AutoHotKeyPackage.CommandSet;

        /// <summary>
        /// VS Package that provides this command, not null.
        /// </summary>
        private readonly AsyncPackage package;
        /// <summary>
        /// One form is created at construction and reused for every click, so its checkboxes show
        /// the settings as they were when it was first built unless Save updates them.
        /// </summary>
        private readonly SettingsForm _settingsForm;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpenSettingsFormCommand"/> class.
        /// Adds our command handlers for menu (commands must exist in the command table file)
        /// </summary>
        /// <param name="package">Owner package, not null.</param>
        /// <param name="commandService">Command service to add command to, not null.</param>
        private OpenSettingsFormCommand(AsyncPackage package, OleMenuCommandService commandService) {
            this.package = package ?? throw new ArgumentNullException(nameof(package));
            commandService = commandService ?? throw new ArgumentNullException(nameof(commandService));

            var menuCommandID = new System.ComponentModel.Design.CommandID(CommandSet, CommandId);
            var menuItem = new System.ComponentModel.Design.MenuCommand(Execute, menuCommandID);
            commandService.AddCommand(menuItem);
            // Building the form reads the current settings, so settings must already be
            // initialized when this command is created.
            _settingsForm = new SettingsForm();
        }

        /// <summary>
        /// Gets the instance of the command.
        /// </summary>
        public static OpenSettingsFormCommand Instance {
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
        public static async Task InitializeAsync(AsyncPackage package) {
            // Switch to the main thread - the call to AddCommand in OpenSettingsFormCommand's constructor requires
            // the UI thread.
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync(package.DisposalToken);

            OleMenuCommandService commandService = await package.GetServiceAsync((typeof(System.ComponentModel.Design.IMenuCommandService))) as OleMenuCommandService;
            // Runs on the UI thread, as both AddCommand and the form creation inside the
            // constructor require it.
            Instance = new OpenSettingsFormCommand(package, commandService);
        }

        /// <summary>
        /// Shows the settings form when the menu item is clicked.
        /// </summary>
        /// <param name="sender">event sender.</param>
        /// <param name="e">event args.</param>
        private void Execute(object sender, EventArgs e) {
            ThreadHelper.ThrowIfNotOnUIThread();

            // Shown modally; the Save button closes the dialog, and closing without saving leaves
            // settings unchanged.
            _settingsForm.ShowDialog();
        }
    }
}

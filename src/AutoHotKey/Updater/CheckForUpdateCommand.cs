using Microsoft.VisualStudio.Shell;
using System;
using System.ComponentModel.Design;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace AutoHotKey.Updater {
    /// <summary>
    /// Command handler
    /// </summary>
    internal sealed class CheckForUpdateCommand {
        /// <summary>
        /// Command ID.
        /// </summary>
        public const int CommandId = 260;

        /// <summary>
        /// Command menu group (command set GUID).
        /// </summary>
        public static readonly Guid CommandSet = AutoHotKeyPackage.CommandSet;

        /// <summary>
        /// VS Package that provides this command, not null.
        /// </summary>
        private readonly AsyncPackage _package;
        /// <summary>
        /// One notification form is created with the command and reused; SetVersion updates it
        /// before each display.
        /// </summary>
        private readonly NewVersionNotificationForm _form;

        /// <summary>
        /// Initializes a new instance of the <see cref="CheckForUpdateCommand"/> class.
        /// Adds our command handlers for menu (commands must exist in the command table file)
        /// </summary>
        /// <param name="package">Owner package, not null.</param>
        /// <param name="commandService">Command service to add command to, not null.</param>
        private CheckForUpdateCommand(AsyncPackage package, OleMenuCommandService commandService) {
            this._package = package ?? throw new ArgumentNullException(nameof(package));
            commandService = commandService ?? throw new ArgumentNullException(nameof(commandService));

            CommandID menuCommandID = new CommandID(CommandSet, CommandId);
            var menuItem = new MenuCommand(new EventHandler(this.Execute), menuCommandID);
            commandService.AddCommand(menuItem);
            _form = new NewVersionNotificationForm();
        }

        /// <summary>
        /// Gets the instance of the command.
        /// </summary>
        public static CheckForUpdateCommand Instance {
            get;
            private set;
        }

        /// <summary>
        /// Gets the service provider from the owner package.
        /// </summary>
        private IAsyncServiceProvider ServiceProvider {
            get {
                return this._package;
            }
        }

        /// <summary>
        /// Initializes the singleton instance of the command.
        /// </summary>
        /// <param name="package">Owner package, not null.</param>
        public static async Task InitializeAsync(AsyncPackage package) {
            // Switch to the main thread - the call to AddCommand in CheckForUpdateCommand's constructor requires
            // the UI thread.
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync(package.DisposalToken);

            OleMenuCommandService commandService = await package.GetServiceAsync((typeof(IMenuCommandService))) as OleMenuCommandService;
            // Runs on the UI thread because the constructor registers a menu command and builds a
            // form.
            Instance = new CheckForUpdateCommand(package, commandService);
        }

        /// <summary>
        /// Checks for a new version when the menu item is clicked.
        /// </summary>
        /// <param name="sender">event sender.</param>
        /// <param name="e">event args.</param>
        private void Execute(object sender, EventArgs e) {
            ThreadHelper.ThrowIfNotOnUIThread();
            System.Version version;
            try {
                // A release page that cannot be read or parsed throws, and is reported below.
                var newVersionExists = NetForumBuddyUpdater.TryFindNewVersion(out version);
                if (newVersionExists) {
                    _form.SetVersion(version);
                    _form.ShowDialog();
                } else {
                    MessageBox.Show("You are on the latest version of NetFORUM Buddy", "NetFORUM Buddy - Update", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            } catch (Exception ex) {
                MessageBox.Show("Could not check for a new version: " + ex.Message, "NetFORUM Buddy - Update", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }


        }
    }
}

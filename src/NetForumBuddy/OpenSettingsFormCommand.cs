using System;
using System.ComponentModel.Design;
using System.Threading.Tasks;
using Microsoft.VisualStudio.Shell;

namespace NetForumBuddy
{
    /// <summary>
    /// Command handler
    /// </summary>
    internal sealed class OpenSettingsFormCommand
    {
        /// <summary>
        /// Shares the package's command set; CommandId 4130 distinguishes this item from the other
        /// commands.
        /// </summary>
        public static readonly Guid CommandSet = NetForumBuddyPackage.CommandSet;

        /// <summary>
        /// Command ID.
        /// </summary>
        public const int CommandId = 4130;

        /// <summary>
        /// VS Package that provides this command, not null.
        /// </summary>
        private readonly AsyncPackage package;

        /// <summary>
        /// One form instance is created with the command and reused, so field values set in the
        /// dialog stay between openings within the session.
        /// </summary>
        private readonly Controls.SettingsForm _settingsForm;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="OpenSettingsFormCommand"/> class.
        /// Adds our command handlers for menu (commands must exist in the command table file)
        /// </summary>
        /// <param name="package">Owner package, not null.</param>
        /// <param name="commandService">Command service to add command to, not null.</param>
        private OpenSettingsFormCommand(AsyncPackage package, OleMenuCommandService commandService)
        {
            this.package = package ?? throw new ArgumentNullException(nameof(package));
            commandService = commandService ?? throw new ArgumentNullException(nameof(commandService));

            var menuCommandID = new CommandID(CommandSet, CommandId);
            var menuItem = new MenuCommand(Execute, menuCommandID);
            commandService.AddCommand(menuItem);

            // Built on the main thread, since InitializeAsync switches there before calling this
            // constructor, which Windows Forms controls need.
            _settingsForm = new Controls.SettingsForm();
        }

        /// <summary>
        /// Gets the instance of the command.
        /// </summary>
        public static OpenSettingsFormCommand Instance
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
            // Must run on the main thread before the service lookup and before the form is created
            // in the constructor.
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync(package.DisposalToken);
            
            var commandService = await package.GetServiceAsync(typeof(IMenuCommandService)) as OleMenuCommandService;
            Instance = new OpenSettingsFormCommand(package, commandService);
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
            {
                // ShowDialog is modal and blocks this handler until the user closes the form;
                // because the form is not disposed, it can be shown again next time.
                _settingsForm.ShowDialog();
            }
        }
    }
}

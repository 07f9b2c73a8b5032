/*
 * Adds the hot key documentation menu command (id 0x0101 in the package's shared command set) and
 * shows the CommandsForm dialog modally when it is invoked. InitializeAsync switches to the main
 * thread, fetches the menu command service and creates the single Instance, whose constructor
 * registers the command. The form is built once in the constructor and shown again on each
 * invocation.
 */
using Microsoft.VisualStudio.Shell;
using System;
using System.ComponentModel.Design;
using System.Threading.Tasks;

namespace NetForumBuddy
{
    internal sealed class HotKeyDocumentationCommand
    {
        public const int CommandId = 0x0101;
        public static readonly Guid CommandSet = NetForumBuddyPackage.CommandSet;

        private readonly AsyncPackage package;
        private readonly Controls.CommandsForm _commandsForm;

        private HotKeyDocumentationCommand(AsyncPackage package, OleMenuCommandService commandService)
        {
            this.package = package ?? throw new ArgumentNullException(nameof(package));
            // This also throws when the service is not an OleMenuCommandService, since the as cast
            // in InitializeAsync then gives null.
            commandService = commandService ?? throw new ArgumentNullException(nameof(commandService));

            var menuCommandID = new CommandID(CommandSet, CommandId);
            var menuItem = new MenuCommand(Execute, menuCommandID);
            commandService.AddCommand(menuItem);

            _commandsForm = new Controls.CommandsForm();
        }

        public static HotKeyDocumentationCommand Instance { get; private set; }

        private IAsyncServiceProvider ServiceProvider
        {
            get
            {
                return this.package;
            }
        }

        public static async Task InitializeAsync(AsyncPackage package)
        {
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync(package.DisposalToken);
            var commandService = await package.GetServiceAsync(typeof(System.ComponentModel.Design.IMenuCommandService)) as OleMenuCommandService;
            Instance = new HotKeyDocumentationCommand(package, commandService);
        }

        private void Execute(object sender, EventArgs e)
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            _commandsForm.ShowDialog();
        }
    }
}

/*
 * Adds the About menu command (id 0x0102 in the package's shared command set) and shows a modal
 * dialog when it is invoked. InitializeAsync runs on the main thread. There it gets the menu
 * command service and creates the single Instance, whose constructor registers the command. The
 * form is built once in the constructor, and that same instance is shown on every invocation.
 */
using Microsoft.VisualStudio.Shell;
using System;
using System.ComponentModel.Design;
using System.Threading.Tasks;

namespace NetForumBuddy
{
    internal sealed class AboutCommand
    {
        public const int CommandId = 0x0102;
        public static readonly Guid CommandSet = NetForumBuddyPackage.CommandSet;

        private readonly AsyncPackage _package;
        private readonly Controls.AboutForm _aboutForm;

        private AboutCommand(AsyncPackage package, OleMenuCommandService commandService)
        {
            _package = package ?? throw new ArgumentNullException(nameof(package));
            // A null here also covers a service that is not an OleMenuCommandService, because the
            // as cast in InitializeAsync then yields null.
            commandService = commandService ?? throw new ArgumentNullException(nameof(commandService));

            var menuCommandID = new CommandID(CommandSet, CommandId);
            var menuItem = new MenuCommand(Execute, menuCommandID);
            commandService.AddCommand(menuItem);

            _aboutForm = new Controls.AboutForm();
        }

        public static AboutCommand Instance { get; private set; }

        private IAsyncServiceProvider ServiceProvider => _package;

        public static async Task InitializeAsync(AsyncPackage package)
        {
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync(package.DisposalToken);
            var commandService = await package.GetServiceAsync(typeof(System.ComponentModel.Design.IMenuCommandService)) as OleMenuCommandService;
            Instance = new AboutCommand(package, commandService);
        }

        private void Execute(object sender, EventArgs e)
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            _aboutForm.ShowDialog();
        }
    }
}

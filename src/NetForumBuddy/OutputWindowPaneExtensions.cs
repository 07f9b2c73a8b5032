/*
 * Writes text to an output window pane, followed by a newline character.
 */
using EnvDTE;

namespace NetForumBuddy
{
    public static class OutputWindowPaneExtensions
    {
        public static void OutputLine(this OutputWindowPane outputWindowPane, string text) => outputWindowPane.OutputString(text + "\n");
    }
}

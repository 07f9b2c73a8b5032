/*
 * Builds an EditPointPair that runs from the word before the cursor up to the cursor.
 */
using EnvDTE;

namespace NetForumBuddy
{
    public static class TextSelectionExtensions
    {
        public static EditPointPair CreateEditPointPairForWordBeforeCursor(this TextSelection textSelection)
        {
            var start = textSelection.AnchorPoint.CreateEditPoint();
            // Moves back one character, then back one word, starting from the selection's anchor.
            start.CharLeft();
            start.WordLeft();
            var end = textSelection.ActivePoint.CreateEditPoint();
            return new EditPointPair(start, end);
        }
    }
}

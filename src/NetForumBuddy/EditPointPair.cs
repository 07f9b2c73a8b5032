/*
 * Holds two edit points that bound a span of editor text, and reads or replaces that span.
 */
using EnvDTE;

namespace NetForumBuddy
{
    public class EditPointPair
    {
        public EditPoint Start { get; set; }
        public EditPoint End { get; }

        public static EditPointPair CreateFromWordPrecedingTextSelection(TextSelection textSelection)
        {
            var start = textSelection.ActivePoint.CreateEditPoint();
            var end = textSelection.ActivePoint.CreateEditPoint();
            // Start moves back one character and then back one word, so the pair runs from that
            // word up to the cursor.
            start.CharLeft();
            start.WordLeft();
            return new EditPointPair(start, end);
        }

        public EditPointPair(EditPoint start, EditPoint end)
        {
            Start = start;
            End = end;
        }

        public string GetText() => Start.GetText(End);

        public void ReplaceText(string text)
        {
            // After the deletion, End sits where Start was, so the new text takes the span's
            // place.
            Start.Delete(End);
            End.Insert(text);
        }
    }
}

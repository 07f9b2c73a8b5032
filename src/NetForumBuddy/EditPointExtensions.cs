/*
 * Returns the text from the start of the document up to the given point, moving only a copied edit
 * point.
 */
using EnvDTE;

namespace NetForumBuddy
{
    public static class EditPointExtensions
    {
        public static string GetTextFromStartOfDocument(this EditPoint editPoint)
        {
            var result = editPoint.CreateEditPoint();
            result.StartOfDocument();
            return result.GetText(editPoint);
        }
    }
}

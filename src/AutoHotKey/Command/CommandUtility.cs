/*
 * Reads GUIDs from clipboard text, either a single value or one per line, for the key-based select
 * commands.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace AutoHotKey.Command
{
    public static class CommandUtility
    {
        public static bool TryParseGuidFromClipboard(out Guid guid)
        {
            if (!Clipboard.ContainsText())
            {
                guid = Guid.Empty;
                return false;
            }

            return Guid.TryParse(Clipboard.GetText(), out guid);
        }

        /// <summary>
        /// Gives false and null when the clipboard holds no text, and false at the first non-empty
        /// line that is not a GUID; text made only of line breaks gives true and an empty list.
        /// </summary>
        public static bool TryParseGuidListFromClipboard(out List<Guid> guids)
        {
            if (!Clipboard.ContainsText())
            {
                guids = null;
                return false;
            }

            guids = new List<Guid>();

            string clipboardText = Clipboard.GetText();

            // Splits only on Environment.NewLine, which is \r\n on Windows, so lines joined by a
            // bare \n stay together as one line.
            string[] textLines = clipboardText.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);

            foreach (string textLine in textLines)
            {
                if (!Guid.TryParse(textLine, out Guid guid))
                {
                    return false;
                }

                guids.Add(guid);
            }

            return true;
        }
    }
}

/*
 * Turns clipboard text into a quoted SQL value list. For example, "a, b'c\r\nd" becomes ('a',
 * 'b''c', 'd'): splitting drops empty pieces, Trim removes the \r and single quotes are doubled.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace AutoHotKey.Command
{
    public class ListCommand : HotKeyCommand
    {
        public override string Execute(int iteration)
        {
            if (!Clipboard.ContainsText())
            {
                throw new ArgumentException("Your clipboard does not contain text");    
            }

            char[] delimiterChars = {',', ' ', '\n'};
            var items = Clipboard
                .GetText()
                .Split(delimiterChars, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => "'" + x.Trim().Replace("'", "''") + "'");

            return "(" + string.Join(", ", items) + ")";
        }
    }
}

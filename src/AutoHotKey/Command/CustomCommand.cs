/*
 * Turns the current hot key's trigger text into the text to insert: the matching definition
 * supplies the SQL, its line endings are normalized, and any cursor marker is removed after its
 * position is recorded so the caller can place the caret there.
 */
using System;

namespace AutoHotKey.Command
{
    public class CustomCommand : HotKeyCommand
    {
        private const string BeginToken = "<";
        private const string EndToken = ">";
        
        public override string Execute(int iteration)
        {
            // No definition for the trigger gives a null result rather than an empty string.
            if (!CustomCommandManager.TryGetByTrigger(AutoHotKeyContext.TriggerText, out CustomCommandDefinition definition))
                return null;

            string sql = ReplaceTokens(definition.Sql).Replace("\r\n", "\n");
            int cursorToken;

            // The position is the first marker's index in the normalized text, so "SELECT <cursor>
            // FROM t" gives 7, and removing every marker leaves "SELECT  FROM t".
            if ((cursorToken = sql.IndexOf(TokenSyntaxFor("Cursor"), StringComparison.OrdinalIgnoreCase)) >= 0)
            {
                PostExecutionBehavior = PostHotKeyCommandExecutionBehavior.PositionCursor;
                PostExecutionCursorPosition = cursorToken;
                sql = ReplaceToken(sql, "Cursor", string.Empty);
            }

            return sql;
        }

        private string ReplaceTokens(string str)
        {
            return str;
        }
        
        private string ReplaceToken(string str, string token, string replacement)
        {
            string tokenString = TokenSyntaxFor(token);
            int tokenIndex;

            while ((tokenIndex = str.IndexOf(tokenString, StringComparison.OrdinalIgnoreCase)) >= 0)
            {
                int pos = tokenIndex + tokenString.Length;
                str = str.Substring(0, tokenIndex) + replacement + str.Substring(pos);
            }

            return str;
        }

        private static string TokenSyntaxFor(string token)
        {
            return BeginToken + token + EndToken;
        }
    }
}

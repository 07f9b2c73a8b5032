/*
 * Holds static state shared between the key press handler and the running hot key command: trigger
 * text and syntax, connection, the document text before the trigger, and configuration.
 */
using Microsoft.SqlServer.Management.Common;
using NetForumBuddy.NetForum;

namespace NetForumBuddy
{
    public static class NetForumBuddyContext
    {
        public static string TriggerText { get; set; }
        public static string TriggerSyntax { get; set; }
        public static SqlConnectionInfo SqlConnectionInfo { get; set; }
        public static string TextBeforeTriggerText { get; set; }
        public static NetForumConfiguration NetForumConfiguration { get; set; }

        /// <summary>
        /// Called whenever a key press ends without a command being run.
        /// </summary>
        public static void Clear()
        {
            TriggerText = null;
            TriggerSyntax = null;
            SqlConnectionInfo = null;
            TextBeforeTriggerText = null;
            NetForumConfiguration = null;
        }
    }
}

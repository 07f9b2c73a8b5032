/*
 * Builds select * from the prefix table with nolock, one clause per line, adding the table's
 * extender join line when it has one.
 */
using System.Collections.Generic;
using static System.Environment;
using NetForumBuddy.NetForum;

namespace AutoHotKey.Command
{
    [HotKeyCommand("Select", HotKeyCommandCategory.FullStatement, "Select all records from the prefix specified table", "s{prefix}")]
    public class SelectCommand : PrefixCommand
    {
        /// <summary>
        /// Only the trigger-driven constructor sets PostExecutionText; the constructor that takes a
        /// table, used by other commands, leaves it unset.
        /// </summary>
        public SelectCommand()
        {
            PostExecutionText = NewLine + "\t";
        }

        public SelectCommand(NetForumTable netForumTable) : base(netForumTable) { }

        public override string Execute(int iteration)
        {
            List<string> lines = new List<string>
            {
                "select",
                "\t*",
                "from",
                "\t" + NetForumTable.Name + " (nolock)"
            };

            if (NetForumTable.HasExtender)
            {
                lines.Add("\t" + NetForumTable.ExtenderJoinStatement);
            }

            return string.Join(NewLine, lines);
        }
    }
}

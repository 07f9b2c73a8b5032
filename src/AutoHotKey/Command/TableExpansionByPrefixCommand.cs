/*
 * Expands a typed prefix into its table's name, or into the extender table's name when the prefix
 * was followed by e.
 */
namespace AutoHotKey.Command
{
    [HotKeyCommand("Table Expansion By Prefix", HotKeyCommandCategory.PartialStatement, "Prints the name of the prefix specified table", "{prefix}")]
    public class TableExpansionByPrefixCommand : PrefixCommand
    {
        public override string Execute(int iteration)
        {
            if (!TriggeredWithExtender)
            {
                return NetForumTable.Name;
            }

            return NetForumTable.ExtenderName;
        }
    }
}

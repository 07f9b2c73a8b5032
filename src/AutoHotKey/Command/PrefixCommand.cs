/*
 * Base for commands driven by a table prefix. The constructor either takes a given table or
 * resolves one from the trigger text. It throws HotKeyCommandExecutionException when the prefix
 * cannot be extracted, when it names no configured table, or when it asks for an extender the
 * table lacks.
 */
using NetForumBuddy.NetForum;

namespace AutoHotKey.Command
{
    public abstract class PrefixCommand : HotKeyCommand
    {
        protected bool TriggeredWithExtender { get; }
        protected NetForumTable NetForumTable { get; }

        /// <summary>
        /// Passing a table skips all trigger parsing and leaves TriggeredWithExtender false, which
        /// lets one command build another for a table it already knows.
        /// </summary>
        internal PrefixCommand(NetForumTable netForumTable = null)
        {
            if (netForumTable == null)
            {
                if (!HotKeyTrigger.TryExtractPrefix(AutoHotKeyContext.TriggerText, out string prefix, out bool extender))
                {
                    throw new HotKeyCommandExecutionException(this, "Could not extract prefix from trigger text");
                }

                TriggeredWithExtender = extender;

                if (!NetForumConfiguration.TryGetNetForumTableByPrefix(prefix, out netForumTable))
                {
                    throw new HotKeyCommandExecutionException(this, "\"" + prefix + "\" is an unknown NetForum table prefix");
                }

                if (TriggeredWithExtender && !netForumTable.HasExtender)
                {
                    throw new HotKeyCommandExecutionException(this, "There is no extender table for the prefix '" + prefix + "'");
                }
            }

            NetForumTable = netForumTable;
        }

        public abstract override string Execute(int iteration);
    }
}

/*
 * Builds a JOIN to the prefix table from foreign keys that link it to tables named in the
 * statement typed so far. Keys are found and ordered once, in the constructor. Execute returns the
 * join for one key per iteration, cycling through them, or a bare join ending in "on " when no key
 * was found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SqlServer.Management.SqlParser.Parser;
using NetForumBuddy.NetForum;

namespace AutoHotKey.Command
{
    [HotKeyCommand("Join", HotKeyCommandCategory.PartialStatement, "Generate a JOIN statement to the prefix specified table", "j{prefix}")]
    public class JoinCommand : PrefixCommand
    {
        private readonly string _tableName;
        private readonly List<ForeignKey> _foreignKeys;
        
        public JoinCommand()
        {
            // Must be set before FindForeignKeys runs, because that method filters keys by this
            // name. The extender name is used when the trigger ended in e.
            _tableName = TriggeredWithExtender ? NetForumTable.ExtenderName : NetForumTable.Name;
            // OrderByDescending is a stable sort. Keys on the table's primary key column move to
            // the front, while the extender key placed first by FindForeignKeys stays first within
            // its group.
            _foreignKeys = FindForeignKeys()
                .OrderByDescending(x => string.Equals(x.PrimaryKeyColumn, NetForumTable.PrimaryKeyColumn, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(x.ForeignKeyColumn, NetForumTable.PrimaryKeyColumn, StringComparison.OrdinalIgnoreCase))
                .ToList();
        }

        private List<ForeignKey> FindForeignKeys()
        {
            List<ForeignKey> foreignKeys = new List<ForeignKey>();

            ParseResult parseResult = Parser.Parse(AutoHotKeyContext.TextBeforeTriggerText);
            // Takes the first child of the parsed script and then that child's last element, and
            // searches only its identifier tokens for table names.
            var queryStartElements = parseResult.Script.Children.FirstOrDefault();

            if (queryStartElements != null)
            {
                var queryStartElement = queryStartElements.Children.LastOrDefault();

                if (queryStartElement != null)
                {
                    var tokens = queryStartElement.Tokens.Where(x => x.Type == "TOKEN_ID");

                    foreach (Token token in tokens)
                    {
                        string tableNameInContext = token.Text;

                        if (NetForumConfiguration.TryGetNetForumTableByName(tableNameInContext, out NetForumTable tableInContext))
                        {
                            // Keys are gathered in both directions: the context table's keys
                            // pointing at the joined name, and this table's keys pointing at the
                            // context table. A table named twice adds its keys twice.
                            foreignKeys.AddRange(
                                tableInContext.ForeignKeys.Where(x => string.Equals(x.ForeignKeyTable, _tableName, StringComparison.OrdinalIgnoreCase)));

                            foreignKeys.AddRange(
                                NetForumTable.ForeignKeys.Where(x => string.Equals(x.ForeignKeyTable, tableNameInContext, StringComparison.OrdinalIgnoreCase)));
                        }
                    }

                    if (NetForumTable.HasExtender)
                    {
                        foreignKeys = foreignKeys.OrderByDescending(x => x.Equals(NetForumTable.ExtenderForeignKey)).ToList();
                    }
                }
            }

            return foreignKeys;
        }

        public override string Execute(int iteration)
        {
            if (_foreignKeys.Count == 0)
            {
                return "join " + _tableName + " (nolock) on ";
            }

            return GetActiveIterationJoinStatement(iteration);
        }

        protected string GetActiveIterationJoinStatement(int iteration)
        {
            // E.g. with 3 keys, iterations 1, 2 and 3 use indexes 0, 1 and 2, and iteration 4
            // wraps back to 0.
            int cycleIndex = (iteration - 1) % _foreignKeys.Count;
        
            ForeignKey activeForeignKey = _foreignKeys[cycleIndex];

            // PrimaryKeyColumn goes on the left only when the joined table is the key's
            // PrimaryKeyTable; otherwise ForeignKeyColumn goes on the left.
            if (!string.Equals(_tableName, activeForeignKey.PrimaryKeyTable, StringComparison.OrdinalIgnoreCase))
            {
                return "join " + _tableName + " (nolock) on " + activeForeignKey.ForeignKeyColumn + " = " + activeForeignKey.PrimaryKeyColumn;
            }
   
            return "join " + _tableName + " (nolock) on " + activeForeignKey.PrimaryKeyColumn + " = " + activeForeignKey.ForeignKeyColumn;      
        }
    }
}

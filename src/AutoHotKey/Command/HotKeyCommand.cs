/*
 * Base for every hot-key command, plus the registry of command types. A static constructor scans
 * the assembly once for concrete HotKeyCommand subclasses and indexes those carrying
 * HotKeyCommandAttribute in both directions. TryGetByTriggerText maps typed text to a command
 * type, checking custom triggers before the attribute patterns. Each instance copies the SQL
 * connection, the NetForum configuration and the matched attribute from AutoHotKeyContext when it
 * is constructed, so that context must be filled before a command is created. Subclasses return
 * their text from Execute and may set the post-execution properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.SqlServer.Management.Common;
using NetForumBuddy.NetForum;

namespace AutoHotKey.Command
{
    public abstract class HotKeyCommand
    {
        public static readonly List<Type> HotKeyCommandTypes;
        public static readonly List<HotKeyCommandAttribute> HotKeyAttributes;
        public static readonly Dictionary<HotKeyCommandAttribute, Type> TypesByAttribute;
        public static readonly Dictionary<Type, HotKeyCommandAttribute> AttributesByType;

        static HotKeyCommand()
        {
            Type typeOfHotKeyCommand = typeof(HotKeyCommand);
            // Only concrete subclasses are collected. Those without HotKeyCommandAttribute are
            // skipped below; of them only CustomCommand is selected, by a commands.json trigger.
            HotKeyCommandTypes = typeof(HotKeyCommand).Assembly
                .GetTypes()
                .Where(type => type.IsClass && !type.IsAbstract && type.IsSubclassOf(typeOfHotKeyCommand))
                .ToList();

            HotKeyAttributes = new List<HotKeyCommandAttribute>();
            TypesByAttribute = new Dictionary<HotKeyCommandAttribute, Type>();
            AttributesByType = new Dictionary<Type, HotKeyCommandAttribute>();

            foreach (Type type in HotKeyCommandTypes)
            {
                HotKeyCommandAttribute attribute = type.GetCustomAttribute<HotKeyCommandAttribute>();

                if (attribute != null)
                {
                    HotKeyAttributes.Add(attribute);
                    TypesByAttribute.Add(attribute, type);
                    AttributesByType.Add(type, attribute);
                }
            }
        }

        /// <summary>
        /// For a custom trigger this returns true with type CustomCommand and a null attribute.
        /// Otherwise the first attribute in HotKeyAttributes whose pattern matches wins, so the
        /// order of that list decides between overlapping patterns.
        /// </summary>
        public static bool TryGetByTriggerText(string text, out Type type, out HotKeyCommandAttribute attribute)
        {
            type = null;
            attribute = null;

            // A commands.json trigger comes first, or a 3-4 letter one would be taken as a prefix.
            if (CustomCommandManager.TryGetByTrigger(text, out _))
            {
                type = typeof(CustomCommand);
                return true;
            }

            foreach (HotKeyCommandAttribute hotKeyCommandAttribute in HotKeyAttributes)
            {
                if (hotKeyCommandAttribute.Matches(text))
                {
                    type = TypesByAttribute[hotKeyCommandAttribute];
                    attribute = hotKeyCommandAttribute;
                    return true;
                }
            }

            return false;
        }

        protected SqlConnectionInfo SqlConnectionInfo { get; }
        protected NetForumConfiguration NetForumConfiguration { get; }
        protected HotKeyCommandAttribute HotKeyTrigger { get; }
        public string PostExecutionText { get; protected set; }
        public bool AutoExecuteQuery { get; protected set; }
        public PostHotKeyCommandExecutionBehavior PostExecutionBehavior { get; protected set; }
        /// <summary>
        /// Counted from the start of the inserted text when 0 or more, from its end when negative.
        /// </summary>
        public int PostExecutionCursorPosition { get; protected set; }

        /// <summary>
        /// Reads the context at construction time, so a command built inside another command's
        /// Execute sees the outer command's attribute as HotKeyTrigger.
        /// </summary>
        protected HotKeyCommand()
        {
            SqlConnectionInfo = AutoHotKeyContext.SqlConnectionInfo;
            NetForumConfiguration = AutoHotKeyContext.NetForumConfiguration;
            HotKeyTrigger = AutoHotKeyContext.CommandAttribute;
        }
        
        /// <summary>
        /// Returns the text to insert. Subclasses treat iteration 1 as the first run and use later
        /// values to cycle through their choices.
        /// </summary>
        public abstract string Execute(int iteration);
    }
}

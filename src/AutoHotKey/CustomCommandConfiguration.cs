/*
 * Loads command definitions from a commands.json file in the given folder, checks each trigger and
 * indexes the valid definitions by trigger so hot key code can look them up. Initialize fills the
 * index and TryGetByTrigger reads it, both under one shared lock, so every lookup returns false
 * until Initialize has run. A missing file gives an empty index rather than an error.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using LiteDB;

namespace AutoHotKey
{
    public class CustomCommandConfiguration
    {
        public List<CustomCommandDefinition> Commands { get; set; } = new List<CustomCommandDefinition>();
    }

    public class CustomCommandDefinition
    {
        public string Trigger { get; set; }
        public string Sql { get; set; }
    }

    public class CustomCommandDefinitionValidation
    {
        /// <summary>
        /// The "*" quantifier lets an empty trigger pass; a missing (null) trigger is invalid.
        /// </summary>
        private static readonly Regex _triggerRegex = new Regex("^[a-zA-Z0-9]*$");
        
        public CustomCommandDefinition Definition { get; private set; }
        public bool Valid { get; private set; }
        public string InvalidMessage { get; private set; }
        
        /// <summary>
        /// Valid starts true and only Invalidate clears it, so the definition counts as valid
        /// unless a check fails.
        /// </summary>
        public CustomCommandDefinitionValidation(CustomCommandDefinition definition)
        {
            Definition = definition;
            Valid = true;

            if (definition.Trigger == null || !_triggerRegex.IsMatch(definition.Trigger))
                Invalidate($"'{definition.Trigger}' is an invalid trigger, it should only contain alphanumeric characters");
        }

        private void Invalidate(string message)
        {
            Valid = false;
            InvalidMessage = message;
        }
    }

    public static class CustomCommandManager
    {
        public static List<CustomCommandDefinitionValidation> Validations { get; private set; } = new List<CustomCommandDefinitionValidation>();

        private static string _filePath;
        /// <summary>
        /// Keys use the default string comparer, so triggers match case-sensitively, unlike the
        /// case-insensitive marker search in the command.
        /// </summary>
        private static IDictionary<string, CustomCommandDefinition> _definitionDictionary = new Dictionary<string, CustomCommandDefinition>();
        
        private static readonly object Syncroot = new object();
        
        public static void Initialize(string applicationDataFolderPath)
        {
            lock (Syncroot)
            {
                // The path is kept in a static field because Load reads it instead of taking a
                // parameter, so it must be set before Load runs.
                _filePath = Path.Combine(applicationDataFolderPath, "commands.json");

                foreach(CustomCommandDefinition definition in File.Exists(_filePath) ? Load().Commands : new List<CustomCommandDefinition>())
                {
                    CustomCommandDefinitionValidation validation = new CustomCommandDefinitionValidation(definition);

                    // Invalid definitions are still recorded in Validations so their messages can
                    // be shown, but they never become reachable by trigger. Of two definitions with
                    // the same trigger the later one is kept.
                    if (validation.Valid)
                        _definitionDictionary[definition.Trigger] = definition;

                    Validations.Add(validation);
                }
            }
        }
        
        public static bool TryGetByTrigger(string trigger, out CustomCommandDefinition definition)
        {
            lock (Syncroot)
            {
                definition = null;

                // The check and the read both happen inside the lock, so Initialize cannot change
                // the dictionary between them.
                if (!_definitionDictionary.ContainsKey(trigger))
                    return false;

                definition = _definitionDictionary[trigger];
                return true;
            }
        }

        private static CustomCommandConfiguration Load()
        {
            BsonValue documentValue = JsonSerializer.Deserialize(File.ReadAllText(_filePath));
            // The JSON is parsed into a LiteDB BSON document and mapped onto the configuration
            // type, and a null mapping result falls back to an empty configuration so Initialize
            // can still iterate Commands.
            return (CustomCommandConfiguration)BsonMapper.Global.ToObject(typeof(CustomCommandConfiguration), documentValue.AsDocument) ?? new CustomCommandConfiguration();
        }
    }
}

/*
 * Marks a command class with its display data and trigger pattern, and matches typed text against
 * that pattern. The constructor turns the trigger into an anchored regex, replacing a {prefix}
 * placeholder with a three-character pattern plus an optional e. TryExtractPrefix then cuts the
 * prefix and the extender flag out of the matched text.
 */
using System;
using System.Text.RegularExpressions;

namespace AutoHotKey.Command
{
    [AttributeUsage(AttributeTargets.Class)]
    public class HotKeyCommandAttribute : Attribute
    {
        private const string PrefixParsedValueIdentifier = "{prefix}";
        /// <summary>
        /// Three letters, digits or underscores, then an optional e that TryExtractPrefix reads as
        /// the extender flag.
        /// </summary>
        private const string PrefixRegularExpression = "[a-zA-Z0-9_]{3}e?";

        private readonly int _indexOfPrefixParsedValueIdentifier;
        private readonly Regex _regex;

        public string Name { get; }
        public HotKeyCommandCategory Category { get; }
        public string Description { get; }
        public string Trigger { get; }
        public string TriggerDisplay { get; }

        public HotKeyCommandAttribute(
            string name,
            HotKeyCommandCategory category,
            string description,
            string trigger,
            string triggerDisplay = null)
        {
            Name = name;
            Category = category;
            Description = description;
            Trigger = trigger;
            TriggerDisplay = triggerDisplay ?? trigger;

            string regularExpression = trigger;

            // Only the first {prefix}, found case-insensitively, is replaced, and the rest of the
            // trigger is used as regex text unchanged. For example, "j{prefix}" becomes
            // ^j[a-zA-Z0-9_]{3}e?$.
            _indexOfPrefixParsedValueIdentifier = regularExpression.IndexOf(PrefixParsedValueIdentifier, StringComparison.CurrentCultureIgnoreCase);

            if (_indexOfPrefixParsedValueIdentifier >= 0)
            {
                string stringBeforeIdentifier = regularExpression.Substring(0, _indexOfPrefixParsedValueIdentifier);
                string stringAfterIdentifier = regularExpression.Substring(_indexOfPrefixParsedValueIdentifier + PrefixParsedValueIdentifier.Length);
                
                regularExpression = stringBeforeIdentifier + PrefixRegularExpression + stringAfterIdentifier;
            }

            _regex = new Regex("^" + regularExpression + "$");
        }

        public bool Matches(string text)
        {
            return _regex.IsMatch(text);
        }

        public bool TryExtractPrefix(string text, out string prefix, out bool extender)
        {
            prefix = null;
            extender = false;

            if (_indexOfPrefixParsedValueIdentifier < 0)
            {
                return false;
            }

            var match = _regex.Match(text);
            // E.g. with trigger "si{prefix}" and text "siabce", offset 2 gives prefix "abc", and
            // the character at index 5 is e, so extender is true. With "siabc" the flag is false
            // because nothing follows the prefix.
            prefix = match.Value.Substring(_indexOfPrefixParsedValueIdentifier, 3);
            extender = match.Length > _indexOfPrefixParsedValueIdentifier + 3 && match.Value[_indexOfPrefixParsedValueIdentifier + 3] == 'e';

            return true;
        }
    }
}

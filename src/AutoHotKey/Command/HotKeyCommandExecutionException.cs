/*
 * Exception whose message names the failing command through its attribute, e.g. "Join command did
 * not execute: ...".
 */
using System;

namespace AutoHotKey.Command
{
    internal class HotKeyCommandExecutionException : Exception
    {
        private readonly HotKeyCommand _command;
        private readonly string _message;
        private readonly HotKeyCommandAttribute _attribute;

        internal HotKeyCommandExecutionException(HotKeyCommand command, string message)
        {
            _command = command;
            _message = message;
            // The indexer throws KeyNotFoundException for a command type that has no
            // HotKeyCommandAttribute.
            _attribute = HotKeyCommand.AttributesByType[command.GetType()];

            Message = _attribute.Name + " command did not execute: " + message;
        }

        public override string Message { get; }
    }
}

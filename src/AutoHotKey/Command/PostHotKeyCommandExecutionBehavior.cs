namespace AutoHotKey.Command
{
    /// <summary>
    /// What the package does after inserting a command's output. PositionCursor moves the cursor
    /// to HotKeyCommand.PostExecutionCursorPosition.
    /// </summary>
    public enum PostHotKeyCommandExecutionBehavior
    {
        None = 0,
        PositionCursor = 1
    }
}

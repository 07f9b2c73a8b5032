/*
 * Classifies command output as a complete SQL statement or a fragment.
 */
namespace AutoHotKey.Command
{
    public enum HotKeyCommandCategory
    {
        FullStatement = 0,
        PartialStatement = 1
    }
}

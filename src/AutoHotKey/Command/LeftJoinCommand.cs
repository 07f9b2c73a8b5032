/*
 * Puts "left " before each Join result, so key cycling and the bare-join fallback come unchanged
 * from JoinCommand.
 */
namespace AutoHotKey.Command
{
    [HotKeyCommand("Left Join", HotKeyCommandCategory.PartialStatement, "Generate a LEFT JOIN statement to the prefix specified table", "lj{prefix}")]
    public class LeftJoinCommand : JoinCommand
    {
        public override string Execute(int iteration)
        {
            return "left " + base.Execute(iteration);
        }
    }
}

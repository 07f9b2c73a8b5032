/*
 * Describes one column by its name and owning table name, flagging names that end in "_ext".
 */
using System.Diagnostics;

namespace AutoHotKey.NetForum
{
	[DebuggerDisplay("{Name}")]
	public class NetForumColumn
	{
		public string Name { get; set; }
		public bool Extender => Name.EndsWith("_ext");
		public string NetForumTableName { get; set; }
	}
}

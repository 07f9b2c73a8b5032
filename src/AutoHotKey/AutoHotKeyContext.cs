/*
 * Static state shared by the editor's Tab handler and the hot key command it runs; the handler
 * fills it before each run, and the command reads it while it executes.
 */
using AutoHotKey.Command;
using NetForumBuddy.NetForum;
using Microsoft.SqlServer.Management.Common;

namespace AutoHotKey
{
	public static class AutoHotKeyContext
	{
		public static string TriggerText { get; set; }

		public static HotKeyCommandAttribute CommandAttribute { get; set; }

		public static SqlConnectionInfo SqlConnectionInfo { get; set; }

		public static string TextBeforeTriggerText { get; set; }

		public static NetForumConfiguration NetForumConfiguration { get; set; }

		/// <summary>
		/// Nulls all five properties; the handler calls it whenever a key press ends or rejects a
		/// run.
		/// </summary>
		public static void Clear()
		{
			TriggerText = null;
			CommandAttribute = null;
			SqlConnectionInfo = null;
			TextBeforeTriggerText = null;
			NetForumConfiguration = null;
		}
	}
}

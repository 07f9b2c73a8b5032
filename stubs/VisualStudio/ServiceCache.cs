// Stand-in for SSMS's ServiceCache (SqlWorkbench/SQLEditors): the script factory that tells which
// connection the active query window uses. The host sets it when its query editor connects.
using Microsoft.SqlServer.Management.Smo.RegSvrEnum;

namespace Microsoft.SqlServer.Management.UI.VSIntegration
{
    public static class ServiceCache
    {
        public static ScriptFactory ScriptFactory { get; } = new ScriptFactory();
    }

    public class ScriptFactory
    {
        public Editors.CurrentlyActiveWndConnectionInfo CurrentlyActiveWndConnectionInfo { get; set; }
    }
}

namespace Microsoft.SqlServer.Management.UI.VSIntegration.Editors
{
    public class CurrentlyActiveWndConnectionInfo
    {
        public CurrentlyActiveWndConnectionInfo(UIConnectionInfo uiConnectionInfo)
        {
            UIConnectionInfo = uiConnectionInfo;
        }

        public UIConnectionInfo UIConnectionInfo { get; }
    }
}

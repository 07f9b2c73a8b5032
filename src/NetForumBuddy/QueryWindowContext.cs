/*
 * Reads the connection of the active query window from the SQL Server Management Studio script
 * factory and turns it into an SMO SqlConnectionInfo with the same server, login and database.
 */
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo.RegSvrEnum;
using Microsoft.SqlServer.Management.UI.VSIntegration.Editors;

namespace NetForumBuddy
{
    public static class QueryWindowContext
    {
        public static SqlConnectionInfo GetActiveWindowConnectionInfo()
        {
            var scriptFactory = Microsoft.SqlServer.Management.UI.VSIntegration.ServiceCache.ScriptFactory;
            CurrentlyActiveWndConnectionInfo currentlyActiveWndConnectionInfo = scriptFactory.CurrentlyActiveWndConnectionInfo;
            UIConnectionInfo uiConnInfo = currentlyActiveWndConnectionInfo?.UIConnectionInfo;

            // Without an active connected query window the result is null.
            if (uiConnInfo == null)
            {
                return null;
            }

            return ConvertToSqlConnectionInfo(uiConnInfo);
        }

        private static SqlConnectionInfo ConvertToSqlConnectionInfo(UIConnectionInfo uiConnInfo)
        {
            SqlConnectionInfo connectionInfo = new SqlConnectionInfo
            {
                ServerName = uiConnInfo.ServerName,
                UserName = uiConnInfo.UserName
            };

            // An empty password is taken to mean Windows integrated authentication.
            if (string.IsNullOrEmpty(uiConnInfo.Password))
            {
                connectionInfo.UseIntegratedSecurity = true;
            }
            else
            {
                connectionInfo.Password = uiConnInfo.Password;
            }
            connectionInfo.DatabaseName = uiConnInfo.AdvancedOptions["DATABASE"];

            // Short timeouts keep a server probe made during key press handling from blocking for
            // long.
            connectionInfo.ConnectionTimeout = 3;
            connectionInfo.QueryTimeout = 5;

            return connectionInfo;
        }
    }
}

/*
 * Writes one row per finished long-table task into the CCLTTaskLog table of the system database,
 * stamped with the server's UTC time.
 */
using System;
using Torrira.Common.DataAccessLayer;
using Torrira.Common.Logging;
using Torrira.Service;
using DirectoryServer;
namespace Torrira.Business.LongTable
{
    [Serializable]
    public class LongTableLogger
    {
        public static void AddLogMessage(string _userName, string _sender, string _subject, string _message, bool _success)
        {
            VxDbClient client = null;
            try
            {
                client = GetVxDbClient();
                string query = "INSERT INTO [dbo].[CCLTTaskLog] ([userName], [moduleName], [title], [message], [notificationDate], [success]) VALUES (@userName, @moduleName, @title, @message, GETUTCDATE(), @success);";
                // All values are passed as parameters, so message text containing quotes or line
                // breaks needs no escaping.
                client.ExecuteNonQuery(query,
                    new VxDbParameter(VxDbType.SqlServer, "@userName", _userName),
                    new VxDbParameter(VxDbType.SqlServer, "@moduleName", _sender),
                    new VxDbParameter(VxDbType.SqlServer, "@title", _subject),
                    new VxDbParameter(VxDbType.SqlServer, "@message", _message),
                    new VxDbParameter(VxDbType.SqlServer, "@success", _success));
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so callers that log from a finally block are
                // not interrupted by the log write.
                Common.Logging.VxLogger.Instance.LogError(ex);
            }
            finally
            {
                // The client is disposed whether or not the insert succeeded.
                if (client != null)
                {
                    client.Dispose();
                    client = null;
                }
            }
        }

        private static VxDbClient GetVxDbClient()
        {
            // Same connection lookup as the importer: the system database of the system directory
            // server's primary SQL server.
            VxSQLServer sqlSrv = (VxSQLServer)DirectoryServerService.Instance.GetSystemDirectoryServer(uint.MaxValue).GetPrimarySqlServer();
            string connStr = sqlSrv.SqlServer.GetConnectionString(sqlSrv.SystemDatabase, true);
            return new VxDbClient(VxDbType.SqlServer, connStr);
        }
    }
}

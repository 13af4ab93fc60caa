/*
 * Creates SQL commands with an optional transaction and a timeout in seconds read from
 * sqlQueryTimeout, 300 by default.
 */
using System.Data.SqlClient;

namespace Torrira.Service.IntegrationService.Data
{
    public static class SqlCommandFactory
    {
        public static SqlCommand Create(string cmdText, SqlConnection connection, SqlTransaction transaction = null)
        {
            return new SqlCommand(cmdText, connection, transaction)
            {
                CommandTimeout = ConfigService.Instance.GetInt("sqlQueryTimeout", 300)
            };
        }
    }
}

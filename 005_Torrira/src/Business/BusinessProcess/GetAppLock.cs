/*
 * Requests a SQL Server application lock through sp_getapplock, using the caller's connection and
 * transaction, and returns the procedure's code unchanged. The batch stores the return code in @RC
 * and then selects it, so ExecuteScalar can read it as a single value.
 */
using System.Data.SqlClient;

namespace Torrira.Business.BusinessProcess
{
    public class GetAppLock
    {
        private const string CommandText = "\r\nDECLARE @RC int;\r\nEXEC @RC = sp_getapplock @Resource, @LockMode, @LockOwner, @LockTimeout, @DbPrincipal;\r\nSELECT @RC;\r\n";

        /// <summary>
        /// By default the lock is owned by the transaction, waits with no timeout (-1) and is
        /// checked against public. A transaction owner needs an open transaction, and the lock ends
        /// with that transaction. A return of 0 or 1 means granted; negative values mean not
        /// granted.
        /// </summary>
        public int Execute(
            SqlConnection connection,
            SqlTransaction transaction,
            string resource,
            string lockMode,
            string lockOwner = "Transaction",
            int lockTimeout = -1,
            string dbPrincipal = "public")
        {
            using (var command = new SqlCommand(CommandText, connection, transaction))
            {
                command.Parameters.Add("@Resource", System.Data.SqlDbType.NVarChar, 255).Value = resource;
                command.Parameters.Add("@LockMode", System.Data.SqlDbType.VarChar, 32).Value = lockMode;
                command.Parameters.Add("@LockOwner", System.Data.SqlDbType.VarChar, 32).Value = lockOwner;
                command.Parameters.Add("@LockTimeout", System.Data.SqlDbType.Int).Value = lockTimeout;
                command.Parameters.Add("@DbPrincipal", System.Data.SqlDbType.NVarChar, 128).Value = dbPrincipal;

                var returnCode = (int)command.ExecuteScalar();
                return returnCode;
            }
        }
    }

}

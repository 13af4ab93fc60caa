/*
 * Central factory for the data layer's system and project database clients, its directory-server
 * sessions and its ID generator values. A project connection is resolved by asking the directory
 * for the project's SQL server, or its replication server. That server is set as the provider's
 * project context before a connection is requested. Directory sessions log in with a user ID and
 * password generated on each call for this class. The client creators copy only a connection
 * string into a new VxDbClient, which the caller then owns.
 */
using System;
using Torrira.Service;
using System.Data;
using Torrira.Common.DataAccessLayer;
using DirectoryServer;
using Torrira.Common.Logging;
using Torrira.Common.Business;


namespace Torrira.Data
{
    [Serializable]
    public class BaseBusinessClass
    {
        public BaseBusinessClass()
        {
        }

        public static IDbConnection GetSystemDBConnection()
        {
            try
            {
                return ProviderFactory.Instance.GetSystemDBConnection();
            }
            catch (Exception e)
            {
                // The original exception is logged, then rethrown as a plain Exception carrying
                // only its message text, so the inner exception survives only in the log.
                VxLogger.Instance.LogError("Torrira.Data.BaseBusinessClass: Error during GetSystemDBConnection. ", e);
                throw new Exception("Torrira.Data.BaseBusinessClass: Error during GetSystemDBConnection. " + e.Message);
            }
        }

        public static IDbConnection GetProjectDBConnection(int _projectID)
        {
            return GetProjectDBConnection(_projectID, false);
        }

        /// <summary>
        /// Replication is used only when the caller asks for it, the project has it enabled and a
        /// replication server is configured. For example, passing true with replication disabled
        /// still yields the primary server.
        /// </summary>
        public static IDbConnection GetProjectDBConnection(int _projectID, bool _useReplicationServerIfEnabled)
        {
            try
            {
                string id = DirSrvLoginInfoGenerator.GetDynamicUserID("Torrira.Data.BaseBusinessClass");
                string pwd = DirSrvLoginInfoGenerator.GetDynamicPwdForUserID(id);

                DirectoryServerClient dirsrv = DirectoryServerService.Instance.GetSystemDirectoryServer(id, "system", pwd);

                VxInterviewerField projectDetails = (VxInterviewerField)dirsrv.GetInterviewerField((uint)_projectID);
                bool useReplication = _useReplicationServerIfEnabled && projectDetails.ReplicationEnabled && projectDetails.ReplicationSQLServer != null;
                IVxSQLServer server;
                if (useReplication)
                {
                    server = projectDetails.ReplicationSQLServer;
                }
                else
                {
                    server = projectDetails.SQLServer;
                }

                IProviderFactory factory = ProviderFactory.Instance;
                // SetProjectContext must run before GetProjectConnection so that the connection
                // targets the server chosen above.
                factory.SetProjectContext(_projectID, server);

                IDbConnection conn = factory.GetProjectConnection(_projectID, false);
                // The replication server is probed by opening and closing a connection. If that
                // fails, the method calls itself with replication off, which goes to the primary
                // server and cannot recurse again.
                if (useReplication)
                {
                    try
                    {
                        conn.Open();
                        conn.Close();
                    }
                    catch
                    {
                        return GetProjectDBConnection(_projectID, false);
                    }
                }

                return conn;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// LogError: logs exceptions in the error log
        /// </summary>
        public static void LogError(string _errorMsg)
        {
            VxLogger.Instance.LogError(_errorMsg);
        }

        public static VxDbClient CreateSystemDbClient()
        {
            try
            {
                VxDbClient db = new VxDbClient();
                IDbConnection conn = BaseBusinessClass.GetSystemDBConnection();
                // Only the connection string is taken over, and null is returned when the provider
                // gives no connection. Any failure is logged and rethrown as a plain Exception.
                if (conn != null)
                {
                    db.ConnectionString = conn.ConnectionString;
                    return db;
                }
                return null;
            }
            catch (Exception e)
            {
                string err = "Torrira.Data.BaseBusinessClass: Error during CreateSystemDbClient. ";
                VxLogger.Instance.LogError(err, e);
                throw new Exception(err + e.Message);
            }
        }

        /// <summary>
        /// These overloads default to the primary server and a non-persistable client; the uint
        /// form casts the ID to int.
        /// </summary>
        public static VxDbClient CreateProjectDbClient(uint _projectID)
        {
            return CreateProjectDbClient((int)_projectID, false, false);
        }

        public static VxDbClient CreateProjectDbClient(int _projectID)
        {
            return CreateProjectDbClient(_projectID, false, false);
        }

        public static VxDbClient CreateProjectDbClient(int _projectID, bool _useReplicationServerIfEnabled)
        {
            return CreateProjectDbClient(_projectID, _useReplicationServerIfEnabled, false);
        }

        public static VxDbClient CreateProjectDbClient(int _projectID, bool _useReplicationServerIfEnabled, bool _persistableConnection)
        {
            VxDbClient db = new VxDbClient(_persistableConnection);
            IDbConnection conn = BaseBusinessClass.GetProjectDBConnection(_projectID, _useReplicationServerIfEnabled);
            // A null connection yields a null client, so callers must check the result.
            if (conn == null) return null;

            db.ConnectionString = conn.ConnectionString;
            // The command timeout comes from the VxClientCommandTimeout setting, falling back to
            // 600.
            db.CommandTimeout = ((IConfiguration)ConfigService.Instance).GetInt("VxClientCommandTimeout", 600);
            return db;
        }

        /// <summary>
        /// Logs in with the same generated credentials and system login as GetProjectDBConnection,
        /// asking the service again on each call.
        /// </summary>
        public static DirectoryServerClient GetWorkingDirectoryServer()
        {
            string id = DirSrvLoginInfoGenerator.GetDynamicUserID("Torrira.Data.BaseBusinessClass");
            string pwd = DirSrvLoginInfoGenerator.GetDynamicPwdForUserID(id);

            return DirectoryServerService.Instance.GetSystemDirectoryServer(id, "system", pwd);
        }

        public static int GetCurrentIDFromGenerator(string _generatorID)
        {
            VxDbClient objPM = CreateSystemDbClient();

            // Reads the generator's next value without advancing it. A generator with no row makes
            // Rows[0] throw.
            string sqlNextID = "select int_NextID from gen_NextID where vch_TableID = @TableName";

            VxDbParameter[] parms = new VxDbParameter[] {
                                        new VxDbParameter(VxDbType.SqlServer, "@TableName", _generatorID)
                                        };

            DataSet ds = objPM.ExecuteQuery(sqlNextID, parms);

            return (int)ds.Tables[0].Rows[0]["int_NextID"];
        }

        public static int GetNewIDFromGenerator(string _generatorID)
        {
            VxDbClient objPM = CreateSystemDbClient();

            // Reserves a single value (NumberCount 1) through up_get_nextID and returns the NextID
            // of the first result row.
            VxDbParameter[] parms = new VxDbParameter[] {
                                        new VxDbParameter(VxDbType.SqlServer, "@TableName", _generatorID),
                                        new VxDbParameter(VxDbType.SqlServer, "@NumberCount", 1)
                                        };

            DataSet ds = objPM.ExecuteStoredProc("up_get_nextID", parms);

            return (int)ds.Tables[0].Rows[0]["NextID"];
        }

        /// <summary>
        /// LogException: logs exceptions in the error log
        /// </summary>
        public static void LogException(Exception _e)
        {
            VxLogger.Instance.LogError("BaseBusinessClass LogException", _e);
        }
    }
}

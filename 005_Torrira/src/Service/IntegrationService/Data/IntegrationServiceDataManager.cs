/*
 * Reads and writes integration task rows, user lookups and time zones in the system database. Most
 * methods open their own connection through GetSqlConnection and dispose it before returning. Task
 * rows leave through ReadIntegrationTaskDTO and enter through the three-argument CreateTask. State
 * changes go through stored procedures that report success as exactly one affected row. Schedule,
 * completion and error writes run inside ExecuteQuery, which retries on SqlException.
 * CreateSystemTask is the only method that uses a transaction, and it shares its connection and
 * transaction with the three-argument CreateTask.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Newtonsoft.Json;
using Torrira.Common.Logging;
using Torrira.Service.IntegrationService.Proxies;
using Torrira.Service.IntegrationService.Tasks;
using Torrira.UnifiedSecurity.Client;

namespace Torrira.Service.IntegrationService.Data
{
    /// <summary>
    /// The class has no fields, so instances carry no state, and each connection is built from a
    /// freshly fetched connection string.
    /// </summary>
    public class IntegrationServiceDataManager
    {
        #region  DIRECTORY SERVER
        /// <summary>
        /// Builds an unopened connection to the TorriraSystem database on the primary SQL server
        /// reported by the Directory Server system client. Callers open and dispose it, so every
        /// call costs one Directory Server lookup.
        /// </summary>
        private SqlConnection GetSqlConnection()
        {
            var dsClient = DirectoryServerFacade.Current.GetSystemClient();
            // A missing system client is turned into an exception here rather than surfacing later
            // as a failure on the connection string.
            if (dsClient == null)
            {
                throw new Exception("Unable to connect to the Directory Server to get database connection string");
            }
            var connectionString = dsClient.GetPrimarySqlServer().SqlServer.GetConnectionString("TorriraSystem", true);
            return new SqlConnection(connectionString);
        }
        #endregion
        #region  HELPERS
        /// <summary>
        /// Returns default(T) when the value is DBNull or its runtime type is not exactly T. So a
        /// NULL string gives null, an int gives 0, a DateTime gives DateTime.MinValue and a bool
        /// gives false. No conversion is attempted, so an Int64 value read as int also yields 0.
        /// </summary>
        private T DbSafeCast<T>(object dbObject)
        {
            if (dbObject is DBNull || dbObject.GetType() != typeof(T))
            {
                return default(T);
            }
            return (T)dbObject;
        }
        #endregion
        #region USER
        /// <summary>
        /// Lists system users with userid above 1 that are linked through the 'usmid' page value to
        /// an object, with the object's id and name and the user's context name. k_id is cast
        /// directly and throws on NULL, while name and context fall back to null.
        /// </summary>
        public IEnumerable<UserInfoDTO> GetContextAdministrators()
        {
            var userInfo = new List<UserInfoDTO>();
            using (var cn = GetSqlConnection())
            {
                cn.Open();
                using (var cmd = SqlCommandFactory.Create(@"select o.k_id, o.name, c.ContextName from tblObjects o 
                                            inner join tblpages p on p.k_id = o.k_id 
                                            inner join USM_User u on u.userid = p.staticvalue 
                                            inner join USM_Context c on c.ContextId = u.ContextId 
                                            where o.type=4 and p.name = 'usmid' and u.systemuser=1 and u.userid>1", cn))
                {
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            userInfo.Add(new UserInfoDTO
                            {
                                Id = (int)reader["k_id"],
                                UserName = DbSafeCast<string>(reader["name"]),
                                Context = DbSafeCast<string>(reader["ContextName"])
                            });
                        }
                    }
                }
            }
            return userInfo;
        }
        #endregion
        #region TASK
        /// <summary>
        /// Counts and inserts in one transaction, creating a task only when the same creator has no
        /// task of that type with ProjectId 0, whatever ProjectId the DTO carries. Returns the new
        /// id, or 0 when a match exists; then nothing is committed and disposal discards the
        /// transaction.
        /// </summary>
        public int CreateSystemTask(IntegrationTaskDTO integrationSystemTask)
        {
            var result = 0;
            using (var cn = GetSqlConnection())
            {
                cn.Open();
                using (var transaction = cn.BeginTransaction())
                {
                    try
                    {
                        using (var cmd = SqlCommandFactory.Create(@"SELECT COUNT([Id]) FROM IS_Tasks WHERE [Type] = @type AND [CreatedBy] = @createdBy AND [ProjectId] = 0", cn, transaction))
                        {
                            cmd.Parameters.AddWithValue("type", integrationSystemTask.Type);
                            cmd.Parameters.AddWithValue("createdBy", integrationSystemTask.CreatedBy);
                            // COUNT yields an int, so the direct cast holds. Example: one matching
                            // row gives 1, creation is skipped and result stays 0.
                            if ((int)cmd.ExecuteScalar() == 0)
                            {
                                result = CreateTask(integrationSystemTask, cn, transaction);
                                transaction.Commit();
                            }
                        }
                    }
                    catch
                    {
                        // A failure in either the count or the insert undoes the transaction
                        // before the same exception is rethrown.
                        transaction.Rollback();
                        throw;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Inserts without a transaction on a connection opened just for this call.
        /// </summary>
        public int CreateTask(IntegrationTaskDTO integrationTask)
        {
            using (var cn = GetSqlConnection())
            {
                cn.Open();
                return CreateTask(integrationTask, cn, null);
            }
        }
        /// <summary>
        /// Inserts through IS_sp_CreateTask on the caller's connection, which must already be open,
        /// and the optional transaction. Type, ProxyType and Status are sent as bytes, and the
        /// DTO's Id and Result are not sent. The procedure's first returned value becomes the id,
        /// and null or DBNull gives 0.
        /// </summary>
        public int CreateTask(IntegrationTaskDTO integrationTask, SqlConnection connection, SqlTransaction transaction)
        {
            using (var cmd = SqlCommandFactory.Create("IS_sp_CreateTask", connection, transaction))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("type", (byte)integrationTask.Type);
                cmd.Parameters.AddWithValue("proxyType", (byte)integrationTask.ProxyType);
                cmd.Parameters.AddWithValue("status", (byte)integrationTask.Status);
                cmd.Parameters.AddWithValue("projectId", integrationTask.ProjectId);
                cmd.Parameters.AddWithValue("scheduleDateTime", integrationTask.ScheduleDateTime);
                cmd.Parameters.AddWithValue("parameters", integrationTask.Parameters);
                cmd.Parameters.AddWithValue("lastExecutionDateTime", integrationTask.LastExecutionDateTime);
                cmd.Parameters.AddWithValue("createdBy", integrationTask.CreatedBy);
                cmd.Parameters.AddWithValue("creationDate", integrationTask.CreationDate);
                var retVal = cmd.ExecuteScalar();
                return (retVal != null && retVal != DBNull.Value) ? Convert.ToInt32(retVal) : 0;
            }
        }
        /// <summary>
        /// Loads all rows into memory before the connection closes, then returns them ordered by
        /// ScheduleDateTime. The OrderBy is deferred, so the sort reruns on each enumeration, and
        /// equal times keep the procedure's order.
        /// </summary>
        public IEnumerable<IntegrationTaskDTO> GetIntegrationTasks()
        {
            var integrationTasks = new List<IntegrationTaskDTO>();
            using (var cn = GetSqlConnection())
            {
                using (var cmd = SqlCommandFactory.Create("IS_sp_GetTasks", cn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cn.Open();
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            integrationTasks.Add(ReadIntegrationTaskDTO(reader));
                        }
                    }
                }
            }
            return integrationTasks.OrderBy(x => x.ScheduleDateTime);
        }
        /// <summary>
        /// Returns the project's tasks in the order IS_sp_GetTopTasksByProject gives them, with no
        /// further sorting.
        /// </summary>
        public IEnumerable<IntegrationTaskDTO> GetIntegrationTasks(int projectId)
        {
            var integrationTasks = new List<IntegrationTaskDTO>();
            using (var cn = GetSqlConnection())
            {
                using (var cmd = SqlCommandFactory.Create("IS_sp_GetTopTasksByProject", cn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("projectId", projectId);
                    cn.Open();
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            integrationTasks.Add(ReadIntegrationTaskDTO(reader));
                        }
                    }
                }
            }
            return integrationTasks;
        }

        /// <summary>
        /// Id, Type, ProxyType, Status, ScheduleDateTime, CreatedBy and CreationDate are cast
        /// directly and throw on NULL or a mismatched type. ProjectId, Parameters,
        /// LastExecutionDateTime and Result fall back to 0, null or DateTime.MinValue. Every task
        /// query here uses this mapper, so each must return all eleven columns.
        /// </summary>
        private IntegrationTaskDTO ReadIntegrationTaskDTO(IDataRecord reader)
        {
            return new IntegrationTaskDTO
            {
                Id = (int)reader["Id"],
                Type = (TaskType)reader["Type"],
                ProxyType = (Proxies.ProxyType)reader["ProxyType"],
                Status = (TaskStatus)reader["Status"],
                ProjectId = DbSafeCast<int>(reader["ProjectId"]),
                ScheduleDateTime = (DateTime)reader["ScheduleDateTime"],
                Parameters = DbSafeCast<string>(reader["Parameters"]),
                LastExecutionDateTime = DbSafeCast<DateTime>(reader["LastExecutionDateTime"]),
                Result = DbSafeCast<string>(reader["Result"]),
                CreatedBy = (int)reader["CreatedBy"],
                CreationDate = (DateTime)reader["CreationDate"]
            };
        }

        /// <summary>
        /// The three state setters each send only the task id and return true only when exactly one
        /// row is reported affected. None of them retries, unlike the completion methods.
        /// </summary>
        public bool SetTaskRunning(IntegrationTaskDTO integrationTask)
        {
            using (var cn = GetSqlConnection())
            {
                using (var cmd = SqlCommandFactory.Create("IS_sp_SetTaskRunning", cn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("id", integrationTask.Id);
                    cn.Open();
                    return cmd.ExecuteNonQuery() == 1;
                }
            }
        }

        public bool SetTaskSuspended(IntegrationTaskDTO integrationTask)
        {
            using (var cn = GetSqlConnection())
            {
                using (var cmd = SqlCommandFactory.Create("IS_sp_SetTaskSuspended", cn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("id", integrationTask.Id);
                    cn.Open();
                    return cmd.ExecuteNonQuery() == 1;
                }
            }
        }
        public bool SetTaskIdle(IntegrationTaskDTO integrationTask)
        {
            using (var cn = GetSqlConnection())
            {
                using (var cmd = SqlCommandFactory.Create("IS_sp_SetTaskIdle", cn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("id", integrationTask.Id);
                    cn.Open();
                    return cmd.ExecuteNonQuery() == 1;
                }
            }
        }
        /// <summary>
        /// Only userId reaches IS_sp_GetTaskUserInfo; taskId is just copied onto the result. With
        /// several rows the last one wins, and with none the result is null. UserId is unboxed as a
        /// long and narrowed to int, and the stored password passes through
        /// RoleSecurity.DecryptPassword.
        /// </summary>
        public UserInfoDTO GetTaskUserInfo(int taskId, int userId)
        {
            UserInfoDTO result = null;
            using (var cn = GetSqlConnection())
            {
                using (var cmd = SqlCommandFactory.Create("IS_sp_GetTaskUserInfo", cn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("id", userId);
                    cn.Open();
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            result = new UserInfoDTO
                            {
                                TaskId = taskId,
                                Id = (int)(long)reader["UserId"],
                                UserName = DbSafeCast<string>(reader["UserName"]),
                                Password = RoleSecurity.DecryptPassword(DbSafeCast<string>(reader["Password"])),
                                Email = DbSafeCast<string>(reader["Email"]),
                                Context = DbSafeCast<string>(reader["ContextName"]),
                                Trusted = DbSafeCast<bool>(reader["Trusted"])
                            };
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Wrapped in ExecuteQuery, so SQL errors are retried a bounded number of times. The bool result is
        /// discarded.
        /// </summary>
        public void UpdateTaskSchedule(IntegrationTaskDTO integrationTaskDTO)
        {
            ExecuteQuery<bool>(() =>
            {
                // The connection and command are created inside the lambda, so each retry by
                // ExecuteQuery starts with a new connection.
                using (var cn = GetSqlConnection())
                {
                    using (var cmd = SqlCommandFactory.Create("IS_sp_UpdateTaskSchedule", cn))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("id", integrationTaskDTO.Id);
                        cmd.Parameters.AddWithValue("scheduleDateTime", integrationTaskDTO.ScheduleDateTime);
                        cn.Open();
                        return cmd.ExecuteNonQuery() == 1;
                    }
                }
            });
        }
        /// <summary>
        /// Writes the final status and result text through IS_sp_SetTaskCompleted under
        /// ExecuteQuery's retry. Returns true when exactly one row changes. Both public completion
        /// paths end here.
        /// </summary>
        private bool SetTaskCompleted(int integrationTaskId, TaskStatus status, string result)
        {
            return ExecuteQuery<bool>(() =>
            {
                using (var cn = GetSqlConnection())
                {
                    using (var cmd = SqlCommandFactory.Create("IS_sp_SetTaskCompleted", cn))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("id", integrationTaskId);
                        cmd.Parameters.AddWithValue("status", status);
                        cmd.Parameters.AddWithValue("result", result);
                        cn.Open();
                        return cmd.ExecuteNonQuery() == 1;
                    }
                }
            });
        }
        /// <summary>
        /// Stores the whole result object as JSON text and takes the task status from that same
        /// object.
        /// </summary>
        public bool SetTaskCompleted(int integrationTaskId, IntegrationTaskResult integrationTaskResult)
        {
            return SetTaskCompleted(integrationTaskId, integrationTaskResult.Status, JsonConvert.SerializeObject(integrationTaskResult));
        }
        /// <summary>
        /// Serializes the failure to JSON and stores it with status Error. For a WebException, the
        /// HTTP status description is appended after a space, or nothing without a response, and
        /// the response body is read fully into Response. Otherwise the first inner exception is
        /// used, or the aggregate itself when it has none.
        /// </summary>
        public bool SetTaskError(int integrationTaskId, AggregateException exception)
        {
            string result = string.Empty;
            if (exception.InnerException is WebException)
            {
                var innerException = (WebException)exception.InnerException;
                // Example: a WebException whose response has status description Not Found gives
                // its own message followed by " Not Found".
                var statusDescription = innerException.Response == null ? "" : ((HttpWebResponse)innerException.Response).StatusDescription;
                var integrationTaskResultException = new IntegrationTaskResultWebException
                {
                    Message = innerException.Message + " " + statusDescription,
                    WebExceptionStatus = innerException.Status,
                    Exception = innerException
                };
                if (innerException.Response != null)
                {
                    using (var stream = innerException.Response.GetResponseStream())
                    {
                        using (var sr = new StreamReader(stream))
                        {
                            integrationTaskResultException.Response = sr.ReadToEnd();
                        }
                    }
                }
                result = JsonConvert.SerializeObject(integrationTaskResultException);
            }
            else
            {
                var ex = exception.InnerException == null ? exception : exception.InnerException;
                var integrationTaskResultException = new IntegrationTaskResultException()
                {
                    Message = ex.Message,
                    Exception = ex
                };
                result = JsonConvert.SerializeObject(integrationTaskResultException);
            }
            return SetTaskCompleted(integrationTaskId, TaskStatus.Error, result);
        }
        #endregion
        #region diverse
        /// <summary>
        /// Reads the whole TimeZones table with direct casts, so a NULL in any column, or a gmtbias
        /// that is not a SQL float, throws.
        /// </summary>
        public IEnumerable<TimeZoneDTO> GetTimeZones()
        {
            var timeZones = new List<TimeZoneDTO>();
            using (var cn = GetSqlConnection())
            {
                using (var cmd = SqlCommandFactory.Create(@"SELECT [id], [display_en], [gmtbias] FROM [dbo].[TimeZones]", cn))
                {
                    cn.Open();
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            timeZones.Add(new TimeZoneDTO
                            {
                                Id = (int)reader["id"],
                                Name = (string)reader["display_en"],
                                UTCOffset = (double)reader["gmtbias"]
                            });
                        }
                    }
                }
            }
            return timeZones;
        }
        #endregion
        #region integration task
        /// <summary>
        /// Overwrites one task's parameters text. Unlike the schedule and completion updates it
        /// does not retry and ignores the affected row count.
        /// </summary>
        public void UpdateTaskParameters(int integrationTaskId, string parameters)
        {
            using (var cn = GetSqlConnection())
            {
                using (var cmd = SqlCommandFactory.Create("IS_sp_UpdateTaskParameters", cn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("id", integrationTaskId);
                    cmd.Parameters.AddWithValue("parameters", parameters);
                    cn.Open();
                    cmd.ExecuteNonQuery();
                }
            }
        }
        /// <summary>
        /// Returns tasks with the given status in the procedure's order, each mapped by
        /// ReadIntegrationTaskDTO.
        /// </summary>
        public IEnumerable<IntegrationTaskDTO> GetTasksByStatus(TaskStatus status)
        {
            var integrationTasks = new List<IntegrationTaskDTO>();
            using (var cn = GetSqlConnection())
            {
                using (var cmd = SqlCommandFactory.Create("IS_sp_GetTasksByStatus", cn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("status", status);
                    cn.Open();
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            integrationTasks.Add(ReadIntegrationTaskDTO(reader));
                        }
                    }
                }
            }
            return integrationTasks;
        }
        /// <summary>
        /// Same shape as GetTasksByStatus, filtered by task type instead.
        /// </summary>
        public IEnumerable<IntegrationTaskDTO> GetTasksByType(TaskType type)
        {
            var integrationTasks = new List<IntegrationTaskDTO>();
            using (var cn = GetSqlConnection())
            {
                using (var cmd = SqlCommandFactory.Create("IS_sp_GetTasksByType", cn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("type", type);
                    cn.Open();
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            integrationTasks.Add(ReadIntegrationTaskDTO(reader));
                        }
                    }
                }
            }
            return integrationTasks;
        }
        #endregion
        /// <summary>
        /// Recursive retry on SqlException. Calls up to attempt
        /// NumberOfRetryBeforeWaiting + 1 retry at once, and the next one sleeps first. With the
        /// defaults, attempts 0 to 3 retry immediately, then one retry waits 10 minutes; a failure
        /// after that propagates. Any other exception propagates.
        /// </summary>
        private Return ExecuteQuery<Return>(Func<Return> query, int attempt = 0)
        {
            try
            {
                return query();
            }
            catch (SqlException sqlException)
            {
                // Both limits are reread from configuration on every failure, so changed settings
                // apply to the next attempt.
                if (attempt > ConfigService.Instance.GetInt("NumberOfRetryBeforeWaiting", 3) + 1)
                {
                    throw;
                }
                // The wait is QueryFailureRetryWaitTime minutes in milliseconds: the default 10
                // gives 600000 ms, and the calling thread blocks for all of it.
                if (attempt > ConfigService.Instance.GetInt("NumberOfRetryBeforeWaiting", 3))
                {
                    // Wait and retry
                    Thread.Sleep(ConfigService.Instance.GetInt("QueryFailureRetryWaitTime", 10) * 60000);
                    // Logging is guarded so a logging failure cannot stop the retry that follows.
                    try
                    {
                        VxLogger.Instance.LogError($"Error when executing query ({query.Method.ToString()}), execution will retry in {ConfigService.Instance.GetInt("QueryFailureRetryWaitTime", 10)} min.", sqlException);
                    }
                    catch { }
                }
                // The pre-increment passes the next attempt number, and the limit check above
                // bounds the recursion depth.
                return ExecuteQuery(query, ++attempt);
            }
            catch
            {
                throw;
            }
        }
    }
}

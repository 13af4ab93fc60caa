/*
 * Provides static data-access operations behind the dashboards, the synchronization-log views and
 * the interviewer assignment views. Most public methods open a database client with
 * CreateSystemDbClient and run a stored procedure or a composed SQL string, then release the
 * client in a finally block. Read methods hand back DataSets, DataTables or lists of
 * TorriraDashboard, DashboardColumn and DashboardObjectType built from result rows. Write methods
 * maintain per-user column definitions, column labels, DashboardByQuotas selections and SynchroLog
 * rows. GetDashboardColumns with three arguments and GetDashboardColumnId call
 * InitUserDashboardFramework and read again when the first read comes back empty, so a user's
 * first request seeds their dashboard rows. The class holds no fields, so calls share only
 * database state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Diagnostics;
using DirectoryServer;
using Torrira.Business.LogicalExpression.Sql;
using Torrira.Common.Collections;
using Torrira.Common.DataAccessLayer;
using Torrira.Common.Logging;
using Torrira.Data;
using Torrira.Service;

namespace Torrira.Business.Dashboard
{
    /// <summary>
    /// The class has no instance state: every member except the empty constructor and the nested
    /// enum is static. Each operation gets its own database client rather than sharing a
    /// connection, so consecutive calls from a caller are never part of one transaction unless a
    /// single method opens one itself.
    /// </summary>
    [Serializable]
    public class DashboardManager : BaseBusinessClass
    {
        /// <summary>
        /// Seeds the dashboard rows for a context and user by running sp_Dashboard_init, and
        /// returns nothing. Any exception from client creation or the procedure reaches the caller
        /// after the finally block has disposed the client. GetDashboardColumns with three
        /// arguments and GetDashboardColumnId call this when their first read finds nothing, then
        /// read again.
        /// </summary>
        public static void InitUserDashboardFramework(int _contextId, int _userId)
        {
            // Starting at null lets the finally block tell whether CreateSystemDbClient got far
            // enough to hand back a client before it tries to dispose it.
            VxDbClient client = null;
            try
            {
                client = CreateSystemDbClient();
                VxDbParameter[] parameter = new[]
                {
                        new VxDbParameter(VxDbType.Integer, "@contextId", _contextId),
                        new VxDbParameter(VxDbType.Integer, "@userId", _userId)
                    };
                client.ExecuteNonQueryStoredProc("sp_Dashboard_init", parameter);
            }
            finally
            {
                if (client != null)
                {
                    client.Dispose();
                    // Clearing the local after Dispose is a pattern repeated in every finally
                    // block in this class; it has no effect outside the method.
                    client = null;
                }
            }
        }
        /// <summary>
        /// Convenience overload that passes false for includeColumns, so the stored procedure is
        /// asked for dashboard properties only and the TorriraDashboard constructor is told not to
        /// read columns.
        /// </summary>
        public static TorriraDashboard GetDashboard(int _contextId, int _dashType, int _userId)
        {
            return GetDashboard(_contextId, _dashType, _userId, false);
        }

        public static TorriraDashboard GetDashboard(int _contextId, int _dashType, int _userId, bool _includeColumns)
        {
            VxDbClient client = null;
            DataSet dsResult = null;
            try
            {
                client = CreateSystemDbClient();
                VxDbParameter[] parameter = new[]
                {
                        new VxDbParameter(VxDbType.Integer, "@contextId", _contextId),
                        new VxDbParameter(VxDbType.Integer, "@type", _dashType),
                        new VxDbParameter(VxDbType.Integer, "@userId", _userId),
                        new VxDbParameter(VxDbType.Integer, "@includeColumns", _includeColumns)
                    };
                // No null or empty check follows this call; whatever the procedure returns goes
                // straight to the TorriraDashboard constructor.
                dsResult = client.ExecuteStoredProc("sp_Dashboard_get", parameter);
                return new TorriraDashboard(dsResult, _includeColumns);
            }
            finally
            {
                if (client != null)
                {
                    client.Dispose();
                    client = null;
                }
                if (dsResult != null)
                {
                    dsResult.Dispose();
                    dsResult = null;
                }
            }
        }
        /// <summary>
        /// Lists the dashboards of a context, one TorriraDashboard per row of the first result
        /// table. The client is created before the try block, so a failure inside
        /// CreateSystemDbClient propagates with nothing to clean up.
        /// </summary>
        public static List<TorriraDashboard> GetDashboardList(int _contextId)
        {
            VxDbClient client = CreateSystemDbClient();
            DataSet dsResult = null;
            try
            {
                VxDbParameter[] parameter = new[]
                {
                        new VxDbParameter(VxDbType.Integer, "@contextId", _contextId)
                    };
                dsResult = client.ExecuteStoredProc("sp_DashboardByContext_get", parameter);
                // A null DataSet or one with no tables yields null, while a first table with no
                // rows yields an empty list; GetDashboardColumnId treats both outcomes the same
                // way and seeds the user's dashboards.
                if (dsResult == null || dsResult.Tables.Count == 0)
                {
                    return null;
                }
                List<TorriraDashboard> oList = new List<TorriraDashboard>();
                foreach (DataRow row in dsResult.Tables[0].Rows)
                {
                    oList.Add(new TorriraDashboard(row));
                }
                return oList;
            }
            finally
            {
                if (client != null)
                {
                    client.Dispose();
                    client = null;
                }
                if (dsResult != null)
                {
                    dsResult.Dispose();
                    dsResult = null;
                }
            }
        }
        /// <summary>
        /// Returns one DashboardObjectType per row of the first table from sp_DashboardType_get,
        /// which is called without parameters. The result is null when the procedure returns
        /// nothing or a DataSet without tables.
        /// </summary>
        public static List<DashboardObjectType> GetDashboardObjectTypes()
        {
            VxDbClient client = null;
            DataSet dsResult = null;
            try
            {
                client = CreateSystemDbClient();
                dsResult = client.ExecuteStoredProc("sp_DashboardType_get", null);
                if (dsResult == null)
                {
                    return null;
                }
                if (dsResult.Tables.Count == 0)
                {
                    // The finally block here only disposes the client, so the empty DataSet is
                    // disposed on this path before returning null.
                    dsResult.Dispose();
                    dsResult = null;
                    return null;
                }
                List<DashboardObjectType> oList = new List<DashboardObjectType>();
                foreach (DataRow row in dsResult.Tables[0].Rows)
                {
                    oList.Add(new DashboardObjectType(row));
                }
                return oList;
            }
            finally
            {
                if (client != null)
                {
                    client.Dispose();
                    client = null;
                }
            }
        }
        /// <summary>
        /// Returns the raw DataSet from sp_DashboardColumn_get for one column id. The DataSet is
        /// not disposed here, so the caller owns it and must dispose it. Null is returned when the
        /// procedure gives nothing or no tables.
        /// </summary>
        public static DataSet GetDashboardColumn(int _columnId)
        {
            VxDbClient client = null;
            DataSet dsResult = null;
            try
            {
                client = CreateSystemDbClient();
                var parameter = new[]
                {
                    new VxDbParameter(VxDbType.Integer, "@columnId", _columnId)
                };
                dsResult = client.ExecuteStoredProc("sp_DashboardColumn_get", parameter);
                if (dsResult == null)
                {
                    return null;
                }
                if (dsResult.Tables.Count == 0)
                {
                    dsResult.Dispose();
                    dsResult = null;
                    return null;
                }
                return dsResult;
            }
            finally
            {
                if (client != null)
                {
                    client.Dispose();
                    client = null;
                }
            }
        }
        /// <summary>
        /// Reads a dashboard's columns through sp_DashboardColumnsByType_get, passing _isCustom
        /// through as given. Unlike the three-argument overload it does not seed anything when the
        /// result is empty; it returns null only for a missing DataSet or one without tables, and
        /// an empty table is returned as is. The caller owns the returned DataSet.
        /// </summary>
        public static DataSet GetDashboardColumns(int _contextId, int _dashboardId, int _userId, bool _isCustom)
        {
            VxDbClient client = null;
            DataSet dsResult = null;
            try
            {
                client = CreateSystemDbClient();
                var parameter = new[]
                {
                        new VxDbParameter(VxDbType.Integer, "@contextId", _contextId),
                        new VxDbParameter(VxDbType.Integer, "@dashboardId", _dashboardId),
                        new VxDbParameter(VxDbType.Integer, "@userId", _userId),
                        new VxDbParameter(VxDbType.Integer, "@isCustom", _isCustom)
                    };
                dsResult = client.ExecuteStoredProc("sp_DashboardColumnsByType_get", parameter);
                if (dsResult == null)
                {
                    return null;
                }
                if (dsResult.Tables.Count == 0)
                {
                    dsResult.Dispose();
                    dsResult = null;
                    return null;
                }
                return dsResult;
            }
            finally
            {
                if (client != null)
                {
                    client.Dispose();
                    client = null;
                }
            }
        }
        public static DataSet GetDashboardColumns(int _contextId, int _dashboardId, int _userId)
        {
            VxDbClient client = null;
            DataSet dsResult = null;
            try
            {
                client = CreateSystemDbClient();
                var parameter = new[]
                {
                        new VxDbParameter(VxDbType.Integer, "@contextId", _contextId),
                        new VxDbParameter(VxDbType.Integer, "@dashboardId", _dashboardId),
                        new VxDbParameter(VxDbType.Integer, "@userId", _userId),
                        new VxDbParameter(VxDbType.Integer, "@isCustom", false)
                    };
                dsResult = client.ExecuteStoredProc("sp_DashboardColumnsByType_get", parameter);
                // "Nothing" covers four cases checked left to right: no DataSet, no tables, a
                // first table without rows, or a first row with no items. For example, a user who
                // has never opened the dashboard gets zero rows on the first read, so seeding runs
                // and the second read returns the new rows.
                if (dsResult == null || dsResult.Tables.Count == 0 || dsResult.Tables[0].Rows.Count == 0
                    || dsResult.Tables[0].Rows[0].ItemArray.Count() == 0)
                {
                    // InitUserDashboardFramework opens and disposes its own client, so the seeding
                    // runs on a separate connection while the retry below reuses this method's
                    // client.
                    InitUserDashboardFramework(_contextId, _userId);
                    dsResult = client.ExecuteStoredProc("sp_DashboardColumnsByType_get", parameter);
                }
                // After a retry only the table count is checked, so a table that is still empty is
                // returned to the caller rather than null.
                if (dsResult.Tables.Count == 0)
                {
                    dsResult.Dispose();
                    dsResult = null;
                    return null;
                }
                return dsResult;
            }
            finally
            {
                if (client != null)
                {
                    client.Dispose();
                    client = null;
                }
            }
        }

        /// <summary>
        /// Replaces one user's stratum selections for one dashboard column. It deletes every
        /// DashboardByQuotas row for that user, column and any project in the dictionary's keys,
        /// then inserts one row per project and stratum, both inside one transaction. For example,
        /// user 7, column 4 and {12: [1, 3], 15: [2]} give a delete for projects 12 and 15 followed
        /// by inserts of (7, 4, 12, 1), (7, 4, 12, 3) and (7, 4, 15, 2). A project listed with an
        /// empty array loses its old rows and gains none.
        /// </summary>
        public static void SaveDBQProjectsStrats(Dictionary<int, int[]> projectStratas, int currentDashboardColumnId, int userId)
        {
            // The project ids are joined with ", " into the IN list, so the delete covers exactly
            // the projects being rewritten and leaves other projects of the same user and column
            // alone.
            string deleteQuery = string.Format("DELETE FROM DashboardByQuotas WHERE userId='{0}' AND columnId='{1}' AND projectId IN ({2});",
    userId, currentDashboardColumnId, string.Join(", ", projectStratas.Keys));

            // Every insert statement is appended to this one string and sent as a single batch; it
            // stays empty when every stratum array is empty.
            string insertQuery = string.Empty;
            foreach (KeyValuePair<int, int[]> ps in projectStratas)
            {
                foreach (int i in ps.Value)
                {
                    insertQuery += string.Format("INSERT INTO DashboardByQuotas (userId, columnId, projectId, QtStratum) VALUES ({0}, {1}, {2}, {3});",
                        userId, currentDashboardColumnId, ps.Key, i);
                }
            }

            VxDbClient client = CreateSystemDbClient();
            if (client != null)
            {
                try
                {
                    client.BeginTransaction();
                    // deleteQuery comes from a fixed format and is never blank, so in practice
                    // this check only affects the insert step below, which is skipped when no
                    // strata were given.
                    if (!string.IsNullOrWhiteSpace(deleteQuery))
                        client.ExecuteQuery(deleteQuery);
                    if (!string.IsNullOrWhiteSpace(insertQuery))
                        client.ExecuteQuery(insertQuery);
                    // Committing after both statements makes the delete and the inserts visible
                    // together; if either throws, the catch below rolls both back.
                    client.CommitTransaction();
                    client.Dispose();
                }
                catch (Exception)
                {
                    // When the rollback itself fails, that failure is raised wrapped in a new
                    // Exception with its message, so the caller sees the rollback error instead of
                    // the original; when the rollback succeeds, the bare throw rethrows the
                    // original exception with its stack trace.
                    try
                    {
                        client.RollBackTransaction();
                    }
                    catch (Exception ex1)
                    {
                        throw new Exception(ex1.Message, ex1);
                    }
                    throw;
                }
            }
        }
        /// <summary>
        /// Returns the current user's definition of one column of a dashboard as a DashboardColumn
        /// built from the first row of sp_DashboardUserDefinition_get. The result is null when no
        /// DataSet, no table or no row comes back.
        /// </summary>
        public static DashboardColumn GetDashboardUserDefinition(int _dashboardId, int _userId, int _columnId)
        {
            VxDbClient client = null;
            DataSet dsResult = null;
            try
            {
                client = CreateSystemDbClient();
                var parameter = new[]
                {
                        new VxDbParameter(VxDbType.Integer, "@dashboardId", _dashboardId),
                        new VxDbParameter(VxDbType.Integer, "@userId", _userId),
                        new VxDbParameter(VxDbType.Integer, "@columnId", _columnId)
                    };
                dsResult = client.ExecuteStoredProc("sp_DashboardUserDefinition_get", parameter);
                // The client is released as soon as the procedure returns, before the result is
                // inspected; setting it to null keeps the finally block from disposing it a second
                // time, while the finally still covers a failure inside ExecuteStoredProc.
                client.Dispose();
                client = null;
                if (dsResult == null)
                {
                    return null;
                }
                if (dsResult.Tables.Count == 0 || dsResult.Tables[0].Rows.Count == 0)
                {
                    dsResult.Dispose();
                    dsResult = null;
                    return null;
                }
                return new DashboardColumn(dsResult.Tables[0].Rows[0]);
            }
            finally
            {
                if (client != null)
                {
                    client.Dispose();
                    client = null;
                }
            }
        }
        /// <summary>
        /// Returns the whole DataSet from sp_DashboardColumnUserlabel_getAll for a column and user,
        /// or null when there is no DataSet or no table. The DataSet is not disposed here, so the
        /// caller owns it.
        /// </summary>
        public static DataSet GetDashboardColumnLabels(int _columnId, int _userId)
        {
            DataSet dsResult = null;
            VxDbClient client = null;
            try
            {
                client = CreateSystemDbClient();
                var parameter = new[]
                                {
                    new VxDbParameter(VxDbType.Integer, "@columnId", _columnId),
                    new VxDbParameter(VxDbType.Integer, "@userId", _userId )
                };
                dsResult = client.ExecuteStoredProc("sp_DashboardColumnUserlabel_getAll", parameter);
                if (dsResult == null)
                {
                    return null;
                }
                if (dsResult.Tables.Count == 0)
                {
                    dsResult.Dispose();
                    dsResult = null;
                    return null;
                }
                return dsResult;
            }
            finally
            {
                if (client != null)
                {
                    client.Dispose();
                    client = null;
                }

            }
        }
        /// <summary>
        /// Returns only the first table from sp_DashboardColumnLabel_get for a column and language
        /// id. The DataSet is deliberately left undisposed because the returned table still belongs
        /// to it.
        /// </summary>
        public static DataTable GetDashboardColumnLabel(int _columnId, int _language)
        {
            DataSet dsResult = null;
            VxDbClient client = null;
            try
            {
                client = CreateSystemDbClient();
                var parameter = new[]
                                {
                    new VxDbParameter(VxDbType.Integer, "@columnId", _columnId),
                    new VxDbParameter(VxDbType.Integer, "@language", _language)
                };
                dsResult = client.ExecuteStoredProc("sp_DashboardColumnLabel_get", parameter);
                if (dsResult == null)
                {
                    return null;
                }
                if (dsResult.Tables.Count == 0)
                {
                    dsResult.Dispose();
                    dsResult = null;
                    return null;
                }
                return dsResult.Tables[0];
            }
            finally
            {
                if (client != null)
                {
                    client.Dispose();
                    client = null;
                }
            }
        }
        /// <summary>
        /// Returns the first table of user labels for a dashboard, filtered by the custom flag,
        /// through sp_DashboardColumnsUserlabel_get. Every parameter in this class is tagged
        /// VxDbType.Integer whatever its .NET type, here including the string _language and the
        /// bool _isCustom.
        /// </summary>
        public static DataTable GetUserDashboardColumnsLabel(int _userId, string _language, int _dashboardId, bool _isCustom)
        {
            DataSet dsResult = null;
            VxDbClient client = null;
            try
            {
                client = CreateSystemDbClient();
                var parameter = new[]
                {
                    new VxDbParameter(VxDbType.Integer, "@userId", _userId ),
                    new VxDbParameter(VxDbType.Integer, "@language", _language ),
                    new VxDbParameter(VxDbType.Integer, "@dashboardId", _dashboardId),
                    new VxDbParameter(VxDbType.Integer, "@isCustom", _isCustom)
                };
                dsResult = client.ExecuteStoredProc("sp_DashboardColumnsUserlabel_get", parameter);
                if (dsResult == null)
                {
                    return null;
                }
                if (dsResult == null || dsResult.Tables.Count == 0)
                {
                    dsResult.Dispose();
                    dsResult = null;
                    return null;
                }
                return dsResult.Tables[0];
            }
            finally
            {
                if (client != null)
                {
                    client.Dispose();
                    client = null;
                }
            }
        }
        public static DataTable GetUserDashboardColumnsLabel(int _userId, string _language, int _dashboardId)
        {
            DataSet dsResult = null;
            VxDbClient client = null;
            try
            {
                client = CreateSystemDbClient();
                var parameter = new[]
                {
                    new VxDbParameter(VxDbType.Integer, "@userId", _userId ),
                    new VxDbParameter(VxDbType.Integer, "@language", _language ),
                    new VxDbParameter(VxDbType.Integer, "@dashboardId", _dashboardId)
                };
                dsResult = client.ExecuteStoredProc("sp_DashboardColumnsUserlabel_getAll", parameter);
                if (dsResult == null)
                {
                    return null;
                }
                if (dsResult.Tables.Count == 0)
                {
                    dsResult.Dispose();
                    dsResult = null;
                    return null;
                }
                return dsResult.Tables[0];
            }
            finally
            {
                if (client != null)
                {
                    client.Dispose();
                    client = null;
                }
            }
        }
        public static DataTable GetUserDashboardColumnsLabelsByState(int _userId, string _language, int _dashboardId)
        {
            DataSet dsResult = null;
            VxDbClient client = null;
            try
            {
                client = CreateSystemDbClient();
                var parameter = new[]
                {
                    new VxDbParameter(VxDbType.Integer, "@userId", _userId ),
                    new VxDbParameter(VxDbType.Integer, "@language", _language ),
                    new VxDbParameter(VxDbType.Integer, "@dashboardId", _dashboardId),
                    new VxDbParameter(VxDbType.Integer, "@state", true)
                };
                dsResult = client.ExecuteStoredProc("sp_DashboardColumnsUserlabelByState_getAll", parameter);
                if (dsResult == null)
                {
                    return null;
                }
                if (dsResult.Tables.Count == 0)
                {
                    dsResult.Dispose();
                    dsResult = null;
                    return null;
                }
                return dsResult.Tables[0];
            }
            finally
            {
                if (client != null)
                {
                    client.Dispose();
                    client = null;
                }
            }
        }
        /// <summary>
        /// Returns the "value" field of each row from sp_DashboardColumnUserValues_get as a list of
        /// strings, or null when no rows come back. The (string) cast throws InvalidCastException
        /// for a DBNull value; that exception, like any other, reaches the caller after both the
        /// client and the DataSet are disposed.
        /// </summary>
        private static List<string> GetDashboardUserValues(int _userId, int _dashboardId, bool _state, bool _isCustom)
        {
            VxDbClient client = null;
            DataSet dsResult = null;
            try
            {
                client = CreateSystemDbClient();
                var parameter = new[]
                {
                        new VxDbParameter(VxDbType.Integer, "@dashboardId", _dashboardId),
                        new VxDbParameter(VxDbType.Integer, "@userId", _userId),
                        new VxDbParameter(VxDbType.Integer, "@state", _state),
                        new VxDbParameter(VxDbType.Integer, "@isCustom", _isCustom)
                    };
                dsResult = client.ExecuteStoredProc("sp_DashboardColumnUserValues_get", parameter);
                if (dsResult == null || dsResult.Tables.Count == 0 || dsResult.Tables[0].Rows.Count == 0)
                {
                    return null;
                }
                List<string> oSqlColumns = new List<string>();
                foreach (DataRow row in dsResult.Tables[0].Rows)
                {
                    oSqlColumns.Add((string)row["value"]);
                }
                return oSqlColumns;
            }
            finally
            {
                if (client != null)
                {
                    client.Dispose();
                    client = null;
                }
                if (dsResult != null)
                {
                    dsResult.Dispose();
                    dsResult = null;
                }
            }
        }

        private static string GetDashbordQuery()
        {
            var sbBuilder = new StringBuilder();
            sbBuilder.Append("SELECT distinct DashboardColumn.[columnId], DashboardUserDefinition.[value], DashboardColumn.[name] from DashboardUserDefinition ");
            sbBuilder.Append("inner join DashboardColumn on DashboardColumn.[columnId] = DashboardUserDefinition.[columnid] ");
            sbBuilder.Append(" inner join Dashboard on  Dashboard.[dashboardId] = DashboardUserDefinition.[dashboardId] ");
            sbBuilder.Append(" where DashboardUserDefinition.[dashboardId] = @dashboardId ");
            sbBuilder.Append(" AND DashboardUserDefinition.[state] = @state ");
            sbBuilder.Append(" and Dashboard.[contextId] = @contextIdValue ");
            sbBuilder.Append(" and DashboardUserDefinition.[userId] = @userId");
            return sbBuilder.ToString();
        }

        /// <summary>
        /// Turns a user's visible column definitions into SELECT-list items for
        /// DashboardQueryBuilder. Each stored value gets " AS &lt;name&gt; " appended unless it
        /// already has an alias, and a column name seen before is skipped, compared without regard
        /// to case. For example, rows (Duration, "DATEDIFF(...)") and then (duration, "x") give the
        /// single item "DATEDIFF(...) AS Duration ". Any exception makes the method return null,
        /// the same result as no rows.
        /// </summary>
        private static List<string> GetDashboardUserValues(int _userId, int _dashboardId, bool _state)
        {
            VxDbClient client = null;
            DataSet dsResult = null;
            try
            {
                client = CreateSystemDbClient();
                var parameter = new[]
                {
                        new VxDbParameter(VxDbType.Integer, "@dashboardId", _dashboardId),
                        new VxDbParameter(VxDbType.Integer, "@userId", _userId),
                        new VxDbParameter(VxDbType.Integer, "@state", _state)
                    };
                dsResult = client.ExecuteStoredProc("sp_DashboardColumnUserValues_getAll", parameter);
                if (dsResult == null || dsResult.Tables.Count == 0 || dsResult.Tables[0].Rows.Count == 0)
                {
                    return null;
                }
                List<string> oSqlColumns = new List<string>();
                List<string> oColumns = new List<string>();
                string value = string.Empty;
                string name = string.Empty;
                foreach (DataRow row in dsResult.Tables[0].Rows)
                {
                    name = (string)row["name"];
                    value = (string)row["value"];
                    // Contains here is the LINQ overload taking a comparer, so "Duration" and
                    // "DURATION" count as the same column and only the first one is kept.
                    if (!oColumns.Contains(name, StringComparer.OrdinalIgnoreCase))
                    {
                        // The value is uppercased before searching for " AS " with a space on both
                        // sides, so an existing alias in any letter case prevents a second one; an
                        // alias written without surrounding spaces is not seen by this test.
                        if (value.ToUpper().IndexOf(" AS ") == -1)
                        {
                            value += string.Format(" AS {0} ", name);
                        }
                        oSqlColumns.Add(value);
                        oColumns.Add(name);
                    }
                }
                return oSqlColumns;
            }
            catch (Exception)
            {
                // Swallowing the exception makes a failure here look like "no columns", which
                // GetDashboardData turns into a null result.
                return null;

            }
            finally
            {
                if (client != null)
                {
                    client.Dispose();
                    client = null;
                }
                if (dsResult != null)
                {
                    dsResult.Dispose();
                    dsResult = null;
                }
            }
        }

        /// <summary>
        /// Builds an IN fragment from the first column of every row: a field text of " x IN " and
        /// rows 5 and 9 give " x IN  (5,9) ". A null or empty table gives an empty string, which
        /// callers test with string.IsNullOrEmpty to decide whether to add a WHERE clause or a
        /// filter at all.
        /// </summary>
        private static string GetElementsInCondition(string _fieldToLookFor, DataTable _projectTable)
        {
            var whereQuery = new StringBuilder();
            if (_projectTable != null && _projectTable.Rows.Count > 0)
            {
                whereQuery.Append(_fieldToLookFor + " (");
                var i = 1;
                foreach (DataRow row in _projectTable.Rows)
                {
                    var proj = row[0].ToString();
                    whereQuery.Append(proj);
                    // The counter puts a comma after every item except the last, so the list never
                    // ends with a dangling separator.
                    if (i < _projectTable.Rows.Count)
                    {
                        whereQuery.Append(",");
                    }
                    i++;
                }
                whereQuery.Append(") ");
            }

            return whereQuery.ToString();
        }

        /// <summary>
        /// Splits a comma-separated list, drops empty entries, trims each entry and keeps only the
        /// ones that parse as long, written back in their plain numeric form. For example "12,
        /// x,-3,,7 " becomes "12,-3,7". Null or an empty string is returned unchanged, and a list
        /// in which nothing parses becomes an empty string.
        /// </summary>
        private static string GetSafeIdList(string _csvIds)
        {
            if (string.IsNullOrEmpty(_csvIds))
            {
                return _csvIds;
            }
            var ids = new List<string>();
            foreach (string id in _csvIds.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries))
            {
                long value;
                if (long.TryParse(id.Trim(), out value))
                {
                    ids.Add(value.ToString());
                }
            }
            return string.Join(",", ids);
        }

        /// <summary>
        /// Produces the live rows for one dashboard. It takes the user's visible columns, swaps the
        /// login time for a copy converted to the session time zone and makes sure a ProjectID
        /// column is present. It then picks the source table, key and base filter from _type,
        /// narrows the rows to projects found under the tenant's survey modules in the directory
        /// server, and runs the statement built by DashboardQueryBuilder. It returns null when the
        /// user has no visible columns, the builder yields no text, or the query returns no tables.
        /// </summary>
        public static DataSet GetDashboardData(int _userId, int _dashboardId, int _type, int _contextIdValue, int _sessionTimeZone)
        {
            VxDbClient dbClient = null;
            DataSet dsResult = null;
            try
            {
                var userColumn = GetDashboardUserValues(_userId, _dashboardId, true);
                if (userColumn == null)
                {
                    return null;
                }
                // Remove matches the exact text GetDashboardUserValues produces, trailing space
                // included, so it drops the raw login column only when the stored value and name
                // are exactly these; the converted column is added on the next line whether or not
                // anything was removed.
                userColumn.Remove("dbo.[AgentSession].[loginDateTime] AS loginDateTime ");
                userColumn.Add(string.Format("dbo.vx_fn_fromUtc(dbo.[AgentSession].[loginDateTime],{0}) AS loginDateTime ", _sessionTimeZone));
                // The check is an exact, case-sensitive match on the text GetDashboardUserValues
                // would have produced, so a ProjectID column stored under any other spelling is
                // not recognised and the column is added as well.
                if (!userColumn.Contains("ProjectID AS ProjectID "))
                {
                    userColumn.Add("ProjectID AS ProjectID ");
                }
                if (userColumn != null)
                {
                    DashboardQueryBuilder dqb = new DashboardQueryBuilder();
                    // The three values below follow _type together: 1 reads AgentSession keyed by
                    // sessionId and limited to sessions with a null logoutDateTime; 0 reads
                    // DashboardByProject keyed by ProjectID with no base filter; any other value
                    // reads DashboardByQuotas keyed by ProjectID and limited to this user's rows.
                    // For example, _type 2 and user 7 give the filter
                    // "dbo.[DashboardByQuotas].[userId]='7'".
                    string tables = _type == 1 ? "dbo.[AgentSession]" : _type == 0 ? "dbo.[DashboardByProject]" : "dbo.[DashboardByQuotas]";
                    string selectKey = _type == 1 ? "[sessionId]" : _type == 0 ? "[ProjectID]" : "[ProjectID]";
                    string userId = _type == 1 ? "dbo.[AgentSession].[logoutDateTime] IS NULL" : _type == 0 ? "" : "dbo.[DashboardByQuotas].[userId]='" + _userId.ToString() + "'";

                    DirectoryServerClient dirSrvClient = DirectoryServerService.Instance.GetSystemDirectoryServer(uint.MaxValue);
                    // The context id is looked up as a TOP_GROUP item with kind 11001, and the ID
                    // of the first returned row is used as the tenant id; that row is read without
                    // a row-count check, so an empty table throws and the exception reaches the
                    // caller.
                    Torrira.Common.Collections.VoxDataList tenantDataList = dirSrvClient.GetDataListFromItemID((uint)_contextIdValue, (uint)ObjectType.TOP_GROUP, 11001, false);
                    if (tenantDataList != null && tenantDataList.Table != null)
                    {
                        uint tenantId = uint.Parse(tenantDataList.Table.Rows[0]["ID"].ToString());
                        uint objectKindId = (uint)ModuleCreationKind.Survey;
                        // The survey modules under the tenant come back as a table whose first
                        // column supplies the parent ids used in the project query below.
                        VoxDataList dataProjectList = dirSrvClient.GetDataListFromItemID(tenantId, (uint)ObjectType.TOP_GROUP, objectKindId, true);
                        string fieldToLookForProjectId = string.Empty;
                        if (dataProjectList != null && dataProjectList.Table != null)
                        {
                            // When the module list has rows, the query becomes "SELECT ... FROM
                            // dbo.[tblObjects] WHERE dbo.[tblObjects].[ParentId] IN (...)"; when
                            // it has none, the WHERE keyword is left out and every tblObjects id
                            // is selected.
                            string projectsSelectQuery = "SELECT dbo.[tblObjects].[k_Id] from dbo.[tblObjects] ";
                            string projectsWhereQuery = GetElementsInCondition(" dbo.[tblObjects].[ParentId] IN ", dataProjectList.Table);
                            StringBuilder sbProjs = new StringBuilder();
                            sbProjs.Append(projectsSelectQuery);
                            if (!string.IsNullOrEmpty(projectsWhereQuery))
                            {
                                sbProjs.Append(" WHERE ");
                            }
                            sbProjs.Append(projectsWhereQuery);
                            var projectsQuery = sbProjs.ToString();
                            dbClient = CreateSystemDbClient();
                            var projectData = dbClient.ExecuteQuery(projectsQuery);
                            string projectIdField = "dbo.[AgentSession].[projectId] IN ";
                            if (projectData != null && projectData.Tables.Count > 0)
                            {
                                fieldToLookForProjectId = GetElementsInCondition(projectIdField, projectData.Tables[0]);
                            }
                            // A false predicate is used when no project ids were found, so the
                            // final statement returns no rows instead of running without any
                            // project restriction.
                            if (string.IsNullOrEmpty(fieldToLookForProjectId))
                            {
                                fieldToLookForProjectId = "0=1";
                            }
                            // The project condition is ANDed onto the base filter, or becomes the
                            // whole filter for _type 0 where the base is empty. For example, _type
                            // 1 with projects 4 and 8 gives "dbo.[AgentSession].[logoutDateTime]
                            // IS NULL AND dbo.[AgentSession].[projectId] IN  (4,8) ".
                            userId = string.IsNullOrEmpty(userId) ? fieldToLookForProjectId : userId + " AND " + fieldToLookForProjectId;
                        }
                    }
                    // If the directory server returned no tenant or no module table, the filter is
                    // still just the base filter from _type, so for _type 0 the statement runs
                    // with no filter at all.
                    var query = dqb.GetSqlStatement(userColumn, tables, selectKey, userId);
                    if (!string.IsNullOrEmpty(query))
                    {
                        // The client opened for the project query is reused when there is one;
                        // otherwise a client is created here for the first time.
                        dbClient = dbClient ?? CreateSystemDbClient();
                        dsResult = dbClient.ExecuteQuery(query);
                        if (dsResult == null || dsResult.Tables.Count == 0)
                        {
                            return null;
                        }
                        return dsResult;
                    }
                    return null;
                }
                return null;
            }
            finally
            {
                if (dbClient != null)
                {
                    dbClient.Dispose();
                    dbClient = null;
                }
                if (dsResult != null)
                {
                    dsResult.Dispose();
                    dsResult = null;
                }
            }
        }

        /// <summary>
        /// Builds the quotas dashboard data for one user. It reads the user's saved project and
        /// stratum pairs, limited to projects returned by the active-project subquery. It loads
        /// each project's stratum definitions through QuotasDefinition.FillStratum into one shared
        /// "Stratum" table, then copies out the stratum rows matching each saved pair into a new
        /// DataSet named by _dsNameForDashboardByQuotas with a single table "ProjectsAndStrats".
        /// The result is null when the user has no saved pairs, nothing matches, or anything
        /// throws; exceptions are logged rather than raised.
        /// </summary>
        public static DataSet GetDataForQuotasDashboard(int _userId, DirectoryServerClient _dirSrvClient, string _dsNameForDashboardByQuotas)
        {
            VxDbClient dbClient = null;
            try
            {
                StringBuilder sqlQuotaStratBuilder = new StringBuilder();
                sqlQuotaStratBuilder.Append("SELECT projectId, Name ProjectName, QtStratum FROM DashboardByQuotas dbq");
                sqlQuotaStratBuilder.Append(" INNER JOIN tblObjects obj ON dbq.projectId = obj.k_id");
                sqlQuotaStratBuilder.Append(" WHERE userId='" + _userId.ToString() + "' ");

                string sqlOrderBy = " ORDER BY Name, projectId, QtStratum";

                // Subquery listing project ids that pass the Kind, Name, StaticValue and State
                // conditions written below; it is embedded as text in an IN clause on the saved
                // pairs.
                StringBuilder sqlActiveProjects = new StringBuilder();
                sqlActiveProjects.Append("SELECT DISTINCT prj.[k_Id] FROM [tblPages] as dbprj ");
                sqlActiveProjects.Append("INNER JOIN [tblObjects] as dbmod ON dbmod.[k_Id]=dbprj.[k_Id] ");
                sqlActiveProjects.Append("INNER JOIN [tblObjects] as prj ON dbmod.[ParentId]=prj.[k_Id] ");
                sqlActiveProjects.Append("INNER JOIN [tblPages] as pgprj ON pgprj.[k_Id]=prj.[k_Id] ");
                sqlActiveProjects.Append("WHERE dbprj.[Kind]=10008 AND pgprj.[Name]='InterviewerProjectId' ");
                sqlActiveProjects.Append("AND pgprj.[StaticValue]<>'0' ");
                sqlActiveProjects.Append("AND prj.[State]=3 ");

                // The final text is the saved-pairs select, then "AND projectId in (<subquery>)",
                // then the ORDER BY on project name, project id and stratum, so the output rows
                // later follow that order.
                string queryProjStrat = sqlQuotaStratBuilder.ToString() + " AND projectId in (" + sqlActiveProjects.ToString() + ")" + sqlOrderBy;

                dbClient = CreateSystemDbClient();
                DataSet projStrat = null;
                if (dbClient != null)
                {
                    projStrat = dbClient.ExecuteQuery(queryProjStrat);

                    if (projStrat != null && projStrat.Tables.Count > 0)
                    {
                        // NewProjectId carries the same value as projectId; the pids map, the
                        // primary key and the relation below are all keyed on this column. The
                        // (int) cast requires projectId to come back as an int.
                        projStrat.Tables[0].Columns.Add(new DataColumn("NewProjectId", typeof(int)));

                        foreach (DataRow dr in projStrat.Tables[0].Rows)
                        {
                            int projid = (int)dr["projectId"];
                            dr["NewProjectId"] = projid;
                        }
                    }
                }

                if (projStrat != null && projStrat.Tables.Count > 0)
                {
                    DataSet ds = new DataSet();
                    // Maps each project id to its original id and name; when a project has several
                    // stratum rows, only the first row for it is stored because ContainsKey skips
                    // the rest.
                    Dictionary<int, KeyValuePair<int, string>> pids = new Dictionary<int, KeyValuePair<int, string>>();
                    foreach (DataRow dr in projStrat.Tables[0].Rows)
                    {
                        int projid = (int)dr["NewProjectId"];
                        string projName = (string)dr["ProjectName"];
                        int oldProjId = (int)dr["projectId"];

                        if (!pids.ContainsKey(projid))
                        {
                            pids.Add(projid, new KeyValuePair<int, string>(oldProjId, projName));
                        }
                    }

                    // The map is empty only when the saved-pairs query returned a table with no
                    // rows, and in that case there is nothing to show.
                    if (pids.Keys.Count == 0)
                    {
                        return null;
                    }

                    // FillStratum adds each project's definitions into the same "Stratum" table of
                    // ds; a project whose definitions cannot be loaded is logged and skipped, so
                    // the other projects still contribute rows.
                    foreach (int pid in pids.Keys)
                    {
                        try
                        {
                            QuotasDefinition qd = new QuotasDefinition();
                            qd.FillStratum((uint)pid, ds, "Stratum");
                        }
                        catch (Exception ex)
                        {
                            VxLogger.Instance.LogError("Unable to load quotas definition for project :" + pid, ex);
                        }
                    }

                    {
                        //Define a new DataSet with a relation between the User def and the custom definition
                        DataSet newProjStratDefs = new DataSet("projToStratDefinitions");
                        newProjStratDefs.Tables.Add(projStrat.Tables[0].Copy());
                        // If every FillStratum call failed, ds has no "Stratum" table and this
                        // line throws; the outer catch logs it and the method returns null.
                        newProjStratDefs.Tables.Add(ds.Tables["Stratum"].Copy());
                        newProjStratDefs.Tables["Stratum"].Columns.Add(new DataColumn("Proj_ID", typeof(int)));
                        newProjStratDefs.Tables["Stratum"].Columns.Add(new DataColumn("ProjectName", typeof(string)));
                        {
                            foreach (DataRow dr in newProjStratDefs.Tables["Stratum"].Rows)
                            {
                                // Stratum rows with a project id get the original id and name from
                                // the map when that project is in it; rows without a project id
                                // get 0 in both projectId and Proj_ID so the int casts and keys
                                // below have a value to work with.
                                if (!string.IsNullOrEmpty(dr["projectId"].ToString()))
                                {
                                    int pid = (int)dr["projectId"];
                                    if (pids.ContainsKey(pid))
                                    {
                                        dr["Proj_ID"] = pids[pid].Key;
                                        dr["ProjectName"] = pids[pid].Value;
                                    }
                                }
                                else
                                {
                                    dr["projectId"] = 0;
                                    dr["Proj_ID"] = 0;
                                }
                            }
                        }

                        {
                            // Both tables get a composite primary key on project and stratum.
                            // Setting PrimaryKey throws if a table holds two rows with the same
                            // pair; that exception ends in the outer catch and the result is null.
                            DataColumn[] projQuotaColumns =
                            {
                                newProjStratDefs.Tables[0].Columns["NewProjectId"],
                                newProjStratDefs.Tables[0].Columns["QtStratum"]
                            };

                            DataColumn[] stratColumns =
                            {
                                newProjStratDefs.Tables["Stratum"].Columns["projectId"],
                                newProjStratDefs.Tables["Stratum"].Columns["QtStratum"]
                            };

                            newProjStratDefs.Tables[0].PrimaryKey = projQuotaColumns;
                            newProjStratDefs.Tables["Stratum"].PrimaryKey = stratColumns;



                            // The relation is built with createConstraints set to false, so no
                            // foreign-key constraint is added; the matching below is done with
                            // Select expressions rather than through this relation.
                            DataRelation r = new DataRelation("ProjStratToDefinitions", projQuotaColumns, stratColumns, false);

                            newProjStratDefs.Relations.Add(r);
                        }

                        {
                            string order = "projectId";
                            ArrayList results = new ArrayList();
                            foreach (DataRow usrProjStratRow in newProjStratDefs.Tables[0].Rows)
                            {
                                // For a saved pair such as project 12 and stratum 3 the filter is
                                // "projectId ='12' AND QtStratum='3'"; the matches are sorted by
                                // projectId and appended in the order of the saved pairs, which is
                                // project name, id and stratum.
                                string expression = "projectId ='" + usrProjStratRow["NewProjectId"]?.ToString() +
                                                          "' AND QtStratum='" + usrProjStratRow["QtStratum"]?.ToString() + "'";
                                DataRow[] matchRows = newProjStratDefs.Tables["Stratum"].Select(expression, order);
                                results.AddRange(matchRows);
                            }

                            //New custom db
                            if (results.Count > 0)
                            {
                                DataSet newDs = new DataSet(_dsNameForDashboardByQuotas);
                                newDs.Tables.Add(new DataTable("ProjectsAndStrats"));
                                // The output table gets the same column names and types as the
                                // "Stratum" table, so adding rows by ItemArray below lines the
                                // values up by position.
                                foreach (DataColumn newDsColumn in newProjStratDefs.Tables["Stratum"].Columns)
                                {
                                    newDs.Tables["ProjectsAndStrats"].Columns.Add(new DataColumn(newDsColumn.ColumnName, newDsColumn.DataType));
                                }

                                foreach (DataRow datarowstratum in results)
                                {
                                    newDs.Tables["ProjectsAndStrats"].Rows.Add(datarowstratum.ItemArray);
                                }
                                return newDs;
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                VxLogger.Instance.LogError(ex);
            }
            finally
            {
                if (dbClient != null)
                {
                    dbClient.Dispose();
                    dbClient = null;
                }
            }
            // Reached when the user has saved pairs but none match a loaded stratum row, when no
            // client was created, or after a logged exception.
            return null;
        }

        /// <summary>
        /// Returns the id of the first column of the user's quotas dashboard. The value starts at 0
        /// and is only ever replaced by a parsed int, so the method returns 0, never null, when
        /// there is no quotas dashboard or no parsable id.
        /// </summary>
        public static int? GetDashboardColumnId(int contextId, int workingCompanyId, int userId)
        {
            int? columnId = 0;
            var dashboards = GetDashboardList(contextId);
            // An empty or missing dashboard list triggers seeding for this context and user,
            // followed by a second read.
            if (dashboards == null || dashboards.Count() == 0)
            {
                //default init
                InitUserDashboardFramework(contextId, userId);
                dashboards = GetDashboardList(contextId);
            }
            // The null-conditional covers a list that is still null after seeding, in which case
            // the method returns 0.
            var quotasDashboard = dashboards?.FirstOrDefault(x => x.Type == DashboardType.ByQuotas);
            if (quotasDashboard == null)
            {
                return columnId;
            }
            // workingCompanyId, not contextId, is passed as the context for the column lookup;
            // that overload may seed the user's dashboard rows once more if it finds nothing.
            var dsBaseColumns = GetDashboardColumns(workingCompanyId, quotasDashboard.Id, userId);
            if (dsBaseColumns != null && dsBaseColumns.Tables.Count > 0 && dsBaseColumns.Tables[0].Rows.Count > 0 && dsBaseColumns.Tables[0].Rows[0].ItemArray.Count() > 0)
            {
                int tempColumnIndex = 0;
                // The first item of the first row is converted to text and parsed, so a stored 17
                // gives 17, while DBNull (which becomes an empty string) leaves the result at 0.
                if (Int32.TryParse(dsBaseColumns.Tables[0].Rows[0].ItemArray[0].ToString(), out tempColumnIndex))
                {
                    columnId = tempColumnIndex;
                }
            }

            return columnId;
        }

        /// <summary>
        /// Gets the dashboard DBQ visible projects.
        /// </summary>
        /// <param name="userId">The user identifier.</param>
        /// <param name="columnId">The column identifier.</param>
        /// <returns></returns>
        public static DataSet GetDashboardVisibleProjects(int userId, int columnId)
        {
            // The result starts as an empty DataSet, so the caller gets a non-null value when no
            // client could be created; otherwise it is replaced by the query result, listing each
            // project id once in ascending order.
            DataSet result = new DataSet();
            string queryString = "SELECT DISTINCT projectId FROM DashboardByQuotas WHERE userId = @userId AND columnId = @columnId ORDER BY projectId";

            VxDbClient dbClient = CreateSystemDbClient();
            if (dbClient != null)
            {
                VxDbParameter[] queryparams = new[]
                {
                    new VxDbParameter(VxDbType.Integer, "@userId", userId),
                    new VxDbParameter(VxDbType.Integer, "@columnId", columnId)
                };

                result = dbClient.ExecuteQuery(queryString, queryparams);
                dbClient.Dispose();
            }

            return result;
        }


        /// <summary>
        /// Lists CAPI projects for the project dashboard. It first prepares a "SELECT TOP 0" with
        /// the same column list, so when the directory server reports no active CAPI modules the
        /// caller still gets a table with the expected columns and no rows. When modules exist, the
        /// query is rebuilt with the number of dispatched items and the latest sync date converted
        /// to the user's time zone. Any exception is logged and the result is null.
        /// </summary>
        public static DataSet GetDataForCapiProjectDashboard(DirectoryServerClient _dirSrvClient, int _userTimeZone)
        {
            VxDbClient dbClient = null;
            try
            {
                StringBuilder sqlBuilder = new StringBuilder();
                sqlBuilder.Append("SELECT TOP 0 prj.[containerName],prj.[ProjectID],prj.[ProjectName],prj.[Objective],prj.[Cases],prj.[Completed],");
                sqlBuilder.Append(" 0 as [ParentId],0 as 'Dispatched',prj.[TotalInterviewer],'' as 'LastSyncDate' FROM [DashboardByProject] AS prj");
                string query = sqlBuilder.ToString();

                dbClient = CreateSystemDbClient();
                if (dbClient != null)
                {
                    uint tenantGrpId = 0;
                    IVoxDataList projListFromDirSrv = null;
                    uint[] moduleKinds = new uint[]
                    {
                            (uint)ModuleCreationKind.Capi
                    };
                    // The top group with kind 11001 is looked up first, and then its active
                    // modules with the CAPI creation kind are listed beneath it.
                    tenantGrpId = _dirSrvClient.GetTopGroupWithKind(11001);
                    projListFromDirSrv = _dirSrvClient.GetModulesWithKinds(tenantGrpId, moduleKinds, true,
                        (DirectoryServer.DirSrvCDLL.ItemState)Torrira.Common.DataBase.ItemState.Active);
                    if (projListFromDirSrv.RowCount() > 0)
                    {
                        string projectIds = string.Empty;

                        // When the directory client's context is "System", compared without regard
                        // to case, no id list is built and the IN filter below is left out, so
                        // every CAPI project in DashboardByProject is returned; any other context
                        // limits the rows to the listed module ids.
                        if (string.Compare(_dirSrvClient.Context, "System", true) != 0)
                        {
                            for (int i = 0; i < projListFromDirSrv.RowCount(); i++)
                            {
                                if (i > 0)
                                {
                                    projectIds += ", ";
                                }
                                // Ids are joined with ", ", giving for example "4, 9, 15" for the
                                // IN list.
                                projectIds += projListFromDirSrv.GetRowUIntValue(i, "ID").ToString();
                            }
                        }

                        // The builder is cleared and reused, replacing the TOP 0 template text
                        // with the full query.
                        sqlBuilder.Remove(0, sqlBuilder.Length);
                        sqlBuilder.Append("SELECT prj.[containerName],prj.[ProjectID],prj.[ProjectName],prj.[Objective],prj.[Cases],prj.[Completed],");
                        // Dispatched and LastSyncDate come from correlated subqueries per row;
                        // LastSyncDate takes the most recent DateEnd of the sync logs for the
                        // project's parent, converted with the user's time zone.
                        sqlBuilder.Append("omod.[ParentId],(SELECT [Dispatched] FROM [DashboardByProject] WHERE [ProjectID]=prj.[ProjectID]) as 'Dispatched',prj.[TotalInterviewer],");
                        sqlBuilder.Append("(SELECT DISTINCT TOP 1 ");
                        sqlBuilder.Append(InternationalService.Instance.ConvertSqlUTCDateTimeToUserDateTime("m.[DateEnd]", "'DateEnd'", true, _userTimeZone));
                        sqlBuilder.Append(" FROM [SynchroLogDetails] AS d INNER JOIN [tblObjects] AS omod ON omod.[ParentId]=d.[ProjectId] INNER JOIN [SynchroLog] AS m ON m.[LogId]=d.[LogId] WHERE omod.[k_Id] = prj.[ProjectID] ORDER BY 'DateEnd' DESC) AS 'LastSyncDate' FROM [DashboardByProject] AS prj");
                        sqlBuilder.Append(" INNER JOIN [tblPages] AS pg ON pg.[k_Id]=prj.[ProjectID] INNER JOIN [tblObjects] AS omod on omod.k_Id = prj.[ProjectID]");
                        sqlBuilder.Append(" WHERE pg.[Kind]=");
                        sqlBuilder.Append(((uint)ModuleCreationKind.Capi).ToString());
                        sqlBuilder.Append(" AND pg.[Type]=");
                        sqlBuilder.Append(((uint)VoxPageType.Custom).ToString());
                        sqlBuilder.Append(" AND pg.[Name]='Vxd_PageState' ");

                        if (!string.IsNullOrEmpty(projectIds))
                        {
                            sqlBuilder.Append(" AND prj.[ProjectID] IN (");
                            sqlBuilder.Append(projectIds);
                            sqlBuilder.Append(")");
                        }
                        sqlBuilder.Append(" ORDER BY  prj.[containerName]");
                        query = sqlBuilder.ToString();
                    }

                }
                // When the directory server returned no modules, query is still the TOP 0 template
                // at this point, so the caller gets the column layout with no rows.
                DataSet dsResult = null;
                if (dbClient != null)
                {
                    dsResult = dbClient.ExecuteQuery(query);
                }

                return dsResult;
            }
            catch (Exception ex)
            {
                VxLogger.Instance.LogError(ex);
            }
            finally
            {
                if (dbClient != null)
                {
                    dbClient.Dispose();
                    dbClient = null;
                }
            }
            return null;
        }

        /// <summary>
        /// Lists the CAPI interviewers who have live assignments on active projects. Project ids
        /// come from the ParentID column of the active projects, and live assignments come from
        /// sp_DashboardCAPIAgents. The final query reads DashboardCapiAgents for the matching
        /// agents, ordered by name, with LastSynchro converted to the user's time zone. When there
        /// is no directory client, no project or no live row, the TOP 0 template is run instead, so
        /// the caller still gets the column layout with no rows.
        /// </summary>
        public static DataSet GetDataForCapiInterviewerDashboard(DirectoryServerClient _dirSrvClient, int _userTimeZone)
        {
            VxDbClient dbClient = null;
            IVoxDataList capiProjData = null;
            string capiProjIds = null;
            string liveAgents = null;
            DataSet liveData = null;
            try
            {
                StringBuilder sqlBuilder = new StringBuilder();

                dbClient = CreateSystemDbClient();

                sqlBuilder.Append("SELECT TOP 0 [AgentId],[AgentName],[TotalModules],[TotalQuotas],[TotalCases],'' as 'LastSynchro',[TotalCompleted] FROM [DashboardCapiAgents]");
                string query = sqlBuilder.ToString();

                if (_dirSrvClient != null)
                {
                    capiProjData = _dirSrvClient.GetActiveProjects(0);
                    for (int i = 0; i < capiProjData.RowCount(); i++)
                    {
                        uint capiProjId = capiProjData.GetRowUIntValue(i, "ParentID");
                        if (capiProjIds == null)
                        {
                            capiProjIds = capiProjId.ToString();
                        }
                        else
                        {
                            capiProjIds = capiProjIds + "," + capiProjId.ToString();
                        }
                    }


                    if (capiProjIds != null && dbClient != null)
                    {
                        liveData = dbClient.ExecuteStoredProc("sp_DashboardCAPIAgents", null);
                        if (liveData != null && liveData.Tables[0].Rows.Count > 0)
                        {
                            // The in-memory Select applies an IN filter such as "[ProjectId] IN
                            // (3,7)" to the live assignments, so only assignments on active CAPI
                            // projects count; when none match, the method returns null rather than
                            // the empty template.
                            DataRow[] liveAssignment = liveData.Tables[0].Select("[ProjectId] IN (" + capiProjIds + ")");
                            if (liveAssignment.Length == 0)
                            {
                                return null;
                            }
                            for (int i = 0; i < liveAssignment.Length; i++)
                            {
                                if (liveAgents == null)
                                {
                                    liveAgents = liveAssignment[i]["UserId"].ToString();
                                }
                                else
                                {
                                    // One user id is added per matching assignment, so an agent
                                    // with several assignments appears several times in the IN
                                    // list; the SQL IN comparison treats repeats as one.
                                    liveAgents = liveAgents + "," + liveAssignment[i]["UserId"].ToString();
                                }
                            }
                            if (liveAgents == null)
                            {
                                return null;
                            }

                            query = string.Format("SELECT [AgentId],[AgentName],[TotalModules],[TotalQuotas],[TotalCases],{0},[TotalCompleted] FROM [DashboardCapiAgents] WHERE [AgentId] IN ({1}) ORDER BY AgentName",
                                    InternationalService.Instance.ConvertSqlUTCDateTimeToUserDateTime("[LastSynchro]", "'LastSynchro'", true, _userTimeZone), liveAgents);
                        }
                    }
                }

                DataSet dsResult = null;
                if (dbClient != null)
                {
                    dsResult = dbClient.ExecuteQuery(query);
                }

                return dsResult;
            }
            catch (Exception ex)
            {
                VxLogger.Instance.LogError(ex);
            }
            finally
            {
                // The assignments DataSet is cleared and disposed here on every path, including
                // the early returns above.
                if (liveData != null)
                {
                    liveData.Clear();
                    liveData.Dispose();
                    liveData = null;
                }
                if (dbClient != null)
                {
                    dbClient.Dispose();
                    dbClient = null;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the DataSet from sp_GetAgentsPerProject for one module, or null when no client
        /// could be created or an exception was logged. The caller owns the DataSet. The module id
        /// is cast from uint to int, which in the default unchecked context wraps values above
        /// int.MaxValue to negative numbers.
        /// </summary>
        public static DataSet GetDataAgentsPerModule(uint _moduleId)
        {
            VxDbClient dbClient = null;
            try
            {
                dbClient = CreateSystemDbClient();
                DataSet dsResult = null;
                if (dbClient != null)
                {
                    var param = new[]
                    {
                    new VxDbParameter(VxDbType.Integer, "@moduleId", (int) _moduleId)
                };

                    dsResult = dbClient.ExecuteStoredProc("sp_GetAgentsPerProject", param);
                }

                return dsResult;
            }
            catch (Exception ex)
            {
                VxLogger.Instance.LogError(ex);
            }
            finally
            {
                if (dbClient != null)
                {
                    dbClient.Dispose();
                    dbClient = null;
                }
            }
            return null;
        }
        #region Last Sessions Tab

        /// <summary>
        /// Builds one table of agent and module pairs for a comma-separated list of module ids,
        /// calling sp_GetAgentsPerProject once per id. The second result table must hold exactly
        /// one row giving the module and project names, and the first lists the agents. Entries
        /// that do not parse, and 0, are skipped. For example "5,x,0,8" queries modules 5 and 8
        /// only. An empty list returns null, and any exception discards the partial table and
        /// returns null.
        /// </summary>
        public static DataSet GetDataAgentsAssignmentForProjects(string _csvModulesIds)
        {
            DataSet ds = null;
            DataTable dt = null;
            DataSet dsAgents = null;
            DataColumn column;
            VxDbClient dbClient = null;
            try
            {
                if (string.IsNullOrEmpty(_csvModulesIds))
                {
                    return null;
                }
                ds = new DataSet("DashboardAgentAssignment");
                dt = new DataTable("DashboardAgentAssignment");

                ds.Tables.Add(dt);

                column = new DataColumn("AgentId", typeof(uint));
                dt.Columns.Add(column);

                column = new DataColumn("AgentName", typeof(string));
                dt.Columns.Add(column);

                column = new DataColumn("ProjectName", typeof(string));
                dt.Columns.Add(column);

                column = new DataColumn("ModuleId", typeof(uint));
                dt.Columns.Add(column);

                column = new DataColumn("ModuleName", typeof(string));
                dt.Columns.Add(column);

                // The primary key on agent and module makes a repeated pair, for example from a
                // module id listed twice, fail on Rows.Add; the catch below traces it and moves
                // on, so each pair appears once.
                dt.PrimaryKey = new DataColumn[]
                {
                dt.Columns["AgentId"],
                dt.Columns["ModuleId"]
                };
                // AcceptChanges here and after the loop leaves every row in the Unchanged state,
                // so consumers see no pending edits in the returned table.
                dt.AcceptChanges();

                string[] moduleIds = _csvModulesIds.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                dbClient = CreateSystemDbClient();
                if (dbClient != null)
                {
                    for (int i = 0; i < moduleIds.Length; i++)
                    {
                        uint moduleId = 0;
                        if (uint.TryParse(moduleIds[i], out moduleId) && moduleId > 0)
                        {
                            dsAgents = dbClient.ExecuteStoredProc("sp_GetAgentsPerProject",
                                new[]
                                {
                                    new VxDbParameter(VxDbType.Integer, "@moduleId", (int) moduleId)
                                });
                            // A result whose second table does not hold exactly one row is treated
                            // as an unknown module and only traced; the procedure is expected to
                            // return at least two tables, and fewer makes this line throw into the
                            // outer catch.
                            if (dsAgents.Tables[1].Rows.Count == 1)
                            {
                                foreach (DataRow r in dsAgents.Tables[0].Rows)
                                {
                                    DataRow newRow = dt.NewRow();
                                    newRow["AgentId"] = r["k_Id"];
                                    newRow["AgentName"] = r["Name"];
                                    newRow["ModuleName"] = dsAgents.Tables[1].Rows[0]["ModuleName"];
                                    newRow["ProjectName"] = dsAgents.Tables[1].Rows[0]["ProjectName"];
                                    newRow["ModuleId"] = moduleId;
                                    try
                                    {
                                        dt.Rows.Add(newRow);
                                    }
                                    catch (Exception)
                                    {
                                        Trace.WriteLine("DashboardManager.GetDataAgentsAssignmentForProjects: Could not add a row for module id " + moduleId.ToString());
                                    }
                                }
                            }
                            else
                            {
                                Trace.WriteLine("DashboardManager.GetDataAgentsAssignmentForProjects: Unknown module id " + moduleId.ToString());
                            }
                            // Each per-module DataSet is released before the next call; the
                            // finally block only handles the one left over when an exception
                            // interrupts the loop.
                            dsAgents.Clear();
                            dsAgents.Dispose();
                            dsAgents = null;
                        }
                    }
                    dt.AcceptChanges();
                }
            }
            catch (Exception ex)
            {
                Torrira.Common.Logging.VxLogger.Instance.LogError("DashboardManager.GetDataAgentsAssignmentForProjects exception: " + ex.ToString());
                ds = null;
            }
            finally
            {
                if (dsAgents != null)
                {
                    dsAgents.Clear();
                    dsAgents.Dispose();
                    dsAgents = null;
                }
                if (dbClient != null)
                {
                    dbClient.Dispose();
                    dbClient = null;
                }
            }
            return ds;
        }

        /// <summary>
        /// Builds one table of project and module pairs for a comma-separated list of agent ids,
        /// calling sp_GetModulesWithKindPerAgent with the CAPI kind for each agent. The second
        /// result table must hold exactly one row with the agent's name. Rows are then reordered by
        /// project name, and rows whose module is not among the directory server's active projects
        /// are removed. Null comes back for an empty list, a null directory client, no active
        /// projects, or any exception.
        /// </summary>
        public static DataSet GetDataProjectsAssignmentForAgents(string _csvAgentsIds, DirectoryServerClient _dirSrvClient)
        {
            DataSet ds = null;
            DataTable dt = null;
            DataSet dsAgents = null;
            DataColumn column;
            VxDbClient dbClient = null;
            IVoxDataList capiProj = null;
            string capiProjIds = null;
            try
            {
                if (string.IsNullOrEmpty(_csvAgentsIds) || _dirSrvClient == null)
                {
                    return null;
                }
                // Build a string containing all CAPI project IDs
                capiProj = _dirSrvClient.GetActiveProjects(0);
                for (int i = 0; i < capiProj.RowCount(); i++)
                {
                    // Unlike GetDataForCapiInterviewerDashboard, this reads the ID column of the
                    // active projects, and these ids are later compared with each row's ModuleId.
                    uint capiProjId = capiProj.GetRowUIntValue(i, "ID");
                    if (capiProjIds == null)
                    {
                        capiProjIds = capiProjId.ToString();
                    }
                    else
                    {
                        capiProjIds = capiProjIds + "," + capiProjId.ToString();
                    }
                }
                if (capiProjIds == null)
                {
                    return null;
                }

                ds = new DataSet("DashboardProjectAssignment");
                dt = new DataTable("DashboardProjectAssignment");

                ds.Tables.Add(dt);

                column = new DataColumn("ProjectName", typeof(string));
                dt.Columns.Add(column);

                column = new DataColumn("ModuleId", typeof(uint));
                dt.Columns.Add(column);

                column = new DataColumn("ModuleName", typeof(string));
                dt.Columns.Add(column);

                column = new DataColumn("AgentId", typeof(uint));
                dt.Columns.Add(column);

                column = new DataColumn("AgentName", typeof(string));
                dt.Columns.Add(column);

                dt.PrimaryKey = new DataColumn[]
                {
                dt.Columns["AgentId"],
                dt.Columns["ModuleId"]
                };
                dt.AcceptChanges();

                string[] agentIds = _csvAgentsIds.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                dbClient = CreateSystemDbClient();
                if (dbClient != null)
                {
                    for (int i = 0; i < agentIds.Length; i++)
                    {
                        uint agentId = 0;
                        // Entries that do not parse as uint, and 0, are skipped, so "3,,abc,0,9"
                        // queries agents 3 and 9 only.
                        if (uint.TryParse(agentIds[i], out agentId) && agentId > 0)
                        {
                            dsAgents = dbClient.ExecuteStoredProc("sp_GetModulesWithKindPerAgent",
                                new[]
                                {
                                    new VxDbParameter(VxDbType.Integer, "@agentId", (int) agentId),
                                    new VxDbParameter(VxDbType.Integer, "@moduleKind", (int) ModuleCreationKind.Capi)
                                });
                            if (dsAgents.Tables[1].Rows.Count == 1)
                            {
                                foreach (DataRow r in dsAgents.Tables[0].Rows)
                                {
                                    DataRow newRow = dt.NewRow();
                                    newRow["AgentId"] = agentId;
                                    newRow["AgentName"] = dsAgents.Tables[1].Rows[0]["Name"];
                                    newRow["ModuleName"] = r["ModuleName"];
                                    newRow["ProjectName"] = r["ProjectName"];
                                    newRow["ModuleId"] = r["ModuleId"];
                                    try
                                    {
                                        dt.Rows.Add(newRow);
                                    }
                                    catch (Exception)
                                    {
                                        Trace.WriteLine("DashboardManager.GetDataProjectsAssignmentForAgents: Could not add a row for agent id " + agentId.ToString());
                                    }
                                }
                            }
                            else
                            {
                                Trace.WriteLine("DashboardManager.GetDataProjectsAssignmentForAgents: Unknown agent id " + agentId.ToString());
                            }
                            dsAgents.Clear();
                            dsAgents.Dispose();
                            dsAgents = null;
                        }
                    }
                    dt.AcceptChanges();

                    // Order the table by project name
                    DataTable dtOrdered = dt.Clone();
                    // Select with an empty filter and the sort "ProjectName ASC" returns every row
                    // in name order; importing them into an empty clone gives a table physically
                    // in that order, which then replaces the original as the DataSet's only table.
                    DataRow[] ordRows = dt.Select("", "ProjectName ASC");
                    for (int i = 0; i < ordRows.Length; i++)
                    {
                        dtOrdered.ImportRow(ordRows[i]);
                    }
                    dtOrdered.AcceptChanges();
                    ds.Tables.Remove(dt);
                    ds.Tables.Add(dtOrdered);
                }

                // Remove rows representing projects that are not CAPI projects anymore
                DataRow[] notCapi = ds.Tables[0].Select("[ModuleId] NOT IN (" + capiProjIds + ")");
                if (notCapi.Length > 0)
                {
                    for (int i = 0; i < notCapi.Length; i++)
                    {
                        notCapi[i].Delete();
                    }
                    ds.AcceptChanges();
                }
            }
            catch (Exception ex)
            {
                Torrira.Common.Logging.VxLogger.Instance.LogError("DashboardManager.GetDataProjectsAssignmentForAgents exception: " + ex.ToString());
                ds = null;
            }
            finally
            {
                if (dsAgents != null)
                {
                    dsAgents.Clear();
                    dsAgents.Dispose();
                    dsAgents = null;
                }
                if (dbClient != null)
                {
                    dbClient.Dispose();
                    dbClient = null;
                }
            }
            return ds;
        }
        /// <summary>
        /// Returns every SynchroLog column for logs that have at least one detail row, newest
        /// DateStart first, with the ApplicationName column removed from the result. A _contextId
        /// above 0 limits the rows to that ContextId; 0 returns logs of all contexts. _userTimeZone
        /// is not used by this method. Any exception is logged and the result is null.
        /// </summary>
        public static DataSet GetGlobalSyncLogs(uint _contextId, int _userTimeZone)
        {
            DataSet ds = null;
            VxDbClient dbClient = null;
            string query = null;

            try
            {
                dbClient = CreateSystemDbClient();
                if (dbClient != null)
                {
                    // Prepare the query
                    if (_contextId > 0)
                    {
                        // Context defined
                        query = string.Format("SELECT DISTINCT m.* FROM [SynchroLog]" +
                            " as m INNER JOIN [SynchroLogDetails]" +
                            " AS d ON d.[LogId]=m.[LogId] WHERE [ContextId]={0} ORDER BY m.[DateStart] DESC", _contextId);
                    }
                    else
                    {
                        // Default
                        query = "SELECT DISTINCT m.* FROM [SynchroLog]" +
                            " as m INNER JOIN [SynchroLogDetails]" +
                            " AS d ON d.[LogId]=m.[LogId] ORDER BY m.[DateStart] DESC";
                    }

                    // The context id goes into the query as the decimal text of a uint, so it can
                    // only contribute digits to the statement.
                    ds = dbClient.ExecuteQuery(query);

                    // remove the Application name column
                    if (ds != null && ds.Tables.Count > 0)
                    {
                        DataColumn col = ds.Tables[0].Columns["ApplicationName"];
                        if (col != null)
                        {
                            // Dropping the column after the query, rather than listing columns in
                            // SQL, keeps "m.*" in the statement; AcceptChanges then clears any
                            // pending change state on the returned DataSet.
                            ds.Tables[0].Columns.Remove(col);
                            ds.AcceptChanges();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Torrira.Common.Logging.VxLogger.Instance.LogError("DashboardManager.GetGlobalSyncLogs exception: " + ex.ToString());
                ds = null;
            }
            finally
            {
                if (dbClient != null)
                {
                    dbClient.Dispose();
                    dbClient = null;
                }
            }
            return ds;
        }

        public static DataSet GetGlobalSyncLogDetails(string _logId, int _userTimeZone)
        {
            DataSet ds = null;
            VxDbClient dbClient = null;
            string query = null;

            try
            {
                dbClient = CreateSystemDbClient();
                if (dbClient != null)
                {
                    // Prepare the query
                    string dateStartConverted = InternationalService.Instance.ConvertSqlUTCDateTimeToUserDateTime("DateStart", "'DateStart'", false, _userTimeZone);
                    string dateEndConverted = InternationalService.Instance.ConvertSqlUTCDateTimeToUserDateTime("DateEnd", "'DateEnd'", false, _userTimeZone);
                    query = "SELECT DISTINCT LogId,ApplicationName,UserId,UserName,WorkStation,Server,Success,ApplicationVersion,RemoteIPAddr,TotalBytesSent,TotalBytesReceived,ContextId," +
                        dateStartConverted + "," +
                        dateEndConverted +
                        " FROM [SynchroLog] WHERE [LogId]=@logId";
                    query = query + ";SELECT d.*,prj.[Name] AS 'ProjectName' FROM [SynchroLogDetails] AS d" +
                        " LEFT JOIN [tblObjects] AS prj ON prj.[k_Id]=d.[ProjectId] WHERE d.[LogId]=@logId" +
                        " ORDER BY prj.[Name],d.[ObjectType],d.[Sent],d.[ObjectKey]";

                    ds = dbClient.ExecuteQuery(query, new[] { new VxDbParameter(VxDbType.Integer, "@logId", _logId) });
                    // The detail table gets Id as its primary key, so callers can look up one
                    // detail row with Rows.Find.
                    ds.Tables[1].PrimaryKey = new DataColumn[]
                    {
                        ds.Tables[1].Columns["Id"]
                    };
                }
            }
            catch (Exception ex)
            {
                Torrira.Common.Logging.VxLogger.Instance.LogError("DashboardManager.GetGlobalSyncLogDetails (" + _logId + ") exception: " + ex.ToString());
                ds = null;
            }
            finally
            {
                if (dbClient != null)
                {
                    dbClient.Dispose();
                    dbClient = null;
                }
            }
            return ds;
        }

        /// <summary>
        /// Runs a four-statement batch for one log id: the converted header, the raw detail rows,
        /// then two lists of distinct project and module pairs for CAPI modules with a positive
        /// project id, the first for details with Sent=0 and the second for Sent=1. Callers read
        /// the four results by table index in that order. Any exception is logged and the result is
        /// null.
        /// </summary>
        public static DataSet GetGlobalSyncLogDetailsForText(string _logId, int _userTimeZone)
        {
            DataSet ds = null;
            VxDbClient dbClient = null;
            string query = null;

            try
            {
                dbClient = CreateSystemDbClient();
                if (dbClient != null)
                {
                    // Prepare the query
                    string dateStartConverted = InternationalService.Instance.ConvertSqlUTCDateTimeToUserDateTime("DateStart", "'DateStart'", false, _userTimeZone);
                    string dateEndConverted = InternationalService.Instance.ConvertSqlUTCDateTimeToUserDateTime("DateEnd", "'DateEnd'", false, _userTimeZone);
                    query = "SELECT DISTINCT LogId,ApplicationName,UserId,UserName,WorkStation,Server,Success,ApplicationVersion,RemoteIPAddr,TotalBytesSent,TotalBytesReceived,ContextId," +
                        dateStartConverted + "," +
                        dateEndConverted +
                        " FROM [SynchroLog] WHERE [LogId]=@logId";
                    query = query + ";SELECT * FROM [SynchroLogDetails] WHERE [LogId]=@logId";

                    query = query + ";SELECT DISTINCT d.[ProjectId],o.[Name] AS 'ProjectName',omod.[k_Id] AS 'ModuleId',omod.[Name] AS 'ModuleName'" +
                        " FROM [SynchroLogDetails] AS d" +
                        " INNER JOIN [tblObjects] AS o ON o.[k_Id]=d.[ProjectId] INNER JOIN [tblObjects] AS omod ON omod.[ParentId]=o.[k_Id] INNER JOIN [tblPages] AS pgmod ON pgmod.[k_Id]=omod.[k_Id] WHERE pgmod.[Kind]=" +
                        ((uint)ModuleCreationKind.Capi).ToString() +
                        " AND omod.[Type]=" + ((uint)ObjectType.MODULE).ToString() +
                        " AND d.[ProjectId] > 0 AND d.[Sent]=0 AND [LogId]=@logId ORDER BY o.[Name]";

                    query = query + ";SELECT DISTINCT d.[ProjectId],o.[Name] AS 'ProjectName',omod.[k_Id] AS 'ModuleId',omod.[Name] AS 'ModuleName'" +
                        " FROM [SynchroLogDetails] AS d" +
                        " INNER JOIN [tblObjects] AS o ON o.[k_Id]=d.[ProjectId] INNER JOIN [tblObjects] AS omod ON omod.[ParentId]=o.[k_Id] INNER JOIN [tblPages] AS pgmod ON pgmod.[k_Id]=omod.[k_Id] WHERE pgmod.[Kind]=" +
                        ((uint)ModuleCreationKind.Capi).ToString() +
                        " AND omod.[Type]=" + ((uint)ObjectType.MODULE).ToString() +
                        " AND d.[ProjectId] > 0 AND d.[Sent]=1 AND [LogId]=@logId ORDER BY o.[Name];";

                    ds = dbClient.ExecuteQuery(query, new[] { new VxDbParameter(VxDbType.Integer, "@logId", _logId) });
                }
            }
            catch (Exception ex)
            {
                Torrira.Common.Logging.VxLogger.Instance.LogError("DashboardManager.GetGlobalSyncLogDetailsForText (" + _logId + ") exception: " + ex.ToString());
                ds = null;
            }
            finally
            {
                if (dbClient != null)
                {
                    dbClient.Dispose();
                    dbClient = null;
                }
            }
            return ds;
        }
        /// <summary>
        /// Deletes rows from SynchroLog, appending _sFilter after " WHERE " as SQL text exactly as
        /// given; a null or empty filter deletes every row. The result is true only when the
        /// statement ran, and false when no client was created or an exception was logged.
        /// </summary>
        public static bool ClearSynchLogs(string _sFilter)
        {
            VxDbClient dbClient = null;
            bool bResult = false;
            string query = null;

            try
            {
                dbClient = CreateSystemDbClient();
                if (dbClient != null)
                {
                    query = "DELETE FROM [SynchroLog]";
                    if (!string.IsNullOrEmpty(_sFilter))
                    {
                        query = query + " WHERE " + _sFilter;
                    }
                    dbClient.ExecuteNonQuery(query);
                    bResult = true;
                }
            }
            catch (Exception ex)
            {
                bResult = false;
                Torrira.Common.Logging.VxLogger.Instance.LogError("DashboardManager.ClearSynchLogs exception: " + ex.ToString());
            }
            finally
            {
                if (dbClient != null)
                {
                    dbClient.Dispose();
                    dbClient = null;
                }
            }
            return bResult;
        }
        /// <summary>
        /// Deletes SynchroLog rows written by the listed user ids that have a CASE detail whose
        /// Comment is not 'Backup'. Only the log alias is named after DELETE, so the detail table
        /// is used for matching here and is not the target. The joins also require the detail's
        /// project and a child module to exist in tblObjects. The result is true when the statement
        /// ran and false after a logged exception.
        /// </summary>
        public static bool ClearSynchLogsByAgents(string csvAgentsIds)
        {
            VxDbClient dbClient = null;
            bool bResult = false;
            string query = null;

            try
            {
                dbClient = CreateSystemDbClient();
                if (dbClient != null)
                {
                    // The user id list passes through GetSafeIdList, and the object type is
                    // compared as text: LogObjectType.CASE.ToString() gives "CASE".
                    query = "DELETE log FROM [SynchroLog]" +
                    " AS log " +
                        " INNER JOIN [SynchroLogDetails]" +
                        " as logDetails ON logDetails.[LogId]=log.[LogId] " +
                        " INNER JOIN [tblObjects]" +
                        " as Project ON Project.[k_Id]=logDetails.[ProjectId] " +
                        " INNER JOIN [tblObjects]" +
                        " AS Module ON Module.[ParentId]=Project.[k_Id] " +
                        " WHERE log.[UserId] in (" + GetSafeIdList(csvAgentsIds) + ") AND logDetails.ObjectType = '" +
                        LogObjectType.CASE.ToString() +
                        "' AND logDetails.Comment<>'Backup' ";
                    dbClient.ExecuteNonQuery(query);
                    bResult = true;
                }
            }
            catch (Exception ex)
            {
                bResult = false;
                Torrira.Common.Logging.VxLogger.Instance.LogError("DashboardManager.ClearSynchLogs exception: " + ex.ToString());
            }
            finally
            {
                if (dbClient != null)
                {
                    dbClient.Dispose();
                    dbClient = null;
                }
            }
            return bResult;
        }

        /// <summary>
        /// Same deletion as ClearSynchLogsByAgents but selected by project id instead of user, and
        /// without the module join, so logs for projects with no child module are included too. The
        /// int project id is concatenated as decimal text.
        /// </summary>
        public static bool ClearSynchLogsByProject(int projectId)
        {
            VxDbClient dbClient = null;
            bool bResult = false;
            string query = null;

            try
            {
                dbClient = CreateSystemDbClient();
                if (dbClient != null)
                {
                    query = "DELETE log FROM [SynchroLog]" +
                    " AS log " +
                        " INNER JOIN [SynchroLogDetails]" +
                        " as logDetails ON logDetails.[LogId]=log.[LogId] " +
                        " INNER JOIN [tblObjects]" +
                        " as Project ON Project.[k_Id]=logDetails.[ProjectId] " +
                        " WHERE Project.[k_Id] = " + projectId + " AND logDetails.Comment <> 'Backup' AND logDetails.ObjectType = '" +
                        LogObjectType.CASE.ToString() + "'";
                    dbClient.ExecuteNonQuery(query);
                    bResult = true;
                }
            }
            catch (Exception ex)
            {
                bResult = false;
                Torrira.Common.Logging.VxLogger.Instance.LogError("DashboardManager.ClearSynchLogs exception: " + ex.ToString());
            }
            finally
            {
                if (dbClient != null)
                {
                    dbClient.Dispose();
                    dbClient = null;
                }
            }
            return bResult;
        }
        /// <summary>
        /// Returns log headers with their detail rows and project names for the given module ids
        /// and object type, excluding 'Backup' details, newest first. Afterwards it applies the
        /// "stay" key rewrite and adds ResCodeResult and ResCompleted columns filled from each
        /// case's respondent. The date filter is applied only when both dates are supplied. Any
        /// exception is logged and the result is null.
        /// </summary>
        public static DataSet GetGlobalSyncLogsByModules(string _csvModulesIds, LogObjectType _objectType,
            int _userTimeZone, DateTime? filterFromDate = null, DateTime? filterToDate = null)
        {
            DataSet ds = null;
            VxDbClient dbClient = null;
            string query;
            DataColumn column;
            try
            {
                dbClient = CreateSystemDbClient();
                if (dbClient != null)
                {
                    // Prepare the query
                    string convDateStart =
                        InternationalService.Instance.ConvertSqlUTCDateTimeToUserDateTime(
                            "log.DateStart", "'DateStart'", false, _userTimeZone);
                    string convDateEnd = InternationalService.Instance.ConvertSqlUTCDateTimeToUserDateTime(
                        "log.DateEnd", "'DateEnd'", false, _userTimeZone);
                    query = "SELECT DISTINCT log.LogId,log.ApplicationName,log.UserId,log.UserName,log.WorkStation,log.Server,log.Success,log.ApplicationVersion,log.RemoteIPAddr,log.TotalBytesSent,log.TotalBytesReceived,log.ContextId," +
                        convDateStart + "," +
                        convDateEnd +
                        ",logDetails.*,Project.[Name] ProjectName FROM [SynchroLog]" +
                        " AS log" +
                        " INNER JOIN [SynchroLogDetails]" +
                        " as logDetails ON logDetails.[LogId]=log.[LogId]" +
                        " INNER JOIN [tblObjects]" +
                        " as Project ON Project.[k_Id]=logDetails.[ProjectId]" +
                        " INNER JOIN [tblObjects]" +
                        " AS Module ON Module.[ParentId]=Project.[k_Id]" +
                        " WHERE Module.[k_Id] in (" + GetSafeIdList(_csvModulesIds) + ")";

                    // Both bounds are cut to the date at midnight and written with the sortable
                    // "s" pattern, so sessions that start after midnight on the end day fall
                    // outside the BETWEEN range.
                    if (filterFromDate != null && filterToDate != null)
                        query = query + " and (log.DateStart between '" + filterFromDate.Value.Date.ToString("s") + "' and '" + filterToDate.Value.Date.ToString("s") + "')";

                    query = query + " AND logDetails.Comment <> 'Backup' AND logDetails.ObjectType = '" +
                        _objectType.ToString() + "' ORDER BY [DateStart] DESC";
                    ds = dbClient.ExecuteQuery(query);

                    if (ds != null && ds.Tables.Count > 0)
                    {
                        // Activate all cases with negative id
                        DataRow[] caseArr = ds.Tables[0].Select("[ObjectKey] LIKE '-%'");
                        for (int i = 0; i < caseArr.Length; i++)
                        {
                            if (caseArr[i]["Comment"] != System.DBNull.Value)
                            {
                                string stayText = caseArr[i]["Comment"].ToString();
                                if (stayText.Length > 5 && stayText.IndexOf("stay ", StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    stayText = stayText.Substring(5); // remove the "stay" text
                                    int ikey = 0;
                                    if (int.TryParse(stayText, out ikey) && ikey > 0)
                                    {
                                        caseArr[i]["ObjectKey"] = stayText;
                                    }
                                }
                            }
                        }
                        // AcceptChanges runs only when there were candidate rows, committing the
                        // rewritten keys before the distinct pairs are taken below.
                        if (caseArr.Length > 0)
                        {
                            ds.AcceptChanges();
                        }

                        // Taking distinct ObjectKey and ProjectId pairs means each respondent is
                        // fetched once even when it appears in many log rows. The two result
                        // columns are added after this copy is made, so they stay DBNull for any
                        // pair whose lookup finds nothing or throws.
                        DataTable dt = ds.Tables[0].DefaultView.ToTable(true, new string[] { "ObjectKey", "ProjectId" });
                        DataSet iRespondent = new DataSet();
                        column = new DataColumn("ResCodeResult", typeof(string));
                        ds.Tables[0].Columns.Add(column);
                        column = new DataColumn("ResCompleted", typeof(string));
                        ds.Tables[0].Columns.Add(column);
                        foreach (DataRow row in dt.Rows)
                        {
                            try
                            {
                                iRespondent = Torrira.Data.Respondents.GetRespondent(row["ObjectKey"].ToString(), (int)row["ProjectId"], true, 0);
                                if (iRespondent.Tables[0].Rows.Count > 0)
                                {
                                    // The view is filtered to the rows of one pair and each of
                                    // them gets the respondent's values; the edited columns are
                                    // not part of the filter, so the view's count does not change
                                    // while the loop writes through it.
                                    ds.Tables[0].DefaultView.RowFilter = "ObjectKey = '" + row["ObjectKey"].ToString() + "' AND ProjectId = " + row["ProjectId"]?.ToString();
                                    for (int i = 0; i < ds.Tables[0].DefaultView.Count; i++)
                                    {
                                        ds.Tables[0].DefaultView[i]["ResCodeResult"] = iRespondent.Tables[0].Rows[0]["rescoderesult"].ToString();
                                        ds.Tables[0].DefaultView[i]["ResCompleted"] = iRespondent.Tables[0].Rows[0]["rescompleted"].ToString();
                                    }
                                }

                            }
                            catch (Exception)
                            {
                                // A failing lookup, for example a ProjectId that is not an int or
                                // a respondent result without tables, skips only this pair and
                                // leaves its rows without respondent values.
                                continue;
                            }
                        }
                        // Clearing the filter restores the full default view, so consumers that
                        // bind to DefaultView see every row rather than the last pair.
                        ds.Tables[0].DefaultView.RowFilter = "";
                        ds.AcceptChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                Torrira.Common.Logging.VxLogger.Instance.LogError("DashboardManager.GetGlobalSyncLogsByModules exception: " + ex.ToString());
                ds = null;
            }
            finally
            {
                if (dbClient != null)
                {
                    dbClient.Dispose();
                    dbClient = null;
                }
            }
            return ds;
        }

        /// <summary>
        /// Project-based version of GetGlobalSyncLogsByModules: it selects by project id instead of
        /// a module list, has no module join and no date range, and otherwise applies the same
        /// "stay" rewrite and respondent columns. Any exception is logged and the result is null.
        /// </summary>
        public static DataSet GetGlobalSyncLogsByProject(int _projectId, LogObjectType _objectType, int _userTimeZone)
        {
            DataSet ds = null;
            VxDbClient dbClient = null;
            string query;
            DataColumn column;
            try
            {
                dbClient = CreateSystemDbClient();
                if (dbClient != null)
                {
                    // Prepare the query
                    string convDateStart =
                        InternationalService.Instance.ConvertSqlUTCDateTimeToUserDateTime(
                            "log.DateStart", "'DateStart'", false, _userTimeZone);
                    string convDateEnd = InternationalService.Instance.ConvertSqlUTCDateTimeToUserDateTime(
                        "log.DateEnd", "'DateEnd'", false, _userTimeZone);
                    query = "SELECT DISTINCT log.LogId,log.ApplicationName,log.UserId,log.UserName,log.WorkStation,log.Server,log.Success,log.ApplicationVersion,log.RemoteIPAddr,log.TotalBytesSent,log.TotalBytesReceived,log.ContextId," +
                        convDateStart + "," +
                        convDateEnd +
                        ",logDetails.*,Project.[Name] ProjectName FROM [SynchroLog]" +
                        " AS log" +
                        " INNER JOIN [SynchroLogDetails]" +
                        " as logDetails ON logDetails.[LogId]=log.[LogId]" +
                        " INNER JOIN [tblObjects]" +
                        " as Project ON Project.[k_Id]=logDetails.[ProjectId]" +
                        " WHERE Project.[k_Id] = " + _projectId + " AND logDetails.Comment <> 'Backup' AND logDetails.ObjectType = '" +
                        _objectType.ToString() + "' ORDER BY [DateStart] DESC";
                    ds = dbClient.ExecuteQuery(query);

                    if (ds != null && ds.Tables.Count > 0)
                    {
                        // Activate all cases with negative id
                        DataRow[] caseArr = ds.Tables[0].Select("[ObjectKey] LIKE '-%'");
                        for (int i = 0; i < caseArr.Length; i++)
                        {
                            if (caseArr[i]["Comment"] != System.DBNull.Value)
                            {
                                string stayText = caseArr[i]["Comment"].ToString();
                                if (stayText.Length > 5 && stayText.IndexOf("stay ", StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    stayText = stayText.Substring(5); // remove the "stay" text
                                    int ikey = 0;
                                    if (int.TryParse(stayText, out ikey) && ikey > 0)
                                    {
                                        caseArr[i]["ObjectKey"] = stayText;
                                    }
                                }
                            }
                        }
                        if (caseArr.Length > 0)
                        {
                            ds.AcceptChanges();
                        }
                    }

                    // The respondent columns are added only when the query returned a table, and
                    // in that case the steps match the module-based version above.
                    if (ds != null && ds.Tables.Count > 0)
                    {
                        DataTable dt = ds.Tables[0].DefaultView.ToTable(true, new string[] { "ObjectKey", "ProjectId" });
                        DataSet iRespondent = new DataSet();
                        column = new DataColumn("ResCodeResult", typeof(string));
                        ds.Tables[0].Columns.Add(column);
                        column = new DataColumn("ResCompleted", typeof(string));
                        ds.Tables[0].Columns.Add(column);
                        foreach (DataRow row in dt.Rows)
                        {
                            try
                            {
                                iRespondent = Torrira.Data.Respondents.GetRespondent(row["ObjectKey"].ToString(), (int)row["ProjectId"], true, 0);
                                if (iRespondent.Tables[0].Rows.Count > 0)
                                {
                                    ds.Tables[0].DefaultView.RowFilter = "ObjectKey = '" + row["ObjectKey"].ToString() + "' AND ProjectId = " + row["ProjectId"]?.ToString();
                                    for (int i = 0; i < ds.Tables[0].DefaultView.Count; i++)
                                    {
                                        ds.Tables[0].DefaultView[i]["ResCodeResult"] = iRespondent.Tables[0].Rows[0]["rescoderesult"].ToString();
                                        ds.Tables[0].DefaultView[i]["ResCompleted"] = iRespondent.Tables[0].Rows[0]["rescompleted"].ToString();
                                    }
                                }

                            }
                            catch (Exception)
                            {
                                continue;
                            }
                        }
                        ds.Tables[0].DefaultView.RowFilter = "";
                        ds.AcceptChanges();
                    }

                }
            }
            catch (Exception ex)
            {
                Torrira.Common.Logging.VxLogger.Instance.LogError("DashboardManager.GetGlobalSyncLogsByModules exception: " + ex.ToString());
                ds = null;
            }
            finally
            {
                if (dbClient != null)
                {
                    dbClient.Dispose();
                    dbClient = null;
                }
            }
            return ds;
        }
        /// <summary>
        /// Deletes a single SynchroLogDetails row by its Id; SynchroLog headers are not touched.
        /// The directory server call runs before the try block, so an exception from it reaches the
        /// caller instead of producing false. bResult starts true, so the method also returns true
        /// when no client could be created.
        /// </summary>
        public static bool ClearSynchLogsByLogId(int _Id)
        {
            VxDbClient dbClient = null;
            bool bResult = true;

            DirectoryServerClient dirSrvClient = DirectoryServerService.Instance.GetSystemDirectoryServer(uint.MaxValue);
            dirSrvClient.GetItem((uint)_Id);

            try
            {
                dbClient = CreateSystemDbClient();
                if (dbClient != null)
                {
                    string query;
                    query = "DELETE [SynchroLogDetails] FROM [SynchroLogDetails] WHERE [SynchroLogDetails].[Id] = " + _Id + " ";
                    dbClient.ExecuteNonQuery(query);
                }
            }
            catch (Exception ex)
            {
                bResult = false;
                Torrira.Common.Logging.VxLogger.Instance.LogError("DashboardManager.ClearSynchLogsByProject exception: " + ex.ToString());
                
            }
            finally
            {
                if (dbClient != null)
                {
                    dbClient.Dispose();
                    dbClient = null;
                }
            }
            return bResult;
        }
        /// <summary>
        /// Agent-based version of GetGlobalSyncLogsByModules: it selects by the SynchroLog user ids
        /// passed through GetSafeIdList, keeps the module join, and applies the same "stay" rewrite
        /// and respondent columns. This variant also skips a pair when GetRespondent returns null.
        /// Any exception is logged and the result is null.
        /// </summary>
        public static DataSet GetGlobalSyncLogsByAgents(string _csvAgentsIds, LogObjectType _objectType, int _userTimeZone)
        {
            DataSet ds = null;
            VxDbClient dbClient = null;
            string query;
            DataColumn column;
            try
            {
                dbClient = CreateSystemDbClient();
                if (dbClient != null)
                {
                    // Prepare the query
                    string convDateStart =
                        InternationalService.Instance.ConvertSqlUTCDateTimeToUserDateTime(
                            "log.DateStart", "'DateStart'", false, _userTimeZone);
                    string convDateEnd = InternationalService.Instance.ConvertSqlUTCDateTimeToUserDateTime(
                        "log.DateEnd", "'DateEnd'", false, _userTimeZone);
                    query = "SELECT DISTINCT log.LogId,log.ApplicationName,log.UserId,log.UserName,log.WorkStation,log.Server,log.Success,log.ApplicationVersion,log.RemoteIPAddr,log.TotalBytesSent,log.TotalBytesReceived,log.ContextId," +
                        convDateStart + "," +
                        convDateEnd +
                        ",logDetails.*,Project.[Name] ProjectName FROM [SynchroLog]" +
                        " AS log" +
                        " INNER JOIN [SynchroLogDetails]" +
                        " as logDetails ON logDetails.[LogId]=log.[LogId]" +
                        " INNER JOIN [tblObjects]" +
                        " as Project ON Project.[k_Id]=logDetails.[ProjectId]" +
                        " INNER JOIN [tblObjects]" +
                        " AS Module ON Module.[ParentId]=Project.[k_Id]" +
                        " WHERE log.[UserId] in (" + GetSafeIdList(_csvAgentsIds) +
                        ")AND logDetails.ObjectType = '" + _objectType.ToString() + "' AND logDetails.Comment<>'Backup' ORDER BY [DateStart] DESC";
                    ds = dbClient.ExecuteQuery(query);

                    if (ds != null && ds.Tables.Count > 0)
                    {
                        // Activate all cases with negative id
                        DataRow[] caseArr = ds.Tables[0].Select("[ObjectKey] LIKE '-%'");
                        for (int i = 0; i < caseArr.Length; i++)
                        {
                            if (caseArr[i]["Comment"] != System.DBNull.Value)
                            {
                                string stayText = caseArr[i]["Comment"].ToString();
                                if (stayText.Length > 5 && stayText.IndexOf("stay ", StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    stayText = stayText.Substring(5); // remove the "stay" text
                                    int ikey = 0;
                                    if (int.TryParse(stayText, out ikey) && ikey > 0)
                                    {
                                        caseArr[i]["ObjectKey"] = stayText;
                                    }
                                }
                            }
                        }
                        if (caseArr.Length > 0)
                        {
                            ds.AcceptChanges();
                        }

                        DataTable dt = ds.Tables[0].DefaultView.ToTable(true, new string[] { "ObjectKey", "ProjectId" });
                        DataSet iRespondent = new DataSet();
                        column = new DataColumn("ResCodeResult", typeof(string));
                        ds.Tables[0].Columns.Add(column);
                        column = new DataColumn("ResCompleted", typeof(string));
                        ds.Tables[0].Columns.Add(column);
                        foreach (DataRow row in dt.Rows)
                        {
                            try
                            {
                                iRespondent = Torrira.Data.Respondents.GetRespondent(row["ObjectKey"].ToString(), (int)row["ProjectId"], true, 0);
                                if (iRespondent != null && iRespondent.Tables[0].Rows.Count > 0)
                                {
                                    ds.Tables[0].DefaultView.RowFilter = "ObjectKey = '" + row["ObjectKey"].ToString() + "' AND ProjectId = " + row["ProjectId"]?.ToString();
                                    for (int i = 0; i < ds.Tables[0].DefaultView.Count; i++)
                                    {
                                        ds.Tables[0].DefaultView[i]["ResCodeResult"] = iRespondent.Tables[0].Rows[0]["rescoderesult"].ToString();
                                        ds.Tables[0].DefaultView[i]["ResCompleted"] = iRespondent.Tables[0].Rows[0]["rescompleted"].ToString();
                                    }
                                }

                            }
                            catch (Exception)
                            {
                                continue;
                            }
                        }
                        ds.Tables[0].DefaultView.RowFilter = "";
                        ds.AcceptChanges();
                    }

                }
            }
            catch (Exception ex)
            {
                Torrira.Common.Logging.VxLogger.Instance.LogError("DashboardManager.GetGlobalSyncLogsByModules exception: " + ex.ToString());
                ds = null;
            }
            finally
            {
                if (dbClient != null)
                {
                    dbClient.Dispose();
                    dbClient = null;
                }
            }
            return ds;
        }
        #endregion
        
        /// <summary>
        /// Loads properties of DashboardObject
        /// </summary>
        public static void LoadDashboardProps(TorriraDashboard _dashboard)
        {
            // Loads the first row of sp_DashboardById_get into the given dashboard through
            // LoadProperties. When no row comes back it throws after the finally block has
            // disposed the client and the DataSet; _dashboard must not be null because its Id is
            // read to build the parameter.
            DataSet dsResult = null;
            VxDbClient client = null;
            try
            {
                client = CreateSystemDbClient();
                var parameter = new[]
                                {
                    new VxDbParameter(VxDbType.Integer, "@dashboardId", _dashboard.Id)
                };
                dsResult = client.ExecuteStoredProc("sp_DashboardById_get", parameter);
                if (dsResult != null && dsResult.Tables.Count > 0 && dsResult.Tables[0].Rows.Count > 0)
                {
                    _dashboard.LoadProperties(dsResult.Tables[0].Rows[0]);
                    return;
                }
                throw new Exception("Specified Dashboard cannot be found.");
            }
            finally
            {
                if (client != null)
                {
                    client.Dispose();
                    client = null;
                }
                if (dsResult != null)
                {
                    dsResult.Dispose();
                    dsResult = null;
                }
            }
        }
        /// <summary>
        /// Loads columns of DashboardObject
        /// </summary>
        public static void LoadDashboardCols(TorriraDashboard _dashboard, int _userId)
        {
            // Loads the user's columns into the dashboard through LoadColumns. The procedure has
            // the same name as the one used by GetDashboardColumn but is sent dashboard id, type
            // and user here. A returned table with zero rows is accepted; only a missing DataSet
            // or table throws.
            VxDbClient client = null;
            DataSet dsResult = null;
            try
            {
                client = CreateSystemDbClient();
                var parameter = new[]
                {
                        new VxDbParameter(VxDbType.Integer, "@dashboardId", _dashboard.Id),
                        new VxDbParameter(VxDbType.Integer, "@type", _dashboard.Type),
                        new VxDbParameter(VxDbType.Integer, "@userId", _userId)
                    };
                dsResult = client.ExecuteStoredProc("sp_DashboardColumn_get", parameter);
                if (dsResult != null && dsResult.Tables.Count > 0)
                {
                    _dashboard.LoadColumns(dsResult.Tables[0]);
                    return;
                }
                throw new Exception("Specified Dashboard columns cannot be found.");
            }
            finally
            {
                if (client != null)
                {
                    client.Dispose();
                    client = null;
                }
                if (dsResult != null)
                {
                    dsResult.Dispose();
                    dsResult = null;
                }
            }
        }

        /// <summary>
        /// Writes properties first and then modified columns; each step opens its own client and
        /// there is no shared transaction, so if the column step throws, the property update is
        /// already stored.
        /// </summary>
        public static void UpdateDashboard(TorriraDashboard _dashboard)
        {
            UpdateDashboardProps(_dashboard);
            UpdateDashboardCols(_dashboard);
        }
        /// <summary>
        /// Sends only the dashboard id and type to sp_DashboardById_up; no other property of the
        /// dashboard is written here.
        /// </summary>
        public static void UpdateDashboardProps(TorriraDashboard _dashboard)
        {
            VxDbClient client = null;
            try
            {
                client = CreateSystemDbClient();
                var parameter = new[]
                                {
                    new VxDbParameter(VxDbType.Integer, "@dashboardId", _dashboard.Id),
                    new VxDbParameter(VxDbType.Integer, "@type", _dashboard.Type)
                };
                client.ExecuteNonQueryStoredProc("sp_DashboardById_up", parameter);
            }
            finally
            {
                if (client != null)
                {
                    client.Dispose();
                    client = null;
                }
            }
        }
        /// <summary>
        /// Writes only the columns returned by GetModifiedColumns, one
        /// sp_DashboardUserDefinition_up call per column on a single client with no transaction; if
        /// a call throws, the columns before it are already stored.
        /// </summary>
        public static void UpdateDashboardCols(TorriraDashboard _dashboard)
        {
            VxDbClient client = null;
            try
            {
                client = CreateSystemDbClient();
                foreach (DashboardColumn column in _dashboard.GetModifiedColumns())
                {
                    var parameter = new[]
                    {
                        new VxDbParameter(VxDbType.Integer, "@columnId", column.Id),
                        new VxDbParameter(VxDbType.Integer, "@userId", column.UserId),
                        new VxDbParameter(VxDbType.Integer, "@value", column.Value),
                        new VxDbParameter(VxDbType.Integer, "@state", column.VisibilityState),
                        new VxDbParameter(VxDbType.Integer, "@order", column.Order),
                    };
                    client.ExecuteNonQueryStoredProc("sp_DashboardUserDefinition_up", parameter);
                }
            }
            finally
            {
                if (client != null)
                {
                    client.Dispose();
                    client = null;
                }
            }
        }
        /// <summary>
        /// Writes one column definition from a DataRow, which must have columnId, value, state and
        /// order fields; the user id comes from the argument rather than from the row.
        /// </summary>
        public static void UpdateDashboardCol(DataRow _dataRow, int _userId)
        {
            VxDbClient client = null;
            try
            {
                client = CreateSystemDbClient();
                var parameter = new[]
                {
                        new VxDbParameter(VxDbType.Integer, "@columnId", _dataRow["columnId"]),
                        new VxDbParameter(VxDbType.Integer, "@userId", _userId),
                        new VxDbParameter(VxDbType.Integer, "@value", _dataRow["value"]),
                        new VxDbParameter(VxDbType.Integer, "@state", _dataRow["state"]),
                        new VxDbParameter(VxDbType.Integer, "@order", _dataRow["order"]),
                    };
                client.ExecuteNonQueryStoredProc("sp_DashboardUserDefinition_up", parameter);
            }
            finally
            {
                if (client != null)
                {
                    client.Dispose();
                    client = null;
                }
            }
        }

        /// <summary>
        /// Replaces a user's custom column definitions for a dashboard inside one transaction. It
        /// first deletes the user's custom columns on this dashboard that are not listed in the
        /// table, along with definitions removed by the NOT EXISTS statement. Then, for each row,
        /// it normalises and validates the expression, converts its variables with
        /// GetSqlParametersFromVariables, cleans the name and inserts the definition. Any invalid
        /// row throws and nothing is committed. A null table does nothing.
        /// </summary>
        public static void UpdateDashboardCols(DataTable _dt, int _userId, int _dashboardId)
        {
            if (_dt == null)
            {
                return;
            }
            VxDbClient client = null;
            try
            {
                client = CreateSystemDbClient();

                string deleteColumnSQL = "DELETE FROM DashboardColumn WHERE DashboardColumn.[defaultDashboardId] = @dashboardId AND DashboardColumn.[ownerId]  = @userId AND DashboardColumn.[isCustom] = 1 ";
                string deleteColumnDefSQL = ";DELETE FROM DashboardUserDefinition WHERE DashboardUserDefinition.[dashboardId] = @dashboardId AND NOT EXISTS " +
                                             " ( SELECT DashboardUserDefinition.[columnId] FROM DashboardUserDefinition" +
                                             " INNER JOIN DashboardColumn ON ( DashboardColumn.[columnId] = DashboardUserDefinition.[columnId] ) " +
                                             " WHERE DashboardColumn.[isCustom] = 0 )";
                string sqlParams = string.Empty;
                foreach (DataRow dr in _dt.Rows)
                {
                    // Only ids above -1 are kept from deletion; rows with an id of -1 or below are
                    // left out of the NOT IN list but are still inserted later. For example, ids
                    // 5, 8 and -1 give "NOT IN ( 5,8 )".
                    if ((int)dr["columnId"] > -1)
                    {
                        if (sqlParams.Length > 0) sqlParams += ",";
                        sqlParams += dr["columnId"].ToString();
                    }
                }

                if (sqlParams.Length > 0)
                {
                    deleteColumnSQL += string.Format(" AND DashboardColumn.[columnid] NOT IN ( {0} )", sqlParams);
                }
                deleteColumnSQL += deleteColumnDefSQL;
                // Both delete statements run as one batch inside the transaction, so they and
                // every insert below are committed together by CommitTransaction.
                client.BeginTransaction();
                client.ExecuteNonQuery(deleteColumnSQL, new[]
                                                            {
                                                                new VxDbParameter(VxDbType.Integer, "@dashboardId", _dashboardId),
                                                                new VxDbParameter(VxDbType.Integer, "@userId", _userId)
                                                            });
                if (_dt.Rows.Count > 0)
                {
                    SqlLogicalEval oLogEval = new SqlLogicalEval();
                    string sExpressionBuild = string.Empty;
                    string sName = string.Empty;
                    foreach (DataRow dr in _dt.Rows)
                    {
                        // The (string) casts require value and name to be non-null strings; DBNull
                        // makes the cast throw, and an empty string raises the invalid-expression
                        // error.
                        if (string.IsNullOrEmpty((string)dr["value"]) || string.IsNullOrEmpty((string)dr["name"]))
                            throw new Exception("Invalid expression or parameter.");

                        // Spaces are put around each of ( ) , - + * / % and the text is split and
                        // rejoined with single spaces. For example "a+(b*2)" becomes "a + ( b * 2
                        // )", the form SqlLogicalEval is given to parse.
                        foreach (string p in ((string)dr["value"]).Trim().Replace("(", " ( ").Replace(")", " ) ").Replace(",", " , ").Replace("-", " - ").Replace("+", " + ").Replace("*", " * ").Replace("/", " / ").Replace("%", " % ").Split(' '))
                        {
                            if (!string.IsNullOrEmpty(sExpressionBuild) && !string.IsNullOrEmpty(p)) sExpressionBuild += " ";
                            if (!string.IsNullOrEmpty(p)) sExpressionBuild += p;
                        }

                        string sAdditional = string.Empty;
                        if (sExpressionBuild.ToUpper().IndexOf(" AS ") > -1)
                        {
                            sAdditional = " AS " + (string)dr["value"];
                        }
                        // One expression that fails to parse aborts the whole save, including rows
                        // after it, because the commit is never reached.
                        if (!oLogEval.ParseExpression(sExpressionBuild + sAdditional))
                            throw new Exception("Invalid expression or parameter.");

                        // The stored value is the output of GetSqlParametersFromVariables, not the
                        // text the user typed.
                        sExpressionBuild = DashboardQueryBuilder.GetSqlParametersFromVariables(sExpressionBuild);

                        // Runs of characters that are neither word characters nor hyphens are
                        // removed, so "Avg time (min)" becomes "Avgtimemin".
                        sName = System.Text.RegularExpressions.Regex.Replace((string)dr["name"], @"[^\w-]+", "");
                        sName = sName.Replace(" ", "");

                        var parameter = new[]
                                             {
                                                new VxDbParameter(VxDbType.Integer, "@columnId", dr["columnId"]),
                                                new VxDbParameter(VxDbType.Integer, "@userId", _userId),
                                                new VxDbParameter(VxDbType.Integer, "@name", sName),
                                                new VxDbParameter(VxDbType.Integer, "@value", sExpressionBuild),
                                                new VxDbParameter(VxDbType.Integer, "@state", dr["state"]),
                                                new VxDbParameter(VxDbType.Integer, "@order", dr["order"]),
                                                new VxDbParameter(VxDbType.Integer, "@dashboardId", _dashboardId)
                                            };
                        client.ExecuteNonQueryStoredProc("sp_DashboardUserDefinition_ins", parameter);
                        // sExpressionBuild is declared outside the loop, so it is reset here;
                        // without this each row's tokens would be appended to the previous row's
                        // expression.
                        sExpressionBuild = string.Empty;
                    }
                }
                client.CommitTransaction();
            }
            finally
            {
                if (client != null)
                {
                    client.Dispose();
                    client = null;
                }
            }
        }
        /// <summary>
        /// Updates only the state and order of the user's default columns, one
        /// sp_DashboardUserDefinitionDefault_up call per row with no transaction. A null or empty
        /// table returns without opening a client.
        /// </summary>
        public static void UpdateDashboardDefaultCols(DataTable _dt, int _userId, int _dashboardId)
        {
            VxDbClient client = null;
            try
            {
                if (_dt == null || _dt.Rows.Count == 0)
                {
                    return;
                }
                client = CreateSystemDbClient();
                foreach (DataRow row in _dt.Rows)
                {
                    var parameter = new[]
                    {
                        new VxDbParameter(VxDbType.Integer, "@columnId", row["columnId"]),
                        new VxDbParameter(VxDbType.Integer, "@userId", _userId),
                        new VxDbParameter(VxDbType.Integer, "@dashboardId", _dashboardId),
                        new VxDbParameter(VxDbType.Integer, "@state", row["state"]),
                        new VxDbParameter(VxDbType.Integer, "@order", row["order"])
                    };
                    client.ExecuteNonQueryStoredProc("sp_DashboardUserDefinitionDefault_up", parameter);
                }
            }
            finally
            {
                if (client != null)
                {
                    client.Dispose();
                    client = null;
                }
            }
        }
        /// <summary>
        /// Updates one column's label and description for one language through
        /// sp_DashboardColumnLabel_upd.
        /// </summary>
        public static void UpdateDashboardColumnLabel(int _columnId, int _language, string _label, string _description)
        {
            VxDbClient client = null;
            try
            {
                client = CreateSystemDbClient();
                var parameter = new[]
                {
                        new VxDbParameter(VxDbType.Integer, "@columnId", _columnId),
                        new VxDbParameter(VxDbType.Integer, "@language", _language),
                        new VxDbParameter(VxDbType.Integer, "@label", _label),
                        new VxDbParameter(VxDbType.Integer, "@description", _description)
                    };
                client.ExecuteNonQueryStoredProc("sp_DashboardColumnLabel_upd", parameter);
            }
            finally
            {
                if (client != null)
                {
                    client.Dispose();
                    client = null;
                }
            }
        }
        /// <summary>
        /// Checks custom column expressions without saving them. Each row goes through the same
        /// normalisation, parse and variable conversion as UpdateDashboardCols, gets an alias when
        /// it has none, and is then run against AgentSession with the filter "0=1", so the database
        /// compiles the expression but returns no rows. The result is true only when every row
        /// passes. A null or empty table returns false, because bResult becomes true only inside
        /// the loop. The first failure sets a fixed message and logs the query.
        /// </summary>
        public static bool TestCustomsColumns(DataTable _dt, out string _errMsg)
        {
            VxDbClient client = null;
            bool bResult = false;
            string querystring = string.Empty;
            SqlLogicalEval oLogEval = new SqlLogicalEval();
            _errMsg = null;

            try
            {
                if (_dt != null)
                {
                    foreach (DataRow dr in _dt.Rows)
                    {
                        string sExpressionBuild = string.Empty;

                        if (string.IsNullOrEmpty((string)dr["value"]) || string.IsNullOrEmpty((string)dr["name"]))
                            throw new Exception("Invalid expression or parameter.");

                        foreach (string p in ((string)dr["value"]).Trim().Replace("(", " ( ").Replace(")", " ) ").Replace(",", " , ").Replace("-", " - ").Replace("+", " + ").Replace("*", " * ").Replace("/", " / ").Replace("%", " % ").Split(' '))
                        {
                            if (!string.IsNullOrEmpty(sExpressionBuild) && !string.IsNullOrEmpty(p)) sExpressionBuild += " ";
                            if (!string.IsNullOrEmpty(p)) sExpressionBuild += p;
                        }

                        string sAdditional = string.Empty;
                        if (sExpressionBuild.ToUpper().IndexOf(" AS ") > -1)
                        {
                            sAdditional = " AS " + (string)dr["value"];
                        }
                        if (!oLogEval.ParseExpression(sExpressionBuild + sAdditional))
                            throw new Exception("Invalid expression or parameter.");

                        sExpressionBuild = DashboardQueryBuilder.GetSqlParametersFromVariables(sExpressionBuild);

                        // An expression without an alias gets one from the cleaned name:
                        // "DATEDIFF(...)" with name "Avg time" becomes "DATEDIFF(...) AS Avgtime
                        // ".
                        if (sExpressionBuild.ToUpper().IndexOf(" AS ") == -1)
                        {
                            sExpressionBuild += string.Format(" AS {0} ", Regex.Replace((string)dr["name"], @"[^\w-]+", ""));
                        }
                        var oQueryBuilder = new DashboardQueryBuilder();

                        var optionalColumns = new List<string> { sExpressionBuild };

                        // The "0=1" filter makes the statement return nothing, so the check
                        // exercises only SQL parsing and name resolution against AgentSession.
                        querystring = oQueryBuilder.GetSqlStatement(optionalColumns, "dbo.[AgentSession]", "[sessionId]", "0=1");

                        client = CreateSystemDbClient();
                        client.ExecuteNonQuery(querystring);
                        bResult = true;
                    }
                }
            }
            catch (Exception ex)
            {
                bResult = false;
                _errMsg = "Incorrect expression in custom column";
                VxLogger.Instance.LogError("TestCustomsColumns error executing query [" + querystring + "]" , ex);
            }
            finally
            {
                if (client != null)
                {
                    client.Dispose();
                    client = null;
                }
            }
            return bResult;
        }
        /// <summary>
        /// Synchronises one column's labels with a table of labels. Labels of this column whose
        /// language is not in the table are deleted first. With a non-empty table, each row is then
        /// written through sp_DashboardColumnLabel_upd. With a null or empty table, every label of
        /// the column is deleted, and a label equal to the column name is written for each language
        /// still present in DashboardColumnLabel.
        /// </summary>
        public static void UpdateDashboardColumnLabel(DataTable _dt, int _columnId, string _columnName)
        {
            VxDbClient client = null;
            DataSet dsCols = null;
            DataSet dsLangs = null;
            try
            {
                client = CreateSystemDbClient();
                string deleteCopySQL = "DELETE FROM DashboardColumnLabel WHERE columnId=@columnId";
                string sqlParams = string.Empty;
                var deleteParams = new List<VxDbParameter> { new VxDbParameter(VxDbType.Integer, "@columnId", _columnId) };
                if (_dt != null)
                {
                    foreach (DataRow dr in _dt.Rows)
                    {
                        if (!string.IsNullOrEmpty((string)dr["language"]))
                        {
                            if (sqlParams.Length > 0) sqlParams += ",";
                            // Parameter names are numbered from the current list size, and
                            // @columnId is already first, so two languages give "@language1" and
                            // "@language2" and the clause "language NOT IN (  @language1 ,
                            // @language2  )".
                            string languageParam = "@language" + deleteParams.Count.ToString();
                            sqlParams += string.Format(" {0} ", languageParam);
                            deleteParams.Add(new VxDbParameter(VxDbType.Integer, languageParam, dr["language"].ToString()));
                        }
                    }
                }
                if (!string.IsNullOrEmpty(sqlParams))
                {
                    deleteCopySQL += string.Format(" AND language NOT IN ( {0} )", sqlParams);
                }
                client.ExecuteNonQuery(deleteCopySQL, deleteParams.ToArray());
                if (_dt == null || _dt.Rows.Count == 0)
                {
                    // This reads the languages used by any column's labels, since this column's
                    // own labels were all removed just above.
                    dsLangs = client.ExecuteQuery("SELECT DISTINCT language FROM DashboardColumnLabel");
                    if (dsLangs != null && dsLangs.Tables.Count > 0 && dsLangs.Tables[0].Rows.Count > 0)
                    {
                        foreach (DataRow drLangs in dsLangs.Tables[0].Rows)
                        {
                            // The lookup matches the column by id or by name and uses the first
                            // row's name as both label and description for each language; the same
                            // query runs again for every language.
                            dsCols = client.ExecuteQuery("SELECT DISTINCT name, columnId FROM DashboardColumn where columnId=@columnId OR name=@columnName",
                                new[]
                                {
                                    new VxDbParameter(VxDbType.Integer, "@columnId", _columnId),
                                    new VxDbParameter(VxDbType.Integer, "@columnName", _columnName),
                                });
                            if (dsCols != null && dsCols.Tables.Count > 0 && dsCols.Tables[0].Rows.Count > 0)
                            {
                                DataRow drCols = dsCols.Tables[0].Rows[0];
                                var parameter = new[]
                                {
                                        new VxDbParameter(VxDbType.Integer, "@columnId", _columnId),
                                        new VxDbParameter(VxDbType.Integer, "@language", drLangs["language"]),
                                        new VxDbParameter(VxDbType.Integer, "@label", drCols["name"]),
                                        new VxDbParameter(VxDbType.Integer, "@description", drCols["name"])
                                    };
                                client.ExecuteNonQueryStoredProc("sp_DashboardColumnLabel_upd", parameter);
                            }
                            dsCols.Dispose();
                            dsCols = null;
                        }
                        return;
                    }
                }
                else
                {
                    foreach (DataRow dr in _dt.Rows)
                    {
                        var parameter = new[]
                        {
                         new VxDbParameter(VxDbType.Integer, "@columnId", dr["columnId"]),
                         new VxDbParameter(VxDbType.Integer, "@language", dr["language"]),
                         new VxDbParameter(VxDbType.Integer, "@label", dr["label"]),
                         new VxDbParameter(VxDbType.Integer, "@description", dr["description"])
                        };
                        client.ExecuteNonQueryStoredProc("sp_DashboardColumnLabel_upd", parameter);
                    }
                    return;
                }
            }
            finally
            {
                if (client != null)
                {
                    client.Dispose();
                    client = null;
                }
                if (dsCols != null)
                {
                    dsCols.Dispose();
                    dsCols = null;
                }
                if (dsLangs != null)
                {
                    dsLangs.Dispose();
                    dsLangs = null;
                }
            }
        }
        /// <summary>
        /// Creates a custom column in two steps: sp_DashboardColumn_ins returns the new column id
        /// in the first cell of its single row, and that id is then used to insert the user's
        /// definition as custom and visible with the row's value and order. The two calls run on
        /// one client without a transaction. It throws unless the first call returns exactly one
        /// table with exactly one row.
        /// </summary>
        public static void AddDashboardColumn(DataRow _column, int _defaultId, int _userId)
        {
            VxDbClient client = null;
            DataSet dsResult = null;
            try
            {
                client = CreateSystemDbClient();
                var parameter = new[]
                                {
                    new VxDbParameter(VxDbType.Integer, "@name", _column["name"]),
                    new VxDbParameter(VxDbType.Integer, "@defaultValue", true),
                    new VxDbParameter(VxDbType.Integer, "@defaultId", _defaultId)
                };
                dsResult = client.ExecuteStoredProc("sp_DashboardColumn_ins", parameter);
                if (dsResult != null && dsResult.Tables.Count == 1 && dsResult.Tables[0].Rows.Count == 1)
                {
                    parameter = new[]
                                {
                        new VxDbParameter(VxDbType.Integer, "@columnId", (int)dsResult.Tables[0].Rows[0][0]),
                        new VxDbParameter(VxDbType.Integer, "@name", _column["name"]),
                        new VxDbParameter(VxDbType.Integer, "@isCustom", true),
                        new VxDbParameter(VxDbType.Integer, "@userId", _userId),
                        new VxDbParameter(VxDbType.Integer, "@state", true),
                        new VxDbParameter(VxDbType.Integer, "@value", _column["value"]),
                        new VxDbParameter(VxDbType.Integer, "@order", _column["order"])
                    };
                    client.ExecuteNonQueryStoredProc("sp_DashboardUserDefinition_ins", parameter);
                    return;
                }
                throw new Exception("Cannot Create a new dashboard column.");
            }
            finally
            {
                if (client != null)
                {
                    client.Dispose();
                    client = null;
                }
                if (dsResult != null)
                {
                    dsResult.Dispose();
                    dsResult = null;
                }
            }
        }
        /// <summary>
        /// Inserts one label and description for a column and language through
        /// sp_DashboardColumnLabel_ins.
        /// </summary>
        public static void AddDashboardColumnLabel(int _columnId, int _language, string _label, string _description)
        {
            VxDbClient client = null;
            try
            {
                client = CreateSystemDbClient();
                var parameter = new[]
                                {
                        new VxDbParameter(VxDbType.Integer, "@columnId", _columnId),
                        new VxDbParameter(VxDbType.Integer, "@language", _language),
                        new VxDbParameter(VxDbType.Integer, "@label", _label),
                        new VxDbParameter(VxDbType.Integer, "@description", _description)
                    };
                client.ExecuteNonQueryStoredProc("sp_DashboardColumnLabel_ins", parameter);
            }
            finally
            {
                if (client != null)
                {
                    client.Dispose();
                    client = null;
                }
            }
        }
        /// <summary>
        /// Removes a column for a user through sp_DashboardColumn_del; the two parameter names here
        /// are written without a leading "@", unlike elsewhere in this class.
        /// </summary>
        public static void DeleteDashboardColumn(int _userId, int _columnId)
        {
            VxDbClient client = null;
            try
            {
                client = CreateSystemDbClient();
                var parameter = new[]
                                {
                        new VxDbParameter(VxDbType.Integer, "userId", _userId),
                        new VxDbParameter(VxDbType.Integer, "columnId", _columnId)
                    };
                client.ExecuteNonQueryStoredProc("sp_DashboardColumn_del", parameter);
            }
            finally
            {
                if (client != null)
                {
                    client.Dispose();
                    client = null;
                }
            }
        }
        /// <summary>
        /// Deletes one column's label for one language through sp_DashboardColumnLabel_del.
        /// </summary>
        public static void DeleteDashboardColumnLabel(int _columnId, int _language)
        {
            VxDbClient client = null;
            try
            {
                client = CreateSystemDbClient();
                var parameter = new[]
                                {
                        new VxDbParameter(VxDbType.Integer, "@columnId", _columnId),
                        new VxDbParameter(VxDbType.Integer, "@language", _language)
                    };
                client.ExecuteNonQueryStoredProc("sp_DashboardColumnLabel_del", parameter);
            }
            finally
            {
                if (client != null)
                {
                    client.Dispose();
                    client = null;
                }
            }
        }

        #region Constructors
        /// <summary>
        /// Public parameterless constructor; instances carry no state of their own, since every
        /// operation is static.
        /// </summary>
        public DashboardManager() { }
        #endregion

        /// <summary>
        /// The member names, not the numbers, reach the database: the sync-log queries compare
        /// logDetails.ObjectType with ToString(), so CASE is matched as the text "CASE".
        /// </summary>
        public enum LogObjectType
        {
            OTHER = 0,
            QUOTA = 1,
            QUESTIONNAIRE = 2,
            CASE = 3,
            FILE = 4,
            APPOINTMENT = 5,
            MODULE = 6,
        }
    }
}

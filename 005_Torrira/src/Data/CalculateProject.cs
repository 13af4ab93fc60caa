/*
 * Maintains the per-project rows of the DashboardByProject statistics table and the CAPI agent
 * totals in DashboardCapiAgents. Start fills placeholder tokens in three SQL fragments, joins them
 * into one batch and runs it on the project database. That batch recomputes the figures only when
 * forced or when respondent or project data changed after the row's last update; it then updates
 * the existing row or inserts a new one. Purge, Remove and FlagProjectModulesForStatisticUpdate
 * delete or invalidate dashboard rows in the system database. FeedCAPIInterviewers sums agent
 * figures across project databases and writes them back in one batch.
 */
using System;
using System.Collections;
using System.Data;
using System.Diagnostics;
using Torrira.Data;
using Torrira.Common.DataAccessLayer;
using Torrira.Common.Logging;
using Torrira.Common.Monitoring;
using DirectoryServer;
using Torrira.Service;

namespace Torrira.Data
{
    /// <summary>
    /// Computes the dashboard statistics of projects.
    /// </summary>
    [Serializable()]
    public class CalculateProject : BaseBusinessClass
    {
        /// <summary>
        /// Opens the guard block that Start closes with " END". It reads the newest respondent
        /// modified time, the modification time of item ||ModificationProjectID|| and the dashboard
        /// row's lastupdate. It enters the block when ||ForceUpdate|| becomes 1=1, when the project
        /// has no dashboard row (lastupdate NULL), or when either modification is later than
        /// lastupdate. MAX over an empty respondent table is NULL, and a comparison with NULL is
        /// not true, so that term alone then triggers nothing.
        /// </summary>
        private const string sqlUpdateCondition = "DECLARE @lastStatisticsUpdate DATETIME  " +
                                                  "\rDECLARE @lastRespondentModification DATETIME  " +
                                                  "\rDECLARE @lastProjectModification DATETIME  " +
                                                  "\rSELECT @lastRespondentModification = max(modified) FROM" +
                                                  "[respondent] WITH(nolock)  " +
                                                  "\rSELECT @lastProjectModification = modification FROM tblObjects WITH(nolock) " +
                                                  "WHERE[k_id]= ||ModificationProjectID||  " +
                                                  "\rSELECT @lastStatisticsUpdate = lastupdate from DashboardByProject WITH(nolock) WHERE projectId = " +
                                                  " ||ProjectID||  " +
                                                  "\rIF ||ForceUpdate|| OR @lastStatisticsUpdate IS NULL OR @lastRespondentModification > @lastStatisticsUpdate OR @lastProjectModification > @lastStatisticsUpdate  " +
                                                  "\rBEGIN  " +
                                                  "\r";

        private const string sqlUpdate = "SELECT *,objective - totalcompleted as remaining INTO #tempdashboard " +
                                        "\rFROM " +
                                        "\r( " +
                                            "\rSELECT ||ProjectID|| as projectid, " +
                                            "(SELECT [name] FROM tblobjects WITH(nolock) WHERE k_id = ||ProjectID||) as projectname, " +
                                            "\r(SELECT [state] FROM tblobjects WITH(nolock) WHERE k_id = ||ProjectID||) as projectstatus, " +
                                            "\r(SELECT COUNT(*) FROM  [respondent] WITH(nolock)) as totalcases, " +
                                            "\r(SELECT [QtQuota] FROM [Quota] WITH(nolock) WHERE [QtStratum]=0) as objective, " +
                                            "\r(SELECT COUNT(*) FROM  [respondent] WITH(nolock) WHERE rescompleted=1) as totalcompleted, " +
                                            "\r(SELECT COUNT(*) FROM  [respondent] WITH(nolock) WHERE ResCallCount=0) as totalfresh, " +
                                            "\r(SELECT COUNT(*) FROM  [respondent] WITH(nolock) WHERE rescallbackdate is not null and  rescallbackdate > 0) as totalcallback, " +
                                            "\r(SELECT sum(hiscallduration) FROM [historic] WITH(nolock)) as hourspent, " +
                                            "\r(SELECT INSVALUE FROM [installation] WITH(nolock) WHERE INSSECTION = 'CALENDAR' AND INSIDENT = 'CALENDAR FROM') AS STARTDATE, " +
                                            "\r(SELECT INSVALUE FROM [installation] WITH(nolock) WHERE INSSECTION = 'CALENDAR' AND INSIDENT = 'CALENDAR TO') AS ENDDATE, " +
                                            "\r(SELECT [name] FROM tblobjects WITH(nolock) WHERE [k_id]=(SELECT [parentId] FROM tblobjects WITH(nolock) WHERE [k_id]=||ProjectID||)) as containerName," +
                                            "\r(SELECT COUNT (*) FROM [Respondent] WITH(nolock) WHERE [Location] <> 'server') AS Dispatched" +
                                        "\r) projectstats " +
                                        "\rUPDATE DashboardByProject SET projectName = T2.projectname, status = T2.projectstatus, cases = T2.totalcases, objective = T2.objective, completed = T2.totalcompleted, " +
                                        "remaining = case when T2.objective - T2.totalcompleted < 0 then 0 else T2.objective - T2.totalcompleted end, " +
                                        "etbc = CASE WHEN (T2.totalcases - T2.totalfresh - T2.totalcallback) <= 0 THEN NULL ELSE (T2.totalcompleted / (T2.totalcases - T2.totalfresh - T2.totalcallback)) * (T2.totalfresh+T2.totalcallback) END, " +
                                        "freshsample = T2.totalfresh, callback = T2.totalcallback,hoursspent = T2.hourspent," +
                                        "esthoursleft = CASE WHEN T2.totalcompleted = 0 " +
                                        "OR (T2.objective - T2.totalcompleted)   < 0 " +
                                        "  OR (T2.objective - T2.totalcompleted) * (T2.hourspent / T2.totalcompleted) >= 2147483647 THEN NULL " +
                                        " ELSE (T2.objective - T2.totalcompleted) * (T2.hourspent / T2.totalcompleted) END, " +
                                        "AvgTime = CASE T2.totalcompleted WHEN 0 then NULL ELSE T2.hourspent / T2.totalcompleted END, " +
                                        "TotalInterviewer = ||TotalInterviewer||, OnlineInterviewer = ||OnlineInterviewer||,WaitingInterviewer = ||WaitingInterviewer||, OfflineInterviewer = ||OfflineInterviewer||, " +
                                        "StartDate = T2.STARTDATE, EndDate = T2.ENDDATE, LastUpdate = GETUTCDATE(), containerName = T2.containerName,Dispatched= T2.Dispatched FROM #tempdashboard T2 WHERE DashboardByProject.projectID = ||ProjectID||";

        /// <summary>
        /// Insert branch for a project without a dashboard row. It uses the same ETBC, EstHoursLeft
        /// and AvgTime formulas as sqlUpdate, but writes the four interviewer counts as 0 and
        /// Remaining without the 0 clamp. ETBC scales completed over cases that are neither fresh
        /// nor callback by fresh plus callback, and is NULL when that divisor is zero or less. DROP
        /// TABLE is a separate statement after the single-statement IF, so the temp table is
        /// dropped on both the update and insert paths.
        /// </summary>
        private const string sqlInsert = "insert into DashboardByProject " +
                                            "\rSELECT T2.ProjectID, T2.ProjectName, T2.projectstatus, T2.totalcases, " +
                                            "\rT2.objective, T2.totalcompleted, objective - totalcompleted as Remaining, " +
                                            "\rCASE WHEN (T2.totalcases - T2.totalfresh - T2.totalcallback) <= 0 THEN NULL " +
                                            "\r ELSE (T2.totalcompleted / (T2.totalcases - T2.totalfresh - T2.totalcallback)) * (T2.totalfresh+T2.totalcallback) END AS ETBC, " +
                                            "\rT2.totalfresh, T2.totalcallback, T2.hourspent, " +
                                            "\rCASE WHEN T2.totalcompleted = 0 " +
                                            "OR (T2.objective - T2.totalcompleted)   < 0 " +
                                            "  OR (T2.objective - T2.totalcompleted) * (T2.hourspent / T2.totalcompleted) >= 2147483647 THEN NULL " +
                                            "\r ELSE " +
                                            "\r(T2.objective - T2.totalcompleted) * (T2.hourspent / T2.totalcompleted) END As EstHoursLeft, " +
                                            "\rCASE T2.totalcompleted WHEN 0 then " +
                                            "\rNULL ELSE T2.hourspent / T2.totalcompleted END as AvgTime, " +
                                            "\r0 AS TotalInterviewer, 0 AS  OnlineInterviewer, 0 AS  WaitingInterviewer, 0 AS  OfflineInterviewer," +
                                            "\rT2.STARTDATE, T2.ENDDATE, getutcdate() AS LASTUPDATE,T2.containerName,T2.Dispatched " +
                                            "\rFROM #tempdashboard T2  " +
                                            "DROP TABLE #tempdashboard";

        /// <summary>
        /// Deletes dashboard rows whose projectid is no longer the k_id of a tblobjects item of
        /// Type 2.
        /// </summary>
        private const string _sqlPurge = "DELETE [DashboardByProject] WHERE [projectid] NOT IN (SELECT [k_id] FROM [tblobjects] WHERE [Type]=2)";
        private const string _sqlDelete = "DELETE [DashboardByProject] WHERE [projectid] = ||ProjectID||";
        private const string _sqlProjectExist = "Select [ProjectID] from [DashboardByProject] where [ProjectID] = {0}";
        private const string updateDashboardSQL = "UPDATE dashboard SET lastupdate = 0 FROM  DashboardByProject as dashboard  inner join tblobjects as o on o.k_id = dashboard.ProjectID WHERE o.parentid = @projectId";

        public CalculateProject()
        { }


        /// <summary>
        /// Turns a count into SQL text for token replacement: -1, the "not obtained" value used by
        /// Start, becomes the literal NULL, and any other value becomes its decimal text (12 gives
        /// "12").
        /// </summary>
        private string ValidateForException(int _value)
        {
            string returnVal = " NULL ";

            if (_value != -1)
            {
                returnVal = _value.ToString();
            }
            return returnVal;
        }

        /// <summary>
        /// Looks up the dashboard row of the id in the system database; the result is the bool that
        /// ExecuteQuery returns for that lookup.
        /// </summary>
        public bool ProjectExist(int _projectId)
        {
            return BaseBusinessClass.CreateSystemDbClient().ExecuteQuery(String.Format(_sqlProjectExist, _projectId), new DataTable());
        }

        /// <summary>
        /// Recalculates one dashboard row and returns true only when the batch ran and
        /// ExecuteNonQuery reported success; every failure path ends as false after logging.
        /// itemIsProject selects project-level session counting and makes the project its own
        /// modification reference. Otherwise the id is treated as a module, and its parent's
        /// modification time is checked.
        /// </summary>
        public bool Start(int _projectID, SessionsDefinition _sessions, bool forceUpdate, bool itemIsProject = false)
        {
            DirectoryServerClient _dirSrvClient = null;
            VxDbClient _dbProjectClient = null;
            VxDbClient _dbSysClient = null;
            bool _saveSucceeded = false;
            try
            {
                _dbProjectClient = BaseBusinessClass.CreateProjectDbClient(_projectID);
                if (_dbProjectClient != null)
                {
                    _dirSrvClient = GetWorkingDirectoryServer();
                    if (_dirSrvClient == null)
                    {
                        VxLogger.Instance.LogError("CalculateProject.Start - could not get access to DirSrv for project ID: " + _projectID);
                        return false;
                    }
                    string sqlConnString = _dirSrvClient.GetPrimarySqlServer().SystemDatabase;

                    int modificationProjectID = _projectID;

                    // For a module with a parent, the guard compares against the parent item's
                    // modification time: module 57 under parent 12 reads tblObjects k_id 12.
                    if (!itemIsProject)
                    {
                        DirectoryItem _item = _dirSrvClient.GetItem((uint)_projectID);

                        if (_item.ParentID > 0)
                            modificationProjectID = (int)_item.ParentID;
                    }

                    // -1 marks a count that was not obtained, and ValidateForException writes it
                    // as NULL. The waiting and offline counts are not assigned in this method, so
                    // they always go in as NULL.
                    int _totalInterviewers = -1;
                    int _onlineInterviewers = -1;
                    int _waitingInterviewers = -1;
                    int _offlineInterviewers = -1;


                    // Each count's failure is logged and swallowed so the statistics are still
                    // written, with that count left at -1.
                    try
                    {
                        if (itemIsProject)
                            _onlineInterviewers = _sessions.GetActiveIntWebSessionCountForProject((uint)(_projectID));
                        else
                            _onlineInterviewers = _sessions.GetActiveIntWebSessionCountForModule((uint)(_projectID));
                    }
                    catch (Exception e)
                    {
                        VxLogger.Instance.LogError("CalculateProject.Start - Exception 1 " + e.Message);
                        BaseBusinessClass.LogException(e);
                    }

                    try
                    {
                        _dbSysClient = _dirSrvClient.CreateSystemDbClient();
                        _totalInterviewers = Convert.ToInt32(_dbSysClient.RetrieveScalarStoredProc("sp_GetNumberOfAgentsPerModule",
                            new VxDbParameter(VxDbType.MSSqlServer, "@ModuleId", _projectID)));
                    }
                    catch (Exception e)
                    {
                        VxLogger.Instance.LogError("CalculateProject.Start - Exception 2 " + e.Message);
                        BaseBusinessClass.LogException(e);
                    }

                    // Condition + update + fallback insert + END form one batch, so the staleness
                    // test, update and insert run in a single ExecuteNonQuery call on the project
                    // database.
                    string str = sqlUpdateCondition;
                    str += sqlUpdate;
                    str += ";if @@ROWCOUNT=0 ";
                    str += sqlInsert;
                    str += " END";
                    // Replace substitutes every occurrence of a token, so the project id fills
                    // each subquery across the three fragments.
                    str = str.Replace("||ProjectID||", _projectID.ToString());
                    str = str.Replace("||ModificationProjectID||", modificationProjectID.ToString());
                    str = str.Replace("||TotalInterviewer||", ValidateForException(_totalInterviewers));
                    str = str.Replace("||OnlineInterviewer||", ValidateForException(_onlineInterviewers));
                    str = str.Replace("||WaitingInterviewer||", ValidateForException(_waitingInterviewers));
                    str = str.Replace("||OfflineInterviewer||", ValidateForException(_offlineInterviewers));

                    // 1=1 makes the guard always true; 1=0 leaves the decision to the modification
                    // timestamps.
                    if (forceUpdate)
                        str = str.Replace("||ForceUpdate||", "1=1");
                    else
                        str = str.Replace("||ForceUpdate||", "1=0");

                    try
                    {
                        _saveSucceeded = _dbProjectClient.ExecuteNonQuery(str);
                    }
                    catch
                    {
                        _saveSucceeded = false;
                        // On failure, checks whether the project's database exists by its name,
                        // built from a prefix and the interviewer field ID. When db_id returns
                        // NULL, the project is set to Stopped and false is returned without
                        // rethrowing. Otherwise the exception goes to the outer handler, which
                        // also returns false.
                        IVxInterviewerField _intfield = _dirSrvClient.GetInterviewerField((uint)_projectID);
                        string _dbName = "torrira_project_" + _intfield.ID;
                        object _res = _dbProjectClient.RetrieveScalar("select db_id('" + _dbName + "')");

                        if (_res == null || _res == DBNull.Value)
                        {
                            _dirSrvClient.SetItemState((uint)_projectID, DirSrvCDLL.ItemState.Stopped);
                            BaseBusinessClass.LogError("Project database " + _dbName + " does not exists. Stopping project " + _projectID);
                        }
                        else
                        {
                            //Most likely it is a timeout, have to throw this exception
                            throw;
                        }
                    }
                    _dbProjectClient.Dispose();
                }
                else
                {
                    VxLogger.Instance.LogError(String.Format("CalculateProject.Start : Could not connect to SQL database for project {0}.", _projectID));
                }
            }
            catch (Exception ex)
            {
                VxLogger.Instance.LogError(String.Format("CalculateProject.Start - Exception for project ID {0}: {1}", _projectID, ex.Message));
                System.Diagnostics.Trace.WriteLine("----Error : " + _projectID + " [" + ex.Message + "] - Maybe the database does not exist.");
                BaseBusinessClass.LogException(ex);
                _saveSucceeded = false;
            }
            finally
            {
                // Runs on every path, including the early return when no directory server is
                // available, so both database clients are released.
                if (_dbProjectClient != null)
                    _dbProjectClient.Dispose();

                if (_dbSysClient != null)
                {
                    _dbSysClient.Dispose();
                    _dbSysClient = null;
                }
            }
            return _saveSucceeded;
        }

        public bool Purge()
        {
            VxDbClient _dbClient = BaseBusinessClass.CreateSystemDbClient();
            return _dbClient.ExecuteNonQuery(_sqlPurge);
        }

        public bool Remove(int _projectID)
        {
            VxDbClient _dbClient = BaseBusinessClass.CreateSystemDbClient();
            string str = _sqlDelete.Replace("||ProjectID||", _projectID.ToString());
            return _dbClient.ExecuteNonQuery(str);
        }

        /// <summary>
        /// Invalidates the dashboard rows of all items whose parent is the container. A lastupdate
        /// of 0 is the earliest datetime value in SQL Server, so the next non-forced Start for each
        /// module recalculates whenever a later respondent or project modification time exists.
        /// </summary>
        public void FlagProjectModulesForStatisticUpdate(int _containerID)
        {
            BaseBusinessClass.CreateSystemDbClient().ExecuteNonQuery(updateDashboardSQL,
                new VxDbParameter(VxDbType.MSSqlServer, "@projectId", _containerID));
        }

        /// <summary>
        /// Aggregates per-agent CAPI figures across project databases and writes them to
        /// DashboardCapiAgents. The method takes ownership of _dbSysClient and disposes it in
        /// finally, on every path including the early returns. Errors are logged and swallowed, and
        /// nothing is written if the loop fails before the final batch.
        /// </summary>
        public void FeedCAPIInterviewers(VxDbClient _dbSysClient)
        {
            VxDbClient _dbProjectClient = null;
            DataSet _ds = null;
            string _currentProjectID = string.Empty;
            Hashtable _hashtable = null;
            string _sqlEx = null;
            try
            {
                if (_dbSysClient == null)
                    return;
                _hashtable = new Hashtable();

                //Update of DashboardCapiAgents table
                _ds = _dbSysClient.ExecuteStoredProc("sp_DashboardCAPIAgents", null);

                // With no stored-procedure rows there is nothing to update; the finally block
                // still disposes the clients.
                if (_ds == null
                    || _ds.Tables[0].Rows.Count == 0)
                    return;

                DataTable _table = _ds.Tables[0];

                for (int nIdx = 0; nIdx < _table.Rows.Count; nIdx++)
                {
                    //UserID cannot be 0
                    uint _userId = 0;
                    // Rows whose UserId is not a positive unsigned integer are skipped before any
                    // project work.
                    if (!uint.TryParse(_table.Rows[nIdx]["UserId"].ToString(), out _userId))
                        continue;
                    if (_userId == 0)
                        continue;

                    // A new connection is opened only when ProjectDBId differs from the previous
                    // row's, so consecutive rows of one project reuse one connection. The old
                    // client is disposed first, so at most one project client is open.
                    if (string.Compare(_currentProjectID, _table.Rows[nIdx]["ProjectDBId"].ToString()) != 0)
                    {
                        _currentProjectID = _table.Rows[nIdx]["ProjectDBId"].ToString();
                        uint _projectId = 0;
                        if (uint.TryParse(_table.Rows[nIdx]["ProjectDBId"].ToString(), out _projectId) && _projectId > 0)
                        {
                            if (_dbProjectClient != null)
                            {
                                _dbProjectClient.Dispose();
                                _dbProjectClient = null;
                            }

                            //Connect
                            _dbProjectClient = BaseBusinessClass.CreateProjectDbClient(_projectId);
                        }
                    }

                    if (_dbProjectClient != null)
                    {
                        // UserId is a parsed uint, so only digits are formatted into the query.
                        // The subqueries return the agent's quota sum, the cases assigned to the
                        // agent, and the distinct completed respondents with a historic record of
                        // this interviewer whose result equals the respondent's result code. The
                        // last subquery returns the newest synchronisation end date.
                        _sqlEx = string.Format("SELECT (SELECT SUM([Quota]) FROM [QuotasAgent] " +
                            "WHERE [AgentId]={0}) AS 'TotalQuotas',(SELECT COUNT(*) FROM [Respondent] " +
                            "WHERE [ResIntervCall]='{0}') AS 'TotalCases',(SELECT COUNT (DISTINCT h.[HisRespondent]) FROM [Historic] " +
                            "AS h INNER JOIN [Respondent] AS r ON r.[ResRespondent]=h.[HisRespondent] WHERE r.[ResCompleted]=1 " +
                            "AND h.[HisResult]=r.[ResCodeResult] AND h.[HisInterviewer]='{0}') AS 'TotalCompleted',(SELECT TOP 1 [DateEnd] " +
                            "FROM [SynchroLog] WHERE [UserId]={0} ORDER BY [DateEnd] DESC) AS 'LastSynchro'", _userId);
                        DataSet _dsProject = _dbProjectClient.ExecuteQuery(_sqlEx);
                        object[] _values = null;

                        // Per-agent accumulator of [quotas, cases, completed, latest sync]. An
                        // agent found in several projects keeps one entry: quotas of 10 and 5 in
                        // two projects sum to 15.
                        if (_hashtable.Contains(_userId))
                        {
                            _values = (object[])_hashtable[_userId];
                        }
                        else
                        {
                            _values = new object[4];
                            _values[0] = 0;
                            _values[1] = 0;
                            _values[2] = 0;
                            _values[3] = null;
                            _hashtable.Add(_userId, _values);
                        }

                        if (_values != null
                            && _dsProject.Tables[0].Rows.Count > 0)
                        {
                            DataRow _row = _dsProject.Tables[0].Rows[0];
                            // A NULL subquery result, such as no quota rows, leaves that
                            // accumulated value unchanged.
                            if (_row["TotalQuotas"] != DBNull.Value)
                            {
                                _values[0] = ((int)_values[0]) + ((int)_row["TotalQuotas"]);
                            }
                            if (_row["TotalCases"] != DBNull.Value)
                            {
                                _values[1] = ((int)_values[1]) + ((int)_row["TotalCases"]);
                            }
                            if (_row["TotalCompleted"] != DBNull.Value)
                            {
                                _values[2] = ((int)_values[2]) + ((int)_row["TotalCompleted"]);
                            }
                            // Keeps the latest LastSynchro across projects; null means no project
                            // has reported one yet.
                            if (_row["LastSynchro"] != DBNull.Value)
                            {
                                DateTime _currentDate = (DateTime)_row["LastSynchro"];
                                if (_values[3] != null)
                                {
                                    //Compare dates with the current one
                                    DateTime _dateTime = (DateTime)_values[3];
                                    if (_currentDate > _dateTime)
                                    {
                                        _values[3] = _currentDate;
                                    }
                                }
                                else
                                {
                                    _values[3] = _currentDate;
                                }
                            }
                        }
                    }
                }

                //Update the agents in DashboardCapiAgents table
                IDictionaryEnumerator _enumerator = _hashtable.GetEnumerator();
                // Builds one batch with one UPDATE per collected agent; an agent without a
                // DashboardCapiAgents row matches nothing and is not inserted. Dates are written
                // quoted in the sortable "s" form yyyy-MM-ddTHH:mm:ss, and a missing date as NULL.
                _sqlEx = string.Empty;
                while (_enumerator.MoveNext())
                {
                    object[] _values = (object[])_enumerator.Value;
                    if (_values != null)
                        _sqlEx += string.Format("UPDATE [DashboardCapiAgents] SET [TotalQuotas]={0},[TotalCases]={1},[TotalCompleted]={2}," +
                            "[LastSynchro]={3} WHERE [AgentId]={4};",
                            _values[0],
                            _values[1],
                            _values[2],
                            (_values[3] == null)
                                ? "NULL"
                                : String.Format("'{0:s}'", (DateTime)_values[3]),
                            _enumerator.Key);
                }

                // Runs the batch only when at least one agent was collected.
                if (!String.IsNullOrEmpty(_sqlEx))
                    _dbSysClient.ExecuteNonQuery(_sqlEx);

            }
            catch (Exception ex)
            {
                VxLogger.Instance.LogError("FeedCAPIInterviewers (DashboardCapiAgents): Exception: " + ex.Message);
                BaseBusinessClass.LogException(ex);
            }
            finally
            {
                if (_ds != null)
                {
                    _ds.Clear();
                    _ds.Dispose();
                    _ds = null;
                }

                if (_dbProjectClient != null)
                {
                    _dbProjectClient.Dispose();
                    _dbProjectClient = null;
                }

                if (_dbSysClient != null)
                {
                    _dbSysClient.Dispose();
                    _dbSysClient = null;
                }
            }
        }
    }
}

/*
 * Builds the table of active web interviewing sessions shown on monitoring pages. A public call
 * takes a static lock and looks up a dataset in the ASP.NET HttpContext cache. On a miss it loads
 * the sessions from the active-sessions service and enriches them once with provider types,
 * session-info strings and project availability, then caches the result for a short time. Each
 * caller receives a copy, which gets per-request columns such as accessibility, yes/no text and
 * dates in the user's time zone. The constructor loads an embedded XML schema into a static
 * template once, clones it for the instance, and reads the connection string used by the two count
 * queries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Web;
using System.Web.Caching;
using DirectoryServer;
using Torrira.Common.DataAccessLayer;
using Torrira.Common.Logging;
using Torrira.Service;


namespace Torrira.Common.Monitoring
{
    /// <summary>
    /// Each instance holds a schema-only clone in sessionsDataSet, but the session queries below do
    /// not read it; they return datasets built from the service instead.
    /// </summary>
    public class SessionsDefinition
    {
         //  ******************************************************************
        //  Public common methods
        //  ******************************************************************
        public DataTable ActiveSessionsTable()
        {
            // Returns the ActiveSessions table of the clone made in CreateDefinitionDataSet, or
            // null if the schema has no table of that name; this class never adds rows to it.
            return sessionsDataSet.Tables["ActiveSessions"];
        }

        public DataSet GetActiveSessionsFromEventServersForMonitoring ( DirectoryServerClient dirSrv, string _username, string _context, int userTimeZone, List<int> _projectFilter)
        {
            VxLogger.Instance.LogDebug(string.Format("SessionsDefinition.GetActiveSessionsFromEventServersForMonitoring Calling GetActiveSessionsFromEventServer for user {0}/{1}", _context, _username));
            // Passing true makes GetBaseDataSetActiveSessions mark a project available only when
            // its page-type check passes, and it selects a cache entry separate from
            // non-monitoring calls.
            return GetActiveSessionsFromEventServer(dirSrv, true, _username, _context, userTimeZone, _projectFilter);
        }



        //  ******************************************************************
        //  Private data and methods
        //  ******************************************************************
        private DataSet sessionsDataSet;

        /// <summary>
        /// Prefix of every HttpContext cache key built in GetActiveSessionDataSetFromCache.
        /// </summary>
        private const string ACTIVESESSIONS_CACHE = "ActiveSessionsCache";

        /// <summary>
        /// Used as an absolute expiration with sliding expiration disabled, so an entry added at
        /// time t is dropped at t+15 s however often it is read.
        /// </summary>
        private const int ACTIVESESSIONS_CACHE_EXPIRATION = 15;     //Seconds

        /// <summary>
        /// Live system database connection string, filled in by the constructor and used by both
        /// count methods.
        /// </summary>
        private string systemDatabase = "";

        /// <summary>
        /// Static, so a single lock serialises lookups and rebuilds for all instances and requests;
        /// a rebuild after a cache miss runs while holding it, and other callers wait for it.
        /// </summary>
        private static object cacheSync = new object();

        //  ******************************************************************
        //  Runtime cache
        private static DataSet templateDataSet = null;  //  This is the schema

        /// <summary>
        /// Guards the one-time creation of the static templateDataSet shared by all instances.
        /// </summary>
        private static object datasetLock = new object();

        /// <summary>
        /// Retrieves the active sessions dataset either from cache or from the event servers
        /// </summary>
        /// <param name="_userName">the user name</param>
        /// <param name="_context">Contextual information, normally from the connection object</param>
        /// <param name="_forMonitoring">Determines if we should filter answers that can only be retrieved for monitored interviews</param>
        private DataSet GetActiveSessionDataSetFromCache(DirectoryServerClient dirSrv, bool _forMonitoring, string _userName, string _context, List<int> _projectFilter)
        {
            VxLogger.Instance.LogDebug(string.Format("SessionsDefinition.GetActiveSessionDataSetFromCache Starting for user {0}/{1}; for monitoring: {2}", _context, _userName, _forMonitoring));
            // The key combines user, context, the monitoring flag and every project id in filter
            // order, each followed by a comma, so [3,12] gives "...3,12," and a different order
            // produces a separate cache entry. An empty filter yields only user, context and flag.
            string key = ACTIVESESSIONS_CACHE + _userName + _context + (_forMonitoring ? "|M|" : "|A|");
            foreach (int _project in _projectFilter) key += _project.ToString() + ",";
            VxLogger.Instance.LogDebug(string.Format("SessionsDefinition.GetActiveSessionDataSetFromCache Generated cache key: {0}", key));

            // HttpContext.Current must be non-null, so this works only on a thread serving a web
            // request.
            DataSet tmpDataSetFromEventServer = (DataSet)HttpContext.Current.Cache[key];
            if (tmpDataSetFromEventServer == null)
            {
                VxLogger.Instance.LogDebug(string.Format("SessionsDefinition.GetActiveSessionDataSetFromCache Creating a new cache data set for user {0}/{1}", _context, _userName));
                tmpDataSetFromEventServer = ActiveIntWebSessionsService.Instance.GetActiveIntWebSessionsServiceDataSet( _userName, _context, _projectFilter.ToArray());
                VxLogger.Instance.LogDebug(string.Format("SessionsDefinition.GetActiveSessionDataSetFromCache After creating the new cache data set"));
                // Enrichment changes the service dataset in place before it is cached, so the
                // cached instance already carries the added columns and callers must work on
                // copies.
                tmpDataSetFromEventServer = GetBaseDataSetActiveSessions(dirSrv, _forMonitoring, tmpDataSetFromEventServer);
                VxLogger.Instance.LogDebug(string.Format("SessionsDefinition.GetActiveSessionDataSetFromCache After changes for display. Now adding to the HttpContext cache"));
                // Cache.Add leaves an existing entry in place instead of replacing it; callers
                // hold cacheSync, so within this class no other thread can add the same key
                // between the lookup and this line.
                HttpContext.Current.Cache.Add(key, tmpDataSetFromEventServer, null, DateTime.Now.AddSeconds(SessionsDefinition.ACTIVESESSIONS_CACHE_EXPIRATION), System.Web.Caching.Cache.NoSlidingExpiration, CacheItemPriority.Normal, null);
            }
            VxLogger.Instance.LogDebug(string.Format("SessionsDefinition.GetActiveSessionDataSetFromCache Done for user {0}/{1}", _context, _userName));
            return tmpDataSetFromEventServer;
        }

        /// <summary>
        /// Adds display columns to table 0 and fills them row by row, returning the same dataset
        /// instance; a dataset with no tables is returned untouched.
        /// </summary>
        private DataSet GetBaseDataSetActiveSessions(DirectoryServerClient dirSrv, bool _forMonitoring, DataSet tmpDataSetFromEventServer)
        {
            VxLogger.Instance.LogDebug(string.Format("SessionsDefinition.GetBaseDataSetActiveSessions Starting; for monitoring: {0}", _forMonitoring));
            if (tmpDataSetFromEventServer.Tables.Count > 0)
            {
                DataTable activeSessions = tmpDataSetFromEventServer.Tables[0];

                // These columns are added once per cache rebuild, before caching, so copies taken
                // later already contain them.
                activeSessions.Columns.Add("SessionInfo", typeof(string));
                activeSessions.Columns.Add("NavigatorURLActive", typeof(bool));
                activeSessions.Columns.Add("CreationDateTimeString", typeof(string));
                activeSessions.Columns.Add("InterviewStartDateTimeString", typeof(string));
                activeSessions.Columns.Add("TelephonyProviderType", typeof(string));

                string info = "";
                // Memo tables, local to one rebuild, ensure each distinct project and server is
                // queried once; 200 rows spread over 3 projects cost 3 GetItem/GetItemPageState
                // pairs, not 200.
                Dictionary<uint, ProjectInfo> projectAvailableModule = new Dictionary<uint, ProjectInfo>();
                Dictionary<int, ProntoSystemInfo> prontoServersInfo = new Dictionary<int, ProntoSystemInfo>();
                VxLogger.Instance.LogDebug(string.Format("SessionsDefinition.GetBaseDataSetActiveSessions Before traversing the session table; nb rows: {0}", activeSessions.Rows.Count));

                // No rows are removed in this loop, so the backward order only decides which rows
                // trigger the pause below.
                for (int i = activeSessions.Rows.Count - 1; i >= 0; i--)
                {
                    // Every index divisible by 50, including 0, sleeps 1 ms to yield the thread
                    // during long passes; 120 rows pause at indexes 100, 50 and 0.
                    if (i % 50 == 0)
                        Thread.Sleep(1);
                    DataRow runningSessionRow = activeSessions.Rows[i];

                    // Unboxing requires a non-null int, so a DBNull server id throws here and
                    // aborts the rebuild.
                    int prontoServerId = (int)runningSessionRow["ProntoServerId"];
                    ProntoSystemInfo prontoSystemInfo = null;
                    // Rows with a server id of 0 or less leave TelephonyProviderType null.
                    if (prontoServerId > 0)
                    {
                        if (prontoServersInfo.ContainsKey(prontoServerId))
                            prontoSystemInfo = prontoServersInfo[prontoServerId];
                        else
                        {
                            prontoSystemInfo = dirSrv.GetProntoSystemInfo(prontoServerId);
                            prontoServersInfo.Add(prontoServerId, prontoSystemInfo);
                        }

                        runningSessionRow["TelephonyProviderType"] = prontoSystemInfo.m_providerType;
                    }

                    // The value is unboxed as int and then converted, because a boxed int cannot
                    // be unboxed straight to uint.
                    uint projectId = (uint)(int)runningSessionRow["ModuleId"];
                    ProjectInfo pInfo;
                    if (projectAvailableModule.ContainsKey(projectId))
                        pInfo = projectAvailableModule[projectId];
                    else
                    {
                        pInfo = new ProjectInfo();

                        DirectoryItem projectStruct = dirSrv.GetItem(projectId);
                        pInfo.State = dirSrv.GetItemPageState(projectId, 1002u);

                        // Outside monitoring every project is available; for monitoring the
                        // project's page type for page 1002 must equal 2.
                        pInfo.Available = !_forMonitoring || projectStruct.GetPageType(1002u) == 2u;
                        projectAvailableModule.Add(projectId, pInfo);
                    }

                    // Rows that fail this test stay in the table with SessionInfo and
                    // NavigatorURLActive left null.
                    if (pInfo.Available && pInfo.State != 1u)
                    {
                        // Builds an ampersand-joined key=value string with values inserted as they
                        // are; a DBNull contributes an empty string, giving for example
                        // "AgentUserID=7&AgentUserName=&...&AudioMonitoringEnabled=0".
                        info = "AgentUserID=" + runningSessionRow["UserId"];
                        info += "&AgentUserName=" + runningSessionRow["UserName"];
                        info += "&AgentMonitoringIP=" + runningSessionRow["MonitoringIP"];
                        info += "&AgentMonitoringPort=" + runningSessionRow["MonitoringPort"];
                        info += "&AgentThreadID=" + runningSessionRow["SessionId"];
                        info += "&IntWebUrl=" + runningSessionRow["MonitoringUrl"];
                        info += "&ProntoId=" + runningSessionRow["ProntoServerId"];
                        info += "&ProjectID=" + runningSessionRow["ProjectID"];
                        // Both spellings reach the same column, since DataRow name lookup ignores
                        // case when only one column matches; a null or zero id reports audio
                        // monitoring as disabled.
                        if (runningSessionRow["ProntoProjectID"] != DBNull.Value && (int)runningSessionRow["ProntoProjectId"] != 0)
                            info += "&AudioMonitoringEnabled=1";
                        else
                            info += "&AudioMonitoringEnabled=0";

                        if (runningSessionRow["InInterview"] != DBNull.Value && (bool)runningSessionRow["InInterview"])
                        {
                            runningSessionRow["NavigatorURLActive"] = true;
                        }
                        else
                        {
                            // Outside an interview, question, record and start time are replaced
                            // by placeholders; the DateTime.MinValue start is later shown as "N/A"
                            // by GetActiveSessionsFromEventServer.
                            runningSessionRow["CurrentQuestionAlias"] = "N/A";
                            runningSessionRow["CurrentRecord"] = "N/A";
                            runningSessionRow["InterviewStartDateTime"] = DateTime.MinValue;
                            runningSessionRow["NavigatorURLActive"] = false;
                        }
                        // Cache session information
                        runningSessionRow["SessionInfo"] = info;
                    }
                }
                VxLogger.Instance.LogDebug(string.Format("SessionsDefinition.GetBaseDataSetActiveSessions After traversing the session table"));
            }
            VxLogger.Instance.LogDebug(string.Format("SessionsDefinition.GetBaseDataSetActiveSessions Done"));

            return tmpDataSetFromEventServer;
        }

        /// <summary>
        /// Gets the cached or freshly built dataset under cacheSync and copies it inside the lock.
        /// It then decorates only the copy outside the lock, so the per-request columns and
        /// time-zone formatting never reach the shared cached instance.
        /// </summary>
        public DataSet GetActiveSessionsFromEventServer(DirectoryServerClient dirSrv, bool _forMonitoring, string _username, string _context, int userTimeZone, List<int> _projectFilter)
        {

            DataSet tmpDataSetFromEventServer = null;
            VxLogger.Instance.LogDebug(string.Format("SessionsDefinition.GetActiveSessionsFromEventServer Before locking the cache for user {0}/{1}; for monitoring: {2}", _context, _username, _forMonitoring));
            lock (cacheSync)
            {
                VxLogger.Instance.LogDebug(string.Format("SessionsDefinition.GetActiveSessionsFromEventServer After locking the cache for user {0}/{1}; retrieving active session data from cache", _context, _username));
                tmpDataSetFromEventServer = GetActiveSessionDataSetFromCache(dirSrv, _forMonitoring, _username, _context, _projectFilter);
                VxLogger.Instance.LogDebug(string.Format("SessionsDefinition.GetActiveSessionsFromEventServer After retrieving active session data from cache for user {0}/{1}", _context, _username));
                tmpDataSetFromEventServer = tmpDataSetFromEventServer.Copy();    // Need to clone because all these pages might be accessed concurrently
                VxLogger.Instance.LogDebug(string.Format("SessionsDefinition.GetActiveSessionsFromEventServer After copying the data set"));
            }
            VxLogger.Instance.LogDebug(string.Format("SessionsDefinition.GetActiveSessionsFromEventServer After unlocking the cache for user {0}/{1}", _context, _username));

            if (tmpDataSetFromEventServer.Tables.Count > 0)
            {
                VxLogger.Instance.LogDebug(string.Format("SessionsDefinition.GetActiveSessionsFromEventServer Data found; nb rows: {0}", tmpDataSetFromEventServer.Tables[0].Rows.Count));
                // Added to the copy only, so repeated calls never try to add a column that already
                // exists in the cached dataset.
                tmpDataSetFromEventServer.Tables[0].Columns.Add("InInterviewText", typeof(string));
                tmpDataSetFromEventServer.Tables[0].Columns.Add("Accessible", typeof(bool));

                // The directory session guid is fetched once per call and reused for every row's
                // MonitoringUrl.
                string guid = dirSrv.GetSessionGuid();

                foreach (DataRow runningSessionRow in tmpDataSetFromEventServer.Tables[0].Rows)
                {
                    // check if project is still under version

                    if (dirSrv.GetItemParentId(Convert.ToUInt32((runningSessionRow["ProjectId"]))) == 0)
                    {
                        // Rows whose project has no parent are only flagged as inaccessible; their
                        // URL, texts and date strings stay as the cached data left them.
                        runningSessionRow["Accessible"] = false;
                    }
                    else
                    {
                        runningSessionRow["Accessible"] = true;

                        // Build session URL
                        runningSessionRow["MonitoringUrl"] = string.Format(runningSessionRow["MonitoringUrl"].ToString(), guid);

                        if (runningSessionRow["InInterview"] != DBNull.Value)
                        {
                            // A null InInterview value is shown with the same token as false.
                            runningSessionRow["InInterviewText"] = (bool)runningSessionRow["InInterview"] ? "##Global_Yes##" : "##Global_No##";
                        }
                        else
                        {
                            runningSessionRow["InInterviewText"] = "##Global_No##";
                        }

                        // Any failure, such as a DBNull CreationDateTime, is swallowed and leaves
                        // CreationDateTimeString null for that row.
                        try
                        {
                            runningSessionRow["CreationDateTimeString"] = InternationalService.Instance.UTCDateTimeToUserDateTime((DateTime)runningSessionRow["CreationDateTime"], userTimeZone).ToString("yyyy-MM-dd HH:mm:ss");
                        }
                        catch { }

                        try
                        {
                            // DateTime.MinValue is the marker written for rows not in an
                            // interview; a DBNull value throws on the cast and is swallowed below.
                            DateTime _interviewStartDt = (DateTime)runningSessionRow["InterviewStartDateTime"];
                            if (_interviewStartDt == DateTime.MinValue)
                            {
                                runningSessionRow["InterviewStartDateTimeString"] = "N/A";
                            }
                            else
                            {
                                runningSessionRow["InterviewStartDateTimeString"] = InternationalService.Instance.UTCDateTimeToUserDateTime(_interviewStartDt, userTimeZone).ToString("yyyy-MM-dd HH:mm:ss");
                            }
                        }

                        catch { }
                    }
                }
                // Marks every row of the copy Unchanged, so the returned data reports no pending
                // edits.
                tmpDataSetFromEventServer.AcceptChanges();
            }
            VxLogger.Instance.LogDebug(string.Format("SessionsDefinition.GetActiveSessionsFromEventServer Done for user {0}/{1}", _context, _username));
            return tmpDataSetFromEventServer;
        }

        /// <summary>
        /// Runs a scalar stored procedure against the live system database; a null or DBNull result
        /// gives 0, and any non-int result throws on the cast.
        /// </summary>
        public int GetActiveIntWebSessionCountForModule(uint _moduleId)
        {
            VxDbClient idb = new VxDbClient(VxDbType.Live, this.systemDatabase);
            // The single id is sent as its decimal string in a parameter whose name is plural.
            object oResult = idb.RetrieveScalarStoredProc("sp_IntWeb_GetActiveSessionCountByModules", new VxDbParameter(VxDbType.Live, "@ModuleIds", _moduleId.ToString()));
            if (oResult == null || oResult == DBNull.Value)
                return 0;
            return (int)oResult;
        }

        public int GetActiveIntWebSessionCountForProject(uint _projectId)
        {
            VxDbClient idb = new VxDbClient(VxDbType.Live, this.systemDatabase);
            // Same pattern as the module count, but keyed by project id.
            object oResult = idb.RetrieveScalarStoredProc("sp_IntWeb_GetActiveSessionCountByProjects", new VxDbParameter(VxDbType.Live, "@ProjectIds", _projectId.ToString()));
            if (oResult == null || oResult == DBNull.Value)
                return 0;
            return (int)oResult;
        }

        /// <summary>
        /// The first caller in the process reads the schema into the static template under
        /// datasetLock; every call then clones that template into this instance's sessionsDataSet.
        /// </summary>
        protected void CreateDefinitionDataSet()
        {
            VxLogger.Instance.LogDebug(string.Format("SessionsDefinition.CreateDefinitionDataSet Starting. Before locking datasetLock."));
            lock (datasetLock)
            {
                VxLogger.Instance.LogDebug(string.Format("SessionsDefinition.CreateDefinitionDataSet After locking datasetLock."));
                if (templateDataSet == null) 
                {
                    VxLogger.Instance.LogDebug(string.Format("SessionsDefinition.CreateDefinitionDataSet Creating a new template data set"));
                    templateDataSet = new DataSet();

                    // Get schema for active sessions dataset
                    using (MemoryStream memStream = new MemoryStream())
                    {
                        VxLogger.Instance.LogDebug(string.Format("SessionsDefinition.CreateDefinitionDataSet Retrieving the active sessions data set schema from resource manager from assembly {0}", Assembly.GetExecutingAssembly().GetName().Name));
                        // The resource base name is the executing assembly's name plus
                        // ".Monitoring.ActiveSessionsDataSetSchema", looked up in the assembly
                        // that defines this object's type.
                        ResourceManager rm = new ResourceManager(Assembly.GetExecutingAssembly().GetName().Name + ".Monitoring.ActiveSessionsDataSetSchema", GetType().Assembly);
                        VxLogger.Instance.LogDebug(string.Format("SessionsDefinition.CreateDefinitionDataSet After retrieving the schema"));
                        
                        string dataSetSchema = rm.GetString("ActiveSessions");
                        // AutoFlush pushes the written text into memStream before Position is
                        // reset. The schema must be read inside this block, because disposing the
                        // writer also closes memStream.
                        using (StreamWriter writer = new StreamWriter(memStream))
                        {
                            writer.AutoFlush = true;
                            writer.Write(dataSetSchema);

                            memStream.Position = 0;

                            // Clear removes rows only; the template is brand new at this point, so
                            // no schema has been loaded yet.
                            templateDataSet.Clear();
                            templateDataSet.ReadXmlSchema(memStream);
                        }
                        VxLogger.Instance.LogDebug(string.Format("SessionsDefinition.CreateDefinitionDataSet After reading the XML schema"));
                    }
                }
            }
            // Runs outside the lock because the template is never reassigned once built; Clone
            // copies structure but no rows.
            sessionsDataSet = templateDataSet.Clone();
            VxLogger.Instance.LogDebug(string.Format("SessionsDefinition.CreateDefinitionDataSet Done"));
        }


        /// <summary>
        /// Memo value per project: the directory page state and whether the project passed the
        /// availability test.
        /// </summary>
        public struct ProjectInfo
        {
            public uint State;
            public bool Available;
        }

        public SessionsDefinition()
        {
            // The schema must load first; an exception from either step propagates out of the
            // constructor.
            CreateDefinitionDataSet();

            // The system directory server is looked up with uint.MaxValue as its argument, and its
            // primary SQL server supplies the system database connection string.
            DirectoryServer.IVxSQLServer sqlServerSet = DirectoryServerService.Instance.GetSystemDirectoryServer(uint.MaxValue).GetPrimarySqlServer();
            this.systemDatabase = sqlServerSet.SqlServer.GetConnectionString(sqlServerSet.SystemDatabase, true);
        }


    }
}

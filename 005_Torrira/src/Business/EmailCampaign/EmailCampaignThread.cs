/*
 * Runs the setup for a project's email campaign on a background thread and reports each step's
 * progress through a shared dictionary of action states. The constructor starts Execute, which
 * runs software detection, store connection and campaign detection in that order. Each step
 * records Executing and then Done while holding a lock on the dictionary, and the first exception
 * stops the chain and marks the running step Error. Later calls rely on fields set by earlier
 * steps: the store connection string and data source id from the connection step, and the campaign
 * flag from detection. The owner then calls table creation, respondent synchronization (which runs
 * on its own thread) and campaign creation or update.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Threading;

using Torrira.Service;
using Torrira.Common.DataAccessLayer;

using DirectoryServer;

namespace Torrira.Business.EmailCampaign
{
    /// <summary>
    /// Summary description for EmailCampaignThread.
    /// </summary>
    public class EmailCampaignThread
    {
        /// <summary>
        /// An enum that represents the differents action the thread executes
        /// </summary>
        public enum Action
        {
            /// <summary>
            /// Members follow the order in which the steps run; each one is a key in the state
            /// dictionary.
            /// </summary>
            SoftwareDetection,
            ConnectingDatabase,
            ExistingCampaignDetection,
            CreatingDataTable,
            RespondentSynchronization
        }
        /// <summary>
        /// An enum that represents the state of an action the thread executes
        /// </summary>
        public enum ActionState
        {
            Executing,
            Done,
            Error,
            /// <summary>
            /// Set by detection when the project's email data table is absent; CreateCampaignTable
            /// later overwrites it with Done.
            /// </summary>
            NoCampaignFound,
        }

        /// <summary>
        /// Both files must be found under the configured folder for detection to succeed.
        /// </summary>
        private const string DATABASE_FILENAME = "campaign.sto";
        private const string EXECUTABLE_FILENAME = "cebrowser.exe";

        private Thread thread;
        /// <summary>
        /// Step running now; Execute marks this one as Error when an exception escapes.
        /// </summary>
        private EmailCampaignThread.Action currentAction;
        private int projectId;
        private int respondentsCount;
        /// <summary>
        /// Set from the store during detection and by CampaignExist; decides whether CreateCampaign
        /// inserts a row or updates one.
        /// </summary>
        private bool campaignExists;
        /// <summary>
        /// Data source id from the store, found or created during the connection step and passed to
        /// Create.
        /// </summary>
        private int pdsId;

        private string errorMessage = "";
        /// <summary>
        /// Shared with callers through ActionStates and used as the lock by each step method, so
        /// reads of it should hold the same lock.
        /// </summary>
        private Dictionary<EmailCampaignThread.Action, EmailCampaignThread.ActionState> actions = new Dictionary<EmailCampaignThread.Action, EmailCampaignThread.ActionState>();

        /// <summary>
        /// Set by the connection step to the campaign store's string and cleared again if that step
        /// fails.
        /// </summary>
        private string connectionString = "";
        private string softwarePath = "";
        /// <summary>
        /// Respondent field handed to the synchronization stored procedure.
        /// </summary>
        private string emailField = "EMAIL";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="_projectId">The ID of the project</param>
        public EmailCampaignThread(int _projectId)
        {
            projectId = _projectId;
            // Begin detection
            thread = new Thread(Execute);
            // Work starts during construction, so ActionStates may be read while steps are still
            // being added.
            thread.Start();
        }

        /// <summary>
        /// Return the current state of the actions
        /// </summary>
        public Dictionary<Action, ActionState> ActionStates
        {
            // Returns the live dictionary, not a copy, so its contents change as the worker thread
            // advances.
            get
            { return actions; }
        }

        /// <summary>
        /// The last registered error message if there was any
        /// </summary>
        public string ErrorMessage
        { get { return errorMessage; } }

        /// <summary>
        /// Return or set the project ID
        /// </summary>
        public int ProjectId
        {
            get { return projectId; }
            set { projectId = value; }
        }

        /// <summary>
        /// Return or set the number of respondent that will receive the e-mail
        /// </summary>
        public int CurrentRespondentsCount
        {
            get { return respondentsCount; }
            set { respondentsCount = value; }
        }

        public string EmailField
        {
            get { return emailField; }
            set { emailField = value; }
        }

        public string ConnectionString
        {
            get { return connectionString; }
            set { connectionString = value; }
        }


        /// <summary>
        /// Stops at the first failing step, so later steps never get a dictionary entry; only the
        /// failed step is marked Error, and its message is kept.
        /// </summary>
        private void Execute()
        {
            try
            {
                DetectArialCampaignSoftware();
                ConnectArialCampaignDatabase();
                ExistingCampaignDetection();
            }
            catch (Exception ex)
            {
                actions[currentAction] = ActionState.Error;
                errorMessage = ex.Message;
            }
        }

        /// <summary>
        /// The configured value is used as a folder prefix and joined directly to the file names,
        /// so it needs a trailing separator: e.g. C:\Apps\AC\ checks C:\Apps\AC\campaign.sto and
        /// C:\Apps\AC\cebrowser.exe. With the default value the paths become falsecampaign.sto and
        /// falsecebrowser.exe.
        /// </summary>
        private void DetectArialCampaignSoftware()
        {
            lock (actions)
            {
                currentAction = Action.SoftwareDetection;
                // Add throws if the key already exists, so each step of Execute can run only once
                // per instance.
                actions.Add(Action.SoftwareDetection, ActionState.Executing);
                string enabledValue = ((IConfiguration)ConfigService.Instance).GetString("ArialCampaignEnabled", "false");
                if (File.Exists(enabledValue + DATABASE_FILENAME) && File.Exists(enabledValue + EXECUTABLE_FILENAME))
                {
                    softwarePath = enabledValue;
                    actions[Action.SoftwareDetection] = ActionState.Done;
                }
                else
                {
                    throw new Exception("ApplicationNotFound");
                }
            }
        }

        private void ConnectArialCampaignDatabase()
        {
            lock (actions)
            {
                currentAction = Action.ConnectingDatabase;
                actions.Add(Action.ConnectingDatabase, ActionState.Executing);
                // A campaign.ldb file next to the store is taken to mean the application has the
                // store open, and connecting stops.
                if (File.Exists(softwarePath + "campaign.ldb"))
                    throw new Exception("ApplicationRunning");

                try
                {
                    connectionString = "Provider=SQLNCLI11;Data Source=" + softwarePath + "campaign.sto;Persist Security Info=False;";
                    ArialCampaignDatabaseBridge bridge = new ArialCampaignDatabaseBridge(connectionString, projectId);
                    // May insert a data source row into the store if none is registered yet.
                    pdsId = bridge.GetPDSID();
                    actions[Action.ConnectingDatabase] = ActionState.Done;
                }
                catch (Exception ex)
                {
                    // Clearing the string keeps later calls from using a store that failed to
                    // connect; the rethrow keeps only the original message.
                    connectionString = "";
                    throw new Exception(ex.Message);
                }
            }
        }

        /// <summary>
        /// Checks two things separately: whether the campaign row exists in the store, and whether
        /// the project's email data table exists on the SQL server. Only the table decides the
        /// step's result, and the respondent count is read only when the table exists.
        /// </summary>
        private void ExistingCampaignDetection()
        {
            lock (actions)
            {
                currentAction = Action.ExistingCampaignDetection;
                actions.Add(Action.ExistingCampaignDetection, ActionState.Executing);

                // Get respondent count for the campaign
                VxDbClient client = GetVxDbClient();
                string tableName = "EmailCampaignData_" + projectId.ToString();

                // xType 'U' limits the match to user tables; the name is built from the integer
                // project id alone.
                DataSet ds = client.ExecuteQuery("SELECT * FROM sysobjects WHERE Name='" + tableName + "' AND xType= 'U'");

                ArialCampaignDatabaseBridge bridge = new ArialCampaignDatabaseBridge(connectionString, projectId);
                campaignExists = bridge.Exist();

                if (ds.Tables[0].Rows.Count > 0)
                {
                    respondentsCount = GetEmailCount(client);
                    actions[Action.ExistingCampaignDetection] = ActionState.Done;
                }
                else
                {
                    actions[Action.ExistingCampaignDetection] = ActionState.NoCampaignFound;
                }
            }
        }

        /// <summary>
        /// Creates the project's email data table through a stored procedure and marks detection
        /// Done so the earlier NoCampaignFound no longer shows. It uses Add, so a second call on
        /// the same instance throws.
        /// </summary>
        public void CreateCampaignTable()
        {
            lock (actions)
            {
                currentAction = Action.CreatingDataTable;
                actions[Action.ExistingCampaignDetection] = ActionState.Done;
                actions.Add(Action.CreatingDataTable, ActionState.Executing);

                VxDbClient client = GetVxDbClient();
                client.ExecuteStoredProc("sp_Campaign_CreateCampaignTable", new VxDbParameter(VxDbType.Sql, "@ProjectId", projectId));

                actions[Action.CreatingDataTable] = ActionState.Done;
            }
        }

        /// <summary>
        /// Runs synchronization on a new thread that replaces the field; this method returns before
        /// the work finishes, so progress is read from ActionStates.
        /// </summary>
        public void SynchronizeRespondents()
        {
            thread = new Thread(ExecuteSynchronisation);
            thread.Start();
        }

        public void ExecuteSynchronisation()
        {
            lock (actions)
            {
                try
                {
                    currentAction = Action.RespondentSynchronization;
                    // Unlike the setup steps, this one may run again, so an existing entry is
                    // reset rather than added.
                    if (actions.ContainsKey(Action.RespondentSynchronization))
                    {
                        actions[Action.RespondentSynchronization] = ActionState.Executing;
                    }
                    else
                    {
                        actions.Add(Action.RespondentSynchronization, ActionState.Executing);
                    }
                    VxDbClient client = GetVxDbClient();
                    client.ExecuteStoredProc("sp_Campaign_SynchronizeRespondents",
                        new VxDbParameter(VxDbType.Sql, "@ProjectId", projectId),
                        new VxDbParameter(VxDbType.Sql, "@EmailField", emailField));

                    respondentsCount = GetEmailCount(client);
                    actions[Action.RespondentSynchronization] = ActionState.Done;
                }
                catch (Exception)
                {
                    // Any failure is recorded here instead of escaping, with a fixed message key
                    // rather than the exception text.
                    actions[Action.RespondentSynchronization] = ActionState.Error;
                    errorMessage = "UnableToSynchronise";
                }
            }
        }

        /// <summary>
        /// Inserts a new campaign row when none is known and otherwise rewrites its SELECT; it
        /// needs the connection step to have set the store string and the data source id.
        /// </summary>
        public void CreateCampaign(string[] _aliases)
        {
            if (!campaignExists)
            {
                ArialCampaignDatabaseBridge bridge = new ArialCampaignDatabaseBridge(connectionString, projectId);
                bridge.Create(pdsId, _aliases);
                campaignExists = true;
            }
            else
            {
                UpdateCampaign(_aliases);
            }
        }

        public void UpdateCampaign(string[] _aliases)
        {
            // Does nothing when no campaign is known.
            if (campaignExists)
            {
                ArialCampaignDatabaseBridge bridge = new ArialCampaignDatabaseBridge(connectionString, projectId);
                bridge.Update(_aliases);
            }
        }

        public bool CampaignExist(out string[] _aliases)
        {
            ArialCampaignDatabaseBridge bridge = new ArialCampaignDatabaseBridge(connectionString, projectId);
            _aliases = bridge.GetCurrentAliases();
            // Sets the flag when the stored statement yields aliases but never clears it, so the
            // result stays true after detection found a row even when null comes back.
            if (_aliases != null)
            {
                campaignExists = true;
            }

            return campaignExists;
        }

        private int GetEmailCount(VxDbClient _client)
        {
            DataSet dsCount = _client.ExecuteStoredProc("sp_Campaign_EmailCount", new VxDbParameter(VxDbType.Sql, "@ProjectId", projectId));

            int countResult = 0;
            // Returns the first cell of the procedure's first result, or 0 when the procedure
            // returns no table or no row.
            if (dsCount.Tables.Count > 0 && dsCount.Tables[0].Rows.Count > 0)
            {
                countResult = (int)dsCount.Tables[0].Rows[0][0];
            }
            return countResult;
        }

        /// <summary>
        /// Return a VxDbClient object connected to the database of the installation
        /// </summary>
        /// <returns>The VxDbClient object</returns>
        private VxDbClient GetVxDbClient()
        {
            // Creates a new client on each call, connected to the primary SQL Server's system
            // database; this local connection string shadows the field, which keeps pointing at
            // the campaign store.
            VxSQLServer primaryServer = (VxSQLServer)DirectoryServerService.Instance.GetSystemDirectoryServer(uint.MaxValue).GetPrimarySqlServer();
            string connectionString = primaryServer.SqlServer.GetConnectionString(primaryServer.SystemDatabase, true);
            return new VxDbClient(VxDbType.Sql, connectionString);
        }
    }
}

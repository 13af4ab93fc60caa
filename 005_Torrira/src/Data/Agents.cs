/*
 * Supplies agent data from two sources: the directory server for agent lists and single users, and
 * the system database for per-module agents, user searches and schedule resources. The list
 * methods copy the directory's agent table into a table whose ID column is text. They then add
 * display columns row by row, calling the directory again for each agent to pick a full name. The
 * database methods each create a system client through BaseBusinessClass, run one stored procedure
 * or query, and dispose the client before returning. The module and user lookups log errors and
 * return null, while the schedule-resource methods let exceptions propagate.
 */
using System;
using System.Data;
using Torrira.Common.DataAccessLayer;
using Torrira.Common.DateAndTime;
using Torrira.Common.Logging;
using Torrira.Common.Sql;
using Tools = Torrira.Common.DateAndTime.Tools;
using DirectoryServer;

namespace Torrira.Data
{
    [Serializable]
    public class Agents : BaseBusinessClass
    {
        /// <summary>
        /// Convert.ToUInt32 throws OverflowException for a negative ID, so only non-negative agent
        /// IDs reach the directory lookup.
        /// </summary>
        public static IVxUser GetAgent(int _agentID)
        {
            DirectoryServerClient dirsrv = BaseBusinessClass.GetWorkingDirectoryServer();
            return dirsrv.GetUser(Convert.ToUInt32(_agentID));
        }

        /// <summary>
        /// Passes a null client, so the overload below obtains its own working directory client and
        /// returns all agents, deleted ones included, without the name sort that the project
        /// overload applies.
        /// </summary>
        public static DataTable GetAgentsList()
        {
            return GetAgentsList(null);
        }

        /// <summary>
        /// Runs the per-project agents procedure with the module ID as its only parameter and
        /// returns its DataSet. It returns null when no client could be created or the call failed;
        /// failures are logged, and the client is disposed either way.
        /// </summary>
        public static DataSet GetDataAgentsPerModule(uint _moduleId)
        {
            VxDbClient db = null;
            DataSet dt = null;
            try
            {
                db = BaseBusinessClass.CreateSystemDbClient();
                if (db != null)
                {
                    VxDbParameter[] parms = new VxDbParameter[] {
                                             new VxDbParameter(VxDbType.SqlServer, "@moduleId", (int)_moduleId)
                                             };

                    dt = db.ExecuteStoredProc("sp_GetAgentsPerProject", parms);
                }
            }
            catch (Exception e)
            {
                VxLogger.Instance.LogError(e);
                dt = null;
            }
            finally
            {
                if (db != null)
                {
                    db.Dispose();
                    db = null;
                }
            }
            return dt;
            
        }

        /********************************************
         * 
         * Renvoie table des agents/name/fullname
         * 
         * *****************************************/
        public static DataTable GetAgentsList(uint _projectID)
        {
           
            DirectoryServerClient dirsrv = BaseBusinessClass.GetWorkingDirectoryServer();
            // The view sorts the project's agents by name, and ToTable materialises that order
            // into a new table.
            DataView dv = dirsrv.GetAgents(_projectID).GetDataTable().DefaultView;
            dv.Sort = "Name ASC";
            DataTable orgTable = dv.ToTable();
            // Clone copies the schema without rows. The ID column's type has to be changed while
            // the table is still empty, because a DataColumn's DataType cannot change once the
            // table holds data.
            DataTable table = orgTable.Clone();

            // Change values that are int to string to avoid overflow conversion related exceptions.
            table.Columns["ID"].DataType = Type.GetType("System.String");

            // Copy data from original data table to current data table
            Tools.DuplicateDataTable(orgTable, table);

            table.Columns.Add("IDWithName", Type.GetType("System.String"));

            foreach (DataRow dr in table.Rows)
            {
                // The ID and name are joined by a space, e.g. ID 42 and name abc give "42 abc";
                // the other overload writes "(42) abc".
                dr["IDWithName"] = dr["ID"].ToString() + " " + dr["Name"]?.ToString();
                // Each row costs one directory call. FullName falls back to the login name when
                // the full name is blank or only spaces. The column is written but not added here,
                // so the directory's table must already carry FullName.
                IVxUser user = dirsrv.GetUser(Convert.ToUInt32(dr["ID"]));
                if (user.FullName.Trim() == "")
                { dr["FullName"] = user.Name; }
                else
                { dr["FullName"] = user.FullName; }
            }
            return table;

        }
        /// <summary>
        /// Resolves the context of the project object with one procedure, then lists the users of
        /// that context matching _filter with a second.
        /// </summary>
        public static DataSet GetAllUsers(uint _projectID, uint _contextId, string _filter)
        {
            DataSet ds = null;
            VxDbClient systemDb = null;
            try
            {
                systemDb = CreateSystemDbClient();
                if (systemDb != null)
                {
                    var parameters = new[] {
                        new VxDbParameter(VxDbType.SqlServer, "@objectId",   (int)_projectID)
                        };

                    // The scalar is cast straight to int, so the procedure must return a non-null
                    // integer; otherwise the cast throws and the catch below logs the error and
                    // returns null.
                    int contextId = (int)systemDb.RetrieveScalarStoredProc("VX_sp_GetObjectContext", parameters);


                    VxDbParameter[] parms = new VxDbParameter[] {
                                             new VxDbParameter(VxDbType.SqlServer, "@iContextId", contextId) ,
                                             new VxDbParameter(VxDbType.SqlServer, "@nvcFilter", _filter)
                                             };
                    ds = systemDb.ExecuteStoredProc("[VX_sp_GetUsers]", parms);
                }
               
            }
            catch (Exception e)
            {
                // The logged message carries the project ID and the exception text. The method
                // returns null, and the finally block closes the connection before disposing the
                // client.
                VxLogger.Instance.LogError(string.Format("Could not get all users with product if {0}: {1}", _projectID, e.Message));
                if (ds != null)
                {
                    ds.Clear();
                    ds.Dispose();
                    ds = null;
                }
            }
            finally
            {
                if (systemDb != null)
                {
                    systemDb.CloseConnection();
                    systemDb.Dispose();
                    systemDb = null;
                }
            }
            return ds;
        }
        /***********************************
         * 
         * Tous les agents compris ceux qui ont eté deleté
         * 
         * *********************************/
        public static DataTable GetAgentsList(DirectoryServerClient _dirsrv)
        {
            DirectoryServerClient dirsrv;
            // Reuses the caller's directory client when one is given; with null, a working client
            // is obtained from BaseBusinessClass.
            if (_dirsrv == null)
                dirsrv = BaseBusinessClass.GetWorkingDirectoryServer();
            else
                dirsrv = _dirsrv;

            DataTable orgTable = dirsrv.GetAllAgents().GetDataTable();

            // Uses the same schema copy as the project overload: ID becomes text before any row is
            // copied in.
            DataTable table = orgTable.Clone();

            // Change values that are int to string to avoid overflow conversion related exceptions.
            table.Columns["ID"].DataType = Type.GetType("System.String");

            // Copy data from original data table to current data table
            Tools.DuplicateDataTable(orgTable, table);

            // Display columns are added only when absent, so a directory table that already has
            // them keeps its schema, and the loop below overwrites their values.
            if (!table.Columns.Contains("IDWithName"))
                table.Columns.Add("IDWithName", Type.GetType("System.String"));

            if (!table.Columns.Contains("IDWithFullName"))
                table.Columns.Add("IDWithFullName", Type.GetType("System.String"));

            if (!table.Columns.Contains("FullName"))
                table.Columns.Add("FullName", Type.GetType("System.String"));

            foreach (DataRow dr in table.Rows)
            {
                // Wraps the ID in parentheses, e.g. ID 42 and name abc give "(42) abc".
                dr["IDWithName"] = "(" + dr["ID"].ToString() + ") " + dr["Name"]?.ToString();
                IVxUser user = dirsrv.GetUser(Convert.ToUInt32(dr["ID"]));
                if (user.FullName.Trim() == "")
                { dr["FullName"] = user.Name; }
                else
                { dr["FullName"] = user.FullName; }

                // Built after FullName is resolved, so it shows the login-name fallback when the
                // full name is blank, e.g. "(42) abc".
                dr["IDWithFullName"] = "(" + dr["ID"].ToString() + ") " + dr["FullName"]?.ToString();
            }

            return table;
        }

        /// <summary>
        /// The ID is passed as a string; the client is disposed once the query has run.
        /// </summary>
        public static bool CheckIfAgentExistsInScheduleResources(int agentID)
        {
            // The query result replaces the empty DataSet created here. An exception from
            // ExecuteQuery propagates after the client is disposed.
            DataSet dsAgentsInSchedule = new DataSet();
            VxDbClient db = BaseBusinessClass.CreateSystemDbClient();
            string sql = "select ResourceID from Resource where ResourceID = @ResourceID";
            VxDbParameter[] parms = new VxDbParameter[] {
                                             new VxDbParameter(VxDbType.SqlServer, "@ResourceID", agentID.ToString())
                                             };
            try
            {
                dsAgentsInSchedule = db.ExecuteQuery(sql, parms);
            }
            finally
            {
                if (db != null)
                    db.Dispose();
            }

            // True when at least one Resource row has this ID.
            return (dsAgentsInSchedule.Tables[0].Rows.Count > 0);
        }

        /// <summary>
        /// Registers the agent in the Resource table through Resource_Add, with an empty email and
        /// reminders off. The name appears only in the description, upper-cased after a fixed
        /// prefix, e.g. abc gives "AGENT CAPI : ABC". Exceptions propagate after the client is
        /// disposed.
        /// </summary>
        public static void CreateAgentAsResource(int agentID, string agentName)
        {
            VxDbClient db = null;
            try
            {
                db = BaseBusinessClass.CreateSystemDbClient();
                VxDbParameter[] parms = new VxDbParameter[] {
                                             new VxDbParameter(VxDbType.SqlServer, "@ResourceID", agentID) ,
                                             new VxDbParameter(VxDbType.SqlServer, "@ResourceName", agentID) ,
                                             new VxDbParameter(VxDbType.SqlServer, "@ResourceDesc", "AGENT CAPI : " + agentName.ToUpper()) ,
                                             new VxDbParameter(VxDbType.SqlServer, "@ResourceEmail", ""),
                                             new VxDbParameter(VxDbType.SqlServer, "@EnableEmailReminders", 0)
                                             }; 
                db.ExecuteStoredProc("Resource_Add", parms);
            }
            finally
            {
                if (db != null)
                {
                    db.Dispose();
                    db = null;
                }
            }
            
        }

    }
}

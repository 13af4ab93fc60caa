/*
 * Records and reads the history of CAPI laptop synchronizations in the system database table
 * CAPILaptopSynchronizationHistory. InsertNewHistory writes one timestamped text line per call for
 * an agent and a synchronization. GetHistoryByAgentID returns an agent's lines, optionally limited
 * to one synchronization. GetAllSyncDateTimeSummary folds all lines into one begin/end pair per
 * agent and synchronization. Timestamps are written in UTC and converted to the user's time zone
 * only in the summary.
 */
using System;
using System.Data;
using Torrira.Common;
using Torrira.Common.DataAccessLayer;
using Torrira.Common.Logging;
using Torrira.Service;

namespace Torrira.Data
{
    #region CAPISynchronizationHistory
    /// <summary>
    /// Summary description for CAPISynchronizationHistory.
    /// </summary>
    [System.Serializable()]
    public class CAPISynchronizationHistory : BaseBusinessClass
    {
        /// <summary>
        /// Holds no fields; every method of the class is static.
        /// </summary>
        public CAPISynchronizationHistory() { }

        #region Standard public methods

        /// <summary>
        ///  Gets for AgentID
        /// </summary>
        /// <param name="_agentID"></param>
        /// <param name="_synchronizationID"></param>
        /// <returns></returns>
        public static DataSet GetHistoryByAgentID(int _agentID, int _synchronizationID)
        {
            DataSet dsHistory = new DataSet();

            VxDbClient dbClient = CreateSystemDbClient();

            VxDbParameter[] prmt = null;

            string query = "";
            query += "select * ";
            query += "  from CAPILaptopSynchronizationHistory";
            query += " where AgentID = @AgentID ";

            // A synchronization ID of 0 means no filter, so all of the agent's lines are returned;
            // the parameter array always holds exactly the placeholders the query uses.
            if (_synchronizationID != 0)
            {
                query += "  and SynchronizationID = @SynchronizationID ";

                prmt = new VxDbParameter[2];
                prmt[0] = new VxDbParameter(VxDbType.Number, "@AgentID", _agentID);
                prmt[1] = new VxDbParameter(VxDbType.Number, "@SynchronizationID", _synchronizationID);
            }
            else
            {
                prmt = new VxDbParameter[1];
                prmt[0] = new VxDbParameter(VxDbType.Number, "@AgentID", _agentID);
            }

            // Newest line first.
            query += " order by DatetimeCreated desc";
            dsHistory = dbClient.ExecuteQuery(query, prmt);
            return dsHistory;
        }

        /// <summary>
        /// Overload of GetHistoryByAgentID (int, int)
        /// </summary>
        /// <param name="_agentID"></param>
        /// <returns></returns>
        public static DataSet GetHistoryByAgentID(int _agentID)
        {
            // Passes 0, which the two-argument overload treats as every synchronization.
            return GetHistoryByAgentID(_agentID, 0);
        }

        /// <summary>
        /// Insert New History
        /// </summary>
        /// <param name="_agentID"></param>
        /// <param name="_synchronizationID"></param>
        /// <param name="_historyText"></param>
        /// <returns></returns>
        public static int InsertNewHistory(int _agentID,
                                            int _synchronizationID,
                                            string _historyText)
        {
            try
            {
                VxDbClient dbClient = CreateSystemDbClient();
                string query = "";

                // The insert gives no column list, so the values must match the table's column
                // order: ID, agent, synchronization, time, text.
                query += "insert into CAPILaptopSynchronizationHistory values (@ID, @AgentID, @SynchronizationID, @DatetimeCreated, @HistoryText); ";

                // The new row's ID comes from the generator and is returned to the caller.
                int newHistoryID = GetNewIDFromGenerator("CAPILaptopSynchronizationHistory");

                VxDbParameter[] prmt = new VxDbParameter[5];
                prmt[0] = new VxDbParameter(VxDbType.Number, "@ID", newHistoryID);
                prmt[1] = new VxDbParameter(VxDbType.Number, "@AgentID", _agentID);
                prmt[2] = new VxDbParameter(VxDbType.Number, "@SynchronizationID", _synchronizationID);
                // Stored in UTC; the summary converts it back per user.
                prmt[3] = new VxDbParameter(VxDbType.DateTime, "@DatetimeCreated", DateTime.Now.ToUniversalTime());
                prmt[4] = new VxDbParameter(VxDbType.String, "@HistoryText", _historyText);
                
                dbClient.ExecuteQuery(query, prmt);

                return newHistoryID;
            }
            catch (Exception e)
            {
                // Failures are logged and then rethrown as a plain Exception whose message ends
                // with the original exception's text; the original is not attached as the inner
                // exception.
                string message = "Torrira.Data.CAPISynchronizationHistory: Error during InsertNewHistory. ";
                VxLogger.Instance.LogError(message, e);
                throw new Exception(message + e.ToString());
            }
        }

        /// <summary>
        /// Get Synchronization History, grouped by SynchronizationId, showing BeginDateTime and EndDateTime of the synchronization
        /// </summary>
        /// <param name="_userTimeZone"></param>
        /// <returns></returns>
        public static DataSet GetAllSyncDateTimeSummary(int _userTimeZone)
        {
            VxDbClient dbClient = CreateSystemDbClient();
            VxDbParameter[] prmt = null;

            string query = "";

            // The earliest and latest line times of a group become its begin and end, converted
            // from UTC to the user's time zone in SQL.
            string BeginDateTime = InternationalService.Instance.ConvertSqlUTCDateTimeToUserDateTime("MIN(DatetimeCreated)", false, _userTimeZone);
            string EndDateTime = InternationalService.Instance.ConvertSqlUTCDateTimeToUserDateTime("MAX(DatetimeCreated)", false, _userTimeZone);

            query += "SELECT AgentID, SynchronizationID, " + BeginDateTime + " AS BeginDateTime," + EndDateTime + " AS EndDateTime ";
            query += "FROM CAPILaptopSynchronizationHistory ";
            // One row per agent and synchronization pair, highest synchronization ID first.
            query += "GROUP BY AgentID, SynchronizationID ";
            query += " order by SynchronizationID desc"; 

            // prmt stays null because the query has no placeholders.
            DataSet dsReturn = dbClient.ExecuteQuery(query, prmt);

            return dsReturn;
        }
        #endregion
    }
    #endregion
}

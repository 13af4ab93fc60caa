/*
 * Runs the SQL for the MonitoringCfg table, which is keyed by ProjectID. Insert, update and delete
 * run on the connection of the caller's transaction, while reads open a per-project connection
 * obtained from ProviderFactory. GetByProjectID builds a SELECT with parameters and passes it to
 * GetListInfos, which turns each row into a MonitoringCfgInfo and appends it to the given
 * collection. Every value is sent as an Int32 parameter and is never placed in the SQL text.
 */
using System;
using Torrira.Service;
using System.Data;
using System.Data.SqlClient;

namespace Torrira.Common.Data
{
    [Serializable()]
    public class MonitoringCfgInfoDB
    {
        public MonitoringCfgInfoDB()
        {
        }

        public static DataLayer.DataPrimaryKey Insert(IDbTransaction transaction, int projectID, int nbrInterviewsToMonitor, int monitoringType, int nbrQuestionToCompletInterview, int minSessionDuration, int maxInterviewsPerDay, int modifiedBy)
        {
            IProviderFactory pf = ProviderFactory.Instance;
           
            // The VALUES list has no column names, so values are matched by position. The table's
            // columns must be in this order: ProjectID, the five settings, ModifiedBy, then a
            // timestamp that GETUTCDATE() fills on the server.
            string cmdText = "INSERT INTO MonitoringCfg VALUES ";
            cmdText += "(@ProjectID, ";
            cmdText += "@NbrInterviewsToMonitor, ";
            cmdText += "@MonitoringType, ";
            cmdText += "@NbrQuestionToCompletInterview, ";
            cmdText += "@MinSessionDuration, ";
            cmdText += "@MaxInterviewsPerDay,@ModifiedBy,GETUTCDATE())";
						
            IDbCommand cmd = pf.GetSqlCommand(transaction.Connection, cmdText);
            // Enlisting the command in the caller's transaction ties the insert to that
            // transaction's commit or rollback; nothing in this method commits.
            cmd.Transaction = transaction;						                   
            cmd.Parameters.Add(pf.GetParameterValue("ProjectID",DbType.Int32,projectID));	
            cmd.Parameters.Add(pf.GetParameterValue("NbrInterviewsToMonitor",DbType.Int32,nbrInterviewsToMonitor));	
            cmd.Parameters.Add(pf.GetParameterValue("MonitoringType",DbType.Int32,monitoringType));	
            cmd.Parameters.Add(pf.GetParameterValue("NbrQuestionToCompletInterview",DbType.Int32,nbrQuestionToCompletInterview));	
            cmd.Parameters.Add(pf.GetParameterValue("MinSessionDuration",DbType.Int32,minSessionDuration));	
            cmd.Parameters.Add(pf.GetParameterValue("MaxInterviewsPerDay",DbType.Int32,maxInterviewsPerDay));	
            cmd.Parameters.Add(pf.GetParameterValue("ModifiedBy",DbType.Int32,modifiedBy));			
            pf.ExecuteNonQuery(cmd);
            // The key is built from the projectID argument, so no identity value is read back, and
            // two inserts with the same projectID give equal keys.
            return new DataLayer.DataPrimaryKey() {Fields = {{"ProjectID", projectID}}};
        }

        /// <summary>
        /// Overwrites every setting of the row whose ProjectID comes from primaryKey and sets
        /// Modified to the server's UTC time. ProjectID is not in the SET list, so it never changes
        /// here.
        /// </summary>
        public static DateTime Update(IDbTransaction transaction, DataLayer.DataPrimaryKey primaryKey, int projectID, int nbrInterviewsToMonitor, int monitoringType, int nbrQuestionToCompletInterview, int minSessionDuration, int maxInterviewsPerDay, int modifiedBy)
        {
            IProviderFactory pf = ProviderFactory.Instance;
                       
            string cmdText = "UPDATE MonitoringCfg ";
            cmdText += "SET NbrInterviewsToMonitor = @NbrInterviewsToMonitor, ";
            cmdText += "MonitoringType = @MonitoringType, ";
            cmdText += "NbrQuestionToCompletInterview = @NbrQuestionToCompletInterview, ";
            cmdText += "MinSessionDuration = @MinSessionDuration, ";
            cmdText += "MaxInterviewsPerDay = @MaxInterviewsPerDay, ";
            cmdText += "ModifiedBy = @ModifiedBy, ";
            cmdText += "Modified = GETUTCDATE() ";
            cmdText += "WHERE ProjectID = @ProjectID";
            
            IDbCommand cmd = pf.GetSqlCommand(transaction.Connection, cmdText);
            cmd.Transaction = transaction;						
            cmd.Parameters.Add(pf.GetParameterValue("ProjectID",DbType.Int32,primaryKey.Fields["ProjectID"]));			
            cmd.Parameters.Add(pf.GetParameterValue("NbrInterviewsToMonitor",DbType.Int32,nbrInterviewsToMonitor));	
            cmd.Parameters.Add(pf.GetParameterValue("MonitoringType",DbType.Int32,monitoringType));	
            cmd.Parameters.Add(pf.GetParameterValue("NbrQuestionToCompletInterview",DbType.Int32,nbrQuestionToCompletInterview));	
            cmd.Parameters.Add(pf.GetParameterValue("MinSessionDuration",DbType.Int32,minSessionDuration));	
            cmd.Parameters.Add(pf.GetParameterValue("MaxInterviewsPerDay",DbType.Int32,maxInterviewsPerDay));	
            cmd.Parameters.Add(pf.GetParameterValue("ModifiedBy",DbType.Int32,modifiedBy));			
            IDataReader reader = pf.GetReader(cmd);
            
            // Starts at midnight on 1 January of year 1, which is what the method returns when the
            // reader yields no row. For each row that is read, column 0 must be an integer and
            // column 1 a date, and the date from the last row is the one returned.
            System.DateTime modified = new DateTime(1, 1, 1, 0, 0, 0, 0);

            while(reader.Read())
            {
                reader.GetInt32(0);
                modified = reader.GetDateTime(1);				
            }
            // Only the reader is closed; the connection belongs to the caller's transaction and is
            // left open.
            reader.Close();
            return modified;
        }

        /// <summary>
        /// Deletes every row that has the key's ProjectID and returns the count that
        /// pf.ExecuteNonQuery reports.
        /// </summary>
        public static int Delete(IDbTransaction transaction, DataLayer.DataPrimaryKey primaryKey)
        {
            IProviderFactory pf = ProviderFactory.Instance;
            
            string cmdText = "DELETE FROM MonitoringCfg WHERE ProjectID = @ProjectID";
            IDbCommand cmd = pf.GetSqlCommand(transaction.Connection, cmdText);
            cmd.Transaction = transaction;						
            cmd.Parameters.Add(pf.GetParameterValue("ProjectID",DbType.Int32,primaryKey.Fields["ProjectID"]));			
            return pf.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Opens the command's own connection, reads all rows, and closes both the reader and the
        /// connection in the finally block. The command must therefore carry a connection that is
        /// not yet open and has no transaction.
        /// </summary>
        private static void GetListInfos(MonitoringCfgInfos list, IDbCommand command)
        {
            command.Connection.Open();
            IDataReader reader = ProviderFactory.Instance.GetReader(command);
            try
            {
                MonitoringCfgInfo monitoringCfgInfo;
                DataLayer.DataPrimaryKey primaryKey;
                // Column ordinals are looked up by name once, before the loop, so a missing column
                // throws here before any row is added.
                int ProjectIDIndex = reader.GetOrdinal("ProjectID");
                int NbrInterviewsToMonitorIndex = reader.GetOrdinal("NbrInterviewsToMonitor");
                int MonitoringTypeIndex = reader.GetOrdinal("MonitoringType");
                int NbrQuestionToCompletInterviewIndex = reader.GetOrdinal("NbrQuestionToCompletInterview");
                int MinSessionDurationIndex = reader.GetOrdinal("MinSessionDuration");
                int MaxInterviewsPerDayIndex = reader.GetOrdinal("MaxInterviewsPerDay");					
							
                while (reader.Read())
                {					
                    monitoringCfgInfo = new MonitoringCfgInfo();
                    primaryKey = new DataLayer.DataPrimaryKey();					
                    primaryKey.Fields.Add("ProjectID", reader.GetInt32(ProjectIDIndex));
                    monitoringCfgInfo.PrimaryKey=primaryKey;						
                    // Each setter below calls MarkUpdated, so MarkUnchanged has to come after all
                    // of them; if it were called earlier, the later setters would call MarkUpdated
                    // again.
                    monitoringCfgInfo.ProjectID = reader.GetInt32(ProjectIDIndex);
                    monitoringCfgInfo.NbrInterviewsToMonitor = reader.GetInt32(NbrInterviewsToMonitorIndex);
                    monitoringCfgInfo.MonitoringType = reader.GetInt32(MonitoringTypeIndex);
                    monitoringCfgInfo.NbrQuestionToCompletInterview = reader.GetInt32(NbrQuestionToCompletInterviewIndex);
                    monitoringCfgInfo.MinSessionDuration = reader.GetInt32(MinSessionDurationIndex);
                    monitoringCfgInfo.MaxInterviewsPerDay = reader.GetInt32(MaxInterviewsPerDayIndex);
                    monitoringCfgInfo.MarkUnchanged();
                    // Rows are only appended and nothing here clears the list first, so calling
                    // this twice on the same collection adds the rows twice.
                    list.Add(monitoringCfgInfo);
                }
            }
            finally
            {
                reader.Close();								
                command.Connection.Close();				
            }
        }
        
        /// <summary>
        /// Reads from the connection that GetProjectConnection returns for projectID, and filters
        /// the rows on that same projectID.
        /// </summary>
        public static void GetByProjectID(MonitoringCfgInfos list, int projectID)
        {
            IProviderFactory pf = ProviderFactory.Instance;
						
            string cmdText = "SELECT ";
            cmdText += "ProjectID, ";
            cmdText += "NbrInterviewsToMonitor, ";
            cmdText += "MonitoringType, ";
            cmdText += "NbrQuestionToCompletInterview, ";
            cmdText += "MinSessionDuration, ";
            cmdText += "MaxInterviewsPerDay ";
            cmdText += "FROM MonitoringCfg ";
            cmdText += "WHERE ProjectID = @ProjectID ";
            cmdText += "ORDER BY ProjectID";
					
            IDbCommand cmd = pf.GetSqlCommand(pf.GetProjectConnection(projectID), cmdText);			
            cmd.Parameters.Add(pf.GetParameterValue("ProjectID",DbType.Int32,projectID));			
            GetListInfos(list, cmd);
        }
    }
}

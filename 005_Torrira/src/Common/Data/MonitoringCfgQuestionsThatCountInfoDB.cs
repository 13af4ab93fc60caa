/*
 * Runs the SQL for MonitoringCfgQuestionsThatCount, where a row is identified by ProjectID
 * together with QuestionAlias. Insert and Delete run on the connection of the caller's
 * transaction. GetByProjectID opens the project's own connection, and GetListInfos builds one
 * MonitoringCfgQuestionsThatCountInfo per row, ordered by alias. This class has no update method,
 * so changing an alias means deleting one row and inserting another.
 */
using System;
using Torrira.Service;
using System.Data;
using System.Data.SqlClient;

namespace Torrira.Common.Data
{
	[Serializable()]
    public class MonitoringCfgQuestionsThatCountInfoDB
	{
		public MonitoringCfgQuestionsThatCountInfoDB()
		{
		}

        public static DataLayer.DataPrimaryKey Insert(IDbTransaction transaction, int projectID, string questionAlias)
		{
			IProviderFactory pf = ProviderFactory.Instance;

           

            // Values are matched by position, so the table's columns must be ProjectID first and
            // then QuestionAlias.
            string cmdText = "INSERT INTO MonitoringCfgQuestionsThatCount VALUES ";
			cmdText += "(@ProjectID, ";
			cmdText += "@QuestionAlias)";

            IDbCommand cmd = pf.GetSqlCommand(transaction.Connection, cmdText);
			cmd.Transaction = transaction;						
            cmd.Parameters.Add(pf.GetParameterValue("ProjectID",DbType.Int32,projectID));	
            // The alias is bound as AnsiString, which is a non-Unicode string type.
            cmd.Parameters.Add(pf.GetParameterValue("QuestionAlias",DbType.AnsiString,questionAlias));			
			pf.ExecuteNonQuery(cmd);
            // Both key fields come from the arguments, so the key matches the row that was just
            // written.
            return new DataLayer.DataPrimaryKey() {Fields = {{"ProjectID", projectID}, {"QuestionAlias", questionAlias}}};
		}

		public static int Delete(IDbTransaction transaction, DataLayer.DataPrimaryKey primaryKey)
		{
            IProviderFactory pf = ProviderFactory.Instance;
            
			// The match uses both parts of the key, so only rows with this exact project and alias
			// are removed.
			string cmdText = "DELETE FROM MonitoringCfgQuestionsThatCount WHERE ProjectID = @ProjectID AND QuestionAlias = @QuestionAlias";
			IDbCommand cmd = pf.GetSqlCommand(transaction.Connection, cmdText);
			cmd.Transaction = transaction;						
			cmd.Parameters.Add(pf.GetParameterValue("ProjectID",DbType.Int32,primaryKey.Fields["ProjectID"]));			
			cmd.Parameters.Add(pf.GetParameterValue("QuestionAlias",DbType.AnsiString,primaryKey.Fields["QuestionAlias"]));			
			return pf.ExecuteNonQuery(cmd);
		}

		private static void GetListInfos(MonitoringCfgQuestionsThatCountInfos list, IDbCommand command)
		{
			command.Connection.Open();
            IDataReader reader = ProviderFactory.Instance.GetReader(command);
			try
			{
                MonitoringCfgQuestionsThatCountInfo monitoringCfgQuestionsThatCountInfo;
                DataLayer.DataPrimaryKey primaryKey;
				// Ordinals are looked up once, before the loop, and GetInt32 and GetString use
				// them for every row. A NULL alias would make GetString throw.
				int ProjectIDIndex = reader.GetOrdinal("ProjectID");
				int QuestionAliasIndex = reader.GetOrdinal("QuestionAlias");					
							
				while (reader.Read())
				{					
                    monitoringCfgQuestionsThatCountInfo = new MonitoringCfgQuestionsThatCountInfo();
                    primaryKey = new DataLayer.DataPrimaryKey();					
					primaryKey.Fields.Add("ProjectID", reader.GetInt32(ProjectIDIndex));
					primaryKey.Fields.Add("QuestionAlias", reader.GetString(QuestionAliasIndex));
                    monitoringCfgQuestionsThatCountInfo.PrimaryKey = primaryKey;						
                    monitoringCfgQuestionsThatCountInfo.ProjectID = reader.GetInt32(ProjectIDIndex);
                    monitoringCfgQuestionsThatCountInfo.QuestionAlias = reader.GetString(QuestionAliasIndex);
                    // Called after the setters, each of which calls MarkUpdated, so this is the
                    // last change made to the loaded object's state.
                    monitoringCfgQuestionsThatCountInfo.MarkUnchanged();
                    list.Add(monitoringCfgQuestionsThatCountInfo);
				}
			}
			finally
			{
				reader.Close();								
				command.Connection.Close();				
			}
		}
		
		public static void GetByProjectID(MonitoringCfgQuestionsThatCountInfos list, int projectID)
		{
            IProviderFactory pf = ProviderFactory.Instance;
						
			string cmdText = "SELECT ";
			cmdText += "ProjectID, ";
			cmdText += "QuestionAlias ";
			cmdText += "FROM MonitoringCfgQuestionsThatCount ";
			cmdText += "WHERE ProjectID = @ProjectID ";
            cmdText += "ORDER BY QuestionAlias";
					
			IDbCommand cmd = pf.GetSqlCommand(pf.GetProjectConnection(projectID), cmdText);			
			cmd.Parameters.Add(pf.GetParameterValue("ProjectID",DbType.Int32,projectID));			
			GetListInfos(list, cmd);
		}
	}
}

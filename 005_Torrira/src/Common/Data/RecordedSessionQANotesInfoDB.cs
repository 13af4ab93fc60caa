/*
 * Runs the SQL for the RecordedMonitoringSessionsQANotes table. Insert, Update and Delete use the
 * connection of the transaction passed in and leave commit or rollback to its owner. GetAll and
 * GetBySessionID build a SELECT on the system connection and hand it to GetListInfos, which opens
 * that connection, builds one RecordedSessionQANotesInfo per row and closes it. Rows are
 * identified by SessionID, ProjectID and Alias, and only the MsgID is stored, so note text is
 * neither read nor written here.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Torrira.Common.DataLayer;
using Torrira.Service;

namespace Torrira.Common.Data
{
	/// <summary>
	/// DB layer for table RecordedMonitoringSessionsQANotes.
	/// </summary>
	[Serializable]
	public class RecordedSessionQANotesInfoDB
	{
    #region Constructors

		public RecordedSessionQANotesInfoDB() {}
	
		#endregion
    
    /// <summary>
		/// Inserts a record into the RecordedMonitoringSessionsQANotes table.
		/// </summary>
		public static DataPrimaryKey Insert(IDbTransaction transaction, int sessionID, int projectID, string alias, string msgID)
		{
      var providerFactory = ProviderFactory.Instance;
			// No column list is given, so the values must match the table's four columns in number
			// and order: SessionID, ProjectID, Alias, MsgID.
			string sql = "INSERT INTO RecordedMonitoringSessionsQANotes VALUES ";
      sql += "(@SessionID,";
      sql += " @ProjectID,";
      sql += " @Alias,";
      sql += " @MsgID)";

      IDbCommand command = providerFactory.GetSqlCommand(transaction.Connection, sql);

			command.Transaction = transaction;
			command.Parameters.Add(providerFactory.GetParameterValue("SessionID", DbType.Int32, sessionID));
			command.Parameters.Add(providerFactory.GetParameterValue("ProjectID", DbType.Int32, projectID));
			command.Parameters.Add(providerFactory.GetParameterValue("Alias", DbType.AnsiString, alias));
			command.Parameters.Add(providerFactory.GetParameterValue("MsgID", DbType.AnsiString, msgID));
			providerFactory.ExecuteNonQuery(command);
			// The returned key is made from the arguments, so it matches the key that GetListInfos
			// builds for the same row after a reload.
			DataPrimaryKey result = new DataPrimaryKey();
			result.Fields.Add("SessionID", sessionID);
			result.Fields.Add("ProjectID", projectID);
			result.Fields.Add("Alias", alias);
			return result;
		}

		/// <summary>
		/// Updates a record in the RecordedMonitoringSessionsQANotes table.
		/// </summary>
		public static DateTime Update(IDbTransaction transaction, DataPrimaryKey primaryKey, int sessionID, int projectID, string alias, string msgID)
		{
      var providerFactory = ProviderFactory.Instance;
			string updateString = "UPDATE RecordedMonitoringSessionsQANotes ";
			// Only MsgID changes. The row is matched by the key's SessionID together with the
			// ProjectID and Alias passed in.
			updateString += "SET MsgID = @MsgID";
			updateString += " WHERE SessionID = @SessionID";
			updateString += "  AND ProjectID = @ProjectID";
			updateString += "  AND Alias = @Alias";


      IDbCommand command = providerFactory.GetSqlCommand(transaction.Connection, updateString);
			command.Transaction = transaction;
			command.Parameters.Add(providerFactory.GetParameterValue("SessionID", DbType.Int32, primaryKey.Fields["SessionID"]));
			command.Parameters.Add(providerFactory.GetParameterValue("ProjectID", DbType.Int32, projectID));
			command.Parameters.Add(providerFactory.GetParameterValue("Alias", DbType.AnsiString, alias));
			command.Parameters.Add(providerFactory.GetParameterValue("MsgID", DbType.AnsiString, msgID));
			IDataReader resultSet = providerFactory.GetReader(command);
			// Starts at the year-one DateTime and takes the second column of the last row the
			// reader returns, if there is one.
			DateTime result = new DateTime(1, 1, 1, 0, 0, 0, 0);
			while (resultSet.Read())
			{
				resultSet.GetInt32(0);
				result = resultSet.GetDateTime(1);
			}
			resultSet.Close();
			return result;
		}


		/// <summary>
		/// Deletes a record from the RecordedMonitoringSessionsQANotes table.
		/// </summary>
		public static int Delete(IDbTransaction transaction, DataPrimaryKey primaryKey)
		{
			var providerFactory = ProviderFactory.Instance;
			// This deletes only the row of the given session, project and alias.
			string sql = "DELETE FROM RecordedMonitoringSessionsQANotes WHERE SessionID = @SessionID AND ProjectID = @ProjectID AND Alias = @Alias";

			IDbCommand command = providerFactory.GetSqlCommand(transaction.Connection, sql);
			command.Transaction = transaction;
			command.Parameters.Add(providerFactory.GetParameterValue("SessionID", DbType.Int32, primaryKey.Fields["SessionID"]));
			command.Parameters.Add(providerFactory.GetParameterValue("ProjectID", DbType.Int32, primaryKey.Fields["ProjectID"]));
			command.Parameters.Add(providerFactory.GetParameterValue("Alias", DbType.AnsiString, primaryKey.Fields["Alias"]));
			return providerFactory.ExecuteNonQuery(command);
		}


		/// <summary>
		/// Gets a collection of RecordedSessionQANotesInfo records using a loaded IDbCommand.
		/// </summary>
		private static void GetListInfos(RecordedSessionQANotesInfos list, IDbCommand command)
		{
			// The connection is opened here and closed in the finally block after the reader, so
			// the command should carry a connection that is not yet open.
			command.Connection.Open();
      IDataReader resultSet = ProviderFactory.Instance.GetReader(command);
			try
			{
				// Ordinals are found by name once, before the loop, so the SELECT may list these
				// four columns in any order.
				int sessionIDOrdinal = resultSet.GetOrdinal("SessionID");
				int projectIDOrdinal = resultSet.GetOrdinal("ProjectID");
				int aliasOrdinal = resultSet.GetOrdinal("Alias");
				int msgIDOrdinal = resultSet.GetOrdinal("MsgID");

				while (resultSet.Read())
				{
					RecordedSessionQANotesInfo recordedSessionQANotesInfo = new RecordedSessionQANotesInfo();
					DataPrimaryKey primaryKey = new DataPrimaryKey();
					primaryKey.Fields.Add("SessionID", resultSet.GetInt32(sessionIDOrdinal));
					primaryKey.Fields.Add("ProjectID", resultSet.GetInt32(projectIDOrdinal));
					primaryKey.Fields.Add("Alias", resultSet.GetString(aliasOrdinal));
					// The key is set before the properties, so Update and Delete on the loaded
					// object address the row it came from.
					recordedSessionQANotesInfo.PrimaryKey = primaryKey;

					recordedSessionQANotesInfo.SessionID = resultSet.GetInt32(sessionIDOrdinal);
					recordedSessionQANotesInfo.ProjectID = resultSet.GetInt32(projectIDOrdinal);
					recordedSessionQANotesInfo.Alias = resultSet.GetString(aliasOrdinal);
					recordedSessionQANotesInfo.MsgID = resultSet.GetString(msgIDOrdinal);
					// Each setter above calls MarkUpdated, so this reset comes last to leave the
					// loaded object unchanged. NoteText stays unset until
					// RecordedSessionQANotesInfos fills it.
					recordedSessionQANotesInfo.MarkUnchanged();
					list.Add(recordedSessionQANotesInfo);
				}
			}
			finally
			{
				resultSet.Close();
				command.Connection.Close();
			}
		}

		
		/// <summary>
		/// Gets a collection of all RecordedSessionQANotesInfo records.
		/// </summary>
    public static void GetAll(RecordedSessionQANotesInfos list)
    {
      var providerFactory = ProviderFactory.Instance;

      string sw = "SELECT ";
      sw += "SessionID,";
      sw += "ProjectID,";
      sw += "Alias,";
      sw += "MsgID";
      sw += " FROM RecordedMonitoringSessionsQANotes";
      // Orders by session, then by alias, so all notes of one session sit together.
      sw += " ORDER BY SessionID, Alias";
      IDbCommand command = providerFactory.GetSqlCommand(providerFactory.GetSystemDBConnection(), sw);
      GetListInfos(list, command);
    }


    /// <summary>
    /// Gets a collection of RecordedSessionQANotesInfo records using a where clause.
    /// </summary>
    public static void GetBySessionID(RecordedSessionQANotesInfos list, int sessionID)
		{
			var providerFactory = ProviderFactory.Instance;

      string sw = "SELECT ";
      sw += "SessionID,";
      sw += "ProjectID,";
      sw += "Alias,";
      sw += "MsgID";
			sw += " FROM RecordedMonitoringSessionsQANotes";
			sw += " WHERE SessionID = @SessionID";
      sw += " ORDER BY SessionID, Alias";

      IDbCommand command = providerFactory.GetSqlCommand(providerFactory.GetSystemDBConnection(), sw);
			// Since every row comes from one session, the ORDER BY in effect sorts by Alias.
			command.Parameters.Add(providerFactory.GetParameterValue("SessionID", DbType.Int32, sessionID));
			GetListInfos(list, command);
		}
	}
}

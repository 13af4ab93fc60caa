/*
 * Runs the SQL for the RecordedMonitoringSessionsComments table. Insert, Update and Delete run on
 * the connection of the transaction they are given. GetAll and GetBySessionID build a SELECT on
 * the system connection and pass it to GetListInfos, which opens that connection, turns each row
 * into a RecordedSessionCommentsInfo and closes it again. Throughout, a row is identified by the
 * three fields SessionID, ProjectID and Alias: Insert builds that key from its arguments and
 * GetListInfos rebuilds it for each loaded row. No method here commits or rolls back, which is
 * left to whoever owns the transaction.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Torrira.Common.DataLayer;
using Torrira.Service;

namespace Torrira.Common.Data
{
	/// <summary>
	/// DB layer for table RecordedMonitoringSessionsComments.
	/// </summary>
	[Serializable]
	public class RecordedSessionCommentsInfoDB
	{
    #region Constructors

		public RecordedSessionCommentsInfoDB() {}
	
		#endregion

    

		/// <summary>
		/// Inserts a record into the RecordedMonitoringSessionsComments table.
		/// </summary>
		public static DataPrimaryKey Insert(IDbTransaction transaction, int sessionID, int projectID, string alias, string comments)
		{
      var providerFactory = ProviderFactory.Instance;
			// No column list is given, so the four values must match the table's columns in number
			// and order: SessionID, ProjectID, Alias, Comments.
			string sql = "INSERT INTO RecordedMonitoringSessionsComments VALUES ";
      sql += "(@SessionID,";
      sql += " @ProjectID,";
      sql += " @Alias,";
      sql += " @Comments)";

      IDbCommand command = providerFactory.GetSqlCommand(transaction.Connection, sql);

			// Enlisting the command in the caller's transaction lets the insert be committed or
			// rolled back together with the caller's other work.
			command.Transaction = transaction;
			command.Parameters.Add(providerFactory.GetParameterValue("SessionID", DbType.Int32, sessionID));
			command.Parameters.Add(providerFactory.GetParameterValue("ProjectID", DbType.Int32, projectID));
			command.Parameters.Add(providerFactory.GetParameterValue("Alias", DbType.AnsiString, alias));
			command.Parameters.Add(providerFactory.GetParameterValue("Comments", DbType.AnsiString, comments));
			providerFactory.ExecuteNonQuery(command);
			// The key is built from the arguments rather than read back from the database, and it
			// leaves Comments out.
			DataPrimaryKey result = new DataPrimaryKey();
			result.Fields.Add("SessionID", sessionID);
			result.Fields.Add("ProjectID", projectID);
			result.Fields.Add("Alias", alias);
			return result;
		}

		/// <summary>
		/// Updates a record in the RecordedMonitoringSessionsComments table.
		/// </summary>
		public static DateTime Update(IDbTransaction transaction, DataPrimaryKey primaryKey, int sessionID, int projectID, string alias, string comments)
		{
      var providerFactory = ProviderFactory.Instance;
			string updateString = "UPDATE RecordedMonitoringSessionsComments ";
			// Only Comments changes. The row is found by the SessionID held in the key, together
			// with the ProjectID and Alias passed in.
			updateString += "SET Comments = @Comments";
			updateString += " WHERE SessionID = @SessionID";
			updateString += "  AND ProjectID = @ProjectID";
			updateString += "  AND Alias = @Alias";


      IDbCommand command = providerFactory.GetSqlCommand(transaction.Connection, updateString);
			command.Transaction = transaction;
			command.Parameters.Add(providerFactory.GetParameterValue("SessionID", DbType.Int32, primaryKey.Fields["SessionID"]));
			command.Parameters.Add(providerFactory.GetParameterValue("ProjectID", DbType.Int32, projectID));
			command.Parameters.Add(providerFactory.GetParameterValue("Alias", DbType.AnsiString, alias));
			command.Parameters.Add(providerFactory.GetParameterValue("Comments", DbType.AnsiString, comments));
			IDataReader resultSet = providerFactory.GetReader(command);
			// Starts at the year-one DateTime and takes the second column of the last row the
			// reader returns, if there is one; the first column is read and discarded.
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
		/// Deletes a record from the RecordedMonitoringSessionsComments table.
		/// </summary>
		public static int Delete(IDbTransaction transaction, DataPrimaryKey primaryKey)
		{
			var providerFactory = ProviderFactory.Instance;
			// This deletes only the row of the given session, project and alias.
			string sql = "DELETE FROM RecordedMonitoringSessionsComments WHERE SessionID = @SessionID AND ProjectID = @ProjectID AND Alias = @Alias";

			IDbCommand command = providerFactory.GetSqlCommand(transaction.Connection, sql);
			command.Transaction = transaction;
			command.Parameters.Add(providerFactory.GetParameterValue("SessionID", DbType.Int32, primaryKey.Fields["SessionID"]));
			command.Parameters.Add(providerFactory.GetParameterValue("ProjectID", DbType.Int32, primaryKey.Fields["ProjectID"]));
			command.Parameters.Add(providerFactory.GetParameterValue("Alias", DbType.AnsiString, primaryKey.Fields["Alias"]));
			return providerFactory.ExecuteNonQuery(command);
		}


		/// <summary>
		/// Gets a collection of RecordedSessionCommentsInfo records using a loaded IDbCommand.
		/// </summary>
		private static void GetListInfos(RecordedSessionCommentsInfos list, IDbCommand command)
		{
			// This method owns the connection: it opens it here and the finally block closes it
			// after the reader, so the command passed in should carry a connection that is not yet
			// open.
			command.Connection.Open();
      IDataReader resultSet = ProviderFactory.Instance.GetReader(command);
			try
			{
				// Ordinals are looked up by name once, before the loop, so the SELECT text only
				// needs to contain these four columns, in any order.
				int sessionIDOrdinal = resultSet.GetOrdinal("SessionID");
				int projectIDOrdinal = resultSet.GetOrdinal("ProjectID");
				int aliasOrdinal = resultSet.GetOrdinal("Alias");
				int commentsOrdinal = resultSet.GetOrdinal("Comments");

				while (resultSet.Read())
				{
					RecordedSessionCommentsInfo recordedSessionCommentsInfo = new RecordedSessionCommentsInfo();
					DataPrimaryKey primaryKey = new DataPrimaryKey();
					primaryKey.Fields.Add("SessionID", resultSet.GetInt32(sessionIDOrdinal));
					primaryKey.Fields.Add("ProjectID", resultSet.GetInt32(projectIDOrdinal));
					primaryKey.Fields.Add("Alias", resultSet.GetString(aliasOrdinal));
					// The key is copied from the row before the setters run, so Update and Delete
					// on the loaded object address the exact row it came from.
					recordedSessionCommentsInfo.PrimaryKey = primaryKey;

					recordedSessionCommentsInfo.SessionID = resultSet.GetInt32(sessionIDOrdinal);
					recordedSessionCommentsInfo.ProjectID = resultSet.GetInt32(projectIDOrdinal);
					recordedSessionCommentsInfo.Alias = resultSet.GetString(aliasOrdinal);
					recordedSessionCommentsInfo.Comments = resultSet.GetString(commentsOrdinal);
					// Each setter above calls MarkUpdated, so MarkUnchanged comes last to leave a
					// freshly loaded object unchanged.
					recordedSessionCommentsInfo.MarkUnchanged();
					list.Add(recordedSessionCommentsInfo);
				}
			}
			finally
			{
				resultSet.Close();
				command.Connection.Close();
			}
		}

		
		/// <summary>
		/// Gets a collection of all RecordedSessionCommentsInfo records.
		/// </summary>
    public static void GetAll(RecordedSessionCommentsInfos list)
    {
      var providerFactory = ProviderFactory.Instance;

      string sw = "SELECT ";
      sw += "SessionID,";
      sw += "ProjectID,";
      sw += "Alias,";
      sw += "Comments";
      sw += " FROM RecordedMonitoringSessionsComments";
      // Rows come back grouped by session and, within one session, sorted by alias.
      sw += " ORDER BY SessionID, Alias";
      IDbCommand command = providerFactory.GetSqlCommand(providerFactory.GetSystemDBConnection(), sw);
      GetListInfos(list, command);
    }


    /// <summary>
    /// Gets a collection of RecordedSessionCommentsInfo records using a where clause.
    /// </summary>
    public static void GetBySessionID(RecordedSessionCommentsInfos list, int sessionID)
		{
			var providerFactory = ProviderFactory.Instance;

      string sw = "SELECT ";
      sw += "SessionID,";
      sw += "ProjectID,";
      sw += "Alias,";
      sw += "Comments";
			sw += " FROM RecordedMonitoringSessionsComments";
			sw += " WHERE SessionID = @SessionID";
      sw += " ORDER BY SessionID, Alias";

      IDbCommand command = providerFactory.GetSqlCommand(providerFactory.GetSystemDBConnection(), sw);
			// The session ID is sent as a parameter rather than written into the SQL text.
			command.Parameters.Add(providerFactory.GetParameterValue("SessionID", DbType.Int32, sessionID));
			GetListInfos(list, command);
		}
	}
}

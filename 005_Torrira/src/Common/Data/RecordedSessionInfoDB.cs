/*
 * Reads and writes RecordedMonitoringSessions rows. Every read starts from GetBaseSelectString,
 * which adds the converted start and end times, counts of comment and QA note rows, and display
 * names for the agent and supervisor. Each Get method then appends an optional context filter
 * built from contextId plus its own WHERE clause, and hands the command to GetListInfos to fill a
 * RecordedSessionInfos. Insert, Update and Delete run inside the caller's transaction and address
 * a row by SessionID alone. GetListInfos holds the system connection only for the length of one
 * read.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Torrira.Common.DataLayer;
using Torrira.Service;

namespace Torrira.Common.Data
{
	/// <summary>
	/// DB layer for table RecordedMonitoringSessions.
	/// </summary>
	[Serializable]
  public class RecordedSessionInfoDB
	{
    public RecordedSessionInfoDB()
    {
    }


    /// <summary>
    /// Returns only the SELECT and FROM part, with no WHERE or ORDER BY, so each caller appends its
    /// own. The two time columns are replaced by expressions from InternationalService built for
    /// userTimeZone and aliased back to their own names, and GetListInfos relies on those names
    /// when it looks up ordinals.
    /// </summary>
    public static string GetBaseSelectString(int userTimeZone)
    {
      // HasComment and HasQANotes are row counts, and are 0 when a session has none. Each full
      // name is the agent table's trimmed first and last name joined by a space. NullIF turns a
      // blank result into NULL, so IsNull falls back to the object name plus the ID: for example,
      // 'Desk (id:42)' for object 'Desk' with ID 42. The plain Convert(char, ...) gives a
      // space-padded char(30) in SQL Server, and the RTrim removes the padding. If both lookups
      // find nothing, the name is NULL.
      return
        "SELECT " +
        "RMS.SessionID, " +
        "RMS.ProjectID, " +
        "RMS.AgentUserID, " +
        "RMS.SupervisorUserID, " +
                InternationalService.Instance.ConvertSqlUTCDateTimeToUserDateTime("RMS.MonitoringStartDateTime", "MonitoringStartDateTime", true, userTimeZone) + ", " +
                InternationalService.Instance.ConvertSqlUTCDateTimeToUserDateTime("RMS.MonitoringEndDateTime", "MonitoringEndDateTime", true, userTimeZone) + ", " +
        "RMS.SessionStatus, " +

        // Query to determine of there are comments.
        "(Select count(SessionID) " +
        "from RecordedMonitoringSessionsComments " +
        "where SessionID = RMS.SessionID) as HasComment, " +

        // Query to determine of there are QA Notes.
        "(Select count(SessionID) " +
        "from RecordedMonitoringSessionsQANotes " +
        "where SessionID = RMS.SessionID) as HasQANotes, " +

        // Query to determine supervisor full name.
        "IsNull(NullIF(RTrim(LTrim((select RTrim(LTrim(FirstName)) + ' ' + RTrim(LTrim(LastName)) from tblAgents where k_ID = RMS.SupervisorUserID))), ''), " +
        "       (select RTrim(o.Name) from tblObjects o where o.k_Id = RMS.SupervisorUserID) + ' (id:' + RTrim(Convert(char, RMS.SupervisorUserID)) + ')') as SupervisorFullName, " +
        // Query to determine agent full name.
        "IsNull(NullIF(RTrim(LTrim((select RTrim(LTrim(FirstName)) + ' ' + RTrim(LTrim(LastName)) from tblAgents where k_ID = RMS.AgentUserID))), ''), " +
        "       (select RTrim(o.Name) from tblObjects o where o.k_Id = RMS.AgentUserID) + ' (id:' + RTrim(Convert(char, RMS.AgentUserID)) + ')') as AgentFullName " +

        // From clause.
        " FROM RecordedMonitoringSessions RMS";
    }


    /// <summary>
    /// Inserts a record into the RecordedMonitoringSessions table.
    /// </summary>
    public static DataPrimaryKey Insert(IDbTransaction transaction, int sessionID, int projectID, int agentUserID, int supervisorUserID, DateTime monitoringStartDateTime, DateTime monitoringEndDateTime, int sessionStatus)
    {
      var providerFactory = ProviderFactory.Instance;
      // No column list is given, so the seven values must match the table's columns in number and
      // order.
      string sql = "INSERT INTO RecordedMonitoringSessions VALUES ";
      sql += "(@SessionID,";
      sql += " @ProjectID,";
      sql += " @AgentUserID,";
      sql += " @SupervisorUserID,";
      sql += " @MonitoringStartDateTime,";
      sql += " @MonitoringEndDateTime,";
      sql += " @SessionStatus)";

      IDbCommand command = providerFactory.GetSqlCommand(transaction.Connection, sql);

      // Runs in the caller's transaction; committing or rolling back is left to the caller.
      command.Transaction = transaction;
      command.Parameters.Add(providerFactory.GetParameterValue("SessionID", DbType.Int32, sessionID));
      command.Parameters.Add(providerFactory.GetParameterValue("ProjectID", DbType.Int32, projectID));
      command.Parameters.Add(providerFactory.GetParameterValue("AgentUserID", DbType.Int32, agentUserID));
      command.Parameters.Add(providerFactory.GetParameterValue("SupervisorUserID", DbType.Int32, supervisorUserID));
      command.Parameters.Add(providerFactory.GetParameterValue("MonitoringStartDateTime", DbType.DateTime, monitoringStartDateTime));
      command.Parameters.Add(providerFactory.GetParameterValue("MonitoringEndDateTime", DbType.DateTime, monitoringEndDateTime));
      command.Parameters.Add(providerFactory.GetParameterValue("SessionStatus", DbType.Int32, sessionStatus));
      providerFactory.ExecuteNonQuery(command);
      // The key holds only SessionID, the one column that Update and Delete match on.
      DataPrimaryKey result = new DataPrimaryKey();
      result.Fields.Add("SessionID", sessionID);
      return result;
    }

    /// <summary>
    /// Updates a record in the RecordedMonitoringSessions table.
    /// </summary>
    public static DateTime Update(IDbTransaction transaction, DataPrimaryKey primaryKey, int sessionID, int projectID, int agentUserID, int supervisorUserID, DateTime monitoringStartDateTime, DateTime monitoringEndDateTime, int sessionStatus)
    {
      var providerFactory = ProviderFactory.Instance;
      string updateString = "UPDATE RecordedMonitoringSessions ";
      updateString += "SET ProjectID = @ProjectID,";
      updateString += "    AgentUserID = @AgentUserID,";
      updateString += "    SupervisorUserID = @SupervisorUserID,";
      updateString += "    MonitoringStartDateTime = @MonitoringStartDateTime,";
      updateString += "    MonitoringEndDateTime = @MonitoringEndDateTime,";
      updateString += "    SessionStatus = @SessionStatus";
      // SessionID itself is not changed. Its value in the WHERE comes from the key, not from the
      // sessionID argument.
      updateString += " WHERE SessionID = @SessionID";


      IDbCommand command = providerFactory.GetSqlCommand(transaction.Connection, updateString);
      command.Transaction = transaction;
      command.Parameters.Add(providerFactory.GetParameterValue("SessionID", DbType.Int32, primaryKey.Fields["SessionID"]));
      command.Parameters.Add(providerFactory.GetParameterValue("ProjectID", DbType.Int32, projectID));
      command.Parameters.Add(providerFactory.GetParameterValue("AgentUserID", DbType.Int32, agentUserID));
      command.Parameters.Add(providerFactory.GetParameterValue("SupervisorUserID", DbType.Int32, supervisorUserID));
      command.Parameters.Add(providerFactory.GetParameterValue("MonitoringStartDateTime", DbType.DateTime, monitoringStartDateTime));
      command.Parameters.Add(providerFactory.GetParameterValue("MonitoringEndDateTime", DbType.DateTime, monitoringEndDateTime));
      command.Parameters.Add(providerFactory.GetParameterValue("SessionStatus", DbType.Int32, sessionStatus));
      IDataReader resultSet = providerFactory.GetReader(command);
      // Starts at the year-one DateTime and is replaced by the second column of the last row the
      // reader yields, if it yields any.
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
    /// Deletes a record from the RecordedMonitoringSessions table.
    /// </summary>
    public static int Delete(IDbTransaction transaction, DataPrimaryKey primaryKey)
    {
      var providerFactory = ProviderFactory.Instance;
      // Removes only the session row; the session's comment and QA note rows are not touched here.
      string sql = "DELETE FROM RecordedMonitoringSessions WHERE SessionID = @SessionID";

      IDbCommand command = providerFactory.GetSqlCommand(transaction.Connection, sql);
      command.Transaction = transaction;
      command.Parameters.Add(providerFactory.GetParameterValue("SessionID", DbType.Int32, primaryKey.Fields["SessionID"]));
      return providerFactory.ExecuteNonQuery(command);
    }


    /// <summary>
    /// Gets a collection of RecordedSessionInfo records using a loaded IDbCommand.
    /// </summary>
    private static void GetListInfos(RecordedSessionInfos list, IDbCommand command)
    {
      // The connection is opened here and closed in the finally block, so it is held only while
      // the rows are read.
      command.Connection.Open();
      IDataReader resultSet = ProviderFactory.Instance.GetReader(command);
      try
      {
        int sessionIDOrdinal = resultSet.GetOrdinal("SessionID");
        int projectIDOrdinal = resultSet.GetOrdinal("ProjectID");
        int agentUserIDOrdinal = resultSet.GetOrdinal("AgentUserID");
        int agentFullNameOrdinal = resultSet.GetOrdinal("AgentFullName");
        int supervisorUserIDOrdinal = resultSet.GetOrdinal("SupervisorUserID");
        int supervisorFullNameOrdinal = resultSet.GetOrdinal("SupervisorFullName");
        int monitoringStartDateTimeOrdinal = resultSet.GetOrdinal("MonitoringStartDateTime");
        int monitoringEndDateTimeOrdinal = resultSet.GetOrdinal("MonitoringEndDateTime");
        int sessionStatusOrdinal = resultSet.GetOrdinal("SessionStatus");
        int hasCommentOrdinal = resultSet.GetOrdinal("HasComment");
        int hasQANotesOrdinal = resultSet.GetOrdinal("HasQANotes");
        while (resultSet.Read())
        {
          RecordedSessionInfo recordedSessionInfo = new RecordedSessionInfo();
          DataPrimaryKey primaryKey = new DataPrimaryKey();
          primaryKey.Fields.Add("SessionID", resultSet.GetInt32(sessionIDOrdinal));
          recordedSessionInfo.PrimaryKey = primaryKey;

          recordedSessionInfo.SessionID = resultSet.GetInt32(sessionIDOrdinal);
          recordedSessionInfo.ProjectID = resultSet.GetInt32(projectIDOrdinal);
          recordedSessionInfo.AgentUserID = resultSet.GetInt32(agentUserIDOrdinal);
          // A name column is NULL when neither lookup in the base select finds a name; the
          // property is then left unset.
          if (!resultSet.IsDBNull(agentFullNameOrdinal))
          {
            recordedSessionInfo.AgentFullName = resultSet.GetString(agentFullNameOrdinal);
          }
          recordedSessionInfo.SupervisorUserID = resultSet.GetInt32(supervisorUserIDOrdinal);
          if (!resultSet.IsDBNull(supervisorFullNameOrdinal))
          {
            recordedSessionInfo.SupervisorFullName = resultSet.GetString(supervisorFullNameOrdinal);
          }
          recordedSessionInfo.MonitoringStartDateTime = resultSet.GetDateTime(monitoringStartDateTimeOrdinal);
          recordedSessionInfo.MonitoringEndDateTime = resultSet.GetDateTime(monitoringEndDateTimeOrdinal);
          recordedSessionInfo.SessionStatus = resultSet.GetInt32(sessionStatusOrdinal);
          // Stores the count itself, so a value above 1 means several comment or note rows rather
          // than a flag.
          recordedSessionInfo.HasComment = resultSet.GetInt32(hasCommentOrdinal);
          recordedSessionInfo.HasQANotes = resultSet.GetInt32(hasQANotesOrdinal);
          // Called after all the property sets, so the loaded object is marked unchanged before it
          // is added.
          recordedSessionInfo.MarkUnchanged();
          list.Add(recordedSessionInfo);
        }
      }
      finally
      {
        resultSet.Close();
        command.Connection.Close();
      }
    }


    /// <summary>
    /// Gets a collection of all RecordedSessionInfo records.
    /// </summary>
    public static void GetAll(RecordedSessionInfos list, int userTimeZone, int contextId)
    {
      var providerFactory = ProviderFactory.Instance;

      string sw = GetBaseSelectString(userTimeZone);
      // A contextId of 0 or less means no context filter. Otherwise the subquery follows the
      // session's agent through the 'USMId' pages to its USM_User, then on to the context page of
      // kind 10025, and keeps the session only when that page's k_id equals contextId. An agent
      // with no such chain yields NULL and its sessions are dropped. The subquery must return at
      // most one row per agent, or SQL Server raises an error.
      if (contextId > 0)
      {
        // contextId is an int, written straight into the SQL text as digits.
        sw += $" WHERE (SELECT tblpagesContext.k_id FROM tblAgents JOIN tblPages AS tblpagesUser ON tblpagesUser.k_id = tblAgents.k_id" +
              $"   AND tblpagesUser.Name = 'USMId' JOIN USM_User ON USM_User.UserId = tblpagesUser.StaticValue JOIN tblPages AS tblpagesContext ON tblpagesContext.StaticValue = USM_User.ContextId " +
              $" AND tblpagesContext.Name = 'USMId' AND tblpagesContext.kind = 10025 WHERE tblAgents.k_Id = RMS.AgentUserID) = {contextId}";

      }
      // Newest sessions come first, with SessionID breaking ties.
      sw += " ORDER BY MonitoringStartDateTime desc, SessionID";
      IDbCommand command = providerFactory.GetSqlCommand(providerFactory.GetSystemDBConnection(), sw);
      GetListInfos(list, command);
    }


    /// <summary>
    /// Gets a collection of RecordedSessionInfo records using a where clause.
    /// </summary>
    public static void GetBySessionID(RecordedSessionInfos list, int sessionID, int userTimeZone, int contextId)
    {
     var providerFactory = ProviderFactory.Instance;

      string sw = GetBaseSelectString(userTimeZone);
      // Both branches end with the same SessionID test; when there is a context filter, the test
      // is joined to it by AND.
      if (contextId >0) {
        sw += $" WHERE (SELECT tblpagesContext.k_id FROM tblAgents JOIN tblPages AS tblpagesUser ON tblpagesUser.k_id = tblAgents.k_id" +
                       $"   AND tblpagesUser.Name = 'USMId' JOIN USM_User ON USM_User.UserId = tblpagesUser.StaticValue JOIN tblPages AS tblpagesContext ON tblpagesContext.StaticValue = USM_User.ContextId " +
                       $" AND tblpagesContext.Name = 'USMId' AND tblpagesContext.kind = 10025 WHERE tblAgents.k_Id = RMS.AgentUserID) = {contextId} AND SessionID = @SessionID";
      }
      else
      {
        sw += " WHERE SessionID = @SessionID";
      }

      IDbCommand command = providerFactory.GetSqlCommand(providerFactory.GetSystemDBConnection(), sw);
      command.Parameters.Add(providerFactory.GetParameterValue("SessionID", DbType.Int32, sessionID));
      // The by-session, by-project and by-date queries add no ORDER BY, so their rows come back in
      // whatever order the database chooses.
      GetListInfos(list, command);
    }


		/// <summary>
		/// Gets a collection of completed records by project ID.
		/// </summary>
		public static void GetCompletedByProjectID(RecordedSessionInfos list, int projectID, int userTimeZone, int contextId)
		{
			var providerFactory = ProviderFactory.Instance;

			string sw = GetBaseSelectString(userTimeZone);
			// Either branch restricts the rows to the given project and to SessionStatus 1, the
			// status that the date query labels as completed.
			if (contextId > 0)
			{
				sw += $" WHERE (SELECT tblpagesContext.k_id FROM tblAgents JOIN tblPages AS tblpagesUser ON tblpagesUser.k_id = tblAgents.k_id" +
				      $"   AND tblpagesUser.Name = 'USMId' JOIN USM_User ON USM_User.UserId = tblpagesUser.StaticValue JOIN tblPages AS tblpagesContext ON tblpagesContext.StaticValue = USM_User.ContextId " +
				      $" AND tblpagesContext.Name = 'USMId' AND tblpagesContext.kind = 10025 WHERE tblAgents.k_Id = RMS.AgentUserID) = {contextId} AND ProjectID = @ProjectID AND SessionStatus = 1";
			}
			else
			{
				sw += " WHERE ProjectID = @ProjectID";
				sw += "   AND SessionStatus = 1";
			}

			IDbCommand command = providerFactory.GetSqlCommand(providerFactory.GetSystemDBConnection(), sw);
			command.Parameters.Add(providerFactory.GetParameterValue("ProjectID", DbType.Int32, projectID));
			GetListInfos(list, command);
		}


    /// <summary>
    /// Returns completed sessions of one project whose stored start time falls on the day of
    /// forDate, with the optional context filter; only the date part of forDate is used.
    /// </summary>
    public static void GetCompletedByDate(RecordedSessionInfos list, int projectID, DateTime forDate, int userTimeZone, int contextId)
    {
      var providerFactory = ProviderFactory.Instance;

      string sw = GetBaseSelectString(userTimeZone);
      if (contextId >0) 
      {
              sw += $" WHERE (SELECT tblpagesContext.k_id FROM tblAgents JOIN tblPages AS tblpagesUser ON tblpagesUser.k_id = tblAgents.k_id" +
                    $"   AND tblpagesUser.Name = 'USMId' JOIN USM_User ON USM_User.UserId = tblpagesUser.StaticValue JOIN tblPages AS tblpagesContext ON tblpagesContext.StaticValue = USM_User.ContextId " +
                    $" AND tblpagesContext.Name = 'USMId' AND tblpagesContext.kind = 10025 WHERE tblAgents.k_Id = RMS.AgentUserID) = {contextId}";
      // Both branches leave the SQL ending inside a WHERE clause, so the date and status tests
      // below can be joined with AND.
      sw += " AND ProjectID = @ProjectID";
      }else
      {
        sw += " WHERE ProjectID = @ProjectID";

      }
      // The range covers the 24 hours that start at @ForDate, so every session of that day is
      // matched whatever its time of day. The comparison uses the column value as stored, not the converted
      // value from the select list.
      sw += "   AND MonitoringStartDateTime >= @ForDate AND MonitoringStartDateTime < DATEADD(day, 1, @ForDate)";
      // Only get completed sessions.
      sw += "   AND SessionStatus = 1";

      // The ForDate value is forDate.Date passed through ToUniversalTime, and Date keeps the
      // DateTime Kind. A Utc value passes through unchanged, while a Local or Unspecified value is
      // treated as server local time, not as userTimeZone. For example, on a server at UTC+2,
      // local midnight becomes 22:00 UTC of the previous day, so the window runs from 22:00 to
      // 22:00 UTC.
      IDbCommand command = providerFactory.GetSqlCommand(providerFactory.GetSystemDBConnection(), sw);
      command.Parameters.Add(providerFactory.GetParameterValue("ProjectID", DbType.Int32, projectID));
      // Converting to universal time, to adjust for time zones.
      command.Parameters.Add(providerFactory.GetParameterValue("ForDate", DbType.DateTime, forDate.Date.ToUniversalTime()));
      GetListInfos(list, command);
    }
	}
}

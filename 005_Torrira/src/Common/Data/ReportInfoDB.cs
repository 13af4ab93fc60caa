/*
 * Reads and writes rows of the ReportsDefinition table, where a report is identified by the pair
 * ReportID and GroupID. The writers Insert, Update, Delete and DeleteByGroupID each run one
 * statement inside the caller's transaction and leave commit or rollback to the caller. Each
 * reader builds a SELECT on a new system database connection from the factory and hands the
 * command to GetListInfos, which opens that connection, turns the rows into ReportInfo objects and
 * closes it again. ReportInfo passes report times in UTC, and the readers convert them to the
 * user's time zone in SQL before reading them.
 */
namespace Torrira.Common.Data
{
    using System;
    using System.Data;
    using Torrira.Common.DataLayer;
    using Torrira.Service;

    /// <summary>
    /// This class contains methods that are used to manipulate
    /// the ReportInfo table at database level.
    /// </summary>
    [Serializable]
    public class ReportInfoDB
    {
        public ReportInfoDB()
        {
        }

        /// <summary>
        /// The INSERT has no column list, so its values must follow the table's column order:
        /// ReportID, GroupID, ProjectId, ReportType, title, time, DataXML. Parameters are bound by
        /// name, so the order of the Add calls does not matter. The returned key is built from the
        /// arguments and holds GroupID and ReportID; ReportInfo stores it as its PrimaryKey.
        /// </summary>
        public static DataPrimaryKey Insert(IDbTransaction transaction, int groupID, int reportID, int projectID, string title, DateTime reportDateTime, string dataXML, int reportType)
        {
            IProviderFactory factory = ProviderFactory.Instance;

            string sqlstatement = "INSERT INTO ReportsDefinition VALUES (@ReportID, @GroupID,@ProjectId,@ReportType, @ReportTitle, @ReportDateTime, @DataXML)";
            IDbCommand command = factory.GetSqlCommand(transaction.Connection, sqlstatement); ;
            command.Transaction = transaction;
            command.Parameters.Add(factory.GetParameterValue("ReportID", DbType.Int32, reportID));
            command.Parameters.Add(factory.GetParameterValue("GroupID", DbType.Int32, groupID));
            command.Parameters.Add(factory.GetParameterValue("ProjectID", DbType.Int32, projectID));
            command.Parameters.Add(factory.GetParameterValue("ReportTitle", DbType.AnsiString, title));
            command.Parameters.Add(factory.GetParameterValue("ReportDateTime", DbType.DateTime, reportDateTime));
            command.Parameters.Add(factory.GetParameterValue("DataXML", DbType.AnsiString, dataXML));
            command.Parameters.Add(factory.GetParameterValue("ReportType", DbType.Int32, reportType));
            factory.ExecuteNonQuery(command);
            var pk = new DataPrimaryKey();
            pk.Fields.Add("GroupID", groupID);
            pk.Fields.Add("ReportID", reportID);
            return pk;
        }

        /// <summary>
        /// The row is found by the GroupID and ReportID held in primaryKey, and only the title,
        /// DataXML, report type and project are written, so the row's key and stored time stay as
        /// they were.
        /// </summary>
        public static DateTime Update(IDbTransaction transaction, DataPrimaryKey primaryKey, int groupID, int reportID, int projectID, string title, DateTime ReportDateTime, string dataXML, int reportType)
        {
            IProviderFactory factory = ProviderFactory.Instance;

            string sqlstatement = "UPDATE ReportsDefinition SET ReportTitle = @ReportTitle, DataXML = @DataXML, reporttype= @ReportType,projectId=@ProjectId " +
                                            "WHERE ReportID = @ReportID AND GroupID = @GroupID";
            IDbCommand command = factory.GetSqlCommand(transaction.Connection, sqlstatement);
            command.Transaction = transaction;
            // The key values are unboxed as int, so the key must hold Int32 values, as Insert and
            // GetListInfos store them.
            command.Parameters.Add(factory.GetParameterValue("GroupID", DbType.Int32, (int)primaryKey.Fields["GroupID"]));
            command.Parameters.Add(factory.GetParameterValue("ReportID", DbType.Int32, (int)primaryKey.Fields["ReportID"]));
            command.Parameters.Add(factory.GetParameterValue("ProjectID", DbType.Int32, projectID));
            command.Parameters.Add(factory.GetParameterValue("ReportTitle", DbType.AnsiString, title));
            command.Parameters.Add(factory.GetParameterValue("DataXML", DbType.AnsiString, dataXML));
            command.Parameters.Add(factory.GetParameterValue("ReportType", DbType.Int32, reportType));
            IDataReader reader = factory.GetReader(command);
            // Equal to DateTime.MinValue; this is what the method returns when the reader yields
            // no row.
            DateTime _reportDateTime = new DateTime(1, 1, 1, 0, 0, 0, 00);


            // Each row overwrites the previous value, so the last row's second column is returned;
            // the first column must be an integer for GetInt32 to succeed.
            while (reader.Read())
            {
                int _reportID = reader.GetInt32(0);
                _reportDateTime = reader.GetDateTime(1);

            }
            reader.Close();
            return _reportDateTime;
        }

        /// <summary>
        /// Returns the number of rows removed, which is 0 if no row has that ReportID and GroupID.
        /// </summary>
        public static int Delete(IDbTransaction transaction, DataPrimaryKey primaryKey)
        {
            IProviderFactory factory = ProviderFactory.Instance;

            string sqlstatement = "DELETE FROM ReportsDefinition WHERE ReportID = @ReportID AND GroupID = @GroupID";
            IDbCommand command = factory.GetSqlCommand(transaction.Connection, sqlstatement);
            command.Transaction = transaction;
            command.Parameters.Add(factory.GetParameterValue("GroupID", DbType.Int32, (int)primaryKey.Fields["GroupID"]));
            command.Parameters.Add(factory.GetParameterValue("ReportID", DbType.Int32, (int)primaryKey.Fields["ReportID"]));
            return factory.ExecuteNonQuery(command);
        }

        /// <summary>
        /// Removes every report of one group and returns how many rows went. The key's GroupID is
        /// cast to uint here, matching the uint id that ReportGroupsManager puts in the key.
        /// </summary>
        public static int DeleteByGroupID(IDbTransaction transaction, DataPrimaryKey primaryKey)
        {
            IProviderFactory factory = ProviderFactory.Instance;

            string sqlstatement = "DELETE FROM ReportsDefinition WHERE GroupID = @GroupID";
            IDbCommand command = factory.GetSqlCommand(transaction.Connection, sqlstatement);
            command.Transaction = transaction;
            command.Parameters.Add(factory.GetParameterValue("GroupID", DbType.Int32, (uint)primaryKey.Fields["GroupID"]));
            return factory.ExecuteNonQuery(command);
        }

        /// <summary>
        /// Opens command.Connection itself, so the connection must be closed on entry. Both the
        /// reader and the connection are closed in the finally block, even when a row fails to
        /// read. Rows are appended to list without clearing it first.
        /// </summary>
        private static void GetListInfos(ReportInfos list, IDbCommand command)
        {
            command.Connection.Open();
            IDataReader reader = ProviderFactory.Instance.GetReader(command);
            try
            {
                int order_reportID = reader.GetOrdinal("ReportID");
                int order_groupID = reader.GetOrdinal("GroupID");
                int order_projectID = reader.GetOrdinal("ProjectID");
                int order_reportTitle = reader.GetOrdinal("ReportTitle");
                int order_reportDateTime = reader.GetOrdinal("ReportDateTime");
                int order_dataXML = reader.GetOrdinal("DataXML");
                int order_reportType = reader.GetOrdinal("ReportType");

                while (reader.Read())
                {
                    ReportInfo reportRecord = new ReportInfo();
                    DataPrimaryKey primaryKey = new DataPrimaryKey();
                    // The key holds ReportID and GroupID as Int32, the type that Delete and Update
                    // unbox.
                    primaryKey.Fields.Add("ReportID", reader.GetInt32(order_reportID));
                    primaryKey.Fields.Add("GroupID", reader.GetInt32(order_groupID));
                    reportRecord.PrimaryKey = primaryKey;
                    reportRecord.ReportID = reader.GetInt32(order_reportID);
                    reportRecord.GroupID = reader.GetInt32(order_groupID);

                    // A NULL ProjectID becomes 0. Every other column is read without a null check,
                    // so a NULL in any of them makes its Get call throw.
                    if (reader.IsDBNull(order_projectID))
                    {
                        reportRecord.ProjectID = 0;
                    }
                    else
                    {
                        reportRecord.ProjectID = reader.GetInt32(order_projectID);
                    }
                    reportRecord.Title = reader.GetString(order_reportTitle);
                    reportRecord.ReportDateTime = reader.GetDateTime(order_reportDateTime);
                    reportRecord.DataXML = reader.GetString(order_dataXML);
                    reportRecord.ReportType = reader.GetInt32(order_reportType);
                    // Every setter above calls MarkUpdated, so the record is marked unchanged
                    // last; otherwise a freshly loaded report would stay flagged as updated.
                    reportRecord.MarkUnchanged();

                    list.Add(reportRecord);
                }
            }
            finally
            {
                reader.Close();
                command.Connection.Close();
            }
        }

        public static void GetAll(ReportInfos list, int userTimeZone)
        {
            IProviderFactory factory = ProviderFactory.Instance;

            // Reads every report, sorted by title. ConvertSqlUTCDateTimeToUserDateTime returns SQL
            // text that is placed where the time column would be, and GetListInfos looks that
            // column up as ReportDateTime, so the expression's result must carry that name.
            string sqlstatement = "SELECT ReportID, GroupID, ProjectID, ReportTitle, " + InternationalService.Instance.ConvertSqlUTCDateTimeToUserDateTime("ReportDateTime", "ReportDateTime", true ,userTimeZone) + ", DataXML,ReportType FROM ReportsDefinition ORDER BY ReportTitle";
            // Each reader takes a new connection from GetSystemDBConnection; GetListInfos opens it
            // and closes it again.
            IDbCommand command = factory.GetSqlCommand(factory.GetSystemDBConnection(), sqlstatement);
            GetListInfos(list, command);
        }

        public static void GetByGroupIDAndName(ReportInfos list, int groupID, string title, int userTimeZone)
        {
            IProviderFactory factory = ProviderFactory.Instance;

            // Matches the exact title within one group; the title is sent as AnsiString.
            string sqlstatement = "SELECT ReportID, GroupID, ProjectID,ReportTitle, " + InternationalService.Instance.ConvertSqlUTCDateTimeToUserDateTime("ReportDateTime", "ReportDateTime", true, userTimeZone) + ", DataXML,ReportType FROM ReportsDefinition WHERE GroupID = @GroupID AND ReportTitle = @ReportTitle ORDER BY ReportTitle";
            IDbCommand command = factory.GetSqlCommand(factory.GetSystemDBConnection(), sqlstatement);
            command.Parameters.Add(factory.GetParameterValue("GroupID", DbType.Int32, groupID));
            command.Parameters.Add(factory.GetParameterValue("ReportTitle", DbType.AnsiString, title));
            GetListInfos(list, command);
        }

        public static void GetByReportID(ReportInfos list, int reportID, int userTimeZone)
        {
            IProviderFactory factory = ProviderFactory.Instance;

            string sqlstatement = "SELECT ReportID, GroupID, ProjectID, ReportTitle, " + InternationalService.Instance.ConvertSqlUTCDateTimeToUserDateTime("ReportDateTime", "ReportDateTime", true, userTimeZone) + ", DataXML,ReportType FROM ReportsDefinition WHERE ReportID = @ReportID ORDER BY ReportTitle";
            IDbCommand command = factory.GetSqlCommand(factory.GetSystemDBConnection(), sqlstatement);
            command.Parameters.Add(factory.GetParameterValue("ReportID", DbType.Int32, reportID));
            GetListInfos(list, command);
        }

        public static void GetByGroupID(ReportInfos list, int groupID, int userTimeZone)
        {
            IProviderFactory factory = ProviderFactory.Instance;

            string sqlstatement = "SELECT ReportID, GroupID, ProjectID, ReportTitle, " + InternationalService.Instance.ConvertSqlUTCDateTimeToUserDateTime("ReportDateTime", "ReportDateTime", true, userTimeZone) + ", DataXML,ReportType FROM ReportsDefinition WHERE GroupID = @GroupID ORDER BY ReportTitle";
            IDbCommand command = factory.GetSqlCommand(factory.GetSystemDBConnection(), sqlstatement);
            command.Parameters.Add(factory.GetParameterValue("GroupID", DbType.Int32, groupID));
            GetListInfos(list, command);
        }

        public static void GetByProjectID(ReportInfos list, int ProjectID, int userTimeZone)
        {
            IProviderFactory factory = ProviderFactory.Instance;

            // Matches reports whose ProjectID equals the argument, plus reports whose projectId is
            // the k_id of a tblpages row named InterviewerProjectId whose staticvalue equals the
            // argument as text. For example, for ProjectID 12, a report with projectId 40 is also
            // returned when tblpages has a row with k_id 40, Name InterviewerProjectId and
            // staticvalue 12.
            string sqlstatement = "SELECT ReportID, GroupId,ProjectID, ReportTitle, " + InternationalService.Instance.ConvertSqlUTCDateTimeToUserDateTime("ReportDateTime", "ReportDateTime", true, userTimeZone) + ", DataXML,ReportType " +
                "FROM ReportsDefinition WHERE ProjectID = @ProjectID or (projectId in (select k_id from tblpages where Name='InterviewerProjectId' and staticvalue=cast(@projectId as varchar))) ORDER BY ReportTitle";
            IDbCommand command = factory.GetSqlCommand(factory.GetSystemDBConnection(), sqlstatement);
            command.Parameters.Add(factory.GetParameterValue("ProjectID", DbType.Int32, ProjectID));
            GetListInfos(list, command);
        }

        // For usm.
        public static String GetUSMHierarchy(UInt32 _id)
        {
            // Builds a string of REPORT, the id, REPORT_CTNR and the report's group, joined by
            // commas, from the first matching row. For example, _id 7 in group 3 gives
            // REPORT,7,REPORT_CTNR,3. When no row matches or anything throws, the result is the
            // empty string, so the caller sees both cases the same way.
            String Result = String.Empty;
            IDbCommand cmd = null;
            IDataReader rdr = null;

            try
            {
                IProviderFactory factory = ProviderFactory.Instance;
                String strQuery = "SELECT [GroupID] FROM [ReportsDefinition] "
                                + "WHERE [ReportId]=@ReportId";
                cmd = factory.GetSqlCommand(factory.GetSystemDBConnection(), strQuery);
                // The id is widened to long and sent as Int64, so every UInt32 value fits.
                cmd.Parameters.Add(factory.GetParameterValue("ReportId", DbType.Int64, (long)_id));
                cmd.Connection.Open();
                rdr = ProviderFactory.Instance.GetReader(cmd);

                int _field1GroupId = rdr.GetOrdinal("GroupID");

                while (rdr.Read())
                {
                    Result = "REPORT," + _id.ToString() + ",REPORT_CTNR," + rdr.GetInt32(_field1GroupId).ToString();
                    // Only the first row is used.
                    break;
                }
            }
            catch
            {
                Result = String.Empty;
            }
            finally
            {
                // rdr and cmd start as null so the finally block closes only what the try block
                // managed to create.
                if (rdr != null)
                    rdr.Close();
                if (cmd != null)
                    cmd.Connection.Close();
            }

            return Result;
        }
    }
}

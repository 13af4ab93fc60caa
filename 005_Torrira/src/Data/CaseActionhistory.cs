/*
 * Reads import and assignment history for a project from that project's database. One overload
 * builds a grouped SQL query whose columns depend on the action type. The paging overload routes
 * by action type to one of two stored procedures, and each procedure reports its total row count
 * through an output parameter. A separate lookup reads one Description value from a named table
 * after filtering the table name. Database clients are created per call, and no state is kept
 * between calls.
 */
using System;
using System.Data;
using System.Text;
using Torrira.Common.DataAccessLayer;
namespace Torrira.Data
{
    [Serializable()]
    public class CaseActionhistory : BaseBusinessClass
    {
        public CaseActionhistory()
        {
        }

        /// <summary>
        /// Groups history rows by ActionId and aggregates each group with MAX or MIN, so FirstCase
        /// and LastCase are the lowest and highest case ids among the action's detail rows. The
        /// action type is compared exactly and case-sensitively when choosing columns, so "import"
        /// gets neither extra column set, although it is still used as the WHERE parameter.
        /// </summary>
        public static DataSet GetCaseActionHistory(int _projectId, int _userTimeZone, string _language, string _actionType)
        {
            VxDbClient database = BaseBusinessClass.CreateProjectDbClient(_projectId);

            StringBuilder sQuery = new StringBuilder();

            sQuery.Append("SELECT CAH.ActionId ");
            if (_actionType == "Import")
            {
                sQuery.AppendLine("     ,MAX(CAH.DataSourceName) AS DataSourceName ");
            }
            sQuery.AppendLine("     ,MAX(CAH.CaseCount) AS CaseCount ");
            sQuery.AppendLine("     ,MIN(CAHD.CaseId) AS FirstCase, MAX(CAHD.CaseId) AS LastCase ");
            // For CBAssignment, FilterDefinition and Description come back as HTML links that open
            // a dialog for the action. The project id is inlined into the query text, and the
            // ActionId is concatenated inside SQL. The raw values are also returned as
            // FilterDefinitionXML and DescriptionOnly, and a Description of exactly 'Migration' is
            // returned as plain text instead of a link.
            if (_actionType == "CBAssignment")
            {
                sQuery.AppendLine("       ,CASE WHEN ISNULL(MAX(CAH.FilterDefinition),'') <> '' ");
                sQuery.AppendLine("   THEN '<a href=''javascript:DisplayPage(\"../Dialogs/RespondentFilterDlg.aspx?ProjectId=" + _projectId + "&ActionId=' + CONVERT(NVARCHAR(255),CAH.ActionId) + '&TableName=CaseActionHistory\");''>##Global_ViewDetail##</a>' ");
                sQuery.AppendLine("             ELSE '' END AS FilterDefinition");
                sQuery.AppendLine("             ,ISNULL(MAX(CAH.FilterDefinition),'') AS FilterDefinitionXML");
                sQuery.AppendLine("       ,CASE WHEN ISNULL(MAX(CAH.Description),'') = 'Migration' ");
                sQuery.AppendLine("             THEN MAX(CAH.Description) ");
                sQuery.AppendLine("             WHEN ISNULL(MAX(CAH.Description),'') <> '' ");
                sQuery.AppendLine("   THEN '<a href=''javascript:DisplayPage(\"../Dialogs/CaseActionHistoryDescriptionDisplay.aspx?ProjectId=" + _projectId + "&ActionId=' + CONVERT(NVARCHAR(255),CAH.ActionId) + '&TableName=CaseActionHistory\");''>##Global_ViewDetail##</a>' ");
                sQuery.AppendLine("             ELSE '' END AS [Description]");
                sQuery.AppendLine("             ,ISNULL(MAX(CAH.Description),'') AS [DescriptionOnly]");


            }
            sQuery.AppendLine("       , MAX(CAH.Modified) as Modified ");
            // Because the view is left-joined, the raw ModifiedBy value is shown when no
            // tblObjects_View row matches.
            sQuery.AppendLine("       , isnull(MAX(TOV.Name), MAX(CAH.ModifiedBy)) AS ModifiedBy ");


            sQuery.AppendLine("       FROM CaseActionHistory CAH ");
            // This is an inner join, so an action with no detail rows drops out of the result.
            sQuery.AppendLine("       JOIN CaseActionHistoryDetail CAHD	ON  CAHD.ActionId=CAH.ActionId ");
            sQuery.AppendLine("       LEFT JOIN [tblObjects_View] TOV		ON  TOV.k_id = CAH.ModifiedBy ");
            sQuery.AppendLine("       WHERE CAH.ActionType = @ActionType GROUP BY CAH.ActionId");
            sQuery.AppendLine("       ORDER BY ActionId DESC ");

            VxDbParameter[] oParams = new VxDbParameter[] 
			{
				new VxDbParameter(VxDbType.NVarChar,"@ActionType",_actionType)
			};

            return database.ExecuteQuery(sQuery.ToString(), oParams);
        }

        /// <summary>
        /// Dispatches by action type, compared case-insensitively, to the import or CBAssignment
        /// paged procedure. Any other type returns null with _totalRows left at 0, and a null type
        /// throws on the Equals call.
        /// </summary>
        public static DataSet GetCaseActionHistory(int _projectId, int _userTimeZone, string _language, string _actionType, int _currentPage, int pagesize, out int _totalRows)
        {
            _totalRows = 0;
            DataSet retVal = null;
            if (_actionType.Equals("import", System.StringComparison.InvariantCultureIgnoreCase))
                retVal = GetCaseActionHistory_Import(_projectId, _userTimeZone, _currentPage, pagesize, out _totalRows);
            if (_actionType.Equals("CBAssignment", System.StringComparison.InvariantCultureIgnoreCase))
                retVal = GetCaseActionHistory_CBAssignment(_projectId, _userTimeZone, _currentPage, pagesize, out _totalRows);
            return retVal;
        }

        public static DataSet GetCaseActionHistory_Import(int _projectId, int _userTimeZone, int _currentPage, int pagesize, out int _totalRows)
        {
            VxDbClient database = BaseBusinessClass.CreateProjectDbClient(_projectId);

            _totalRows = 0;

            VxDbParameter[] oParams = new VxDbParameter[] 
			{
				new VxDbParameter(VxDbType.Int,"@PageNumber",_currentPage)
                , new VxDbParameter(VxDbType.Int,"@RowsPerPage",pagesize)
                , new VxDbParameter(VxDbType.Int,"@UserTimeZone",_userTimeZone)
                , new VxDbParameter(VxDbType.Int,"@TotalRows",_totalRows)
			};

            // The fourth parameter carries the total row count back out. Its direction is set
            // after construction, and the 0 it was built with is only an initial value.
            oParams[3].Direction = ParameterDirection.Output;

            DataSet oDSoutput;

            oDSoutput = database.ExecuteStoredProc("SelectCaseActionHistory_Import_WPaging", oParams);

            // The count is read only after the procedure has run. If it comes back null or DBNull,
            // _totalRows stays 0.
            if (((oParams[3].Value != null) && (oParams[3].Value != DBNull.Value)))
            {
                _totalRows = (int)oParams[3].Value;
            }
            return oDSoutput;
        }

        /// <summary>
        /// Follows the import variant's pattern but also passes ProjectId, which moves the output
        /// count parameter to index 4.
        /// </summary>
        public static DataSet GetCaseActionHistory_CBAssignment(int _projectId, int _userTimeZone, int _currentPage, int pagesize, out int _totalRows)
        {
            VxDbClient database = BaseBusinessClass.CreateProjectDbClient(_projectId);

            _totalRows = 0;

            VxDbParameter[] oParams = new VxDbParameter[] 
			{
				new VxDbParameter(VxDbType.Int,"@PageNumber",_currentPage)
                , new VxDbParameter(VxDbType.Int,"@RowsPerPage",pagesize)
                , new VxDbParameter(VxDbType.Int,"@ProjectId",_projectId)
                , new VxDbParameter(VxDbType.Int, "@UserTimeZone",_userTimeZone)
                , new VxDbParameter(VxDbType.Int,"@TotalRows",_totalRows)

			};

            oParams[4].Direction = ParameterDirection.Output;

            DataSet oDSoutput;

            oDSoutput = database.ExecuteStoredProc("SelectCaseActionHistory_CBAssignment_WPaging", oParams);

            if ((oParams[4].Value != null && oParams[4].Value != DBNull.Value))
            {
                _totalRows = (int)oParams[4].Value;
            }
            return oDSoutput;
        }

        /// <summary>
        /// Keeps only letters, digits, underscores and dots, so "dbo.Case History;" becomes
        /// "dbo.CaseHistory". Null stays null.
        /// </summary>
        private static String SanitizeTableName(String _tableName)
        {
            if (_tableName == null)
                return null;
            StringBuilder sb = new StringBuilder();
            foreach (char ch in _tableName)
            {
                if (char.IsLetterOrDigit(ch) || ch == '_' || ch == '.')
                    sb.Append(ch);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Reads the Description of the row with this ActionId from the filtered table name. The id
        /// is an int, so it is inlined as plain digits.
        /// </summary>
        public static String GetDetailByActionID(int _projectId, int _actionID, String _tableName)
        {
            VxDbClient _db = BaseBusinessClass.CreateProjectDbClient(_projectId);

            String _qry = "SELECT [Description] FROM " + SanitizeTableName(_tableName) + " WHERE ActionId = " + _actionID;

            return _db.RetrieveScalar(_qry).ToString();
        }
    }
}

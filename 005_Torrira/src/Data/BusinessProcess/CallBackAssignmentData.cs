using System;
using System.Data;
using Torrira.Common.DataAccessLayer;
using Torrira.Common.FilterLib;

namespace Torrira.Data.BusinessProcess
{
    /// <summary>
    /// Reads the respondents a call-back assignment works on.
    /// </summary>
    public static class CallBackAssignmentData
    {
        /// <summary>
        /// The respondents the filter and the equation (joined with AND) select, at most
        /// _maxRecords of them when above 0, in respondent order. Columns by index: 0 respondent,
        /// 1 result code, 2 phone, 3 strata (comma-separated), 4 last call date, 5 call count,
        /// 6 priority, 7 dialing mode, 8 call-back date, 9 active, 10 interviewer, 11 time slot;
        /// the dates in the user's time.
        /// </summary>
        public static DataSet GetRecords(FilterDefinition _filter, string _equation, int _projectId, int _userTimeZone, string _language, int _maxRecords)
        {
            FilterDefinition filter = _filter == null ? new FilterDefinition() : (FilterDefinition)_filter.Clone();
            if (!string.IsNullOrEmpty(_equation))
                filter.Equation = string.IsNullOrEmpty(filter.Equation) ? _equation : "(" + filter.Equation + ") AND (" + _equation + ")";
            string query = Respondents.GetFilteredRespondentQuery(_projectId, filter, true, _userTimeZone);

            string sql = "SELECT " + (_maxRecords > 0 ? "TOP (@MaxRecords) " : "") + "r.ResRespondent, r.ResCodeResult, r.ResPhone, "
                + "STUFF((SELECT ',' + CAST(StrStratum AS varchar(10)) FROM Stratum WITH(NOLOCK) WHERE StrRespondent = r.ResRespondent FOR XML PATH('')), 1, 1, '') AS Strata, "
                + Service.InternationalService.Instance.ConvertSqlUTCDateTimeToUserDateTime("r.ResLastCallDate", "ResLastCallDate", true, _userTimeZone) + ", "
                + "r.ResCallCount, r.ResPriority, r.DialingMode, "
                + Service.InternationalService.Instance.ConvertSqlUTCDateTimeToUserDateTime("r.ResCallbackDate", "ResCallbackDate", true, _userTimeZone) + ", "
                + "r.ResActive, r.ResIntervCall, r.ResTimeSlot FROM Respondent r WITH(NOLOCK)"
                + (query.Length > 0 ? " WHERE r.ResRespondent IN (" + query + ")" : "") + " ORDER BY r.ResRespondent";
            return BaseBusinessClass.CreateProjectDbClient(_projectId).ExecuteQuery(sql, new VxDbParameter(VxDbType.Int, "@MaxRecords", _maxRecords));
        }
    }
}

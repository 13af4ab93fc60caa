/*
 * Builds one parameterised UPDATE and runs it once per respondent, then records what changed.
 * TaskProcess gathers respondent ids from CallBackAssignmentData in batch mode, or from the
 * selected id list otherwise. It formats the user-time call-back expression into SQL_Update, so
 * the new call-back is worked out in the user's time and stored in UTC. Only respondents whose
 * UPDATE touched a row count as updated. They get one CaseActionHistory row between them, plus one
 * detail row each.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using Torrira.Common.DataAccessLayer;
using Torrira.Common.FilterLib;
using Torrira.Service;

namespace Torrira.Data.BusinessProcess
{
    /// <summary>
    /// Changes the call-backs of respondents: in batch mode those CallBackAssignmentData gives for
    /// the filter and equation, else the comma-separated ids selected. The changes asked for are
    /// applied to each: the date and/or the time of the call-back (in the user's time), the
    /// priority (type 1 sets the value, 2 adds it, other types keep it), the time-slot restriction
    /// override, dialing mode and phone cycling (-1 keeps them), and the interviewers of the
    /// comma-separated list, dealt out in turn (none keeps them). The assignment is kept in the
    /// case action history.
    /// </summary>
    [Serializable]
    public class CallBackAssignmentTask : BusinessTask
    {
        private FilterDefinition filterDefinition;
        private string equation;
        private bool batchMode;
        private string idCallBackSelected;
        private string idList;
        /// <summary>
        /// Each holds a parsed DateTime or DBNull; DBNull makes the COALESCE in SQL_CallBack fall
        /// back to the existing call-back's date or time.
        /// </summary>
        private object newDate;
        private object newTime;
        private int newPriorityType;
        private int newPriorityValue;
        private int newTimeSlotStatus;
        private int userTimeZone;
        private int dialingMode;
        private int cyclePhoneNumber;
        private int maxRecords;
        private int updatedRecordCount;

        private const string SQL_CallBack = "DATEADD(day, DATEDIFF(day, 0, COALESCE(@NewDate, {0})), CAST(CAST(COALESCE(@NewTime, {0}) AS time) AS datetime))";

        private const string SQL_Update = "UPDATE Respondent SET ResCallbackDate = {0}, "
            + "ResPriority = CASE @PriorityType WHEN 1 THEN @PriorityValue WHEN 2 THEN ResPriority + @PriorityValue ELSE ResPriority END, "
            + "RestrictionOverride = CASE WHEN @TimeSlotStatus < 0 THEN RestrictionOverride ELSE @TimeSlotStatus END, "
            + "DialingMode = CASE WHEN @DialingMode < 0 THEN DialingMode ELSE @DialingMode END, "
            + "CyclePhoneNumber = CASE WHEN @CyclePhoneNumber < 0 THEN CyclePhoneNumber ELSE @CyclePhoneNumber END, "
            + "ResIntervCall = ISNULL(@Interviewer, ResIntervCall), modifiedBy = @UserId, modified = GETUTCDATE() WHERE ResRespondent = @ResRespondent";

        /// <summary>
        /// SCOPE_IDENTITY returns the id of the history row just inserted, and the detail rows
        /// point to that id.
        /// </summary>
        private const string SQL_History = "INSERT INTO CaseActionHistory (ActionType, CaseCount, FilterDefinition, Description, ModifiedBy, Modified) "
            + "VALUES ('CBAssignment', @CaseCount, @FilterDefinition, @Description, @UserId, GETUTCDATE()); SELECT CAST(SCOPE_IDENTITY() AS int)";

        public int UpdatedRecordCount
        {
            get { return updatedRecordCount; }
        }

        /// <summary>
        /// Null yields no entries and empty pieces are dropped, so "a,,b," gives a and b; pieces
        /// are not trimmed, so "a, b" gives " b".
        /// </summary>
        private static string[] Split(string _list)
        {
            return (_list ?? "").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        }

        protected override void TaskProcess()
        {
            List<string> respondents = new List<string>();
            if (batchMode)
            {
                // Column 0 of GetRecords is the respondent id; the language passed is always "en".
                foreach (DataRow row in CallBackAssignmentData.GetRecords(filterDefinition, equation, projectId, userTimeZone, "en", maxRecords).Tables[0].Rows)
                    respondents.Add(row[0].ToString());
            }
            else
                respondents.AddRange(Split(idCallBackSelected));
            string[] interviewers = Split(idList);

            string userCallBack = InternationalService.Instance.ConvertSqlUTCDateTimeToUserDateTime("ResCallbackDate", true, userTimeZone);
            // The SQL text is the same for every respondent, so it is built once outside the loop;
            // only the parameters change.
            string sql = string.Format(SQL_Update, InternationalService.Instance.ConvertSqlUserDateTimeToUTCDateTime(string.Format(SQL_CallBack, userCallBack), userTimeZone));
            VxDbClient client = CreateProjectDbClient(projectId);
            List<string> updated = new List<string>();
            for (int i = 0; i < respondents.Count; i++)
            {
                // Interviewers are dealt by position in the respondent list, whether or not the
                // update succeeds. With interviewers A, B, C, five respondents get A, B, C, A, B;
                // an empty list sends DBNull, which keeps each current interviewer.
                if (client.ExecuteNonQuery(sql,
                    new VxDbParameter(VxDbType.Text, "@NewDate", newDate),
                    new VxDbParameter(VxDbType.Text, "@NewTime", newTime),
                    new VxDbParameter(VxDbType.Int, "@PriorityType", newPriorityType),
                    new VxDbParameter(VxDbType.Int, "@PriorityValue", newPriorityValue),
                    new VxDbParameter(VxDbType.Int, "@TimeSlotStatus", newTimeSlotStatus),
                    new VxDbParameter(VxDbType.Int, "@DialingMode", dialingMode),
                    new VxDbParameter(VxDbType.Int, "@CyclePhoneNumber", cyclePhoneNumber),
                    new VxDbParameter(VxDbType.Text, "@Interviewer", interviewers.Length > 0 ? (object)interviewers[i % interviewers.Length] : DBNull.Value),
                    new VxDbParameter(VxDbType.Int, "@UserId", userId),
                    new VxDbParameter(VxDbType.Text, "@ResRespondent", respondents[i])) > 0)
                    updated.Add(respondents[i]);
                // With four respondents progress goes 25, 50, 75, 100; an empty list skips the
                // loop, so no division by zero happens.
                progress = 100.0 * (i + 1) / respondents.Count;
            }
            updatedRecordCount = updated.Count;

            // Nothing is written to the history when no row was updated.
            if (updated.Count > 0)
            {
                // The filter XML is kept only in batch mode with a filter; the equation, or an
                // empty string, becomes the description.
                object actionId = client.RetrieveScalar(SQL_History,
                    new VxDbParameter(VxDbType.Int, "@CaseCount", updated.Count),
                    new VxDbParameter(VxDbType.Text, "@FilterDefinition", batchMode && filterDefinition != null ? filterDefinition.GetXMLFilterDefinition() : ""),
                    new VxDbParameter(VxDbType.Text, "@Description", equation ?? ""),
                    new VxDbParameter(VxDbType.Int, "@UserId", userId));
                foreach (string respondent in updated)
                {
                    client.ExecuteNonQuery("INSERT INTO CaseActionHistoryDetail (ActionId, CaseId) VALUES (@ActionId, @CaseId)",
                        new VxDbParameter(VxDbType.Int, "@ActionId", actionId),
                        new VxDbParameter(VxDbType.Text, "@CaseId", respondent));
                }
            }
        }

        public CallBackAssignmentTask(ActiveBusinessTasks _owner, int _userId, int _projectId, FilterDefinition _filter, string _equation, bool _batchMode,
            string _idCallBackSelected, string _idList, bool _changeToDate, string _newDate, bool _changeToTime, string _newTime,
            int _newPriorityType, int _newPriorityValue, int _newTimeSlotStatus, int _userTimeZone, int _dialingMode, int _cyclePhoneNumber, int _maxRecords)
            : base(_owner, _userId, _projectId)
        {
            filterDefinition = _filter;
            equation = _equation;
            batchMode = _batchMode;
            idCallBackSelected = _idCallBackSelected;
            idList = _idList;
            // A string that doesn't parse throws here in the constructor, outside Execute's catch;
            // an unset flag leaves DBNull.
            newDate = _changeToDate ? (object)DateTime.Parse(_newDate, CultureInfo.InvariantCulture) : DBNull.Value;
            newTime = _changeToTime ? (object)DateTime.Parse(_newTime, CultureInfo.InvariantCulture) : DBNull.Value;
            newPriorityType = _newPriorityType;
            newPriorityValue = _newPriorityValue;
            newTimeSlotStatus = _newTimeSlotStatus;
            userTimeZone = _userTimeZone;
            dialingMode = _dialingMode;
            cyclePhoneNumber = _cyclePhoneNumber;
            maxRecords = _maxRecords;
        }

        public override string Title
        {
            get { return "##BusinessProcess_CallBackAssignment##"; }
        }
    }
}

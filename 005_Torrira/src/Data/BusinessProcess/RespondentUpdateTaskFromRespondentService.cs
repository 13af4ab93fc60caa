/*
 * Writes one call's outcome to the project database in three steps. Each row of the responses
 * table is passed to sp_UpdateRespondentResponse. Then a single batch updates the Respondent row
 * and appends a Historic row. Last, when there were responses, the respondent's quotas are
 * recomputed against the project's questionnaire. Dates from the caller are in the user's time and
 * are converted to UTC before they are stored.
 */
using System;
using System.Data;
using Torrira.Common.DataAccessLayer;

namespace Torrira.Data.BusinessProcess
{
    /// <summary>
    /// Saves what the respondent service reports of a call: the answers, the respondent's fields
    /// and a history entry of the call; then recomputes the respondent's quotas when answers
    /// changed.
    /// </summary>
    [Serializable]
    public class RespondentUpdateTaskFromRespondentService : BusinessTask
    {
        string resRespondent;
        string resPhone;
        int resTimeZone;
        /// <summary>
        /// Both dates arrive in the user's time and go through ToUTC before being stored.
        /// </summary>
        DateTime resLastCallDate;
        DateTime resCallBackDate;
        string resCodeResult;
        bool resCompleted;
        int collectMode;
        int resLanguage;
        string resIntervCall;
        int resCallDuration;
        DataTable responses;
        /// <summary>
        /// Only ToUTC uses this value; the respondent's own resTimeZone is stored as a field and
        /// takes no part in the conversion.
        /// </summary>
        private int userTimeZone;

        /// <summary>
        /// Every parameter is passed as text, with matrix, mention and type first converted to int.
        /// The two trailing literal arguments are the same for every call.
        /// </summary>
        private const string SQL_UpdateResponse = "exec sp_UpdateRespondentResponse @ProjectId,@UserId,@CollectMode,@ResRespondent,@Question,@Matrix,@Mention,@Content,@OpenEnd,@Type,0,'RespondentService';";

        /// <summary>
        /// The call counts as one more call of the respondent: its history entry takes the new
        /// call count as call number.
        /// </summary>
        private const string SQL_UpdateRespondent =
            "UPDATE Respondent SET ResPhone=@ResPhone, ResTimeZone=@ResTimeZone, ResLastCallDate=@ResLastCallDate, ResCallbackDate=@ResCallBackDate, "
            + "ResCodeResult=@ResCodeResult, ResCompleted=@ResCompleted, collectmode=@CollectMode, ResLanguage=@ResLanguage, ResIntervCall=@ResIntervCall, "
            + "ResCallCount=ResCallCount+1, modifiedBy=@UserId, modified=GETUTCDATE() WHERE ResRespondent=@ResRespondent;"
            + "INSERT INTO Historic (HisRespondent,HisCallNumber,HisInterviewer,HisResult,HisCallDate,HisCallDuration,HisWait,HisPause) "
            + "SELECT ResRespondent, ResCallCount, @ResIntervCall, @ResCodeResult, @ResLastCallDate, @CallDuration, 0, 0 FROM Respondent WHERE ResRespondent=@ResRespondent;";

        /// <summary>
        /// Only a value that HasDateTimeInfo accepts is shifted from the user's time zone; any
        /// other value is stored as given.
        /// </summary>
        private DateTime ToUTC(DateTime _value)
        {
            if (Common.DateAndTime.Tools.HasDateTimeInfo(_value))
                return Service.InternationalService.Instance.UserDateTimeToUTCDateTime(_value, userTimeZone);
            return _value;
        }

        protected override void TaskProcess()
        {
            VxDbClient client = CreateProjectDbClient(ProjectId);
            // A null or empty responses table skips both the answers and the quota recalculation,
            // but the respondent row and the history entry are still written.
            bool hasResponses = responses != null && responses.Rows.Count > 0;
            if (hasResponses)
            {
                foreach (DataRow row in responses.Rows)
                {
                    // Each row must have the columns rpsquestion, rpsmatrix, rpsmention,
                    // rpscontent, rpsopened and rpstype. A missing column or a null numeric value
                    // throws, and Execute records that as the task's error.
                    client.ExecuteNonQuery(SQL_UpdateResponse,
                        new VxDbParameter(VxDbType.Text, "@ProjectId", projectId),
                        new VxDbParameter(VxDbType.Text, "@UserId", userId),
                        new VxDbParameter(VxDbType.Text, "@CollectMode", collectMode),
                        new VxDbParameter(VxDbType.Text, "@ResRespondent", resRespondent),
                        new VxDbParameter(VxDbType.Text, "@Question", row["rpsquestion"].ToString()),
                        new VxDbParameter(VxDbType.Text, "@Matrix", Convert.ToInt32(row["rpsmatrix"])),
                        new VxDbParameter(VxDbType.Text, "@Mention", Convert.ToInt32(row["rpsmention"])),
                        new VxDbParameter(VxDbType.Text, "@Content", row["rpscontent"].ToString()),
                        new VxDbParameter(VxDbType.Text, "@OpenEnd", row["rpsopened"].ToString()),
                        new VxDbParameter(VxDbType.Text, "@Type", Convert.ToInt32(row["rpstype"])));
                }
            }

            // HisWait and HisPause are written as 0. The interviewer, result, date and duration in
            // the Historic row come from this call's parameters rather than from the updated row.
            client.ExecuteNonQuery(SQL_UpdateRespondent,
                new VxDbParameter(VxDbType.Text, "@UserId", userId),
                new VxDbParameter(VxDbType.Text, "@ResRespondent", resRespondent),
                new VxDbParameter(VxDbType.Text, "@ResPhone", resPhone),
                new VxDbParameter(VxDbType.Text, "@ResTimeZone", resTimeZone),
                new VxDbParameter(VxDbType.Text, "@ResLastCallDate", ToUTC(resLastCallDate)),
                new VxDbParameter(VxDbType.Text, "@ResCallBackDate", ToUTC(resCallBackDate)),
                new VxDbParameter(VxDbType.Text, "@ResCodeResult", resCodeResult),
                new VxDbParameter(VxDbType.Text, "@ResCompleted", resCompleted),
                new VxDbParameter(VxDbType.Text, "@CollectMode", collectMode),
                new VxDbParameter(VxDbType.Text, "@ResLanguage", resLanguage),
                new VxDbParameter(VxDbType.Text, "@ResIntervCall", resIntervCall),
                new VxDbParameter(VxDbType.Text, "@CallDuration", resCallDuration));

            if (hasResponses)
            {
                // Runs last, after the answers and the respondent row are saved, and only when
                // answers came with the call.
                QuotasCalculator.CalculateQuotasForRespondent(UserId, ProjectId, QuestionnaireManager.GetQuestionnaireForProject(ProjectId), resRespondent);
            }
        }

        public RespondentUpdateTaskFromRespondentService(ActiveBusinessTasks _owner, int _userId, int _projectId,
            string _resrespondent, string _resPhone, int _resTimeZone, DateTime _resLastCallDate, DateTime _resCallBackDate, string _resCodeResult,
            bool _resCompleted, int _collectMode, int _resLanguage, string _resIntervCall, int _resCallDuration, DataTable _responses, int _userTimeZone)
            : base(_owner, _userId, _projectId)
        {
            resRespondent = _resrespondent;
            resPhone = _resPhone;
            resTimeZone = _resTimeZone;
            resLastCallDate = _resLastCallDate;
            resCallBackDate = _resCallBackDate;
            resCodeResult = _resCodeResult;
            resCompleted = _resCompleted;
            collectMode = _collectMode;
            resLanguage = _resLanguage;
            resIntervCall = _resIntervCall;
            resCallDuration = _resCallDuration;
            responses = _responses;
            userTimeZone = _userTimeZone;
            // Set in the constructor, so ExecutionData names the respondent before a run and after
            // a failed one too.
            executionData = resRespondent;
        }

        public override string Title
        {
            get { return "##BusinessProcess_UpdateRespondent##"; }
        }
    }
}

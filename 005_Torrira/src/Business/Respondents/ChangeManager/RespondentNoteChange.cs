/*
 * Edits one interviewer note identified by respondent, question alias, note UTC time and
 * interviewer id. Execute first reads the stored text into previousNote and falls back to it when
 * no new note was set. It then writes the note in its own transaction. Failures surface as
 * exceptions, not as a false result.
 */
using System;
using Torrira.Common.DataAccessLayer;
using Torrira.Data;

namespace Torrira.Business.Respondents.ChangeManager
{
    /// <summary>
    /// Summary description for RespondentNoteChange.
    /// </summary>
    [Serializable]
    public class RespondentNoteChange : BaseChange
    {
        string questionAlias;
        string previousNote;
        string note;
        uint interviewerId;
        /// <summary>
        /// Matched to the stored note time through its "s" text form, which keeps whole seconds.
        /// </summary>
        DateTime questionUTCTime;

        public RespondentNoteChange(int _projectId, string _respondentId,
                                    int _userId, string _questionAlias,
                                    DateTime _noteUTCDateTime, uint _noteInterviewer) : base(_projectId, _respondentId, _userId)
        {
            this.questionAlias = _questionAlias;
            this.interviewerId = _noteInterviewer;
            this.questionUTCTime = _noteUTCDateTime;
        }

        public DateTime QuestionUTCTime
        {
            get
            {
                return questionUTCTime;
            }
            set
            {
                questionUTCTime = value;
            }
        }

        public uint InterviewerId
        {
            get
            {
                return interviewerId;
            }
            set
            {
                interviewerId = value;
            }
        }

        public string QuestionAlias
        {
            get
            {
                return questionAlias;
            }
            set
            {
                questionAlias = value;
            }
        }

        public string Note
        {
            get
            {
                return note;
            }
            set
            {
                note = value;
            }
        }

        public string PreviousNote
        {
            get
            {
                return this.previousNote;
            }
            set
            {
                this.previousNote = value;
            }
        }

        public override bool Execute()
        {
            GetOriginalValue();
            Write();
            return true;
        }

        private void GetOriginalValue()
        {
            // Matches the interviewer exactly and the time by its "s" text; single quotes in the
            // string values are doubled, and only the first row is read.
            var SQL_SELECT = "SELECT [NotNote] FROM [Note] WHERE [NotRespondent]='" + this.Respondent?.Replace("'", "''") + "' AND [NotDateTime]='" + $"{this.questionUTCTime:s}" + "' AND [NotInterv]=" + this.interviewerId + " AND [NotQuestion]='" + this.questionAlias?.Replace("'", "''") + "'";
            var myRecordSet = BaseBusinessClass.CreateProjectDbClient(this.ProjectId).ExecuteQuery(SQL_SELECT);
            if (myRecordSet.Tables[0].Rows.Count > 0)
            {
                if (myRecordSet.Tables[0].Rows[0]["NotNote"] != DBNull.Value)
                {
                    this.previousNote = (string)myRecordSet.Tables[0].Rows[0]["NotNote"];
                }
            }

            // When no note was set, the stored text is written back unchanged; if no row was found
            // either, note stays null and Write fails on note.Replace, with the exception
            // propagating.
            if (note == null)
                note = previousNote;
        }

        private void Write()
        {
            VxDbClient myProjectClient = null;
            string SQL_Query = null;
            try
            {
                // Compares times at seconds precision through FORMAT(...,'s'), and an interviewer
                // id of 0 matches any interviewer, unlike the exact match used when reading; "--"
                // in the note becomes "==". The number of updated rows is not checked, so an
                // unmatched note still counts as success.
                SQL_Query = $"UPDATE [Note] SET [NotNote]='{note.Replace("'", "''").Replace("--", "==")}',[modified]=GETUTCDATE(),[modifiedBy]={UserID} WHERE [NotRespondent]='{Respondent?.Replace("'", "''")}' AND FORMAT([NotDateTime], 's')='{questionUTCTime:s}' AND ([NotInterv]={interviewerId} OR {interviewerId} = 0) AND [NotQuestion]='{questionAlias?.Replace("'", "''")}'";
                myProjectClient = BaseBusinessClass.CreateProjectDbClient(ProjectId);
                myProjectClient.BeginTransaction();
                myProjectClient.ExecuteNonQuery(SQL_Query);
                myProjectClient.CommitTransaction();
            }
            catch (Exception)
            {
                if (myProjectClient != null)
                {
                    myProjectClient.RollBackTransaction();
                }
                // Rethrown after the rollback, so the caller sees the original exception.
                throw;
            }
            finally
            {
                if (myProjectClient != null)
                {
                    myProjectClient.Dispose();
                }
            }
        }
    }
}

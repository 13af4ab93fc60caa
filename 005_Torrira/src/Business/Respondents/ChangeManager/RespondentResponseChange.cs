/*
 * Edits one response cell identified by respondent, question alias, matrix index and mention
 * index. Execute reads the stored content and open-ended text for response type 0 into the
 * previous fields and fills any unset Content or OpenEnd from them. It then calls the update
 * stored procedure in its own transaction, and failures surface as exceptions. ChangeManager
 * merges repeated edits of the same cell and counts these changes when deciding whether to
 * recompute quotas.
 */
using System;
using System.Text;
using Torrira.Common.DataAccessLayer;
using Torrira.Data;

namespace Torrira.Business.Respondents.ChangeManager
{
    /// <summary>
    /// Summary description for RespondentResponseChange.
    /// </summary>
    [Serializable]
    public class RespondentResponseChange : BaseChange
    {
        string questionAlias;
        long matrixIndex;
        int mentionIndex;
        string content;
        string openEnd;
        string previousContent;
        string previousOpenEnd;
        /// <summary>
        /// Arguments: {0} project, {1} user, {3} respondent, {4} question, {5} matrix, {6} mention,
        /// {7} content, {8} open end, {11} source; {2}, {9} and {10} are passed as 0, and {7}, {8}
        /// and {11} are N-prefixed Unicode literals.
        /// </summary>
        const string SQL_UpdateResponse = "exec sp_UpdateRespondentResponse {0},{1},{2},'{3}','{4}',{5},{6},N'{7}',N'{8}',{9},{10},N'{11}';";

        public RespondentResponseChange(int _projectId, string _respondentId, int _userId,
                                        string _questionAlias, long _matrixIndex, int _mentionIndex) : base(_projectId, _respondentId, _userId)
        {
            this.questionAlias = _questionAlias;
            this.matrixIndex = _matrixIndex;
            this.mentionIndex = _mentionIndex;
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

        public long MatrixIndex
        {
            get
            {
                return this.matrixIndex;
            }
            set
            {
                this.matrixIndex = value;
            }
        }

        public int MentionIndex
        {
            get
            {
                return this.mentionIndex;
            }
            set
            {
                this.mentionIndex = value;
            }
        }

        public string Content
        {
            get
            {
                return this.content;
            }
            set
            {
                this.content = value;
            }
        }

        public string OpenEnd
        {
            get
            {
                return this.openEnd;
            }
            set
            {
                this.openEnd = value;
            }
        }

        /// <summary>
        /// Gets or sets the previous Content
        /// </summary>
        public string PreviousContent
        {
            get
            {
                return this.previousContent;
            }
            set
            {
                this.previousContent = value;
            }
        }

        /// <summary>
        /// Gets or sets the previous Open End
        /// </summary>
        public string PreviousOpenEnd
        {
            get
            {
                return this.previousOpenEnd;
            }
            set
            {
                this.previousOpenEnd = value;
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
            // String values are embedded with their single quotes doubled; matrix and mention are
            // written as plain digits.
            var SQL_SELECT = "SELECT rpsContent, rpsOpened FROM Response WHERE" +
                            "      rpsRespondent = '" + this.Respondent?.Replace("'", "''") + "'" +
                            "  AND" +
                            "      rpsQuestion = '" + this.QuestionAlias?.Replace("'", "''") + "'" +
                            " AND" +
                            "      rpsMatrix = " + this.MatrixIndex + "" +
                            " AND" +
                            "      rpsMention = " + this.MentionIndex + "" +
                            " AND" +
                            "      rpsType = 0";

            var myRecordSet = BaseBusinessClass.CreateProjectDbClient(this.ProjectId).ExecuteQuery(SQL_SELECT);
            if (myRecordSet.Tables[0].Rows.Count > 0)
            {
                // A stored non-null value overwrites any previous value supplied by the caller or
                // a merge; a NULL column leaves it as it was.
                if (myRecordSet.Tables[0].Columns.Contains("rpsContent"))
                    if (myRecordSet.Tables[0].Rows[0]["rpsContent"] != DBNull.Value)
                    {
                        this.previousContent = (string)myRecordSet.Tables[0].Rows[0]["rpsContent"];
                    }
                if (myRecordSet.Tables[0].Columns.Contains("rpsOpened"))
                    if (myRecordSet.Tables[0].Rows[0]["rpsOpened"] != DBNull.Value)
                    {
                        this.previousOpenEnd = (string)myRecordSet.Tables[0].Rows[0]["rpsOpened"];
                    }
            }

            // A null Content means keep the stored value, so only the fields that were set change;
            // with no stored row they stay null and Write sends empty text.
            if (content == null)
                content = previousContent;
            if (openEnd == null)
                openEnd = previousOpenEnd;
        }

        private void Write()
        {
            VxDbClient myProjectClient = null;
            try
            {
                myProjectClient = BaseBusinessClass.CreateProjectDbClient(ProjectId);
                myProjectClient.BeginTransaction();
                StringBuilder SQL_Commands = new StringBuilder();
                // A null Content or OpenEnd is sent as an empty string; single quotes are doubled
                // before being formatted into the literals.
                SQL_Commands.Append(string.Format(SQL_UpdateResponse, ProjectId, UserID, 0, Respondent?.Replace("'", "''"),
                    QuestionAlias?.Replace("'", "''"), MatrixIndex, MentionIndex, (Content != null ? Content.Replace("'", "''") : ""),
                    (OpenEnd != null ? OpenEnd.Replace("'", "''") : ""), 0, 0, "Browse") + Environment.NewLine);
                myProjectClient.ExecuteNonQuery(SQL_Commands.ToString());
                WriteModifLog(myProjectClient);
                myProjectClient.CommitTransaction();
            }
            catch (Exception)
            {
                if (myProjectClient != null)
                {
                    myProjectClient.RollBackTransaction();
                }
                // The exception leaves Execute, so Execute returns true only when the write
                // succeeded.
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

        /// <summary>
        /// Puts a content change and an open-end change on separate lines and returns an empty
        /// string when neither differs; e.g. previous "1" and content "2" at r1m2 give "resp Q1
        /// r1m2 ##Global_From## 1 ##Global_To## 2".
        /// </summary>
        public override string ToString()
        {
            string res = "";
            // != on strings compares values, and null counts as different from an empty string.
            if (previousContent != content)
            {
                res = Respondent + " " + questionAlias + " r" + matrixIndex + "m" + mentionIndex + " ##Global_From## " + PreviousContent + " ##Global_To## " + content;
            }
            if (previousOpenEnd != openEnd)
            {
                if (res.Length > 0)
                    res += Environment.NewLine;
                res += Respondent + " " + questionAlias + "##Global_Opened## r" + matrixIndex + "m" + mentionIndex + " ##Global_From## " + PreviousOpenEnd + " ##Global_To## " + openEnd;
            }
            return res;
        }

        private void WriteModifLog(VxDbClient _dbClient)
        {
        }
    }
}

using System;
using System.Collections.Generic;
using System.Data;
using Torrira.Data;
using Torrira.Service.Configuration;


namespace Torrira.Business.Respondents.Views {
    /// <summary>
    /// Single change done by <see cref="Torrira.Data.OpenEnd.KeyWordsScanner">KeyWordsScanner</see>
    /// </summary>
    [Serializable()]
    public class ResponseChange {
        /// <summary>
        /// A change is identified by respondent, question alias, matrix index and mention index
        /// together.
        /// </summary>
        private string respondent;
        private string questionAlias;
        private long matrixIndex;
        private int mentionIndex;
        private string content;
        private string openEnd;

        #region Public properties

        /// <summary>
        /// Respondent identifier
        /// </summary>
        public string Respondent {
            get { return respondent; }
            set { respondent = value; }
        }

        /// <summary>
        /// Question alias
        /// </summary>
        public string QuestionAlias {
            get { return questionAlias; }
            set { questionAlias = value; }
        }

        /// <summary>
        /// Matrix index
        /// </summary>
        public long MatrixIndex {
            get { return matrixIndex; }
            set { matrixIndex = value; }
        }

        /// <summary>
        /// Mention index
        /// </summary>
        public int MentionIndex {
            get { return mentionIndex; }
            set { mentionIndex = value; }
        }

        /// <summary>
        /// Content
        /// </summary>
        public string Content {
            // Content never reads as null. Write calls Replace on it without a null check.
            get { return (content == null) ? "" : content; }
            set { content = value; }
        }

        /// <summary>
        /// Open end response
        /// </summary>
        public string OpenEnd {
            get { return openEnd; }
            set { openEnd = value; }
        }

        #endregion
    }

    /// <summary>
    /// Set of changes done by <see cref="Torrira.Data.OpenEnd.KeyWordsScanner">KeyWordsScanner</see>
    /// </summary>
    [Serializable()]
    public class ResponseChangeSet : List<ResponseChange> {
        /// <summary>
        /// Placeholders 3 and 4 sit inside '...' and the text ones inside N'...'. Every string
        /// value must have its single quotes doubled before formatting.
        /// </summary>
        private const string SQL_UpdateResponse = "exec sp_UpdateRespondentResponse {0},{1},{2},'{3}','{4}',{5},{6},N'{7}',N'{8}',{9},{10},N'{11}';";
        private const string SQL_UpdateResponseCode = "exec sp_UpdateRespondentResponseCode {0},{1},{2},'{3}','{4}',{5},{6},N'{7}',{8},{9},N'{10}';";

        private readonly int projectId;
        private readonly int userId;

        /// <summary>
        /// Set constructor to record the changes done by <see cref="Torrira.Data.OpenEnd.KeyWordsScanner">KeyWordsScanner</see>
        /// </summary>
        /// <param name="_projectId">Identifier of the project</param>
        /// <param name="_changeOwnerUserId">Identifier of the user doing the changes</param>
        public ResponseChangeSet(int _projectId, int _changeOwnerUserId) {
            projectId = _projectId;
            userId = _changeOwnerUserId;
        }

        /// <summary>
        /// Returns the change in current collection
        /// </summary>
        /// <param name="_respondent">_respondent</param>
        /// <param name="_questionAlias">_questionAlias</param>
        /// <param name="_matrixIndex">_matrixIndex</param>
        /// <param name="_mentionIndex">_mentionIndex</param>
        /// <returns>ResponseChange if keys are valid and found in collection or null</returns>
        public ResponseChange GetResponseChange(string _respondent, string _questionAlias, long _matrixIndex, int _mentionIndex) {
            // Searching from the end returns the most recently added entry when several share the
            // same key.
            for(int i = this.Count - 1; i >= 0; i--) {
                if(this[i].Respondent == _respondent && this[i].QuestionAlias == _questionAlias && this[i].MatrixIndex == _matrixIndex && this[i].MentionIndex == _mentionIndex)
                    return this[i];
            }

            return null;
        }

        /// <summary>
        /// Returns the set of changes for the specified entities
        /// </summary>
        /// <param name="_respondent">_respondent</param>
        /// <param name="_questionAlias">_questionAlias</param>
        /// <param name="_matrixIndex">_matrixIndex</param>
        /// <returns>ResponseChange if keys are valid and found in collection or null</returns>
        public List<ResponseChange> GetResponseChanges(string _respondent, string _questionAlias, long _matrixIndex) {
            // Collects every mention for the respondent, question and matrix row. When nothing
            // matches, the result is an empty list, not null.
            List<ResponseChange> retVal = new List<ResponseChange>();
            foreach(ResponseChange item in this) {
                if(item.Respondent == _respondent && item.QuestionAlias == _questionAlias && item.MatrixIndex == _matrixIndex)
                    retVal.Add(item);
            }

            return retVal;
        }

        /// <summary>
        /// Checks the responses are locked or not
        /// </summary>
        /// <returns></returns>
        public bool HaveLock() {
            foreach(ResponseChange respChange in this) {
                // Runs one database query per change and stops at the first locked respondent.
                if(this.RespondentIsLocked(respChange.Respondent))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Writes the set of changes in database
        /// </summary>
        public void Write() {
            var projectDbClient = BaseBusinessClass.CreateProjectDbClient(projectId);
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach(ResponseChange respChange in this) {
                // Changes for locked respondents are skipped without notice. They are still
                // removed by the Clear below.
                if(!RespondentIsLocked(respChange.Respondent)) {
                    string respondentSql = (respChange.Respondent ?? "").Replace("'", "''");
                    string questionAliasSql = (respChange.QuestionAlias ?? "").Replace("'", "''");
                    // A non-null OpenEnd selects the procedure that writes both the code content
                    // and the open-end text. Otherwise only the code content is written.
                    if(respChange.OpenEnd != null) {
                        sb.Append(string.Format(SQL_UpdateResponse, projectId, userId, 0, respondentSql, questionAliasSql, respChange.MatrixIndex, respChange.MentionIndex, respChange.Content.Replace("'", "''"), respChange.OpenEnd.Replace("'", "''"), 0, 0, "Open End") + "\r\n");
                    }
                    else {
                        sb.Append(string.Format(SQL_UpdateResponseCode, projectId, userId, 0, respondentSql, questionAliasSql, respChange.MatrixIndex, respChange.MentionIndex, respChange.Content.Replace("'", "''"), 0, 0, "Open End") + "\r\n");
                    }
                }
            }

            // All statements are sent together as one batch.
            projectDbClient.ExecuteNonQuery(sb.ToString());

            // The set is emptied only after the batch returns. If execution throws, the changes
            // stay in the list.
            this.Clear();
        }

        /// <summary>
        /// Cancel the changes
        /// </summary>
        public void Cancel() {
            this.Clear();
        }

        /// <summary>
        /// Checks if the respondent is locked or not
        /// </summary>
        /// <param name="_respondentId">Identifier of respondent</param>
        /// <returns>True if respondent is locked False if not locked</returns>
        private bool RespondentIsLocked(string _respondentId) {
            // Any Location other than 'Server', including NULL, counts as locked.
            string sql = "SELECT CONVERT(bit,(CASE Location WHEN 'Server' THEN 0 ELSE 1 END)) as IsLocked  FROM Respondent WHERE resRespondent = '" + (_respondentId ?? "").Replace("'", "''") + "'";
            var projectDbClient = BaseBusinessClass.CreateProjectDbClient(projectId);
            DataSet ds = projectDbClient.ExecuteQuery(sql);
            if(ds.Tables[0].Rows.Count == 0) // Then assume it's available for editing.
                return false;
            // If several rows match the respondent, only the first one decides.
            return (bool)ds.Tables[0].Rows[0][0];
        }
    }
}

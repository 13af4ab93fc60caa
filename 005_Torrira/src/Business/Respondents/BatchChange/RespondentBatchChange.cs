using System;
using System.Data.SqlClient;
using Torrira.Data;

namespace Torrira.Business.Respondents.BatchChange
{
    [Serializable]
    public class RespondentBatchChange:BatchChange
    {
        /// <summary>
        /// Use this when you want to change all respondents in the batch
        /// </summary>
        public RespondentBatchChange(int _projectId, int _userId) : base(_projectId, _userId, "Respondent", "ResRespondent", "SELECT * FROM Respondent") { }

        /// <summary>
        /// Use this when you don't want to change all respondents in the batch
        /// </summary>
        public RespondentBatchChange(int _projectId, int _userId, string _sqlSelect) : base(_projectId, _userId, "Respondent", "ResRespondent", _sqlSelect) { }
    }
}

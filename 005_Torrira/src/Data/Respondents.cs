using System;
using System.Data;
using Torrira.Common.DataAccessLayer;

namespace Torrira.Data
{
    /// <summary>
    /// Reads respondents of a project database.
    /// </summary>
    public static class Respondents
    {
        /// <summary>
        /// The Respondent row of one respondent (an empty table when there is none). A command
        /// timeout of 0 keeps the client's own.
        /// </summary>
        public static DataSet GetRespondent(string _respondentId, int _projectId, bool _useReplicationServerIfEnabled, int _commandTimeout)
        {
            VxDbClient client = BaseBusinessClass.CreateProjectDbClient(_projectId, _useReplicationServerIfEnabled);
            try
            {
                if (_commandTimeout > 0)
                {
                    client.CommandTimeout = _commandTimeout;
                }
                return client.ExecuteQuery("SELECT * FROM Respondent WITH(NOLOCK) WHERE ResRespondent = @RespondentId", new VxDbParameter(VxDbType.String, "@RespondentId", _respondentId));
            }
            finally
            {
                client.CloseConnection();
            }
        }
    }
}

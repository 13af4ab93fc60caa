using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Torrira.Common.DataAccessLayer;
using Torrira.Common.FilterLib;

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

        /// <summary>
        /// The query of the respondents the filter selects, their ids only or all their columns;
        /// "" for no filter.
        /// </summary>
        public static string GetFilteredRespondentQuery(int _projectId, FilterDefinition _filter, bool _idsOnly, int _userTimeZone)
        {
            return new RespondentSqlStatementGeneratorFromFilter(_projectId, _filter, _userTimeZone).GetFilteredRespondentQuery(_idsOnly);
        }

        /// <summary>
        /// The respondents whose id or phone contains _resFilter (all for an empty one), as
        /// GetRespondents gives them.
        /// </summary>
        public static DataSet FindRespondent(int _projectId, ArrayList _questions, int _userTimeZone, string _resFilter)
        {
            return Select(_projectId, "r.ResRespondent LIKE @Find OR r.ResPhone LIKE @Find", _questions,
                new VxDbParameter(VxDbType.String, "@Find", "%" + _resFilter + "%"));
        }

        public static DataSet GetRespondents(int _projectId, FilterDefinition _filter, ArrayList _questions, int _userTimeZone)
        {
            return GetRespondents(_projectId, _filter, _questions, _userTimeZone, null);
        }

        /// <summary>
        /// The respondents the filter selects, and with a keyword filter only those with an open
        /// end holding one of the keywords: every column of Respondent, then per question of
        /// _questions (DBQuestion) a column named by its alias with its answer codes in mention
        /// order, in respondent order.
        /// </summary>
        public static DataSet GetRespondents(int _projectId, FilterDefinition _filter, ArrayList _questions, int _userTimeZone, string[] _keywordFilter)
        {
            if (_keywordFilter != null)
            {
                _filter = _filter == null ? new FilterDefinition() : (FilterDefinition)_filter.Clone();
                _filter.keywordFilter.AddRange(_keywordFilter);
            }
            string query = GetFilteredRespondentQuery(_projectId, _filter, true, _userTimeZone);
            return Select(_projectId, query.Length == 0 ? "" : "r.ResRespondent IN (" + query + ")", _questions);
        }

        private static DataSet Select(int _projectId, string _condition, ArrayList _questions, params VxDbParameter[] _parameters)
        {
            List<VxDbParameter> parameters = new List<VxDbParameter>(_parameters);
            string columns = "r.*";
            for (int i = 0; _questions != null && i < _questions.Count; i++)
            {
                string alias = ((DBQuestion)_questions[i]).Alias;
                columns += ", (SELECT RpsContent AS [text()] FROM Response WITH(NOLOCK) WHERE RpsRespondent = r.ResRespondent AND RpsQuestion = @Question" + i
                    + " AND RpsType = 0 AND RpsMatrix = 1 ORDER BY RpsMention FOR XML PATH('')) AS [" + alias.Replace("]", "]]") + "]";
                parameters.Add(new VxDbParameter(VxDbType.String, "@Question" + i, alias));
            }
            string sql = "SELECT " + columns + " FROM Respondent r WITH(NOLOCK)" + (_condition.Length > 0 ? " WHERE " + _condition : "") + " ORDER BY r.ResRespondent";
            return BaseBusinessClass.CreateProjectDbClient(_projectId).ExecuteQuery(sql, parameters.ToArray());
        }
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Torrira.Common.Collections;
using Torrira.Common.Sql;

namespace Torrira.Parser
{
    /// <summary>
    /// Writes the T-SQL that selects the respondents of a filter: the parsed equation and the
    /// filter's other criteria become the WHERE clause of a query on Respondent (alias resps).
    /// An answer condition looks at the Response rows (RpsType 0) of the question; choice ranges
    /// and the choice list of a question come from OnResolveRangeValues and
    /// OnResolveQuestionChoices. The first argument of every build method is a condition added
    /// to the filter's ("" for none).
    /// </summary>
    [Serializable]
    public class RespondentFilterGenerator
    {
        protected const string RespondentIdsSelect = "select resps.ResRespondent";

        private readonly RespondentFilterGeneratorOptions m_options;
        private readonly int m_maxResults;

        public event ResolveRangeValuesDelegate OnResolveRangeValues;
        public event ResolveQuestionChoicesDelegate OnResolveQuestionChoices;

        public RespondentFilterGenerator()
            : this(RespondentFilterGeneratorOptions.Default, 0)
        {
        }

        public RespondentFilterGenerator(RespondentFilterGeneratorOptions _options)
            : this(_options, 0)
        {
        }

        /// <summary>
        /// _maxResults above 0 keeps the first respondents only (TOP).
        /// </summary>
        public RespondentFilterGenerator(RespondentFilterGeneratorOptions _options, int _maxResults)
        {
            m_options = _options ?? RespondentFilterGeneratorOptions.Default;
            m_maxResults = _maxResults;
        }

        /// <summary>
        /// Applies the LinkedToA4S criterion (the survey platform's IS_RespondentSync table).
        /// </summary>
        public bool EnableA4S { get; set; }

        #region Respondent queries

        /// <summary>
        /// Every column of the matching respondents. _projectId is not needed: each project has its
        /// own database.
        /// </summary>
        public string buildRespondentsQuery(string _condition, ParsingResult _result, RespondentFilterParameters _filter, bool _orderByRespondent, int _projectId)
        {
            return BuildSelect("select " + Top + "resps.*", _condition, _result, _filter, _orderByRespondent);
        }

        /// <summary>
        /// The ids of the matching respondents; the text starts with "select resps.ResRespondent"
        /// (when there is no maximum) and ends with the WHERE clause, if any, so callers can swap
        /// the column list and add conditions.
        /// </summary>
        public string buildRespondentIdsQuery(string _condition, ParsingResult _result, RespondentFilterParameters _filter, bool _orderByRespondent, int _projectId)
        {
            return BuildSelect(RespondentIdsSelect.Replace("select ", "select " + Top), _condition, _result, _filter, _orderByRespondent);
        }

        public string buildRespondentCountQuery(string _condition, ParsingResult _result, RespondentFilterParameters _filter)
        {
            return "SELECT COUNT(*) FROM (\r\n" + BuildSelect(RespondentIdsSelect, _condition, _result, _filter, false) + " ) Respondent";
        }

        public string buildRespondentHighestQuery(string _condition, ParsingResult _result, RespondentFilterParameters _filter)
        {
            return BuildSelect("select cast(isnull(max(resps.ResRespondent),0) as bigint)", _condition, _result, _filter, false);
        }

        private string Top
        {
            get { return m_maxResults > 0 ? "top (" + m_maxResults + ") " : ""; }
        }

        private string BuildSelect(string _select, string _condition, ParsingResult _result, RespondentFilterParameters _filter, bool _orderByRespondent)
        {
            string where = BuildWhere(_condition, _result, _filter);
            return _select + " from Respondent resps WITH(NOLOCK)" + (where.Length > 0 ? " WHERE " + where : "")
                + (_orderByRespondent ? " ORDER BY resps.ResRespondent" : "");
        }

        /// <summary>
        /// The conditions of the filter joined with AND; "" when it selects every respondent.
        /// </summary>
        protected string BuildWhere(string _condition, ParsingResult _result, RespondentFilterParameters _filter)
        {
            List<string> conditions = new List<string>();
            if (!string.IsNullOrEmpty(_condition))
                conditions.Add("(" + _condition + ")");
            if (_result != null && _result.Root != null)
                conditions.Add(BuildCondition(_result.Root, "resps.ResRespondent"));
            if (_filter != null)
                AddFilterConditions(conditions, _filter);
            return string.Join(" AND ", conditions.ToArray());
        }

        private void AddFilterConditions(List<string> _conditions, RespondentFilterParameters _filter)
        {
            if (_filter.RespondentCase != RespondentFilterParameters.CaseEnumeration.All)
                _conditions.Add("resps.ResCompleted = " + (_filter.RespondentCase == RespondentFilterParameters.CaseEnumeration.Completed ? "1" : "0"));
            if (_filter.RespondentState != RespondentFilterParameters.RespondentStateEnum.All)
                _conditions.Add("resps.ResActive = " + (_filter.RespondentState == RespondentFilterParameters.RespondentStateEnum.Active ? "1" : "0"));
            AddDateRange(_conditions, "resps.ResLastCallDate", _filter.LastCallDateTime, _filter.IsLastCallDateTimeTreadtedSeperatly, _filter.UserGMTHourBias);
            AddDateRange(_conditions, "resps.ResCallbackDate", _filter.CallBackDateTime, _filter.IsCallbackDateTimeTreatedSeperatly, _filter.UserGMTHourBias);
            if (_filter.IsCallBack)
                _conditions.Add("YEAR(resps.ResCallbackDate) > 1950");
            if (_filter.IsNotInClosedStrata)
                _conditions.Add("resps.ResRespondent NOT IN (SELECT StrRespondent FROM Stratum WITH(NOLOCK) INNER JOIN Quota WITH(NOLOCK) ON StrQuotaId = QtQuotaId WHERE QtStatus = 2)");
            if (!string.IsNullOrEmpty(_filter.QuestionHasOpenEnd) || _filter.keywordFilter.Count > 0)
            {
                string openEnds = "ISNULL(RpsOpened, N'') <> N''";
                if (!string.IsNullOrEmpty(_filter.QuestionHasOpenEnd))
                    openEnds = "RpsQuestion = " + Tools.ToSqlLiteral(_filter.QuestionHasOpenEnd) + " AND " + openEnds;
                string keywords = "";
                foreach (string keyword in _filter.keywordFilter)
                    keywords = Tools.ConcatSqlCondition(keywords, "RpsOpened LIKE " + Tools.ToSqlLiteral("%" + keyword.Replace("[", "[[]").Replace("%", "[%]").Replace("_", "[_]") + "%"), true, false);
                if (keywords.Length > 0)
                    openEnds += " AND (" + keywords + ")";
                _conditions.Add("resps.ResRespondent IN (SELECT RpsRespondent FROM Response WITH(NOLOCK) WHERE " + openEnds + ")");
            }
            if (!string.IsNullOrEmpty(_filter.Location))
                _conditions.Add("resps.Location = " + Tools.ToSqlLiteral(_filter.Location));
            if (_filter.DialingMode != RespondentFilterParameters.DialingModeEnum.All)
                _conditions.Add("resps.DialingMode = " + (int)_filter.DialingMode);
            if (_filter.TimeSlotMode != RespondentFilterParameters.TimeSlotModeEnum.All && !string.IsNullOrEmpty(_filter.TimeSlotId))
            {
                string op = Array.IndexOf(new string[] { "<", ">", "<=", ">=", "<>" }, _filter.TimeSlotOperator) >= 0 ? _filter.TimeSlotOperator : "=";
                int hits;
                int.TryParse(_filter.TimeSlotHitCount, out hits);
                _conditions.Add("(SELECT COUNT(*) FROM TimeSlotHit WITH(NOLOCK) WHERE TshRespondent = resps.ResRespondent AND TshTimeSlot = " + Tools.ToSqlLiteral(_filter.TimeSlotId) + ") " + op + " " + hits);
            }
            if (EnableA4S && _filter.LinkedToA4S != RespondentFilterParameters.LinkedToA4SEnum.All)
                _conditions.Add("resps.ResRespondent " + (_filter.LinkedToA4S == RespondentFilterParameters.LinkedToA4SEnum.Exclude ? "NOT " : "") + "IN (SELECT CCRespondentId FROM IS_RespondentSync WITH(NOLOCK))");
            if (_filter.InterviewerIds.Count() > 0)
            {
                string interviewers = "";
                if (m_options.InterviewerConditionBuilder != null)
                    interviewers = m_options.InterviewerConditionBuilder.BuildSqlCondition(_filter.InterviewerIds);
                else
                    foreach (string id in _filter.InterviewerIds.Values)
                        interviewers = Tools.ConcatSqlCondition(interviewers, id.ToUpper() == "NULL" ? "ResIntervCall IS NULL" : "ResIntervCall=" + Tools.ToSqlLiteral(id), true, false);
                _conditions.Add("(" + interviewers + ")");
            }
            if (_filter.ResultCodes.Count() > 0)
                _conditions.Add("resps.ResCodeResult IN (" + ToSqlList(_filter.ResultCodes.Values) + ")");
            if (_filter.LastCallResultCodes.Count() > 0)
                _conditions.Add("(SELECT TOP 1 HisResult FROM Historic WITH(NOLOCK) WHERE HisRespondent = resps.ResRespondent ORDER BY HisCallNumber DESC) IN (" + ToSqlList(_filter.LastCallResultCodes.Values) + ")");
            if (_filter.Languages.Count() > 0)
                _conditions.Add("resps.ResLanguage IN (" + ToSqlList(_filter.Languages.Values) + ")");
        }

        /// <summary>
        /// The date column is UTC and the range is in the user's time, _gmtHourBias hours from GMT.
        /// Apart, the dates bound whole days and the times the time of each day; together, the start
        /// date and time and the end date and time make one span (a whole end day without end time).
        /// </summary>
        private static void AddDateRange(List<string> _conditions, string _column, DateTimeRange _range, bool _apart, double _gmtHourBias)
        {
            string column = "DATEADD(minute, " + (int)Math.Round(_gmtHourBias * 60) + ", " + _column + ")";
            bool hasStartTime = _range.StartTime() != DateTime.MinValue, hasEndTime = _range.EndTime() != DateTime.MinValue;
            if (_range.StartDate() != DateTime.MinValue)
                _conditions.Add(column + " >= " + ToSqlDate(_range.StartDate().Date + (_apart ? TimeSpan.Zero : _range.StartTime().TimeOfDay)));
            if (_range.EndDate() != DateTime.MinValue)
                _conditions.Add(!_apart && hasEndTime ? column + " <= " + ToSqlDate(_range.EndDate().Date + _range.EndTime().TimeOfDay) : column + " < " + ToSqlDate(_range.EndDate().Date.AddDays(1)));
            if (hasStartTime && (_apart || _range.StartDate() == DateTime.MinValue))
                _conditions.Add("CONVERT(time, " + column + ") >= '" + _range.StartTime().ToString("HH:mm:ss", CultureInfo.InvariantCulture) + "'");
            if (hasEndTime && (_apart || _range.EndDate() == DateTime.MinValue))
                _conditions.Add("CONVERT(time, " + column + ") <= '" + _range.EndTime().ToString("HH:mm:ss", CultureInfo.InvariantCulture) + "'");
        }

        private static string ToSqlDate(DateTime _value)
        {
            return "'" + _value.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture) + "'";
        }

        #endregion

        #region Strata

        // Each stratum of a quota gets the respondents its equation selects, with the increment
        // they add to the quota: the number answered to the increment question, or 1. These
        // statements go into the quota procedures of QuotaCalculationTask.

        /// <summary>
        /// Inserts the stratum's respondents into Stratum.
        /// </summary>
        public string BuildStrataWithInsertFromTempQuery(string _condition, ParsingResult _result, int _stratumId, int _quotaId, string _incrementQuestion)
        {
            return InsertIntoStratum(_condition, _result, _stratumId, _quotaId, _incrementQuestion, null);
        }

        /// <summary>
        /// The same for one respondent, written as a quoted literal ('@ResRespondent' for the
        /// procedure's parameter once the caller unquotes it).
        /// </summary>
        public string buildStrataQuerySingleRespondentWithInsertFromTempQuery(string _condition, ParsingResult _result, int _stratumId, string _respondent, int _quotaId, string _incrementQuestion)
        {
            return InsertIntoStratum(_condition, _result, _stratumId, _quotaId, _incrementQuestion, RespondentIs(_respondent));
        }

        /// <summary>
        /// The same for the respondents of #PrecompiledRespondent (PcResRespondent).
        /// </summary>
        public string BuildStrataQueryPrecompiledRespondentWithInsertFromTempQuery(string _condition, ParsingResult _result, int _stratumId, int _quotaId, string _incrementQuestion)
        {
            return InsertIntoStratum(_condition, _result, _stratumId, _quotaId, _incrementQuestion, "resps.ResRespondent IN (SELECT PcResRespondent FROM #PrecompiledRespondent)");
        }

        /// <summary>
        /// The same for the respondents of one interviewer (the procedure's @userId) when
        /// _interviewerOnly, else for all.
        /// </summary>
        public string buildStrataQuerySingleInterviewer(string _condition, ParsingResult _result, int _stratumId, int _quotaId, bool _interviewerOnly, string _incrementQuestion)
        {
            return InsertIntoStratum(_condition, _result, _stratumId, _quotaId, _incrementQuestion, _interviewerOnly ? "ISNUMERIC(resps.ResIntervCall) = 1 AND resps.ResIntervCall = @userId" : null);
        }

        /// <summary>
        /// Fills the @TempStratum table variable (StrRespondent, IncrementValue) that the caller
        /// merges into Stratum.
        /// </summary>
        public string buildStrataQuery_SQL2008(ParsingResult _result, int _stratumId, int _quotaId, string _incrementQuestion)
        {
            return "INSERT INTO @TempStratum (StrRespondent, IncrementValue) " + BuildStrataSelect("resps.ResRespondent, " + Increment(_incrementQuestion), "", _result, null);
        }

        /// <summary>
        /// Fills #TempStratum (StrRespondent, StrStratum, StrQuotaId, IncrementValue) for one respondent.
        /// </summary>
        public string buildStrataQuerySingleRespondent_SQL2008(string _condition, ParsingResult _result, int _stratumId, string _respondent, int _quotaId, string _incrementQuestion)
        {
            return "INSERT INTO #TempStratum (StrRespondent, StrStratum, StrQuotaId, IncrementValue) "
                + BuildStrataSelect("resps.ResRespondent, " + _stratumId + ", " + _quotaId + ", " + Increment(_incrementQuestion), _condition, _result, RespondentIs(_respondent));
        }

        protected string InsertIntoStratum(string _condition, ParsingResult _result, int _stratumId, int _quotaId, string _incrementQuestion, string _restriction)
        {
            return "INSERT INTO Stratum (StrQuotaId, StrStratum, StrRespondent, IncrementValue) "
                + BuildStrataSelect(_quotaId + ", " + _stratumId + ", resps.ResRespondent, " + Increment(_incrementQuestion), _condition, _result, _restriction);
        }

        protected string BuildStrataSelect(string _columns, string _condition, ParsingResult _result, string _restriction)
        {
            string where = BuildWhere(_condition, _result, null);
            if (!string.IsNullOrEmpty(_restriction))
                where = where.Length > 0 ? _restriction + " AND " + where : _restriction;
            return "SELECT " + _columns + " FROM Respondent resps WITH(NOLOCK)" + (where.Length > 0 ? " WHERE " + where : "");
        }

        private static string RespondentIs(string _respondent)
        {
            return "resps.ResRespondent = '" + _respondent.Replace("'", "''") + "'";
        }

        protected static string Increment(string _incrementQuestion)
        {
            if (string.IsNullOrWhiteSpace(_incrementQuestion))
                return "1";
            return "ISNULL((SELECT TOP 1 CASE WHEN ISNUMERIC(RpsContent) = 1 THEN CAST(RpsContent AS int) END FROM Response WITH(NOLOCK) WHERE RpsRespondent = resps.ResRespondent AND RpsQuestion = "
                + Tools.ToSqlLiteral(_incrementQuestion.Trim().ToUpper()) + " AND RpsType = 0 ORDER BY RpsMatrix, RpsMention), 1)";
        }

        #endregion

        #region Equation

        /// <summary>
        /// The condition of an equation node on the respondent id held by _respondentColumn.
        /// </summary>
        internal string BuildCondition(EquationNode _node, string _respondentColumn)
        {
            switch (_node.Kind)
            {
                case EquationNode.NodeKind.Not:
                    return "NOT " + BuildCondition(_node.Children[0], _respondentColumn);
                case EquationNode.NodeKind.And:
                case EquationNode.NodeKind.Or:
                    List<string> parts = new List<string>();
                    foreach (EquationNode child in _node.Children)
                        parts.Add(BuildCondition(child, _respondentColumn));
                    return "(" + string.Join(_node.Kind == EquationNode.NodeKind.And ? " AND " : " OR ", parts.ToArray()) + ")";
            }
            string op = _node.Operator == "==" ? "=" : _node.Operator == "!=" ? "<>" : _node.Operator;
            if (_node.IsRespondentId)
            {
                List<string> ids = new List<string>();
                foreach (VxToken value in _node.Values)
                    ids.Add(value.getText());
                if (_node.IsEquality || _node.IsInequality)
                    return "(" + _respondentColumn + (_node.IsInequality ? " NOT IN (" : " IN (") + ToSqlList(ids) + "))";
                return "(" + _respondentColumn + " " + op + " " + Tools.ToSqlLiteral(ids[0]) + ")";
            }
            string alias = _node.Alias.getText().ToUpper();
            string content;
            if (_node.IsEquality || _node.IsInequality)
            {
                List<string> codes = GetCodes(alias, _node.Values);
                if (_node.IsEquality)
                {
                    if (codes.Count == 0)
                        return "(1 = 0)";
                    content = "RpsContent IN (" + ToSqlList(codes) + ")";
                }
                else
                {
                    content = codes.Count > 0 ? "RpsContent NOT IN (" + ToSqlList(codes) + ")" : "1 = 1";
                    ArrayList choices = new ArrayList();
                    if (OnResolveQuestionChoices != null)
                        OnResolveQuestionChoices(alias, choices);
                    if (choices.Count > 0)
                        content += " AND RpsContent IN (" + ToSqlList((string[])choices.ToArray(typeof(string))) + ")";
                }
            }
            else
            {
                content = "CASE WHEN ISNUMERIC(RpsContent) = 1 THEN CAST(RpsContent AS float) END " + op + " "
                    + double.Parse(_node.Values[0].getText(), CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
            }
            return "(" + _respondentColumn + " IN (SELECT RpsRespondent FROM Response WITH(NOLOCK) WHERE RpsQuestion = " + Tools.ToSqlLiteral(alias)
                + " AND RpsType = 0 AND " + content + "))";
        }

        /// <summary>
        /// The choice codes of the values: a code as written, a range (#2-#5) through
        /// OnResolveRangeValues.
        /// </summary>
        private List<string> GetCodes(string _alias, List<VxToken> _values)
        {
            List<string> codes = new List<string>();
            foreach (VxToken value in _values)
            {
                if (value.TokenKind != VxToken.Kind.Range)
                {
                    codes.Add(value.getText());
                    continue;
                }
                // A single choice number is resolved as the range from it to itself.
                string text = value.getText().Contains("-") ? value.getText() : value.getText() + "-" + value.getText();
                SortedListEx range = new SortedListEx();
                if (OnResolveRangeValues != null)
                    OnResolveRangeValues(_alias, text, range);
                foreach (object code in range.Values)
                    codes.Add((string)code);
            }
            return codes;
        }

        protected static string ToSqlList(IEnumerable<string> _values)
        {
            List<string> literals = new List<string>();
            foreach (string value in _values)
                literals.Add(Tools.ToSqlLiteral(value));
            return string.Join(",", literals.ToArray());
        }

        #endregion
    }
}

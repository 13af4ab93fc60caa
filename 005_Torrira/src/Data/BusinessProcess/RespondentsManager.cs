/*
 * Holds one user's working view of a project's respondents: a respondent DataSet loaded by one of
 * the InitRespondents overloads, plus a cache of per-respondent, per-question response DataSets
 * that edits change in memory. The navigation and status methods read the loaded respondent table,
 * so an InitRespondents call must come first. ReInitRespondents clears both caches and repeats the
 * last load with the remembered filter and question list. UpdateRespondent gathers the cached
 * response rows of one respondent and passes them to RespondentUpdater for saving. Bulk edits go
 * straight to the database, through either a session temporary table of target respondents or a
 * filter subquery, and the respondent-field updates also write RespondentModifLog rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Data;
using Torrira.Common.FilterLib;
using Torrira.Common.DataAccessLayer;

namespace Torrira.Data.BusinessProcess
{
    [Serializable]
    public class RespondentsManager
    {
        /// <summary>
        /// Where a respondent sits in the loaded respondent table, as worked out by
        /// RespondentPosition.
        /// </summary>
        public enum RespondentPos
        {
            First,
            Middle,
            Last
        }

        /// <summary>
        /// The member name, through ToString, is the text stored in the Action column of
        /// RespondentModifLog.
        /// </summary>
        public enum RespondentModifLogAction : int
        {
            Update,
            Reset,
            Delete,
            DeleteAll,
            AssigneCase,
            PreAssigneCase,
            UnflagCase,
            Anonymize
        }

        /// <summary>
        /// The member name, through ToString, is what callers in this class pass as the Source of a
        /// log row; every call shown here uses Browse.
        /// </summary>
        public enum ModifLogSource : int
        {
            Unknown,
            Browse,
            BrowseFindNReplace,
            SampleManagement
        }

        public enum RespondentLocation
        {
            CapiClient,
            Server
        }

        private const string RESPONSE_SEPARATOR = "\n";

        /// <summary>
        /// Cache of response DataSets keyed by ResponseKey.ToString(); each value holds the RpsType
        /// 0 rows of one respondent and one question, with a primary key on question, matrix and
        /// mention. Edits made through GetRespondentRow change these rows in place until
        /// UpdateRespondent sends them on or ClearChanges or ReInitRespondents drops them.
        /// </summary>
        private Hashtable respondentResponses = new Hashtable();
        private int projectId;
        private int userTimeZone;
        private int userId;
        /// <summary>
        /// The loaded respondent set; only table 0 is read, and it must carry a ResRespondent
        /// column. It stays null until an InitRespondents overload runs and is reset only by
        /// ReInitRespondents.
        /// </summary>
        DataSet respondents;
        string currentRespondent;

        /// <summary>
        /// The last load's filter, text filter, question list and keyword filter are kept so
        /// ReInitRespondents can repeat the same load.
        /// </summary>
        FilterDefinition latestFilter;
        string latestResFilter;
        ArrayList latestQuestionsList;
        string[] latestKeywordFilter;

        /// <summary>
        /// Records which kind of InitRespondents call made the last load, so ReInitRespondents
        /// knows which overload to call again.
        /// </summary>
        InitalizingMode initmode = InitalizingMode.WithQuestionList;

        private enum InitalizingMode
        {
            WithQuestionList = 1,
            WithoutQuestionList = 2
        }

        public RespondentsManager(int _projectId, int _userTimeZone, int _userId)
        {
            projectId = _projectId;
            userTimeZone = _userTimeZone;
            userId = _userId;
        }

        public string CurrentRespondent
        {
            get { return currentRespondent; }
            set { currentRespondent = value; }
        }

        public bool HasFilter
        {
            // True when a structured filter with content is stored or a non-empty text filter is
            // stored; either one is enough.
            get { return (((latestFilter != null) && (latestFilter.IsEmpty == false)) || (string.IsNullOrEmpty(latestResFilter) == false)); }
        }

        /// <summary>
        /// Returns false both when the respondent is not in the loaded set and when ResCompleted is
        /// NULL; only a stored true gives true. Needs a prior InitRespondents call, since the
        /// respondents set is read directly.
        /// </summary>
        public bool IsRespondentCaseCompleted(string _resRespondent)
        {
            DataRow[] resRows = respondents.Tables[0].Select("ResRespondent = '" + EscapeFilterValue(_resRespondent) + "'");
            if (resRows.Length == 0)
                return false;
            if (resRows[0]["ResCompleted"] == DBNull.Value)
                return false;
            return (bool)resRows[0]["ResCompleted"];
        }

        public void ClearChanges()
        {
            respondentResponses.Clear();
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted DataTable.Select literal, e.g.
        /// O'Neil becomes O''Neil; null turns into an empty literal.
        /// </summary>
        private static string EscapeFilterValue(string _value)
        {
            return _value == null ? string.Empty : _value.Replace("'", "''");
        }

        public int ProjectId { get { return projectId; } }

        /// <summary>
        /// Maps a respondent's row index to First, Middle or Last; an id not in the loaded set
        /// counts as First. Because the Last test runs first, a set with one row reports Last for
        /// it (index 0 &gt;= 1 - 1). With five rows, index 0 is First, 2 is Middle and 4 is Last.
        /// </summary>
        public RespondentPos RespondentPosition(string _currentRespondentID)
        {
            DataRow[] rows;
            rows = respondents.Tables[0].Select("ResRespondent = '" + EscapeFilterValue(_currentRespondentID) + "'");

            if (rows.Length == 0)
                return RespondentPos.First;

            int rowIndex;
            rowIndex = respondents.Tables[0].Rows.IndexOf(rows[0]);

            if (rowIndex >= (respondents.Tables[0].Rows.Count - 1))
                return RespondentPos.Last;
            else if (rowIndex <= 0)
                return RespondentPos.First;
            else
                return RespondentPos.Middle;
        }

        /// <summary>
        /// Returns the id of the row after the given one in table order. An unknown id, or the last
        /// row, gives back the same id, so callers can detect the end by comparing the result with
        /// the input.
        /// </summary>
        public string GetNextRespondentId(string _respondentID)
        {
            DataRow[] rows;
            rows = respondents.Tables[0].Select("ResRespondent = '" + EscapeFilterValue(_respondentID) + "'");

            if (rows.Length == 0)
                return _respondentID;

            int rowIndex;

            rowIndex = respondents.Tables[0].Rows.IndexOf(rows[0]) + 1;

            if (rowIndex < respondents.Tables[0].Rows.Count)
                return (string)respondents.Tables[0].Rows[rowIndex]["ResRespondent"];
            else
                return _respondentID;
        }

        /// <summary>
        /// Mirror of GetNextRespondentId: returns the id of the row before, or the same id when the
        /// respondent is unknown or already on the first row.
        /// </summary>
        public string GetPreviousRespondentId(string _respondentID)
        {
            DataRow[] rows;
            rows = respondents.Tables[0].Select("ResRespondent = '" + EscapeFilterValue(_respondentID) + "'");

            if (rows.Length == 0)
                return _respondentID;

            int rowIndex;

            rowIndex = respondents.Tables[0].Rows.IndexOf(rows[0]) - 1;

            if (rowIndex >= 0)
                return (string)respondents.Tables[0].Rows[rowIndex]["ResRespondent"];
            else
                return _respondentID;
        }

        /// <summary>
        /// Persists one respondent's field values together with every cached response row of that
        /// respondent. When nothing is cached, responsesChanged stays null and RespondentUpdater
        /// receives null for the responses. _resTimeZone and _resCallResult are passed by ref to
        /// RespondentUpdater, which may change them.
        /// </summary>
        public void UpdateRespondent(string respondentId, string _resphone, string _resPin, ref int _resTimeZone, DateTime _resCallBackDate, ref string _resCallResult)
        {
            DataTable responsesChanged = null;
            if (respondentResponses.Count > 0)
            {
                DataSet ds = null;

                // Takes any one cached DataSet, only so its table schema can be cloned into an
                // empty table that rows from other cached sets can be imported into.
                foreach (object o in respondentResponses.Values)
                {
                    ds = (DataSet)o;
                    break;
                }

                if (ds != null)
                {
                    responsesChanged = ds.Tables[0].Clone();
                    IDictionaryEnumerator dic = respondentResponses.GetEnumerator();

                    while (dic.MoveNext())
                    {
                        // Cache keys are ResponseKey strings; this prefix test collects every
                        // cached question of this respondent. A respondent id that is a prefix of
                        // another id also matches the key, so each row's respondent is compared
                        // too.
                        if (((string)dic.Key).StartsWith(respondentId))
                        {
                            foreach (DataRow dr in ((DataSet)dic.Value).Tables[0].Rows)
                            {
                                if (string.Equals(dr["RpsRespondent"].ToString(), respondentId, StringComparison.OrdinalIgnoreCase))
                                    responsesChanged.ImportRow(dr);
                            }
                        }
                    }
                }
            }

            RespondentUpdater.UpdateRespondent(userId, projectId, respondentId, _resphone, _resPin, ref _resTimeZone, _resCallBackDate, ref _resCallResult, responsesChanged, userTimeZone);
        }

        /// <summary>
        /// Sets the mode and forgets every remembered filter and question list, so each overload
        /// starts from a clean state and stores only what it uses.
        /// </summary>
        private void InitMode(InitalizingMode _mode)
        {
            initmode = _mode;
            latestResFilter = null;
            latestFilter = null;
            latestQuestionsList = null;
            latestKeywordFilter = null;
        }

        public DataSet InitRespondents(string _resFilter)
        {
            // The overload runs first: its InitMode switches the mode to WithQuestionList and
            // clears the remembered filter, so the mode and filter are set after it returns.
            DataSet ds = InitRespondents(_resFilter, null);
            InitMode(InitalizingMode.WithoutQuestionList);
            latestResFilter = _resFilter;
            return ds;
        }

        /// <summary>
        /// Loads respondents with a text filter and a question list. The query runs only while
        /// respondents is null; a set that is already loaded is returned as it is, and
        /// ReInitRespondents sets it to null to force a new load.
        /// </summary>
        public DataSet InitRespondents(string _resFilter, ArrayList _questions)
        {
            InitMode(InitalizingMode.WithQuestionList);
            if (respondents == null)
            {
                latestResFilter = _resFilter;
                latestQuestionsList = _questions;
                respondents = Respondents.FindRespondent(projectId, _questions, userTimeZone, _resFilter);
            }

            return respondents;
        }

        /// <summary>
        /// Same caching rule as the text-filter overload, but the load goes through
        /// Respondents.GetRespondents with a structured filter; this is the filter that
        /// DeleteAllRespondents later reuses.
        /// </summary>
        public DataSet InitRespondents(FilterDefinition _filter, ArrayList _questions)
        {
            InitMode(InitalizingMode.WithQuestionList);
            if (respondents == null)
            {
                latestFilter = _filter;
                latestQuestionsList = _questions;
                respondents = Respondents.GetRespondents(projectId, _filter, _questions, userTimeZone);
            }

            return respondents;
        }

        /// <summary>
        /// Structured filter plus keyword filter; storing latestKeywordFilter makes
        /// ReInitRespondents pick this overload again.
        /// </summary>
        public DataSet InitRespondents(FilterDefinition _filter, ArrayList _questions, string[] _keyWordFilter)
        {
            InitMode(InitalizingMode.WithQuestionList);
            if (respondents == null)
            {
                latestFilter = _filter;
                latestKeywordFilter = _keyWordFilter;
                latestQuestionsList = _questions;
                respondents = Respondents.GetRespondents(projectId, _filter, _questions, userTimeZone, _keyWordFilter);
            }

            return respondents;
        }

        public DataSet GetRespondents { get { return respondents; } }

        /// <summary>
        /// Builds a jagged array for one respondent and question: matrixLength slots, each a string
        /// array sized by the question's MaxAnswers. A question with MatrixLength 0 or less still
        /// gets one slot. Response data comes from the cache, or is fetched and cached on first
        /// use, so later RegisterResponse edits change the same rows.
        /// </summary>
        public object[] GetResponseMatrix(ResponseKey _rKey)
        {
            DBQuestion q;
            q = QuestionnaireManager.GetQuestionnaireForProject(projectId).GetQuestionByAlias(_rKey.QuestionId);

            int matrixLength = 1;
            if (q.MatrixLength > 0)
                matrixLength = q.MatrixLength;

            object[] responseMatrix = new object[matrixLength];
            for (int i = 0; i < matrixLength; i++)
            {
                responseMatrix[i] = new string[q.MaxAnswers];
            }

            DataSet resData;
            if (respondentResponses.ContainsKey(_rKey.ToString()) == false)
            {
                resData = FetchResponseData(_rKey.RespondentId, _rKey.QuestionId);
                respondentResponses.Add(_rKey.ToString(), resData);
            }
            else
            {
                resData = (DataSet)respondentResponses[_rKey.ToString()];
            }

            // Stored matrix and mention numbers start at 1, so a row with RpsMatrix 2 and
            // RpsMention 3 fills responseMatrix[1][2]. A NULL content becomes an empty string, and
            // positions without a row stay null. Rows must stay within matrixLength and MaxAnswers
            // or the indexing goes out of range.
            for (int i = 0; i < resData.Tables[0].Rows.Count; i++)
            {
                DataRow dr = resData.Tables[0].Rows[i];
                int rMatrix = (int)dr["RpsMatrix"] - 1;
                int rMention = (int)dr["RpsMention"] - 1;
                string tmpRes = string.Empty;

                if (dr["RpsContent"] != DBNull.Value)
                    tmpRes = (string)dr["RpsContent"];

                ((string[])responseMatrix[rMatrix])[rMention] = tmpRes;
            }
            return responseMatrix;
        }

        /// <summary>
        /// Changes only the cached row's open-ended text; nothing reaches the database until
        /// UpdateRespondent collects the cached rows of this respondent.
        /// </summary>
        public void RegisterResponseOpenEnded(string _respondentId, string _questionId, int _matrixIndex, int _mentionIndex, string _newValue)
        {
            DataRow dr = GetRespondentRow(_respondentId, _questionId, _matrixIndex, _mentionIndex);
            dr["RpsOpened"] = _newValue;
        }

        /// <summary>
        /// Changes only the cached row's content; like the open-ended variant, it is saved through
        /// UpdateRespondent.
        /// </summary>
        public void RegisterResponseChanges(string _respondentId, string _questionId, int _matrixIndex, int _mentionIndex, string _newValue)
        {
            DataRow dr = GetRespondentRow(_respondentId, _questionId, _matrixIndex, _mentionIndex);
            dr["RpsContent"] = _newValue;
        }

        /// <summary>
        /// Returns the cached row for a zero-based matrix and mention position and creates it when
        /// absent. For matrix 0 and mention 2, the lookup key is (question, 1, 3), which matches
        /// the stored numbering. A new row is added to the cached table with RpsType 0 and zeroed
        /// collectMode and modifiedBy, so UpdateRespondent later picks it up like a fetched row.
        /// </summary>
        private DataRow GetRespondentRow(string _respondentId, string _questionId, int _matrixIndex, int _mentionIndex)
        {
            ResponseKey rKey;
            rKey = new ResponseKey(_respondentId, _questionId);

            DataSet ds = null;
            if (respondentResponses.ContainsKey(rKey.ToString()))
                ds = (DataSet)respondentResponses[rKey.ToString()];

            if (ds == null)
            {
                ds = FetchResponseData(_respondentId, _questionId);
                respondentResponses.Add(rKey.ToString(), ds);
            }

            int nMatrix = _matrixIndex + 1;
            int nMention = _mentionIndex + 1;
            object[] key = new object[] { _questionId, nMatrix, nMention };

            DataRow dr = null;
            // Rows.Contains and Rows.Find rely on the primary key that FetchResponseData sets on
            // question, matrix and mention.
            if (ds.Tables[0].Rows.Contains(key))
                dr = ds.Tables[0].Rows.Find(key);
            else
            {
                dr = ds.Tables[0].NewRow();

                dr["RpsRespondent"] = _respondentId;
                dr["RpsQuestion"] = _questionId;
                dr["RpsMatrix"] = nMatrix;
                dr["RpsMention"] = nMention;
                dr["RpsType"] = 0;
                dr["projectId"] = projectId;
                dr["collectMode"] = 0;
                dr["modifiedBy"] = 0;
                ds.Tables[0].Rows.Add(dr);
            }

            return dr;
        }

        /// <summary>
        /// Reads the RpsType 0 rows of one respondent and question, ordered by matrix then mention.
        /// The primary key leaves out the respondent because each set holds a single respondent; it
        /// is what lets GetRespondentRow find a row by position.
        /// </summary>
        private DataSet FetchResponseData(string _respondentId, string _questionId)
        {
            string strQuery;
            strQuery = "SELECT * FROM Response " +
                        "WHERE RpsRespondent = @RpsRespondent " +
                        "AND RpsQuestion = @RpsQuestion " +
                        "AND RpsType = 0 " +
                        " ORDER BY  RpsMatrix, RpsMention ";

            DataSet ds = BaseBusinessClass.CreateProjectDbClient(projectId).ExecuteQuery(strQuery,
                new VxDbParameter(VxDbType.Text, "@RpsRespondent", _respondentId),
                new VxDbParameter(VxDbType.Text, "@RpsQuestion", _questionId));
            DataColumn[] pk = new DataColumn[3];
            pk[0] = ds.Tables[0].Columns["RpsQuestion"];
            pk[1] = ds.Tables[0].Columns["RpsMatrix"];
            pk[2] = ds.Tables[0].Columns["RpsMention"];
            ds.Tables[0].PrimaryKey = pk;
            return ds;
        }

        /// <summary>
        /// Builds the question list from every question of the project's questionnaire, in index
        /// order, and delegates to the overload.
        /// </summary>
        public DataSet GetRespondentResponses(string _resRespondent)
        {
            ArrayList questions = new ArrayList();

            {
                DBQuestionnaire q;
                q = QuestionnaireManager.GetQuestionnaireForProject(projectId);
                for (int i = 0; i < q.QuestionCount; i++)
                {
                    questions.Add(q.GetQuestionByIndex(i));
                }
            }

            return GetRespondentResponses(_resRespondent, questions);
        }

        /// <summary>
        /// Returns one summary row per question in _questions, whether or not the respondent
        /// answered it. RpsContent holds the matrix-1 contents joined in mention order with no
        /// separator, so mentions "1" and "3" give "13". RpsOpened holds the non-empty open-ended
        /// texts joined by newlines. RpsPosition carries the question's Position.
        /// </summary>
        public DataSet GetRespondentResponses(string _resRespondent, ArrayList _questions)
        {
            string requeteSql = @"SELECT [RpsRespondent]
			                        ,[RpsQuestion]
			                        ,[RpsMatrix]
			                        ,[RpsMention]
			                        ,[RpsContent]
			                        ,[RpsOpened]
			                        ,[RpsType]
			                        ,[projectId]
			                        ,[collectMode]
			                        ,[modifiedBy]
			                        ,[modified]
		                        FROM [Response]
		                        WHERE RpsRespondent = @RpsRespondent AND RpsType = 0		";

            DataSet dsResponses = BaseBusinessClass.CreateProjectDbClient(projectId).ExecuteQuery(requeteSql,
                new VxDbParameter(VxDbType.Text, "@RpsRespondent", _resRespondent));

            DataSet dsConcatResponses = dsResponses.Clone();
            dsConcatResponses.Tables[0].Columns.Add(new DataColumn("RpsPosition", typeof(int)));

            foreach (DBQuestion q in _questions)
            {
                DataRow dr = dsConcatResponses.Tables[0].NewRow();
                int pos = q.Position;
                string resOpened = QuestionValue(dsResponses, q.Alias);
                string resType = QuestionOpenEnd(dsResponses, q.Alias);

                dr["RpsPosition"] = pos;
                dr["RpsRespondent"] = _resRespondent;
                dr["RpsQuestion"] = q.Alias;
                dr["RpsContent"] = resOpened;
                dr["RpsOpened"] = resType;

                dsConcatResponses.Tables[0].Rows.Add(dr);
            }

            dsConcatResponses.Tables[0].TableName = "ConcatResponses";
            // The key on RpsQuestion lets callers use Rows.Find by alias; a question list that
            // repeats an alias makes setting this key throw, because the values must be unique.
            DataColumn[] pk = new DataColumn[1];
            pk[0] = dsConcatResponses.Tables[0].Columns["RpsQuestion"];
            dsConcatResponses.Tables[0].PrimaryKey = pk;

            return dsConcatResponses;
        }

        /// <summary>
        /// Only matrix 1 is read; NULL contents are skipped, and a question with no rows gives an
        /// empty string.
        /// </summary>
        private string QuestionValue(DataSet _responses, string _questAlias)
        {
            string v = "";
            DataRow[] drs;
            drs = _responses.Tables[0].Select
                ("RpsQuestion = '" + EscapeFilterValue(_questAlias) + "' AND RpsMatrix = 1", "RpsMention ASC");

            foreach (DataRow dr in drs)
            {
                if (dr["RpsContent"] != DBNull.Value)
                    v += (string)dr["RpsContent"];
            }

            return v;
        }

        /// <summary>
        /// Open-ended texts that are NULL or empty are dropped before joining, so no blank lines
        /// appear; with no texts, the result is an empty string.
        /// </summary>
        private string QuestionOpenEnd(DataSet _responses, string _questAlias)
        {
            DataRow[] drs;
            drs = _responses.Tables[0].Select
                ("RpsQuestion = '" + EscapeFilterValue(_questAlias) + "' AND RpsMatrix = 1", "RpsMention ASC");

            List<string> openEndedResults = new List<string>();

            foreach (DataRow dr in drs)
            {
                if (dr["RpsOpened"] != DBNull.Value && !string.IsNullOrEmpty(dr["RpsOpened"].ToString()))
                    openEndedResults.Add((string)dr["RpsOpened"]);
            }


            return string.Join(RESPONSE_SEPARATOR, openEndedResults.ToArray());
        }

        /// <summary>
        /// The temporary table #TargetRespondents lives only in the database session that created
        /// it, so one client is created here and passed to both the table writer and the UPDATE.
        /// Only "Mention" and "OpenEnd" run an update; any other _searchFrom value leaves the
        /// responses unchanged.
        /// </summary>
        public void FindAndReplaceCode(string _questionAlias, string _targetType, string _searchFrom, string _searchedCode, string _newcode, int _currentUser)
        {
            VxDbClient projectDbClient = BaseBusinessClass.CreateProjectDbClient(projectId, false, true);

            WriteTargetRespondent(projectDbClient, _targetType);
            if (_searchFrom == "Mention")
                FindAndReplaceCodeToTarget(projectDbClient, _questionAlias, _searchedCode, _newcode, _currentUser);
            if (_searchFrom == "OpenEnd")
                FindAndReplaceCodeFromOpenEnd(projectDbClient, _questionAlias, _searchedCode, _newcode, _currentUser);

            projectDbClient.CloseConnection();
        }


        /// <summary>
        /// Example : Find " nyc" (or "%nyc%") and Replace "ny"
        /// </summary>
        private void FindAndReplaceCodeToTarget(VxDbClient _projectDbClient, string _questionAlias, string _searchedCode, string _newcode, int _currentUser)
        {
            string strQuery = @" UPDATE Response 
                                 SET   
                                    RpsContent = @NewRpsContent, 
                                    modifiedBy = @modifiedBy, 
                                    modified = GETUTCDATE() 
                                 FROM #TargetRespondents as target 
                                 WHERE target.ResRespondent = Response.RpsRespondent AND 
                                       RpsContent = @SearchedCode AND 
                                       RpsQuestion = @RpsQuestion AND 
                                       RpsType = 0;";

            VxDbParameter[] pars = {
                new VxDbParameter(VxDbType.Text, "@NewRpsContent", _newcode),
                new VxDbParameter(VxDbType.Text, "@modifiedBy", _currentUser),
                new VxDbParameter(VxDbType.Text, "@SearchedCode", _searchedCode),
                new VxDbParameter(VxDbType.Text, "@RpsQuestion", _questionAlias)
            };

            _projectDbClient.ExecuteNonQuery(strQuery, pars);
        }

        /// <summary>
        /// Matches RpsOpened with LIKE, so _searchedCode may carry % wildcards, e.g. "%nyc%"
        /// matches any open-ended text containing nyc. On a match, the coded RpsContent, not the
        /// open-ended text, is replaced with _newcode.
        /// </summary>
        private void FindAndReplaceCodeFromOpenEnd(VxDbClient _projectDbClient, string _questionAlias, string _searchedCode, string _newcode, int _currentUser)
        {
            string strQuery = @" UPDATE Response 
                                 SET   
                                    RpsContent = @NewRpsContent, 
                                    modifiedBy = @modifiedBy, 
                                    modified = GETUTCDATE() 
                                 FROM #TargetRespondents as target 
                                 WHERE target.ResRespondent = Response.RpsRespondent AND 
                                       RpsOpened LIKE @SearchedCode AND 
                                       RpsQuestion = @RpsQuestion AND 
                                       RpsType = 0;";

            VxDbParameter[] pars = {
                new VxDbParameter(VxDbType.Text, "@NewRpsContent", _newcode),
                new VxDbParameter(VxDbType.Text, "@modifiedBy", _currentUser),                
                new VxDbParameter(VxDbType.Text, "@SearchedCode", _searchedCode),
                new VxDbParameter(VxDbType.Text, "@RpsQuestion", _questionAlias)
            };

            _projectDbClient.ExecuteNonQuery(strQuery, pars);
        }


        /// <summary>
        /// Same session pattern as FindAndReplaceCode: the target table and the UPDATE must share
        /// projectDbClient for the temporary table to be visible.
        /// </summary>
        public void ApplyCodeTo(string _questionAlias, string _targetType, string _newcode, int _currentUser)
        {
            VxDbClient projectDbClient = BaseBusinessClass.CreateProjectDbClient(projectId, false, true);

            WriteTargetRespondent(projectDbClient, _targetType);

            ApplyCodeToTarget(projectDbClient, _questionAlias, _newcode, _currentUser);

            projectDbClient.CloseConnection();
        }

        /// <summary>
        /// Only "All" and "Selection" create and fill #TargetRespondents.
        /// </summary>
        private void WriteTargetRespondent(VxDbClient _projectDbClient, string _targetType)
        {
            if (_targetType == "All")
            {
                WriteTargetRespondent_All(_projectDbClient);
            }
            else if (_targetType == "Selection")
            {
                WriteTargetRespondent_Selected(_projectDbClient);
            }
        }

        /// <summary>
        /// Example : Replace everything by "ny"
        /// </summary>
        private void ApplyCodeToTarget(VxDbClient _projectDbClient, string _questionAlias, string _newcode, int _currentUser)
        {
            string strQuery = @" UPDATE Response 
                                 SET   
                                    RpsContent = @NewRpsContent, 
                                    modifiedBy = @modifiedBy, 
                                    modified = GETUTCDATE() 
                                 FROM #TargetRespondents as target 
                                 WHERE target.ResRespondent = Response.RpsRespondent AND 
                                       RpsQuestion = @RpsQuestion AND 
                                       RpsType = 0;";

            VxDbParameter[] pars = {
                new VxDbParameter(VxDbType.Text, "@NewRpsContent", _newcode),
                new VxDbParameter(VxDbType.Text, "@modifiedBy", _currentUser),                
                new VxDbParameter(VxDbType.Text, "@RpsQuestion", _questionAlias)
            };

            _projectDbClient.ExecuteNonQuery(strQuery, pars);
        }

        /// <summary>
        /// Sends one batch of INSERT statements, one per loaded respondent, with quotes doubled
        /// inside each literal. The list comes from the in-memory respondent set, so it follows the
        /// current filter, not the whole table.
        /// </summary>
        private void WriteTargetRespondent_All(VxDbClient _projectDbClient)
        {
            CreateTargetRespondentsTable(_projectDbClient);
            string insertTemplate = "INSERT INTO #TargetRespondents ( ResRespondent ) VALUES ( '{0}' );\r\n";
            StringBuilder bdInsert = new StringBuilder();

            foreach (DataRow dr in GetRespondents.Tables[0].Rows)
            {
                bdInsert.Append(string.Format(insertTemplate, dr["ResRespondent"].ToString().Replace("'", "''")));
            }
            _projectDbClient.ExecuteNonQuery(bdInsert.ToString());
        }

        /// <summary>
        /// Needs an IsSelected column in the loaded respondent table. With nothing selected, the
        /// insert is skipped and the table stays empty, so the later UPDATE changes no rows.
        /// </summary>
        private void WriteTargetRespondent_Selected(VxDbClient _projectDbClient)
        {
            CreateTargetRespondentsTable(_projectDbClient);

            DataRow[] drs = GetRespondents.Tables[0].Select(" IsSelected = 1");

            string insertTemplate = "INSERT INTO #TargetRespondents ( ResRespondent ) VALUES ( '{0}' );\r\n";
            StringBuilder bdInsert = new StringBuilder();

            foreach (DataRow dr in drs)
            {
                bdInsert.Append(string.Format(insertTemplate, dr["ResRespondent"].ToString().Replace("'", "''")));
            }

            if (bdInsert.Length > 0)
            {
                _projectDbClient.ExecuteNonQuery(bdInsert.ToString());
            }
        }

        /// <summary>
        /// SELECT INTO with a false condition creates #TargetRespondents with the column type of
        /// Respondent.ResRespondent and no rows.
        /// </summary>
        private void CreateTargetRespondentsTable(VxDbClient _projectDbClient)
        {
            string createTableStatement = "SELECT ResRespondent INTO #TargetRespondents FROM Respondent WHERE 1=0;";
            _projectDbClient.ExecuteNonQuery(createTableStatement);
        }


        /// <summary>
        /// Returns the response rows of one question whose content exactly equals _filterBy,
        /// limited to respondents matched by the filter, or to all respondents when no filter is
        /// given.
        /// </summary>
        public DataSet GetResponse(string _filterBy, string _questionAlias, FilterDefinition _filterDefinition)
        {
            string strQuery = "";
            if (_filterDefinition != null)
                strQuery = Respondents.GetFilteredRespondentQuery(projectId, _filterDefinition, false, userTimeZone);
            else
                strQuery = "SELECT ResRespondent, projectId, Location FROM Respondent";
            
            // The inner query is aliased resp and joined on resp.resRespondent, so a filter query
            // must return a ResRespondent column. The default query returns ResRespondent,
            // projectId and Location from Respondent.
            strQuery = " SELECT RpsRespondent, RpsQuestion, RpsMatrix, RpsMention, RpsContent, resp.projectId, Location " +
                        " FROM Response INNER JOIN " +
                        " (" + strQuery + ") resp on Response.RpsRespondent = resp.resRespondent " +
                        " WHERE  RpsQuestion = @QuestionAlias AND  RpsContent = @RpsContent ";
            VxDbClient projectDbClient = BaseBusinessClass.CreateProjectDbClient(projectId, false, true);
            return projectDbClient.ExecuteQuery(strQuery,
            new VxDbParameter(VxDbType.Text, "@QuestionAlias", _questionAlias),
            new VxDbParameter(VxDbType.Text, "@RpsContent", _filterBy)
                );
        }

        /// <summary>
        /// Updates a single response cell and stamps it with source 'Browse'. Returns the affected
        /// row count, which is 0 when that cell has no row. No log row is written here.
        /// </summary>
        public int UpdateResponse(string _respondent, string _questionAlias, long _matrix, int _mention, string _data, int _userId)
        {
            VxDbClient projectDbClient = BaseBusinessClass.CreateProjectDbClient(projectId, false, true);
            int res = projectDbClient.ExecuteNonQuery(
                    @"UPDATE [Response] SET  [RpsContent] = @RpsContent, modifiedBy=@modifiedBy,modified = GETUTCDATE(),source = 'Browse' 
                                         WHERE [RpsRespondent] = @RpsRespondent AND [RpsQuestion] = @RpsQuestion 
                                         AND [RpsMatrix] = @RpsMatrix AND [RpsMention] = @RpsMention                            
                                        ",
                            new VxDbParameter(VxDbType.Text, "@RpsContent", _data),
                            new VxDbParameter(VxDbType.Text, "@RpsRespondent", _respondent),
                            new VxDbParameter(VxDbType.Text, "@RpsQuestion", _questionAlias),
                            new VxDbParameter(VxDbType.Text, "@RpsMatrix", _matrix),
                            new VxDbParameter(VxDbType.Text, "@RpsMention", _mention),
                            new VxDbParameter(VxDbType.Text, "@modifiedBy", _userId)
                        );
            return res;
        }

        /// <summary>
        /// Replaces every response of the question whose content exactly equals _filterBy, for
        /// respondents matched by the filter, or for all respondents when no filter is given. When
        /// the question alias is TZONE, compared without regard to case, the respondents'
        /// ResTimeZone is changed the same way, using the same subquery. Returns only the number of
        /// response rows updated.
        /// </summary>
        public int UpdateAllResponses(string _filterBy, string _replaceBy, string _questionAlias, FilterDefinition _filterDefinition, int _modifiedBy, DateTime _modified)
        {
            string resQuery = "";
            if (_filterDefinition != null)
                resQuery = Respondents.GetFilteredRespondentQuery(projectId, _filterDefinition, true, userTimeZone);
            else
                resQuery = "SELECT ResRespondent FROM Respondent";
            
            string strQuery = @"UPDATE [Response] SET  [RpsContent] = @NewRpsContent, modifiedBy = @modifiedBy, modified = @modified, source = 'Browse' 
                                FROM [Response] WHERE [RpsRespondent] IN (" + resQuery + @")
                                AND [RpsQuestion] = @QuestionAlias AND [RpsContent] = @RpsContent";

            VxDbClient projectDbClient = BaseBusinessClass.CreateProjectDbClient(projectId, false, true);
            int res = projectDbClient.ExecuteNonQuery(strQuery,
                            new VxDbParameter(VxDbType.Text, "@QuestionAlias", _questionAlias),
                            new VxDbParameter(VxDbType.Text, "@RpsContent", _filterBy),
                            new VxDbParameter(VxDbType.Text, "@NewRpsContent", _replaceBy),
                            new VxDbParameter(VxDbType.Text, "@modifiedBy", _modifiedBy),
                            new VxDbParameter(VxDbType.Text, "@modified", _modified)
                        );
            if (_questionAlias.ToUpper() == "TZONE")
                UpdateRespondentsTimeZone(_filterBy, _replaceBy, resQuery, _modifiedBy);

            return res;
        }

        /// <summary>
        /// Updates one respondent's time zone, then logs the change with the caller's old value;
        /// the log call reuses the same client.
        /// </summary>
        public int UpdateRespondentTimeZone(string _respondentId, string _timeZone, string _oldTimeZone, int _userId)
        {
            VxDbClient projectDbClient = BaseBusinessClass.CreateProjectDbClient(projectId, false, true);
            int res = projectDbClient.ExecuteNonQuery(@"UPDATE [Respondent] SET [ResTimeZone] = @ResTimeZone, modified=GETUTCDATE(), modifiedBy=@modifiedBy WHERE [ResRespondent] = @Respondent",
                            new VxDbParameter(VxDbType.Text, "@Respondent", _respondentId),
                            new VxDbParameter(VxDbType.Text, "@modifiedBy", _userId),
                            new VxDbParameter(VxDbType.Text, "@ResTimeZone", _timeZone)
                      );

            WriteRespondentModifLog(_respondentId, RespondentModifLogAction.Update, "ResTimeZone", _timeZone, _oldTimeZone, ModifLogSource.Browse.ToString(), _userId, DateTime.UtcNow, projectDbClient);
            return res;
        }

        /// <summary>
        /// Same pattern as UpdateRespondentTimeZone, applied to ResCodeResult.
        /// </summary>
        public int UpdateRespondentCodeResult(string _respondentId, string _codeResult, string _oldResult, int _userId)
        {
            VxDbClient projectDbClient = BaseBusinessClass.CreateProjectDbClient(projectId, false, true);
            int res = projectDbClient.ExecuteNonQuery(@"UPDATE [Respondent] SET [ResCodeResult] = @ResCodeResult, modified=GETUTCDATE(), modifiedBy=@modifiedBy WHERE [ResRespondent] = @Respondent",
                            new VxDbParameter(VxDbType.Text, "@Respondent", _respondentId),
                            new VxDbParameter(VxDbType.Text, "@modifiedBy", _userId),
                            new VxDbParameter(VxDbType.Text, "@ResCodeResult", _codeResult)
                      );

            WriteRespondentModifLog(_respondentId, RespondentModifLogAction.Update, "ResCodeResult", _codeResult, _oldResult, ModifLogSource.Browse.ToString(), _userId, DateTime.UtcNow, projectDbClient);
            return res;
        }

        /// <summary>
        /// The filter is cloned, or a new one is made, so clearing ResultCodes leaves the caller's
        /// filter unchanged; resQuery then selects the filtered respondents whose result code is
        /// _codeResult. The S_RES response is updated through UpdateAllResponses with the original
        /// filter.
        /// </summary>
        public int UpdateRespondentsCodeResult(string _codeResult, string _replaceBy, FilterDefinition _filterDefinition, int _userId)
        {
            string resQuery = "";
            FilterDefinition tempFilter = null;
            if (_filterDefinition != null)
                tempFilter = (FilterDefinition)_filterDefinition.Clone();
            else
                tempFilter = new FilterDefinition();

            tempFilter.ResultCodes.Clear();
            tempFilter.ResultCodes.Add(_codeResult);

            resQuery = Respondents.GetFilteredRespondentQuery(projectId, tempFilter, true, userTimeZone);

            UpdateAllResponses(_codeResult, _replaceBy, "S_RES", _filterDefinition, userId, DateTime.Now);

            string strQuery = @"UPDATE [Respondent] SET [ResCodeResult] = @ResCodeResult, modified=GETUTCDATE(), modifiedBy=@modifiedBy WHERE [ResRespondent] IN ( " + resQuery + " )";
            VxDbClient projectDbClient = BaseBusinessClass.CreateProjectDbClient(projectId, false, true);

            // The log rows are written before the update; resQuery was built with ResultCodes
            // holding only _codeResult, so running it after the change could select a different
            // set of respondents.
            WriteRespondentsModifLog(resQuery, RespondentModifLogAction.Update, "ResCodeResult", _replaceBy, _codeResult, ModifLogSource.Browse.ToString(), _userId, DateTime.UtcNow, string.Empty, projectDbClient);

            return projectDbClient.ExecuteNonQuery(strQuery,
                              new VxDbParameter(VxDbType.Text, "@ResCodeResult", _replaceBy),
                              new VxDbParameter(VxDbType.Text, "@modifiedBy", _userId)
                          );
        }

        /// <summary>
        /// Also logs before updating. The log covers every respondent returned by _respondentQuery,
        /// while the update also requires ResTimeZone to equal _timeZone.
        /// </summary>
        public int UpdateRespondentsTimeZone(string _timeZone, string _replaceBy, string _respondentQuery, int _userId)
        {
            string strQuery = string.Format(@"UPDATE [Respondent] SET [ResTimeZone] = @ResTimeZone, modified=GETUTCDATE(), modifiedBy=@modifiedBy 
                            WHERE [ResRespondent] IN ( {0} ) AND ResTimeZone = @OldResTimeZone", _respondentQuery);

            VxDbClient projectDbClient = BaseBusinessClass.CreateProjectDbClient(projectId, false, true);

            WriteRespondentsModifLog(_respondentQuery, RespondentModifLogAction.Update, "ResTimeZone", _replaceBy, _timeZone, ModifLogSource.Browse.ToString(), _userId, DateTime.UtcNow, string.Empty, projectDbClient);

            return projectDbClient.ExecuteNonQuery(strQuery,
                              new VxDbParameter(VxDbType.Text, "@ResTimeZone", _replaceBy),
                              new VxDbParameter(VxDbType.Text, "@OldResTimeZone", _timeZone),
                              new VxDbParameter(VxDbType.Text, "@modifiedBy", _userId)
                          );
        }

        /// <summary>
        /// Works only when the last load used a structured filter; after a text-filter load,
        /// latestFilter is null and nothing is deleted. The loaded respondent set is not touched;
        /// ReInitRespondents reloads it.
        /// </summary>
        public void DeleteAllRespondents()
        {
            if (latestFilter == null)
                return;

            string strQuery = Respondents.GetFilteredRespondentQuery(projectId, latestFilter, true, userTimeZone);
            // Narrows the filter query's select list to ResRespondent, so it can serve as the
            // single-column list of an IN clause.
            strQuery = strQuery.Replace("resps.*", "resps.ResRespondent as ResRespondent");
            strQuery = "DELETE FROM Respondent WHERE ResRespondent IN (" + strQuery + ")";

            VxDbClient projectDbClient = BaseBusinessClass.CreateProjectDbClient(projectId);
            projectDbClient.ExecuteNonQuery(strQuery);
        }

        /// <summary>
        /// Clears the loaded set, the response cache and the current respondent, then repeats the
        /// last load. The WithoutQuestionList test comes first, because that mode's stored text
        /// filter would otherwise match the text-filter branch.
        /// </summary>
        public void ReInitRespondents()
        {
            respondents = null;
            respondentResponses.Clear();
            currentRespondent = "";
            if (initmode == InitalizingMode.WithoutQuestionList)
            {
                InitRespondents(latestResFilter);
            }
            else if (latestKeywordFilter != null)
            {
                // The reload passes the question list stored by the earlier call.
                InitRespondents(latestFilter, latestQuestionsList, latestKeywordFilter);
            }
            else if (latestResFilter != null)
            {
                InitRespondents(latestResFilter, latestQuestionsList);
            }
            else
            {
                InitRespondents(latestFilter, latestQuestionsList);
            }
        }

        /// <summary>
        /// Counts respondents with ResCompleted = 1 among those selected by the filter query built
        /// for the Quota process type. The scalar is read as text and converted, so a NULL count
        /// would fail to convert.
        /// </summary>
        public int GetUnflaggedRespondentCount(FilterDefinition _filterDefinition)
        {
            FilterDefinition fd = _filterDefinition;

            RespondentSqlStatementGeneratorFromFilter resMgr = new RespondentSqlStatementGeneratorFromFilter(
                                                                        ProjectId,
                                                                        fd,
                                                                        userTimeZone,
                                                                        (int)RespondentSqlStatementGeneratorFromFilter.SqlGeneratorProcessType.Quota,
                                                                       false);

            string strQuery = resMgr.GetFilteredRespondentQuery(true);
            strQuery = "SELECT COUNT(*) FROM [Respondent] WHERE [ResCompleted] = 1 " +
                        "AND [ResRespondent] IN (" + strQuery + ")";

            VxDbClient projectDbClient = BaseBusinessClass.CreateProjectDbClient(projectId);
            return System.Convert.ToInt32(projectDbClient.ExecuteQuery(strQuery).Tables[0].Rows[0][0].ToString());
        }

        /// <summary>
        /// Writes one log row per call. For ResCallbackDate, the values are formatted on the server
        /// with CONVERT style 120, which gives the yyyy-mm-dd hh:mi:ss form. A null new or old
        /// value is stored as an empty string.
        /// </summary>
        internal static void WriteRespondentModifLog(string _respondent, RespondentModifLogAction _action, string _field, string _newValue, string _oldValue, string _source, int _modifiedBy, DateTime _modified, string _comment, VxDbClient _projectDbClient)
        {
            string strQuery = "INSERT INTO RespondentModifLog (Respondent, [Action], FieldName, FieldValue, OldFieldValue, Source, modifiedBy, modified , [Comment]) " +
                                            "VALUES (@Respondent, @Action, @FieldName, @FieldValue, @OldFieldValue, @Source, @modifiedBy, @modified,@comment)";
            if (_field == "ResCallbackDate")
            {
                strQuery = "INSERT INTO RespondentModifLog (Respondent, [Action], FieldName, FieldValue, OldFieldValue, Source, modifiedBy, modified , [Comment]) " +
                                      "VALUES (@Respondent, @Action, @FieldName,CONVERT(CHAR(20),@FieldValue,120),CONVERT(CHAR(20),@OldFieldValue,120), @Source, @modifiedBy, @modified,@comment)";
            }

            VxDbParameter[] pars = {
                    new VxDbParameter(VxDbType.Text, "@Respondent", _respondent),
                    new VxDbParameter(VxDbType.Text, "@Action", _action.ToString()),
                    new VxDbParameter(VxDbType.Text, "@FieldName", _field),
                    new VxDbParameter(VxDbType.Text, "@FieldValue", _newValue == null ? "" : _newValue.Replace("'","''")),
                    new VxDbParameter(VxDbType.Text, "@OldFieldValue", _oldValue == null ? "" :_oldValue.Replace("'", "''") ),
                    new VxDbParameter(VxDbType.Text, "@Source", _source),
                    new VxDbParameter(VxDbType.Text, "@modifiedBy", _modifiedBy),
                    new VxDbParameter(VxDbType.Text, "@comment", _comment),
                    new VxDbParameter(VxDbType.Text, "@modified", _modified)
                };

            _projectDbClient.ExecuteNonQuery(strQuery, pars);
        }

        /// <summary>
        /// Writes one log row for every respondent returned by _filterQuery, by INSERT ... SELECT.
        /// The filter query is placed into the statement with string.Format at {0}, and the
        /// remaining values travel as parameters shared by all rows.
        /// </summary>
        internal static void WriteRespondentsModifLog(
            string _filterQuery,
            RespondentModifLogAction _action,
            string _field,
            string _newValue,
            string _oldValue,
            string _source,
            int _modifiedBy,
            DateTime _modified,
            string _comment,
            VxDbClient _projectDbClient
        )
        {
            string strQuery = "INSERT INTO RespondentModifLog (Respondent, [Action], FieldName, FieldValue, OldFieldValue, Source, modifiedBy, modified , [Comment]) " +
                                        "SELECT ResRespondent, @Action, @FieldName, @FieldValue, @OldFieldValue, @Source, @modifiedBy, @modified,@comment " +
                                        "FROM Respondent WHERE ResRespondent in ({0})";

            if (_field == "ResCallbackDate")
            {
                strQuery = "INSERT INTO RespondentModifLog (Respondent, [Action], FieldName, FieldValue, OldFieldValue, Source, modifiedBy, modified , [Comment]) " +
                                       "SELECT ResRespondent, @Action, @FieldName,CONVERT(CHAR(20),@FieldValue,120),CONVERT(CHAR(20),@OldFieldValue,120), @Source, @modifiedBy, @modified,@comment " +
                                       "FROM Respondent WHERE ResRespondent in ({0})";
            }

            VxDbParameter[] pars = {
                    new VxDbParameter(VxDbType.Text, "@Action", _action.ToString()),
                    new VxDbParameter(VxDbType.Text, "@FieldName", _field),
                    new VxDbParameter(VxDbType.Text, "@FieldValue", _newValue == null ? "" : _newValue.Replace("'","''")),
                    new VxDbParameter(VxDbType.Text, "@OldFieldValue", _oldValue == null ? "" : _oldValue.Replace("'", "''")),
                    new VxDbParameter(VxDbType.Text, "@Source", _source),
                    new VxDbParameter(VxDbType.Text, "@modifiedBy", _modifiedBy),
                    new VxDbParameter(VxDbType.Text, "@comment", _comment),
                    new VxDbParameter(VxDbType.Text, "@modified", _modified)
                };

            _projectDbClient.ExecuteNonQuery(string.Format(strQuery, _filterQuery), pars);
        }

        /// <summary>
        /// Convenience overload that logs with an empty comment.
        /// </summary>
        internal static void WriteRespondentModifLog(string _respondent, RespondentModifLogAction _action, string _field, string _newValue, string _oldValue, string _source, int _modifiedBy, DateTime _modified, VxDbClient _projectDbClient)
        {
            WriteRespondentModifLog(_respondent, _action, _field, _newValue, _oldValue, _source, _modifiedBy, _modified, "", _projectDbClient);
        }

        internal static void WriteResponseModifLog(string _respondent, string _questionAlias, long _matrix, int _mention, string _content, string _oldContent, string _openEnd, string _oldOpenEnd, string _source, int _modifiedBy, DateTime _modified, VxDbClient _projectDbClient)
        {
        }

    }
}

/*
 * Builds SQL text for a view of one question's open-ended responses, runs it against the project
 * database, and writes codes back into the Response table. Every query builder starts from a
 * respondent query, which comes from RespondentSqlStatementGeneratorFromFilter when a filter is
 * set and is a plain select on respondent otherwise. It may splice selected-question columns into
 * that query, then wraps it in a join with the Response rows of viewConfig.QuestionID and adds
 * keyword, open-code and matrix conditions. The three DataSet readers add grid columns and call
 * FillPreCode, which refills two hashtables of space-joined codes that GetPrecode reads
 * afterwards. The write methods first fill the session temp table #TargetRespondents on their own
 * client, then run stored procedures or UPDATE ... FROM #TargetRespondents statements on that same
 * client before closing it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Web;
using System.Xml.Serialization;
using Torrira.Business.IntegrationService.Data;
using Torrira.Common.DataAccessLayer;
using Torrira.Common.FilterLib;
using Torrira.Data;
using Torrira.Parser;
namespace Torrira.Business.Respondents.Views
{
    /// <summary>
    /// One instance serves one question view: it keeps precode caches filled by the latest DataSet
    /// read, plus the record of which keys GetPrecode has already handed out with returnOnce.
    /// </summary>
    public class RespondentsViewManager
    {
        /// <summary>
        /// Supplies ProjectId, QuestionID, QuestionnaireId, MatrixIndex, UserTimeZone and UserId,
        /// which every query builder and write method reads.
        /// </summary>
        private readonly ViewConfig viewConfig;
        /// <summary>
        /// May be null, in which case every builder falls back to a plain select on respondent;
        /// when it is set and its Equation is null, the builders set Equation to an empty string on
        /// this shared object before generating SQL.
        /// </summary>
        private readonly FilterDefinition filter;
        /// <summary>
        /// Items are cast to DBQuestion in the foreach loops; each one becomes an extra computed
        /// column named after its alias. A null or empty list means no extra columns are added.
        /// </summary>
        private ArrayList SelectedQuestions { get; set; }
        /// <summary>
        /// Maps a respondent id to its trimmed rpsContent codes joined by single spaces in mention
        /// order, across every matrix read; cleared and refilled by each FillPreCode call.
        /// </summary>
        private readonly Hashtable precodeList = new Hashtable();
        /// <summary>
        /// Same as precodeList, but keyed by respondent id and matrix joined with an underscore,
        /// e.g. "105_2", so each matrix row keeps its own codes.
        /// </summary>
        private readonly Hashtable precodeListWithMatrix = new Hashtable();
        /// <summary>
        /// Respondent ids already returned by GetPrecode with returnOnce set; FillPreCode does not
        /// clear it, so an id handed out once stays handed out for the life of this instance.
        /// </summary>
        private List<string> returnedRespondents = new List<string>();
        /// <summary>
        /// Matrix-qualified keys ("respondent_matrix") already returned by GetPrecode with
        /// returnOnce set, kept for the life of this instance like returnedRespondents.
        /// </summary>
        private List<string> returnedRespondentsWithMatrix = new List<string>();
        /// <summary>
        /// Constructor. It requires all the needed parameters to work with.
        /// </summary>
        /// <param name="_viewConfig">viewConfig instance as collected from the viewsXml file.</param>
        /// <param name="_filter">The local filter.</param>
        /// <param name="selectedQuestions">The questions to show as additional columns.</param>
        public RespondentsViewManager(ViewConfig _viewConfig, FilterDefinition _filter, ArrayList selectedQuestions)
        {
            // The filter and question list are kept by reference, so the Equation normalisation
            // done later by the builders is visible to the caller's filter object.
            viewConfig = _viewConfig;
            filter = _filter;
            SelectedQuestions = selectedQuestions;
            returnedRespondents = new List<string>();
            returnedRespondentsWithMatrix = new List<string>();
        }
        /// <summary>
        /// Get the distinct matrix from the response of the question.
        /// </summary>
        /// <returns>
        /// The list of the distinct matrix as a DataTable.
        /// </returns>
        public DataTable GetRpsMatrixList()
        {
            // Each public reader creates its own project client from viewConfig.ProjectId; none of
            // them shares a connection with another call.
            VxDbClient projectDbClient = BaseBusinessClass.CreateProjectDbClient(viewConfig.ProjectId);
            // Returns one row per matrix index of the question that has non-empty open text; the
            // question id travels as a parameter here instead of being concatenated.
            string queryRps = "SELECT DISTINCT RpsMatrix FROM Response WHERE RpsQuestion = @RpsQuestion  AND RpsOpened IS NOT NULL AND RpsOpened <> ''";
            VxDbParameter[] param = new[]{
                new VxDbParameter(VxDbType.Text, "@RpsQuestion", viewConfig.QuestionID)
            };
            DataSet questionnaireDS = projectDbClient.ExecuteQuery(queryRps, param);
            // Only the first result table is used; its single column is RpsMatrix.
            return questionnaireDS.Tables[0];
        }
        /// <summary>
        /// Counts joined respondent-response rows, not distinct respondents:
        /// COUNT(Respondents.resrespondent) runs over the join, so one respondent with three
        /// matching mentions adds three. queryRespIdsParams are passed straight to the execution
        /// for any parameters the generated filter SQL contains.
        /// </summary>
        public int RowCount(KeyWordFilter _keyWordsFilter, bool _withOpenCode, VxDbParameter[] queryRespIdsParams)
        {
            var projectDbClient = BaseBusinessClass.CreateProjectDbClient(viewConfig.ProjectId);
            string queryRps = GetExtractionQueryForCount(_keyWordsFilter, _withOpenCode);
            DataSet ds = projectDbClient.ExecuteQuery(queryRps, queryRespIdsParams);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                // SQL Server's COUNT returns int, so the boxed cell unboxes to int directly; a
                // missing table or row yields 0 below.
                return (int)ds.Tables[0].Rows[0][0];
            }
            return 0;
        }
        /// <summary>
        /// Returns one ResRespondent, RpsMention pair per matching response row; the reader is
        /// returned still open, so closing it falls to the caller.
        /// </summary>
        public VxDataReader GetAllRespondentIdAndMention(KeyWordFilter _keyWordsFilter, bool _withOpenCode)
        {
            VxDbClient projectDbClient = BaseBusinessClass.CreateProjectDbClient(viewConfig.ProjectId);
            // The true argument selects the respondent-and-mention column list instead of DISTINCT
            // respondent ids.
            string queryRps = GetExtractionQueryForSelectAll(_keyWordsFilter, _withOpenCode, true);
            VxDataReader respondentsList = projectDbClient.ExecuteReader(queryRps);
            return respondentsList;
        }
        /// <summary>
        /// Returns one page of the list: the inner query numbers rows with ROW_NUMBER over
        /// _sortedField and the outer query keeps RowNum between _currentRowCount and
        /// _currentRowCount + _dataPortionSize.
        /// </summary>
        public DataSet GetPartialRespondents(KeyWordFilter _keyWordsFilter, int _currentRowCount, int _dataPortionSize, string _sortedField, bool _withOpenCode)
        {
            var projectDbClient = BaseBusinessClass.CreateProjectDbClient(viewConfig.ProjectId);
            string queryRps = GetExtractionQuery(_keyWordsFilter, _currentRowCount, _dataPortionSize, _sortedField, _withOpenCode);
            DataSet respondentsDS = projectDbClient.ExecuteQuery(queryRps);
            // These columns start empty for every row; IsSelected is only added on this paged
            // path, while the other two readers add just the last three.
            respondentsDS.Tables[0].Columns.Add(new DataColumn("IsSelected", Type.GetType("System.Boolean")));
            respondentsDS.Tables[0].Columns.Add(new DataColumn("IsModified", Type.GetType("System.String")));
            respondentsDS.Tables[0].Columns.Add(new DataColumn("PreCode", Type.GetType("System.String")));
            respondentsDS.Tables[0].Columns.Add(new DataColumn("EditablePreCode", Type.GetType("System.String")));
            // FillPreCode reads the Resrespondent column of the rows just fetched, so it must run
            // after the query and after the extra columns exist for callers that fill PreCode from
            // GetPrecode.
            FillPreCode(respondentsDS);
            return respondentsDS;
        }
        /// <summary>
        /// Returns the whole filtered list in one DataSet, with language text joined in and the
        /// Recoded flag computed against the question's AttO choices; options is handed to the
        /// filter SQL generator.
        /// </summary>
        public DataSet GetRespondents(KeyWordFilter keyWordsFilter, bool withOpenCode, RespondentFilterGeneratorOptions options, VxDbParameter[] queryRespIdsParams = null)
        {
            VxDbClient projectDbClient = BaseBusinessClass.CreateProjectDbClient(viewConfig.ProjectId);
            string queryRps = GetExtractionQuery(keyWordsFilter, withOpenCode, options);
            // queryRespIdsParams defaults to null and is passed through unchanged for any
            // parameters the generated respondent SQL contains.
            DataSet respondentsDS = projectDbClient.ExecuteQuery(queryRps, queryRespIdsParams);
            respondentsDS.Tables[0].Columns.Add(new DataColumn("IsModified", Type.GetType("System.String")));
            respondentsDS.Tables[0].Columns.Add(new DataColumn("PreCode", Type.GetType("System.String")));
            respondentsDS.Tables[0].Columns.Add(new DataColumn("EditablePreCode", Type.GetType("System.String")));
            FillPreCode(respondentsDS);
            return respondentsDS;
        }
        /// <summary>
        /// Loads the rows of one respondent for the configured question; mentionId 0 (the default)
        /// keeps every mention, a positive value keeps only that mention.
        /// </summary>
        public DataSet GetSpecificRespondentResponses(int respondentId, int mentionId = 0)
        {
            VxDbClient projectDbClient = BaseBusinessClass.CreateProjectDbClient(viewConfig.ProjectId);
            string queryRps = GetExtractionQuery(respondentId, mentionId);
            // @Questionnaire and @Alias feed the #TempChoiceTable insert at the start of the batch
            // built by GetExtractionQuery(int, int); the response SQL itself carries no
            // parameters.
            DataSet respondentsDS = projectDbClient.ExecuteQuery(queryRps, new VxDbParameter(VxDbType.Integer, "@Questionnaire", viewConfig.QuestionnaireId),
                new VxDbParameter(VxDbType.VarChar, "@Alias", viewConfig.QuestionID));
            respondentsDS.Tables[0].Columns.Add(new DataColumn("IsModified", Type.GetType("System.String")));
            respondentsDS.Tables[0].Columns.Add(new DataColumn("PreCode", Type.GetType("System.String")));
            respondentsDS.Tables[0].Columns.Add(new DataColumn("EditablePreCode", Type.GetType("System.String")));
            FillPreCode(respondentsDS);
            return respondentsDS;
        }

        /// <summary>
        /// Builds a batch that creates #TempChoiceTable from the question's AttO codes and then
        /// selects the single respondent's response rows with the Recoded flag, without row
        /// numbering or language join.
        /// </summary>
        private string GetExtractionQuery(int respondentId, int mentionId)
        {
            // Get the respondents 
            var definitionFilterSql = new RespondentSqlStatementGeneratorFromFilter(viewConfig.ProjectId, filter, viewConfig.UserTimeZone, 0, false);
            string respondentQuery;
            if (filter != null)
            {
                // The generator was built with this same filter object, so Equation is normalised
                // before GetFilteredRespondentQuery reads it; the change stays on the shared
                // filter.
                if(filter.Equation == null)
                {
                    filter.Equation = "";
                }
                respondentQuery = definitionFilterSql.GetFilteredRespondentQuery();
            }
            else
            {
                // With no filter every respondent is a candidate; the respondent id restriction is
                // applied afterwards by wrapping this query.
                respondentQuery = "select * from respondent";
            }

            //insert the question in the query
            if (SelectedQuestions != null && SelectedQuestions.Count > 0)
            {
                // GetSelectedQuestion returns one correlated subquery column per selected
                // question, each ending in "as [alias]".
                string selectedQuestion = GetSelectedQuestion();
                if (!string.IsNullOrEmpty(selectedQuestion))
                {
                    // The columns go in just before the first case-insensitive "from respondent";
                    // the respondent query has to contain that text, because IndexOf returning -1
                    // makes Insert throw ArgumentOutOfRangeException.
                    respondentQuery = respondentQuery.Insert(respondentQuery.IndexOf("from respondent", 0, StringComparison.OrdinalIgnoreCase), " ," + selectedQuestion + " ");
                }
            }

            //Add the selected respondent
            respondentQuery = "select * from (" + respondentQuery + ") resps where resps.ResRespondent = " + respondentId.ToString() + " ";

            // we add the condition on the question
            string questionWhere = "";
            // questionWhere is still empty at this point, so no "or " is prepended and the
            // condition below starts the clause.
            if (questionWhere.Length > 0)
            {
                questionWhere += "or ";
            }
            // Restricts the response rows to this question and respondent; QuestionID is placed
            // inside quotes and the respondent id is written as a number.
            questionWhere += "rp.rpsQuestion='" + viewConfig.QuestionID + "' AND rp.rpsrespondent  = " + respondentId.ToString() + " ";
            // A mentionId of 0 or less adds nothing, so every mention of the respondent is
            // returned.
            if (mentionId > 0)
            {
                questionWhere += " AND rp.RpsMention  = " + mentionId.ToString() + " ";
            }

            if (questionWhere.Length > 0)
            {
                // Wraps the conditions in parentheses after RpsType=0 so the AND binds to the
                // whole group; this text becomes the WHERE of the inner response select.
                questionWhere = " where RpsType=0 AND (" + questionWhere + ")";
            }
            else
            {
                questionWhere = " where rpsrespondent=-1";
            }

            // Create the query to the responses
            var sqlResult = new StringBuilder();
            // An empty KeyWordFilter leaves only the default non-empty open-text test, false skips
            // the open-code condition, and addRowNum false selects Language, IntervId, IntervName
            // and Recoded and left-joins #TempChoiceTable, which the returned batch creates first.
            GenerateResponseQuery(new KeyWordFilter(), respondentQuery, questionWhere, sqlResult, false, false);
            string responseQuery = sqlResult.ToString();
            // The response query marks recoded answers against the question's choices.
            return ("CREATE TABLE #TempChoiceTable (Choice char(10)); INSERT INTO #TempChoiceTable SELECT Code FROM QuestionCode WHERE Questionnaire = @Questionnaire AND Alias = @Alias AND AttO = 1; SELECT * FROM (" + responseQuery + ") source ");
        }

        /// <summary>
        /// Builds the full list batch: creates #TempChoiceTable and #TempLanguagesTable, fills
        /// them, then selects the filtered responses left-joined to the language table on the
        /// respondent's language id.
        /// </summary>
        private string GetExtractionQuery(KeyWordFilter filterExpression, bool withOpenCode, RespondentFilterGeneratorOptions options)
        {
            // Get the respondents 
            var definitionFilterSql = new RespondentSqlStatementGeneratorFromFilter(viewConfig.ProjectId, filter, options, viewConfig.UserTimeZone, 0, false);

            // Get the language, then do a LEFT JOIN (could have done a WHERE EXISTS, but does not seem to be widely supported by the OR Mappers)
            string languageQueryPart = string.Format("CREATE TABLE #TempChoiceTable (Choice char(10)); INSERT INTO #TempChoiceTable SELECT Code FROM QuestionCode WHERE Questionnaire = {0} AND Alias = '{1}' AND AttO = 1;", viewConfig.QuestionnaireId, viewConfig.QuestionID);
            // Holds language positions and their display text; the final select joins
            // source.Language to LangId.
            string languagesCreateQuery = "CREATE TABLE #TempLanguagesTable (LangId int, LangText nvarchar(4000));";
            // Reads each language of the questionnaire's LANG question: the code's position
            // becomes LangId and the label text in the matching language becomes LangText, ordered
            // by that text.
            string languagesQuery = "INSERT INTO #TempLanguagesTable select distinct qc.position as LangId ,cast(LC.Text as nvarchar(4000)) as text  ";
            languagesQuery += "from questioncode QC,LabelContent LC ";
            // QuestionnaireId is written into the SQL as a number.
            languagesQuery += "where LC.Questionnaire = " + viewConfig.QuestionnaireId.ToString() + " ";

            languagesQuery += "and QC.alias='LANG' ";
            languagesQuery += "and QC.Questionnaire = LC.Questionnaire ";
            languagesQuery += "and QC.Label = LC.Id ";
            languagesQuery += "and LC.Language = QC.code ";
            languagesQuery += "order by cast(LC.Text as nvarchar(4000));\r\n";
            // When the questionnaire yields no languages, two rows with LangId 1 and 2 and
            // placeholder texts are inserted, so respondents with language 1 or 2 still get a
            // LangText from the LEFT JOIN.
            languagesQuery += @"DECLARE @Count AS INT 
SELECT @Count = COUNT(*) FROM #TempLanguagesTable; 
IF(@Count = 0) 
BEGIN 
INSERT INTO #TempLanguagesTable 
SELECT 1, '##Global_Language1##' 
INSERT INTO #TempLanguagesTable 
SELECT 2, '##Global_Language2##' 
END 
";

            string respondentQuery;
            // Same respondent-query choice as the other builders, except that this generator was
            // also given options.
            if (filter != null)
            {
                if (filter.Equation == null)
                {
                    filter.Equation = "";
                }
                respondentQuery = definitionFilterSql.GetFilteredRespondentQuery();
            }
            else
            {
                respondentQuery = "select * from respondent";
            }

            //insert the question in the query
            if (SelectedQuestions != null && SelectedQuestions.Count > 0)
            {
                string selectedQuestion = GetSelectedQuestion();

                // An empty string from GetSelectedQuestion leaves the respondent query untouched.
                if (!string.IsNullOrEmpty(selectedQuestion))
                {
                    //here does not work because order by is before 
                    //excpted for languageFilter
                    if (respondentQuery.IndexOf("from\r\n(", 0, StringComparison.OrdinalIgnoreCase) > 0)
                    {
                        respondentQuery = respondentQuery.Insert(respondentQuery.IndexOf("from\r\n(", 0, StringComparison.OrdinalIgnoreCase), " ," + selectedQuestion + " ");
                    }
                    else
                    {
                        respondentQuery = respondentQuery.Insert(respondentQuery.IndexOf("from respondent", 0, StringComparison.OrdinalIgnoreCase), " ," + selectedQuestion + " ");
                    }
                }
            }
            // we add the condition on the question
            string questionWhere = "";
            if (questionWhere.Length > 0)
            {
                questionWhere += "or ";
            }
            // QuestionID is concatenated inside quotes; no respondent or mention restriction
            // applies in this list query.
            questionWhere += "rp.rpsQuestion='" + viewConfig.QuestionID + "' ";
            if (questionWhere.Length > 0)
            {
                questionWhere = " where RpsType=0 AND (" + questionWhere + ")";
            }
            else
            {
                questionWhere = " where rpsrespondent=-1";
            }

            // Create the query to the responses
            var sqlResult = new StringBuilder();
            // addRowNum false gives the language, interviewer and Recoded columns that the
            // language join and the grid read.
            GenerateResponseQuery(filterExpression, respondentQuery, questionWhere, sqlResult, withOpenCode, false);
            string responseQuery = sqlResult.ToString();
            // The outer select keeps every response row; rows whose Language has no LangId match
            // get null LangId and LangText from the LEFT JOIN.
            return languageQueryPart + languagesCreateQuery + languagesQuery + " SELECT * FROM (" + responseQuery + ") source LEFT JOIN #TempLanguagesTable on source.Language = #TempLanguagesTable.LangId";

        }

        /// <summary>
        /// Rebuilds both precode caches for the rows of a result: one query fetches every type-0
        /// code of the configured question for all respondents in the result, ordered by mention,
        /// and each code is appended to the respondent's entry and to the respondent-and-matrix
        /// entry.
        /// </summary>
        private void FillPreCode(DataSet _partialRespondents)
        {
            // Clearing first means the caches only ever describe the most recent result passed in.
            precodeList.Clear();
            precodeListWithMatrix.Clear();
            // An empty result leaves both caches empty and runs no query.
            if (_partialRespondents.Tables[0].Rows.Count == 0)
            {
                return;
            }
            // The questionnaire is loaded on every call, even for the same project.
            DBQuestionnaire questionnaire = QuestionnaireManager.GetQuestionnaireForProject(viewConfig.ProjectId);
            DBQuestion question = questionnaire.GetQuestionByAlias(viewConfig.QuestionID);
            // Codes are only cached for multiple-answer questions; for a single-answer question or
            // an unknown alias GetPrecode returns an empty string.
            if (question == null || !question.IsMultiple)
            {
                return;
            }
            var projectDbClient = BaseBusinessClass.CreateProjectDbClient(viewConfig.ProjectId);
            var response = new StringBuilder();
            response.AppendLine("SELECT rpsRespondent, rpsContent,RpsMatrix FROM Response WHERE");
            // A positive MatrixIndex limits the codes to that matrix; otherwise codes of every
            // matrix are read and the matrix-keyed cache keeps them apart.
            if (viewConfig.MatrixIndex > 0)
            {   //if viewConfig.Matrix > 0
                response.AppendLine(" rpsMatrix = " + viewConfig.MatrixIndex.ToString() + "AND ");
            }   //we retrieve all the matrix
            response.AppendLine("   rpsQuestion ='" + viewConfig.QuestionID + "' ");
            response.AppendLine("  AND rpsType = 0 ");
            response.AppendLine("  AND (");
            bool first = true;
            // Adds one OR term per result row; a respondent with several mention rows appears
            // several times, which only repeats the same condition.
            foreach (DataRow dr in _partialRespondents.Tables[0].Rows)
            {
                if (!first)
                {
                    response.Append(" OR ");
                }
                first = false;

                // The Resrespondent cell is cast to string, so the result column must hold
                // strings; each id is quoted as a string literal.
                response.Append("RpsRespondent = '" + (string)dr["Resrespondent"] + "'");
            }

            // Ordering by RpsMention makes each concatenation follow mention order: mention 1 "12"
            // and mention 2 "7" give "12 7".
            response.AppendLine(") ORDER BY RpsMention");

            VxDataReader drp =
                projectDbClient.ExecuteReader(response.ToString());
            while (drp.Read())
            {
                string respondentId = (string)drp[drp.GetOrdinal("rpsRespondent")];
                string preCode = (string)drp[drp.GetOrdinal("rpsContent")];
                long matrixId = drp.GetInt64(drp.GetOrdinal("RpsMatrix"));
                // Trimming drops padding around the stored code before it is joined.
                preCode = preCode.Trim();

                // for with matrix
                if (precodeListWithMatrix.ContainsKey(respondentId + "_" + matrixId.ToString()))
                {
                    precodeListWithMatrix[respondentId + "_" + matrixId.ToString()] = precodeListWithMatrix[respondentId + "_" + matrixId.ToString()]?.ToString() + " " + preCode;
                }
                else
                {
                    precodeListWithMatrix.Add(respondentId + "_" + matrixId.ToString(), preCode);
                }

                // if no matrix
                if (precodeList.ContainsKey(respondentId))
                {
                    // The respondent-only entry collects codes from every matrix read, e.g. "12"
                    // in matrix 1 and "7" in matrix 2 give "12 7".
                    precodeList[respondentId] = precodeList[respondentId]?.ToString() + " " + preCode;
                }
                else
                {
                    precodeList.Add(respondentId, preCode);
                }
            }
            // The reader is closed only after every row has been copied into the caches.
            drp.Close();
        }

        /// <summary>
        /// Reads the caches filled by the last FillPreCode call: matrix 0 uses the respondent's
        /// codes across all matrices, any other matrix uses the "respondent_matrix" key. With
        /// returnOnce set, a key yields its codes on the first request only and an empty string
        /// afterwards, so a grid with several mention rows of one respondent shows the codes once;
        /// for example GetPrecode("105", returnOnce: true) gives "12 7" and then "".
        /// </summary>
        public string GetPrecode(string respondentId, int mention = 0, bool returnOnce = false, long matrix = 0)
        {
            if (matrix != 0)
            {
                // Without returnOnce the cached codes are returned on every call and nothing is
                // recorded.
                if (precodeListWithMatrix.ContainsKey(respondentId + "_" + matrix.ToString()) && !returnOnce)
                {
                    return (string)precodeListWithMatrix[respondentId + "_" + matrix.ToString()];
                }
                else if (precodeListWithMatrix.ContainsKey(respondentId + "_" + matrix.ToString()) && !returnedRespondentsWithMatrix.Contains(respondentId + "_" + matrix.ToString()))
                {
                    if (returnOnce)
                    {
                        // Recording the key before returning makes every later returnOnce request
                        // for it fall through to the empty string.
                        returnedRespondentsWithMatrix.Add(respondentId + "_" + matrix.ToString());
                        return (string)precodeListWithMatrix[respondentId + "_" + matrix.ToString()];
                    }
                }
            }
            else
            {
                // Same rule as the matrix branch, applied to the respondent-only cache and
                // returnedRespondents.
                if (precodeList.ContainsKey(respondentId) && !returnOnce)
                {
                    return (string)precodeList[respondentId];
                }
                else if (precodeList.ContainsKey(respondentId) && !returnedRespondents.Contains(respondentId))
                {
                    if (returnOnce)
                    {
                        returnedRespondents.Add(respondentId);
                        return (string)precodeList[respondentId];
                    }
                }
            }
            // Reached when the key is not cached, or when returnOnce is set and the key was
            // already returned.
            return string.Empty;
        }
        /// <summary>
        /// Builds the count query for RowCount with the same question condition as the list
        /// queries; the generator gets RespondentQueryHelper.Options and the true argument of
        /// GetFilteredRespondentQuery.
        /// </summary>
        private string GetExtractionQueryForCount(KeyWordFilter _filterExpression, bool _withOpenCode)
        {
            // Get the respondents 
            var definitionFilterSql = new RespondentSqlStatementGeneratorFromFilter(viewConfig.ProjectId, filter, RespondentQueryHelper.Options, viewConfig.UserTimeZone, 0, false);
            string respondentQuery;
            if (filter != null)
            {
                if (filter.Equation == null)
                {
                    filter.Equation = "";
                }
                respondentQuery = definitionFilterSql.GetFilteredRespondentQuery(true);
            }
            else
            {
                // Without a filter only resrespondent is selected, the one respondent column the
                // count query reads.
                respondentQuery = "select resrespondent from respondent";
            }
            // we add the condition on the question
            string questionWhere = "";
            if (questionWhere.Length > 0)
            {
                questionWhere += "or ";
            }
            // QuestionID is placed inside quotes; the count covers every mention of the question,
            // narrowed later by keyword, open-code and matrix conditions.
            questionWhere += "rp.rpsQuestion='" + viewConfig.QuestionID + "' ";
            if (questionWhere.Length > 0)
            {
                questionWhere = " where RpsType=0 AND (" + questionWhere + ")";
            }
            else
            {
                questionWhere = " where rpsrespondent=-1";
            }
            // Create the query to the responses
            var sqlResult = new StringBuilder();
            // The count text mirrors the joins and conditions of the list query so RowCount
            // corresponds to the rows the list builders return.
            GenerateResponseQueryRowCount(_filterExpression, respondentQuery, questionWhere, sqlResult, _withOpenCode);

            return (sqlResult.ToString());
        }

        /// <summary>
        /// Returns a query for the distinct open texts of the question among the filtered
        /// respondents; no keyword filter is applied, only the non-empty open-text test, open codes
        /// and matrix.
        /// </summary>
        public string GetExtractionQueryForKeyWords(bool _withOpenCode)
        {
            // Get the respondents 
            var definitionFilterSql = new RespondentSqlStatementGeneratorFromFilter(viewConfig.ProjectId, filter, viewConfig.UserTimeZone, 0, false);
            string respondentQuery;
            if (filter != null)
            {
                if (filter.Equation == null)
                {
                    filter.Equation = "";
                }
                // Passes true to GetFilteredRespondentQuery, as the other builders do whose outer
                // query reads only respondent ids.
                respondentQuery = definitionFilterSql.GetFilteredRespondentQuery(true);
            }
            else
            {
                respondentQuery = "select resrespondent from respondent";
            }

            // we add the condition on the question
            string questionWhere = "";
            if (questionWhere.Length > 0)
            {
                questionWhere += "or ";
            }
            questionWhere += "rp.rpsQuestion='" + viewConfig.QuestionID + "' ";

            if (questionWhere.Length > 0)
            {
                questionWhere = " where RpsType=0 AND (" + questionWhere + ")";
            }
            else
            {
                questionWhere = " where rpsrespondent=-1";
            }

            // Create the query to the responses
            var sqlResult = new StringBuilder();
            // GenerateResponseKeywordExtract takes no KeyWordFilter, so every non-empty open text
            // of the question is returned once.
            GenerateResponseKeywordExtract(respondentQuery, questionWhere, sqlResult, _withOpenCode);

            return sqlResult.ToString();
        }

        /// <summary>
        /// Lists the selected-question columns for the outer SELECT as "Respondents.alias," lines,
        /// each wrapped in line breaks; they resolve because GetSelectedQuestion put the same
        /// aliases into the respondent query.
        /// </summary>
        string GetSelectedQuestionAlias()
        {
            var result = new StringBuilder();
            foreach (DBQuestion question in SelectedQuestions)
            {
                result.Append("\r\n");

                result.Append(string.Format("Respondents.{0},", question.Alias));

                result.Append("\r\n");
            }
            // Drops the last ",\r\n": for aliases Q1 and Q2 the result is
            // "\r\nRespondents.Q1,\r\n\r\nRespondents.Q2". Callers only reach this with at least
            // one selected question, since an empty list would make the length negative.
            result.Length = result.Length - 3;
            return result.ToString();
        }

        /// <summary>
        /// Builds one parenthesised expression per selected question that concatenates its answers
        /// in matrix 1, read from Response by correlating RpsRespondent with the outer
        /// ResRespondent, and names it [alias]; the result is meant to be inserted into a
        /// respondent query before its FROM.
        /// </summary>
        string GetSelectedQuestion()
        {
            var result = new StringBuilder();
            foreach (DBQuestion question in SelectedQuestions)
            {
                result.Append("\r\n");

                result.Append("(");

                result.Append("\r\n");
                // With MaxAnswers 3 the expression concatenates mentions 1, 2 and 3, each followed
                // by a space, e.g. "A B C ".
                if (question.MaxAnswers > 0)
                {
                    for (int i = 1; i <= question.MaxAnswers; i++)
                    {
                        // ISNULL turns a missing mention into an empty string so one absent answer
                        // does not make the whole concatenation NULL.
                        result.AppendLine("     ISNULL(( SELECT RpsContent FROM Response where RpsRespondent = ResRespondent AND RpsQuestion='" + question.Alias + "' AND RpsMatrix = 1 AND RpsMention = " + i.ToString() + " AND RpsType=0 ),'') + ' '   +");
                    }
                    // Removes the trailing "+" and its line break (three characters when the
                    // newline is \r\n), leaving the last mention term unterminated.
                    result.Length = result.Length - 3;
                }
                else
                {
                    // A MaxAnswers of 0 or less reads only mention 1, without the trailing space.
                    result.AppendLine("     ISNULL(( SELECT RpsContent FROM Response where RpsRespondent = ResRespondent AND RpsQuestion='" + question.Alias + "' AND RpsMatrix = 1 AND RpsMention = 1 AND RpsType=0 ),'')");
                }

                result.Append("\r\n");

                // The alias is bracketed so it can be used as the column name and later referenced
                // as Respondents.alias.
                result.Append(string.Format(") as [{0}] ,", question.Alias));

                result.Append("\r\n");

            }
            // Removes the ",\r\n" after the last column, so the list ends with "as [alias] ";
            // callers only call this when SelectedQuestions has items.
            result.Length = result.Length - 3;
            return result.ToString();
        }

        /// <summary>
        /// Builds the paged list query: the response select carries a ##ROWNUMBER## placeholder
        /// that is replaced here with ROW_NUMBER ordered by _sortedField, and the outer select
        /// keeps one RowNum range.
        /// </summary>
        private string GetExtractionQuery(KeyWordFilter _filterExpression, int _currentRowCount, int _dataPortionSize, string _sortedField, bool _withOpenCode)
        {
            // Get the respondents 
            var definitionFilterSql = new RespondentSqlStatementGeneratorFromFilter(viewConfig.ProjectId, filter, viewConfig.UserTimeZone, 0, false);
            string respondentQuery;
            if (filter != null)
            {
                if (filter.Equation == null)
                {
                    filter.Equation = "";
                }
                respondentQuery = definitionFilterSql.GetFilteredRespondentQuery();
            }
            else
            {
                respondentQuery = "select * from respondent";
            }
            //insert the question in the query
            if (SelectedQuestions != null && SelectedQuestions.Count > 0)
            {
                // The subquery columns are inserted before the first "from respondent", which the
                // respondent query needs to contain.
                string selectQuestionAlias = GetSelectedQuestion();

                if (!string.IsNullOrEmpty(selectQuestionAlias))
                {
                    respondentQuery = respondentQuery.Insert(respondentQuery.IndexOf("from respondent", 0, StringComparison.OrdinalIgnoreCase), " ," + selectQuestionAlias + " ");
                }
            }
            // we add the condition on the question
            string questionWhere = "";
            if (questionWhere.Length > 0)
            {
                questionWhere += "or ";
            }
            questionWhere += "rp.rpsQuestion='" + viewConfig.QuestionID + "' ";

            if (questionWhere.Length > 0)
            {
                questionWhere = " where RpsType=0 AND (" + questionWhere + ")";
            }
            else
            {
                questionWhere = " where rpsrespondent=-1";
            }

            // Create the query to the responses
            var sqlResult = new StringBuilder();
            // addRowNum takes its default of true, so the select starts with the ##ROWNUMBER##
            // placeholder and ResIntervCall instead of the language and Recoded columns.
            GenerateResponseQuery(_filterExpression, respondentQuery, questionWhere, sqlResult, _withOpenCode);
            string responseQuery = sqlResult.ToString();
            // _sortedField is written into the ORDER BY as given, so it must name a column or
            // expression valid in that select; the placeholder has to be replaced before
            // execution.
            responseQuery = responseQuery.Replace("##ROWNUMBER##", "ROW_NUMBER() OVER( ORDER BY " + _sortedField + " ) as RowNum");
            // BETWEEN is inclusive at both ends: _currentRowCount 1 and _dataPortionSize 50 give
            // RowNum 1 through 51.
            int endRow = _currentRowCount + _dataPortionSize;
            return "SELECT * FROM (" + responseQuery + ") source WHERE source.RowNum between " + _currentRowCount.ToString() + " AND " + endRow.ToString();
        }
        /// <summary>
        /// Builds the export query that returns ResRespondent, RpsMatrix, RpsMention, RpsContent
        /// and RpsOpened for each matching response of the question.
        /// </summary>
        public string GetExtractionQueryForExtract(KeyWordFilter _filterExpression, bool _withOpenCode)
        {
            // Get the respondents 
            var definitionFilterSql = new RespondentSqlStatementGeneratorFromFilter(viewConfig.ProjectId, filter, viewConfig.UserTimeZone, 0, false);
            string respondentQuery;
            if (filter != null)
            {
                if (filter.Equation == null)
                {
                    filter.Equation = "";
                }
                // The true argument and the fallback select of resrespondent both serve an outer
                // query that reads only respondent ids from this part.
                respondentQuery = definitionFilterSql.GetFilteredRespondentQuery(true);
            }
            else
            {
                respondentQuery = "select resrespondent from respondent";
            }
            // we add the condition on the question
            string questionWhere = "";
            if (questionWhere.Length > 0)
            {
                questionWhere += "or ";
            }
            questionWhere += "rp.rpsQuestion='" + viewConfig.QuestionID + "' ";

            if (questionWhere.Length > 0)
            {
                questionWhere = " where RpsType=0 AND (" + questionWhere + ")";
            }
            else
            {
                questionWhere = " where rpsrespondent=-1";
            }

            // Create the query to the responses
            var sqlResult = new StringBuilder();
            // Applies the keyword filter, open-code and matrix conditions like the list query.
            GenerateResponseQueryForExtract(_filterExpression, respondentQuery, questionWhere, sqlResult, _withOpenCode);

            return (sqlResult.ToString());
        }
        /// <summary>
        /// Builds the query that lists matching rows as ResRespondent and RpsMention pairs when
        /// _isRespondentAndMention is true, or as distinct respondent ids otherwise;
        /// GetAllRespondentIdAndMention runs it directly and WriteTargetRespondent_All turns it
        /// into #TargetRespondents.
        /// </summary>
        private string GetExtractionQueryForSelectAll(KeyWordFilter _filterExpression, bool _withOpenCode, bool _isRespondentAndMention)
        {
            // Get the respondents 
            var definitionFilterSql = new RespondentSqlStatementGeneratorFromFilter(viewConfig.ProjectId, filter, viewConfig.UserTimeZone, 0, false);
            string respondentQuery;
            if (filter != null)
            {
                if (filter.Equation == null)
                {
                    filter.Equation = "";
                }
                respondentQuery = definitionFilterSql.GetFilteredRespondentQuery(true);
            }
            else
            {
                respondentQuery = "select resrespondent from respondent";
            }
            // we add the condition on the question
            string questionWhere = "";
            if (questionWhere.Length > 0)
            {
                questionWhere += "or ";
            }
            questionWhere += "rp.rpsQuestion='" + viewConfig.QuestionID + "' ";

            if (questionWhere.Length > 0)
            {
                questionWhere = " where RpsType=0 AND (" + questionWhere + ")";
            }
            else
            {
                questionWhere = " where rpsrespondent=-1";
            }

            // Create the query to the responses
            var sqlResult = new StringBuilder();
            // The flag decides the shape of #TargetRespondents when this query feeds
            // WriteTargetRespondent_All.
            GenerateResponseQueryForSelectAll(_filterExpression, respondentQuery, questionWhere, sqlResult, _withOpenCode, _isRespondentAndMention);
            return sqlResult.ToString();
        }

        /// <summary>
        /// Returns the open-code condition: with _withOpenCode set, the response code must equal
        /// one of the question's choices marked AttO, e.g. AttO codes "97" and "98" give "AND
        /// (RpsContent='97' OR RpsContent='98')"; without it the result is an empty string.
        /// </summary>
        private string OpenEndCodeWHERE(bool _withOpenCode)
        {
            // The questionnaire and the question's choices are loaded on every call, even when
            // _withOpenCode is false and the choices go unused.
            DBQuestionnaire questionnaire = QuestionnaireManager.GetQuestionnaireForProject(viewConfig.ProjectId);
            // Choices are read in the questionnaire's primary language; only their Code and AttO
            // values are used.
            DataTable choices = questionnaire.GetQuestionByAlias(viewConfig.QuestionID).GetChoices(questionnaire.PrimaryLanguage);

            string result = "";
            if (_withOpenCode)
            {
                result = "AND (";
                bool isFirst = true;
                foreach (DataRow dr in choices.Rows)
                {
                    // A missing or null AttO value counts as false, so such a choice is not
                    // included.
                    if (VxDataSetAccessor.GetFieldBoolValue(dr, "AttO", false) == true)
                    {
                        if (!isFirst)
                        {
                            result += " OR ";
                        }
                        isFirst = false;
                        // Each code is placed inside quotes in the SQL; the parenthesised list
                        // only holds codes when at least one choice has AttO set.
                        result += "RpsContent='" + dr["Code"]?.ToString() + "'";
                    }
                }
                result += ")";
            }
            return result;
        }
        /// <summary>
        /// Appends the list select: the filtered respondent query as "respondents" is joined by
        /// WHERE equality with a "responses" subquery that reads Response rows inner-joined to the
        /// same respondent query. With addRowNum it emits the ##ROWNUMBER## placeholder for the
        /// caller to replace; without it, it selects language, interviewer and Recoded columns and
        /// left-joins #TempChoiceTable, which must exist in the session.
        /// </summary>
        private void GenerateResponseQuery(KeyWordFilter _filterExpression, string _respondentQuery, string _responseWhereClause, StringBuilder _result, bool _withOpenCode, bool addRowNum = true)
        {
            _result.AppendLine("SELECT");
            if (addRowNum)
            {
                // The placeholder is not valid SQL; only the paged GetExtractionQuery replaces it,
                // so this mode must not be executed as is.
                _result.AppendLine("        ##ROWNUMBER##, ");
                _result.AppendLine("        Respondents.resrespondent as resRespondent, ");
                _result.AppendLine("        Respondents.ResIntervCallName as ResIntervCall, ");
            }
            else
            {
                _result.AppendLine("        Respondents.resrespondent as resRespondent, ");
                _result.AppendLine("        Respondents.ResLanguage as Language, ");
                _result.AppendLine("        Respondents.ResIntervCall as IntervId, ");
                _result.AppendLine("        Respondents.ResIntervCallName as IntervName, ");
                _result.AppendLine("        Responses.Recoded as Recoded, ");
            }
            _result.AppendLine("        Responses.RpsQuestion as rpsquestion, ");
            _result.AppendLine("        Responses.RpsMatrix as rpsmatrix, ");
            _result.AppendLine("        Responses.RpsMention as rpsmention, ");
            _result.AppendLine("        Responses.RpsContent as rpscontent, ");
            _result.AppendLine("        Responses.RpsOpened as rpsopened, ");
            _result.AppendLine("        Respondents.Location as resLocation ");
            // These columns resolve only when the respondent query was given the same subquery
            // columns by GetSelectedQuestion, which the list builders do under the same condition.
            if (SelectedQuestions != null && SelectedQuestions.Count > 0)
            {
                _result.AppendLine(", " + GetSelectedQuestionAlias());
            }
            _result.AppendLine("FROM  ");
            _result.AppendLine("(");
            _result.AppendLine(_respondentQuery);
            _result.AppendLine(") respondents,");
            _result.AppendLine("(");
            _result.AppendLine("        SELECT  rp.RpsRespondent,fr.ResIntervCallName as ResIntervCall, ");
            _result.AppendLine("                rp.RpsQuestion, ");
            _result.AppendLine("                rp.RpsMatrix,  ");
            _result.AppendLine("                rp.RpsMention,  ");
            _result.AppendLine("                coalesce(rp.rpsContent,'') as RpsContent, ");
            _result.AppendLine("                convert(nvarchar(max),isnull(rp.RpsOpened,'')) as RpsOpened  ");
            if (!addRowNum)
            {
                // Recoded is 0 when the response code equals one of the AttO choice codes in
                // #TempChoiceTable and 1 otherwise; the char(10) padding of Choice does not affect
                // the equality, since SQL Server ignores trailing spaces when comparing strings.
                _result.AppendLine("                ,CASE WHEN #TempChoiceTable.Choice = coalesce(rp.rpsContent,'') THEN 0 ELSE 1 END AS Recoded  ");
            }
            _result.AppendLine("        FROM response rp ");
            if (!addRowNum)
            {
                // The LEFT JOIN keeps responses whose code matches no AttO choice; they get
                // Recoded 1.
                _result.AppendLine("        LEFT JOIN #TempChoiceTable ON #TempChoiceTable.Choice = coalesce(rp.rpsContent,'') ");
            }
            // The respondent query appears a second time as fr so only responses of filtered
            // respondents are read, and _responseWhereClause applies to this inner select.
            _result.AppendLine("        inner join (" + _respondentQuery + ") fr on rp.rpsrespondent = fr.resrespondent " + _responseWhereClause + " ");
            _result.AppendLine(")  ");
            _result.AppendLine("responses ");
            _result.AppendLine("WHERE respondents.resrespondent = responses.rpsrespondent  ");
            // The keyword filter is rendered against responses.rpsopened; when it renders to
            // nothing, LIKE '_%' keeps only rows whose open text has at least one character.
            if (_filterExpression.ToSqlFilter("responses.rpsopened").Trim().Length > 0)
            {
                _result.AppendLine("AND (" + _filterExpression.ToSqlFilter("responses.rpsopened") + ")");
            }
            else
            {
                _result.AppendLine("AND responses.rpsopened LIKE '_%'");
            }
            // Appends the open-code condition, or an empty line when _withOpenCode is false.
            _result.AppendLine(OpenEndCodeWHERE(_withOpenCode));
            // A positive MatrixIndex restricts rows to that matrix; 0 keeps all matrices.
            if (viewConfig.MatrixIndex > 0)
            {
                _result.AppendLine("AND RpsMatrix=" + viewConfig.MatrixIndex.ToString());
            }
        }
        /// <summary>
        /// Appends the count form of the list query: same respondent and response joins, same
        /// keyword, open-code and matrix conditions, selecting only
        /// COUNT(Respondents.resrespondent).
        /// </summary>
        private void GenerateResponseQueryRowCount(KeyWordFilter _filterExpression, string _respondentQuery, string _responseWhereClause, StringBuilder _result, bool _withOpenCode)
        {
            _result.AppendLine("SELECT");
            _result.AppendLine("        COUNT(Respondents.resrespondent) ");
            _result.AppendLine("FROM  ");
            _result.AppendLine("(");
            _result.AppendLine(_respondentQuery);
            _result.AppendLine(") respondents,");
            _result.AppendLine("(");
            _result.AppendLine("        SELECT  rp.RpsRespondent, ");
            _result.AppendLine("                rp.RpsQuestion, ");
            _result.AppendLine("                rp.RpsMatrix,  ");
            _result.AppendLine("                rp.RpsMention,  ");
            _result.AppendLine("                coalesce(rp.rpsContent,'') as RpsContent, ");
            _result.AppendLine("                rp.RpsOpened  ");
            _result.AppendLine("        FROM response rp inner join (" + _respondentQuery + ") fr on rp.rpsrespondent = fr.resrespondent " + _responseWhereClause + " ");
            _result.AppendLine(")  ");
            _result.AppendLine("responses ");
            _result.AppendLine("WHERE respondents.resrespondent = responses.rpsrespondent  ");
            if (_filterExpression.ToSqlFilter("responses.rpsopened").Trim().Length > 0)
            {
                _result.AppendLine("AND (" + _filterExpression.ToSqlFilter("responses.rpsopened") + ")");
            }
            else
            {
                // The default test uses a Unicode literal (N'_%'), while the other builders use
                // '_%'; both keep rows with non-empty open text.
                _result.AppendLine("AND responses.rpsopened LIKE N'_%'");
            }
            _result.AppendLine(OpenEndCodeWHERE(_withOpenCode));
            if (viewConfig.MatrixIndex > 0)
            {
                _result.AppendLine("AND RpsMatrix=" + viewConfig.MatrixIndex.ToString());
            }
        }
        /// <summary>
        /// Appends the export select; it has the same joins and conditions as the count query and
        /// returns the response columns instead of a count.
        /// </summary>
        private void GenerateResponseQueryForExtract(KeyWordFilter _filterExpression, string _respondentQuery, string _responseWhereClause, StringBuilder _result, bool _withOpenCode)
        {
            _result.AppendLine("SELECT");
            _result.AppendLine("        ResRespondent, RpsMatrix, RpsMention, RpsContent, RpsOpened ");
            _result.AppendLine("FROM  ");
            _result.AppendLine("(");
            _result.AppendLine(_respondentQuery);
            _result.AppendLine(") respondents,");
            _result.AppendLine("(");
            _result.AppendLine("        SELECT  rp.RpsRespondent, ");
            _result.AppendLine("                rp.RpsQuestion, ");
            _result.AppendLine("                rp.RpsMatrix,  ");
            _result.AppendLine("                rp.RpsMention,  ");
            _result.AppendLine("                coalesce(rp.rpsContent,'') as RpsContent, ");
            _result.AppendLine("                rp.RpsOpened  ");
            _result.AppendLine("        FROM response rp inner join (" + _respondentQuery + ") fr on rp.rpsrespondent = fr.resrespondent " + _responseWhereClause + " ");
            _result.AppendLine(")  ");
            _result.AppendLine("responses ");
            _result.AppendLine("WHERE respondents.resrespondent = responses.rpsrespondent  ");
            if (_filterExpression.ToSqlFilter("responses.rpsopened").Trim().Length > 0)
            {
                _result.AppendLine("AND (" + _filterExpression.ToSqlFilter("responses.rpsopened") + ")");
            }
            else
            {
                _result.AppendLine("AND responses.rpsopened LIKE '_%'");
            }
            _result.AppendLine(OpenEndCodeWHERE(_withOpenCode));
            if (viewConfig.MatrixIndex > 0)
            {
                _result.AppendLine("AND RpsMatrix=" + viewConfig.MatrixIndex.ToString());
            }
        }
        /// <summary>
        /// Appends the select-all form: ResRespondent and RpsMention per matching row when
        /// _isRespondentAndMention is true, otherwise DISTINCT respondent ids; joins and conditions
        /// match the list and count queries.
        /// </summary>
        private void GenerateResponseQueryForSelectAll(KeyWordFilter _filterExpression, string _respondentQuery, string _responseWhereClause, StringBuilder _result, bool _withOpenCode, bool _isRespondentAndMention)
        {
            _result.AppendLine("SELECT");
            if (_isRespondentAndMention)
            {
                // Without DISTINCT, a respondent appears once per matching mention, which is what
                // the mention-level updates join on.
                _result.AppendLine("        ResRespondent, RpsMention ");
            }
            else
            {
                _result.AppendLine("        DISTINCT Respondents.resrespondent ");
            }
            _result.AppendLine("FROM  ");
            _result.AppendLine("(");
            _result.AppendLine(_respondentQuery);
            _result.AppendLine(") respondents,");
            _result.AppendLine("(");
            _result.AppendLine("        SELECT  rp.RpsRespondent, ");
            _result.AppendLine("                rp.RpsQuestion, ");
            _result.AppendLine("                rp.RpsMatrix,  ");
            _result.AppendLine("                rp.RpsMention,  ");
            _result.AppendLine("                coalesce(rp.rpsContent,'') as RpsContent, ");
            _result.AppendLine("                rp.RpsOpened  ");
            _result.AppendLine("        FROM response rp inner join (" + _respondentQuery + ") fr on rp.rpsrespondent = fr.resrespondent " + _responseWhereClause + " ");
            _result.AppendLine(")  ");
            _result.AppendLine("responses ");
            _result.AppendLine("WHERE respondents.resrespondent = responses.rpsrespondent  ");
            if (_filterExpression.ToSqlFilter("responses.rpsopened").Trim().Length > 0)
            {
                _result.AppendLine("AND (" + _filterExpression.ToSqlFilter("responses.rpsopened") + ")");
            }
            else
            {
                _result.AppendLine("AND responses.rpsopened LIKE '_%'");
            }
            _result.AppendLine(OpenEndCodeWHERE(_withOpenCode));
            if (viewConfig.MatrixIndex > 0)
            {
                _result.AppendLine("AND RpsMatrix=" + viewConfig.MatrixIndex.ToString());
            }
        }
        /// <summary>
        /// Appends a query for the distinct open texts of the matching responses; there is no
        /// keyword filter here, only the non-empty open-text test, the open-code condition and the
        /// matrix.
        /// </summary>
        private void GenerateResponseKeywordExtract(string _respondentQuery, string _responseWhereClause, StringBuilder _result, bool _withOpenCode)
        {
            _result.AppendLine("SELECT");
            _result.AppendLine("    DISTINCT    Responses.RpsOpened as rpsopened ");
            _result.AppendLine("FROM  ");
            _result.AppendLine("(");
            _result.AppendLine(_respondentQuery);
            _result.AppendLine(") respondents,");
            _result.AppendLine("(");
            _result.AppendLine("        SELECT  rp.RpsRespondent, ");
            _result.AppendLine("                rp.RpsQuestion, ");
            _result.AppendLine("                rp.RpsMatrix,  ");
            _result.AppendLine("                rp.RpsMention,  ");
            _result.AppendLine("                coalesce(rp.rpsContent,'') as RpsContent, ");
            _result.AppendLine("                rp.RpsOpened  ");
            _result.AppendLine("        FROM response rp inner join (" + _respondentQuery + ") fr on rp.rpsrespondent = fr.resrespondent " + _responseWhereClause + " ");
            _result.AppendLine(")  ");
            _result.AppendLine("responses ");
            _result.AppendLine("WHERE respondents.resrespondent = responses.rpsrespondent  AND responses.rpsopened LIKE '_%' ");
            _result.AppendLine(OpenEndCodeWHERE(_withOpenCode));
            if (viewConfig.MatrixIndex > 0)
            {
                _result.AppendLine("AND RpsMatrix=" + viewConfig.MatrixIndex.ToString());
            }
        }
        /// <summary>
        /// Adds _newcode as a new response for the target respondents. The target table is filled,
        /// the validation procedure is asked for respondents that cannot take another mention, each
        /// selection key is checked for an existing identical code, and only then does the
        /// batch-add procedure run inside a transaction. Returns "##AddCode_AllMentionsFilled##"
        /// with the blocked ids, "##OpenEnd_DuplicateMention##" with the first duplicate respondent
        /// id, or an empty string on success.
        /// </summary>
        public string AddCode(DBQuestion _question, long _matrixId, string _targetType, string _newcode, Hashtable _selection, KeyWordFilter _keyWordsFilter, bool _withOpenCode)
        {
            VxDbClient projectDbClient = BaseBusinessClass.CreateProjectDbClient(viewConfig.ProjectId, false, true);
            // #TargetRespondents is a session temp table, visible to later statements and stored
            // procedures on this same client, so it is written first and the client is reused for
            // every step below.
            WriteTargetRespondent(projectDbClient, _targetType, _selection, _keyWordsFilter, _withOpenCode, false);
            // MaxAnswers is the upper bound on mentions passed to both procedures.
            int maxMention = _question.MaxAnswers;
            // Check validation
            VxDbParameter[] parameters = new[]{
                new VxDbParameter(VxDbType.Text, "@RpsQuestion", _question.Alias),
                new VxDbParameter(VxDbType.Text , "@RpsMatrix", _matrixId),
                new VxDbParameter(VxDbType.Text , "@maxMention", maxMention)
            };
            DataSet validationObj = projectDbClient.ExecuteStoredProc("sp_BatchAddRespondentResponseValidation", parameters);
            // Any returned row blocks the whole add; the first column of each row is read as a
            // respondent id.
            if (validationObj.Tables[0].Rows.Count > 0)
            {
                // Joins the ids with ", ", e.g. rows "12" and "40" give
                // "##AddCode_AllMentionsFilled##12, 40".
                StringBuilder ids = new StringBuilder();
                foreach (DataRow r in validationObj.Tables[0].Rows)
                {
                    if (ids.Length > 0)
                    {
                        ids.Append(", ");
                    }
                    ids.Append((string)r[0]);
                }
                projectDbClient.CloseConnection();
                return "##AddCode_AllMentionsFilled##" + ids?.ToString();
            }
            {
                // The duplicate check walks the selection keys even when the target type is "All";
                // the first respondent that already has this code in the matrix stops the add
                // before anything is written.
                foreach (string respondentId in _selection.Keys)
                {
                    if (FindMentionForRespondent(projectDbClient, _question.Alias, _matrixId, respondentId, _newcode) > 0)
                    {
                        projectDbClient.CloseConnection();
                        return ("##OpenEnd_DuplicateMention##" + respondentId);
                    }
                }
            }
            // Writing the code for all the target respondents in one batch
            try
            {
                // Only the batch-add procedure runs in the transaction; the validation and
                // duplicate reads before it do not.
                projectDbClient.BeginTransaction();

                parameters = new[]{
                    new VxDbParameter(VxDbType.Text, "@ProjectId", viewConfig.ProjectId),
                    new VxDbParameter(VxDbType.Text , "@UserId", viewConfig.UserId),
                    new VxDbParameter(VxDbType.Text , "@CollectMode", 0),
                    new VxDbParameter(VxDbType.Text , "@RpsQuestion", _question.Alias),
                    new VxDbParameter(VxDbType.Text , "@RpsMatrix", _matrixId),
                    new VxDbParameter(VxDbType.Text , "@maxMention", maxMention),
                    new VxDbParameter(VxDbType.Text , "@RpsContent", _newcode),
                    new VxDbParameter(VxDbType.Text, "@rpsType", 0)
                };
                projectDbClient.ExecuteStoredProc("sp_BatchAddRespondentResponse", parameters);

                projectDbClient.CommitTransaction();
            }
            catch (Exception x)
            {
                // On failure the transaction is rolled back and the connection closed before the
                // exception is rethrown to the caller.
                projectDbClient.RollBackTransaction();
                projectDbClient.CloseConnection();
                throw x;
            }
            projectDbClient.CloseConnection();
            // An empty string tells the caller the add went through.
            return string.Empty;
        }
        //For some reason query that search the code dont lower/upper case the search on different database server
        public int FindAndReplaceCode(DBQuestion _question, long _matrixId, string _targetType, string _searchFrom, string _searchedCode, string _newcode, int _currentUser, Hashtable _selection, KeyWordFilter _keyWordsFilter, bool _withOpenCode)
        {
            VxDbClient projectDbClient = BaseBusinessClass.CreateProjectDbClient(viewConfig.ProjectId, false, true);
            // The true flag builds #TargetRespondents with RpsMention, which the replace updates
            // join on.
            WriteTargetRespondent(projectDbClient, _targetType, _selection, _keyWordsFilter, _withOpenCode, true);
            int codeCount = 0;
            if (_searchFrom == "Mention")
            {
                codeCount = FindAndReplaceCodeToTarget(projectDbClient, _question.Alias, _matrixId, _searchedCode, _newcode, _currentUser);
            }
            if (_searchFrom == "OpenEnd")
            {
                codeCount = FindAndReplaceCodeFromOpenEnd(projectDbClient, _question.Alias, _matrixId, _searchedCode, _newcode, _currentUser);
            }
            projectDbClient.CloseConnection();
            return codeCount;
        }
        /// <summary>
        /// Checks that at least one targeted response of the question and matrix has exactly
        /// _searchedCode; if so, overwrites those codes with _newcode and returns 0, otherwise
        /// returns -1 without writing.
        /// </summary>
        private static int FindAndReplaceCodeToTarget(VxDbClient _projectDbClient, string _questionAlias, long _matrixIndex, string _searchedCode, string _newcode, int _currentUser)
        {
            int result = FindSearchedCode(_projectDbClient, _questionAlias, _matrixIndex,
                                           _searchedCode, true);

            if (result != -1)
            {
                VxDbParameter[] param = new[]{
                    new VxDbParameter(VxDbType.Text, "@NewRpsContent", _newcode),
                    new VxDbParameter(VxDbType.Text , "@modifiedBy", _currentUser),
                    new VxDbParameter(VxDbType.Text, "@SearchedCode", _searchedCode),
                    new VxDbParameter(VxDbType.Text , "@RpsQuestion", _questionAlias),
                    new VxDbParameter(VxDbType.Text , "@RpsMatrix", _matrixIndex)
                };
                // The UPDATE ... FROM join limits the change to targeted respondent and mention
                // pairs of type-0 responses of this question and matrix, and stamps modifiedBy
                // with the current user and modified with the UTC time.
                string queryReplaceCode = " UPDATE Response " +
                                 " SET    RpsContent = @NewRpsContent, " +
                                 "        modifiedBy = @modifiedBy, " +
                                 "        modified = GETUTCDATE() " +
                                 " FROM #TargetRespondents as target " +
                                 " WHERE target.ResRespondent = Response.RpsRespondent AND " +
                                 "        target.RpsMention = Response.RpsMention AND " +
                                 "        RpsContent = @SearchedCode AND " +
                                 "        RpsQuestion = @RpsQuestion AND " +
                                 "        RpsMatrix = @RpsMatrix AND " +
                                 "        RpsType = 0;";
                _projectDbClient.ExecuteNonQuery(queryReplaceCode, param);
                // The return value does not carry the number of rows updated; 0 only means the
                // update ran.
                return 0;
            }
            return -1;
        }
        /// <summary>
        /// Same flow as FindAndReplaceCodeToTarget, but matches responses whose open text contains
        /// _searchedCode and then replaces their code.
        /// </summary>
        private static int FindAndReplaceCodeFromOpenEnd(VxDbClient _projectDbClient, string _questionAlias, long _matrixId, string _searchedCode, string _newcode, int _currentUser)
        {
            int result = FindSearchedCode(_projectDbClient, _questionAlias, _matrixId,
                                           _searchedCode, false);
            if (result != -1)
            {
                VxDbParameter[] param = new[]{
                    new VxDbParameter(VxDbType.Text, "@NewRpsContent", _newcode),
                    new VxDbParameter(VxDbType.Text , "@modifiedBy", _currentUser),
                    new VxDbParameter(VxDbType.Text, "@SearchedCode", "%" + _searchedCode + "%"),
                    new VxDbParameter(VxDbType.Text , "@RpsQuestion", _questionAlias),
                    new VxDbParameter(VxDbType.Text , "@RpsMatrix", _matrixId)
                };

                string queryReplaceCode = " UPDATE Response " +
                                 " SET    RpsContent = @NewRpsContent, " +
                                 "        modifiedBy = @modifiedBy, " +
                                 "        modified = GETUTCDATE() " +
                                 " FROM #TargetRespondents as target " +
                                 " WHERE target.ResRespondent = Response.RpsRespondent AND " +
                                 "        RpsOpened LIKE @SearchedCode AND " +
                                 "        RpsQuestion = @RpsQuestion AND " +
                                 "        RpsType = 0 AND " +
                                 "        RpsMatrix = @RpsMatrix AND " +
                                 "        target.RpsMention = Response.RpsMention;";
                _projectDbClient.ExecuteNonQuery(queryReplaceCode, param);
                return 0;
            }
            return -1;
        }
        /// <summary>
        /// Counts the targeted type-0 responses of the question and matrix that match the search,
        /// by exact code or by open text containing the text; returns the row count, or -1 when
        /// none match, so 0 is not returned.
        /// </summary>
        private static int FindSearchedCode(VxDbClient _projectDbClient, string _questionAlias, long _matrixIndex, string _searchedCode, bool _searchByCode)
        {
            // Joins Response to #TargetRespondents on respondent and mention, so the target table
            // must hold an RpsMention column when this runs.
            string queryFindTargetCode = " SELECT * FROM Response, #TargetRespondents as target " +
                                         " WHERE target.ResRespondent = Response.RpsRespondent AND " +
                                         "        target.RpsMention = Response.RpsMention AND " +
                                         "        target.RpsMention = Response.RpsMention AND ";
            string searchedCode = string.Empty;
            if (_searchByCode)
            {
                queryFindTargetCode += "RpsContent = @SearchedCode AND ";
                searchedCode = _searchedCode;
            }
            else
            {
                queryFindTargetCode += "RpsOpened LIKE @SearchedCode AND ";
                searchedCode = "%" + _searchedCode + "%";
            }
            queryFindTargetCode += " RpsQuestion = @RpsQuestion AND " +
                                   " RpsMatrix = @RpsMatrix AND " +
                                   " RpsType = 0;";
            VxDbParameter[] param = new[]{
                                    new VxDbParameter(VxDbType.Text, "@SearchedCode", searchedCode),
                                    new VxDbParameter(VxDbType.Text , "@RpsQuestion", _questionAlias),
                                    new VxDbParameter(VxDbType.Text , "@RpsMatrix", _matrixIndex)
                                };
            DataSet ds = _projectDbClient.ExecuteQuery(queryFindTargetCode, param);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                return ds.Tables[0].Rows.Count;
            }
            return -1;
        }
        /// <summary>
        /// Returns how many type-0 responses of the respondent for this question and matrix already
        /// hold _code, or -1 when there are none; callers treat any positive value as a duplicate.
        /// </summary>
        private static int FindMentionForRespondent(VxDbClient _projectDbClient, string _questionAlias, long _matrixIndex, string _respondentId, string _code)
        {
            string queryFindRespondent = " SELECT * FROM Response " +
                                         " WHERE RpsRespondent = @RpsRespondent AND " +
                                         "       RpsQuestion = @RpsQuestion AND " +
                                         "       RpsContent = @RpsContent AND " +
                                         "       RpsMatrix = " + _matrixIndex.ToString() + " AND RpsType = 0";
            VxDbParameter[] param = new[]{
                                    new VxDbParameter(VxDbType.Text, "@RpsRespondent", _respondentId),
                                    new VxDbParameter(VxDbType.Text , "@RpsQuestion", _questionAlias),
                                    new VxDbParameter(VxDbType.Text , "@RpsContent", _code)
                                };
            DataSet ds = _projectDbClient.ExecuteQuery(queryFindRespondent, param);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                return ds.Tables[0].Rows.Count;
            }
            return -1;
        }
        /// <summary>
        /// Sets _newcode as the code of every targeted respondent mention of the question and
        /// matrix, after refusing with "##OpenEnd_DuplicateMention##" plus the respondent id when a
        /// selected respondent already has that code. Returns an empty string once the update ran;
        /// unlike AddCode this update runs without a transaction.
        /// </summary>
        public string ApplyCodeTo(DBQuestion _question, long _matrixId, string _targetType, string _newcode, int _currentUser, Hashtable _selectedRespondentMentions, KeyWordFilter _keyWordsFilter, bool _withOpenCode, bool hashKeysInt = false)
        {
            VxDbClient projectDbClient = BaseBusinessClass.CreateProjectDbClient(viewConfig.ProjectId, false, true);
            // hashKeysInt makes the selected keys go into #TargetRespondents as int parameter
            // values instead of strings.
            WriteTargetRespondent(projectDbClient, _targetType, _selectedRespondentMentions, _keyWordsFilter, _withOpenCode, true, hashKeysInt);
            // Keys are read as strings here even when hashKeysInt is set, so they must be strings
            // holding numbers in that case.
            foreach (string respondentId in _selectedRespondentMentions.Keys)
            {
                if (FindMentionForRespondent(projectDbClient, _question.Alias, _matrixId, respondentId, _newcode) > 0)
                {
                    projectDbClient.CloseConnection();
                    return ("##OpenEnd_DuplicateMention##" + respondentId);
                }
            }
            ApplyCodeToTarget(projectDbClient, _question, _matrixId, _newcode, _currentUser);
            projectDbClient.CloseConnection();
            return string.Empty;
        }
        /// <summary>
        /// Fills #TargetRespondents for the given target type: "All" copies the select-all query
        /// result, "Selection" inserts the caller's keys; any other value creates no table, so
        /// later statements that read it have nothing to join.
        /// </summary>
        private void WriteTargetRespondent(VxDbClient _projectDbClient, string _targetType, Hashtable _selectedRespondent, KeyWordFilter _keyWordsFilter, bool _withOpenCode, bool _isRespondentAndMention, bool hashKeysInt = false)
        {
            if (_targetType == "All")
            {
                WriteTargetRespondent_All(_projectDbClient, _keyWordsFilter, _withOpenCode, _isRespondentAndMention);
                return;
            }
            if (_targetType == "Selection")
            {
                WriteTargetRespondent_Selected(_projectDbClient, _selectedRespondent, _isRespondentAndMention, hashKeysInt);
            }
        }
        /// <summary>
        /// Overwrites the code of every type-0 response of the question and matrix whose respondent
        /// and mention are in #TargetRespondents, stamping modifiedBy and the UTC time; no rows
        /// match when the target table is empty.
        /// </summary>
        private static void ApplyCodeToTarget(VxDbClient _projectDbClient, DBQuestionnaireVariable _question, long _matrixId, string _newcode, int _currentUser)
        {
            VxDbParameter[] param = new[]{
                new VxDbParameter(VxDbType.Text, "@NewRpsContent", _newcode),
                new VxDbParameter(VxDbType.Text , "@modifiedBy", _currentUser),
                new VxDbParameter(VxDbType.Text, "@RpsQuestion", _question.Alias),
                new VxDbParameter(VxDbType.Text , "@RpsMatrix", _matrixId)
            };
            string queryApplyCodeTo = "UPDATE Response " +
                                      " SET    RpsContent = @NewRpsContent, " +
                                      "        modifiedBy = @modifiedBy, " +
                                      "        modified = GETUTCDATE() " +
                                      " FROM #TargetRespondents as target " +
                                      " WHERE target.ResRespondent = Response.RpsRespondent AND " +
                                      "        target.RpsMention = Response.RpsMention AND " +
                                      "        RpsQuestion = @RpsQuestion AND " +
                                      "        RpsType = 0 AND " +
                                      "        RpsMatrix = @RpsMatrix;";
            _projectDbClient.ExecuteNonQuery(queryApplyCodeTo, param);
        }
        /// <summary>
        /// Creates #TargetRespondents in one statement from the select-all query, with
        /// ResRespondent and RpsMention columns when _isRespondentAndMention is true, or respondent
        /// ids only otherwise.
        /// </summary>
        private void WriteTargetRespondent_All(VxDbClient _projectDbClient, KeyWordFilter _keyWordsFilter, bool _withOpenCode, bool _isRespondentAndMention)
        {
            string queryAll = GetExtractionQueryForSelectAll(_keyWordsFilter, _withOpenCode, _isRespondentAndMention);
            // SELECT ... INTO creates the temp table from the query's columns, so no CREATE TABLE
            // runs on this path; the derived table needs the sourcetbl alias.
            string queryResults = "SELECT * INTO #TargetRespondents FROM (" + queryAll + ") sourcetbl";
            _ = _projectDbClient.ExecuteNonQuery(queryResults);
        }
        /// <summary>
        /// Chooses the insert form for a caller's selection: respondent and mention pairs when the
        /// values of the hashtable are mention lists, or respondent ids only.
        /// </summary>
        private static void WriteTargetRespondent_Selected(VxDbClient _projectDbClient, Hashtable _selectedRespondent, bool _isRespondentAndMention, bool hashKeysInt = false)
        {
            if (_isRespondentAndMention)
            {
                WriteTargetRespondentAndMention_Selected(_projectDbClient, _selectedRespondent, hashKeysInt);
                return;
            }
            WriteTargetRespondentOnly_Selected(_projectDbClient, _selectedRespondent, hashKeysInt);
        }
        //Batches the inserts in one script instead of executing thousands of queries.
        private static void WriteTargetRespondentOnly_Selected(VxDbClient _projectDbClient, Hashtable _selectedRespondent, bool hashKeysInt = false)
        {
            // Reset
            CreateTargetRespondentsTable(_projectDbClient, false);
            // creating temp table
            string insertFragment = "INSERT INTO #TargetRespondents ( ResRespondent ) VALUES ( {0} );\r\n";
            // Insert statements for one batch; they are sent together with their parameters and
            // then cleared.
            StringBuilder insertLines = new StringBuilder();
            List<VxDbParameter> parameters = new List<VxDbParameter>();
            // Each key gets its own parameter @ResRespondent0, @ResRespondent1 and so on; the
            // index is taken from parameters.Count, so names restart at 0 after every flush.
            foreach (string respondent in _selectedRespondent.Keys)
            {
                string paramName = "@ResRespondent" + parameters.Count.ToString();
                insertLines.Append(string.Format(insertFragment, paramName));
                parameters.Add(new VxDbParameter(VxDbType.Text, paramName, TargetRespondentValue(respondent, hashKeysInt)));
                // Sends a batch every 50 keys: 120 keys go out as 50, 50 and then 20 in the final
                // send below.
                if (parameters.Count % 50 == 0)
                {
                    _ = _projectDbClient.ExecuteNonQuery(insertLines.ToString(), parameters.ToArray());
                    insertLines.Length = 0;
                    parameters.Clear();
                }
            }
            //security
            if (insertLines.Length > 0)
            {
                // Sends the keys left over after the last full batch of 50; nothing is sent when
                // the count was a multiple of 50.
                _ = _projectDbClient.ExecuteNonQuery(insertLines.ToString(), parameters.ToArray());
            }
        }
        /// <summary>
        /// With hashKeysInt the key is parsed to an int, so a non-numeric key throws
        /// FormatException; otherwise the string is stored as is.
        /// </summary>
        private static object TargetRespondentValue(string respondent, bool hashKeysInt)
        {
            return hashKeysInt ? (object)int.Parse(respondent) : respondent;
        }
        /// <summary>
        /// Inserts one row per selected mention: each respondent key gets one parameter, and each
        /// mention id in its List&lt;int&gt; value gets an INSERT that reuses that parameter, with
        /// the mention written into the SQL as a number.
        /// </summary>
        private static void WriteTargetRespondentAndMention_Selected(VxDbClient _projectDbClient, Hashtable _selectedRespondent, bool hashKeysInt = false)
        {
            // Reset
            CreateTargetRespondentsTable(_projectDbClient, true);
            // The mention id is formatted into the statement text, while the respondent id stays a
            // parameter.
            string insertFragment = "INSERT INTO #TargetRespondents ( ResRespondent, RpsMention ) VALUES ( {0}, {1} );\r\n";
            StringBuilder insertLines = new StringBuilder();
            List<VxDbParameter> parameters = new List<VxDbParameter>();
            int index = 0;
            foreach (string respondent in _selectedRespondent.Keys)
            {
                string paramName = "@ResRespondent" + index.ToString();
                parameters.Add(new VxDbParameter(VxDbType.Text, paramName, TargetRespondentValue(respondent, hashKeysInt)));
                // The hashtable value must be a List<int>; a respondent with an empty list gets a
                // parameter but no INSERT row.
                foreach (int mentionId in ((List<int>)_selectedRespondent[respondent]))
                {
                    insertLines.Append(string.Format(insertFragment, paramName, mentionId));
                }
                index++;
                // Batches count respondents, not rows: 50 respondents with 3 mentions each send
                // 150 INSERT statements together.
                if (index % 50 == 0)
                {//security
                    // The batch is skipped when none of its 50 respondents had a mention, and the
                    // parameters are still cleared.
                    if (insertLines.Length > 0)
                    {
                        _ = _projectDbClient.ExecuteNonQuery(insertLines.ToString(), parameters.ToArray());
                    }
                    // Resetting the index restarts the parameter names at @ResRespondent0 for the
                    // next batch.
                    index = 0;
                    insertLines.Length = 0;
                    parameters.Clear();
                }
            }
            // Sends the respondents left after the last full batch of 50.
            if (insertLines.Length > 0)
            {
                _ = _projectDbClient.ExecuteNonQuery(insertLines.ToString(), parameters.ToArray());
            }
        }
        /// <summary>
        /// Creates the empty #TargetRespondents table for the selection path; respondent ids are
        /// varchar(10), so ids must fit in ten characters.
        /// </summary>
        private static void CreateTargetRespondentsTable(VxDbClient _projectDbClient, bool _isRespondentAndMention)
        {
            if (_isRespondentAndMention)
            {
                // RpsMention defaults to 1 and cannot be null, so a row inserted without a mention
                // targets mention 1.
                _ = _projectDbClient.ExecuteNonQuery("CREATE TABLE #TargetRespondents (" +
                                            "   ResRespondent varchar(10) ," +
                                            "   RpsMention int NOT NULL DEFAULT 1" +
                                            " ) "
                                           );
                return;
            }
            // Without mentions the table holds respondent ids only, which the AddCode path uses.
            _ = _projectDbClient.ExecuteNonQuery("CREATE TABLE #TargetRespondents (" +
                                        " ResRespondent varchar(10) ) "
                                       );
        }
    }
}

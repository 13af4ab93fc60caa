/*
 * Builds T-SQL text for one respondent's responses in a project and runs it through that project's
 * database client. The Response table is right-joined to the questionnaire's Question rows, so
 * unanswered questions still appear with default values. GetResponses uses the wide MainQueryEx,
 * filtered on Alias. RowCount and GetResponsePage share the narrow MainQuery and wrap it for
 * counting or ROW_NUMBER paging, filtered on RpsQuestion. All queries read the ids, questionnaire
 * and selected questions given to the constructor, and RowCount caches its result in the instance.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Torrira.Common.DataAccessLayer;
using Torrira.Data;

namespace Torrira.Business.Respondents.BrowseView
{
    [Serializable]
    public class BrowseRespondentResponseView
    {
        int projectId;
        string respondentId;
        DBQuestionnaire dbquestionnaire;
        /// <summary>
        /// -1 means "not counted yet". Once counted, the value is kept for the life of the
        /// instance, so later changes to Response rows are not reflected.
        /// </summary>
        int rowCount = -1;
        string quickSearchString = "";
        int userTimeZone;
        System.Collections.ArrayList selectedQuestions;

        /// <summary>
        /// The only column names BuildOrderByClause accepts. They are exactly the nine columns that
        /// MainQuery outputs, so the paging ORDER BY can refer to any of them.
        /// </summary>
        private static readonly string[] SortableColumns =
        {
            "RpsRespondent", "Position", "RpsQuestion", "RpsMatrix", "RpsMention",
            "RpsContent", "RpsOpened", "MaxAnswers", "MatrixLength"
        };

        /// <summary>
        /// Each item in _selectedQuestions must be a DBQuestion, because the filter builders cast
        /// every item. A null or empty list means no filter is applied, so all questions are
        /// returned.
        /// </summary>
        public BrowseRespondentResponseView(int _projectId, string _respondentId, DBQuestionnaire _dbquestionnaire, int _userTimeZone, System.Collections.ArrayList _selectedQuestions)
        {
            this.projectId = _projectId;
            this.respondentId = _respondentId;
            this.userTimeZone = _userTimeZone;
            this.dbquestionnaire = _dbquestionnaire;
            this.selectedQuestions = _selectedQuestions;
        }

        /// <summary>
        /// The first call runs a COUNT over the same MainQuery and filter that paging uses, so the
        /// total agrees with the pages. The cast to int relies on COUNT returning an int scalar.
        /// </summary>
        public int RowCount()
        {
            if (rowCount == -1)
            {
                VxDbClient dbClient = BaseBusinessClass.CreateProjectDbClient(this.projectId);
                rowCount = (int)dbClient.RetrieveScalar(GetExtractionQueryRowCount());
            }
            return rowCount;
        }

        /// <summary>
        /// Returns an open reader over a new connection; the caller must dispose the reader, which
        /// also closes the connection.
        /// </summary>
        public SqlDataReader GetResponsePage(int _currentRowCount, int _dataPortionSize, string _sortedField)
        {
            VxDbClient dbClient = BaseBusinessClass.CreateProjectDbClient(this.projectId);
            // A separate SqlConnection is opened here so the reader can outlive this method.
            // CloseConnection then ties the connection's lifetime to the reader.
            SqlConnection conn = new SqlConnection(dbClient.ConnectionString);
            SqlCommand command = new SqlCommand("", conn);
            command.CommandText = GetExtractionQuery(_currentRowCount, _dataPortionSize, _sortedField);
            command.CommandTimeout = dbClient.CommandTimeout;

            conn.Open();
            return command.ExecuteReader(CommandBehavior.CloseConnection);
        }

        /// <summary>
        /// Unpaged and unsorted. It returns every mention for the respondent through MainQueryEx.
        /// </summary>
        public DataSet GetResponses()
        {
            VxDbClient dbClient = BaseBusinessClass.CreateProjectDbClient(this.projectId);
            return dbClient.ExecuteQuery(GetExtractionQuery());
        }

        private string GetExtractionQuery()
        {
            StringBuilder str = new StringBuilder();
            str.Append(MainQueryEx());

            // Without selected questions no WHERE clause is appended, so every question of the
            // questionnaire comes back.
            if (selectedQuestions != null && selectedQuestions.Count > 0)
            {
                str.Append(" WHERE ");
                str.Append(GetSelectedQuestionQueryPartEx());
            }
            return str.ToString();
        }

        /// <summary>
        /// Builds a parenthesised OR list on the Question side's Alias, so the filter also keeps
        /// unanswered questions. For example, Q1 and Q2 give "( Alias = 'Q1' OR Alias = 'Q2' )".
        /// </summary>
        private string GetSelectedQuestionQueryPartEx()
        {
            StringBuilder str = new StringBuilder();
            if (selectedQuestions != null && selectedQuestions.Count > 0)
            {
                bool isFirstItem = true;
                str.AppendLine("( ");
                foreach (var item in selectedQuestions)
                {
                    var question = (DBQuestion)item;
                    if (!isFirstItem)
                        str.Append(" OR ");
                    str.AppendLine("      Alias = '" + EscapeSql(question.Alias) + "'");
                    isFirstItem = false;
                }
                str.AppendLine("     ) ");
            }
            return str.ToString();
        }

        /// <summary>
        /// MainQuery is wrapped in the derived table "source" so the filter applies to its computed
        /// RpsQuestion column.
        /// </summary>
        private string GetExtractionQueryRowCount()
        {
            StringBuilder str = new StringBuilder();
            str.AppendLine("SELECT count(Position) FROM ( ");
            str.Append(MainQuery());
            str.AppendLine(") source ");
            if (selectedQuestions != null && selectedQuestions.Count > 0)
            {
                str.Append("WHERE ");
                str.Append(GetSelectedQuestionQueryPart());
            }
            return str.ToString();
        }

        /// <summary>
        /// RowNum is 1-based. With _currentRowCount 40 and _dataPortionSize 20, rows 41 to 60 are
        /// returned. The question filter sits in the same SELECT as ROW_NUMBER, so numbering is
        /// applied after filtering and stays contiguous.
        /// </summary>
        private string GetExtractionQuery(int _currentRowCount, int _dataPortionSize, string _sortedField)
        {
            int maxRowCount = _currentRowCount + _dataPortionSize;
            StringBuilder str = new StringBuilder();
            str.AppendLine("SELECT * FROM ( ");
            str.AppendLine("SELECT ROW_NUMBER() OVER( ORDER BY " + BuildOrderByClause(_sortedField) + ") as RowNum,* FROM ( ");
            str.Append(MainQuery());
            str.AppendLine(") sub2 ");

            if (selectedQuestions != null && selectedQuestions.Count > 0)
            {
                str.Append(" WHERE ");
                str.Append(GetSelectedQuestionQueryPart());
            }
            str.AppendLine(") source ");
            str.AppendLine("WHERE source.RowNum between " + (_currentRowCount + 1) + " AND " + maxRowCount + "  ");
            return str.ToString();
        }

        /// <summary>
        /// Filters on RpsQuestion, which in MainQuery's output is either the response's question
        /// or, for an unanswered question, its Alias. The result therefore matches the Alias filter
        /// used by GetExtractionQuery.
        /// </summary>
        private string GetSelectedQuestionQueryPart()
        {
            StringBuilder str = new StringBuilder();
            if (selectedQuestions != null && selectedQuestions.Count > 0)
            {
                bool isFirstItem = true;
                str.AppendLine("( ");
                foreach (var item in selectedQuestions)
                {
                    var question = (DBQuestion)item;
                    if (!isFirstItem)
                        str.Append(" OR ");
                    str.AppendLine("      RpsQuestion = '" + EscapeSql(question.Alias) + "'");
                    isFirstItem = false;
                }
                str.AppendLine("     ) ");
            }
            return str.ToString();
        }

        /// <summary>
        /// For unanswered questions, ISNULL supplies the respondent id, RpsMatrix 0, mention 1 and
        /// empty content. STUFF with FOR XML PATH joins the trimmed contents of all the
        /// respondent's type-0 responses to the same question and drops the leading comma, so
        /// contents "3" and "7" give "3,7". The left join to questionCode picks up AttO for the
        /// code equal to RpsContent, which is exposed as HasOpenEnd with a default of 0.
        /// </summary>
        private string MainQueryEx()
        {
            string escapedRespondentId = EscapeSql(respondentId);
            StringBuilder str = new StringBuilder();
            str.AppendLine("SELECT ISNULL( RpsRespondent, '" + escapedRespondentId + "' ) as RpsRespondent, ");
            str.AppendLine("       Position, ");
            str.AppendLine("       ISNULL( RpsQuestion, Alias ) as RpsQuestion, ");
            str.AppendLine("	   ISNULL( RpsMatrix, 0 ) as RpsMatrix, ");
            str.AppendLine("	   ISNULL( RpsMention, 1 ) as RpsMention, ");
            str.AppendLine("	   ISNULL( RpsContent, '') as RpsContent, ");
            str.AppendLine("	   ISNULL( RpsOpened,'' ) as RpsOpened, ");
            str.AppendLine("	   ISNULL( MaxAnswers, 0) as MaxAnswers, ");
            str.AppendLine("	   ISNULL( MatrixLength, 0) as MatrixLength, ");
            str.AppendLine("	   ISNULL( MatrixNo, 0) as MatrixNo, ");
            str.AppendLine("	   ISNULL( CodeWidth, 0) as CodeWidth, ");
            str.AppendLine("	   ISNULL( MergeMentions, '') as MergeMentions, MatrixLengthL2,MatrixLengthL3,MatrixLengthL4, ");
            str.AppendLine("	    ISNULL( AttO, 0) as HasOpenEnd, ");
            str.AppendLine("	    ISNULL( Mask, '') as Mask, ");
            str.AppendLine("	    ISNULL( LBoundary, '') as LBoundary, ");
            str.AppendLine("	    ISNULL( UBoundary, '') as UBoundary ");
            str.AppendLine("FROM ( ");
            str.AppendLine("	Select * from (Select *, STUFF((SELECT ',' + LTRIM(RTRIM(RpsContent)) FROM response rps WHERE rpsType = 0 AND rpsRespondent = '" + escapedRespondentId + "' AND rps.RpsRespondent = Response.RpsRespondent AND rps.RpsQuestion = Response.RpsQuestion FOR XML PATH('')), 1, 1, '')  AS MergeMentions from Response where rpsType=0 AND rpsRespondent = '" + escapedRespondentId + "' )Response right join  ");
            str.AppendLine("		( Select Alias, Position, MaxAnswers, HasOpenEnd, MatrixLength, MatrixLengthL2,MatrixLengthL3,MatrixLengthL4, CodeWidth, MatrixNo, Mask,LBoundary, UBoundary from Question where Questionnaire = " + this.dbquestionnaire.ID + " ) question  ");
            str.AppendLine("		On Response.RpsQuestion = Question.Alias ");
            str.AppendLine(" left join (select Questionnaire, Code, Alias as QuestionCodeQuestion, AttO from questionCode WHere Questionnaire = " + this.dbquestionnaire.ID + ") questionCode On Response.RpsContent = questionCode.Code AND Response.RpsQuestion = questionCode.QuestionCodeQuestion");
            str.AppendLine(") sub1 ");

            return str.ToString();
        }

        /// <summary>
        /// Keeps only first-mention, type-0 responses whose RpsMatrix is one of the four listed
        /// values. An unanswered question defaults to RpsMatrix 1 here, whereas MainQueryEx uses 0.
        /// </summary>
        private string MainQuery()
        {
            string escapedRespondentId = EscapeSql(respondentId);
            StringBuilder str = new StringBuilder();
            str.AppendLine("SELECT ISNULL( RpsRespondent, '" + escapedRespondentId + "' ) as RpsRespondent, ");
            str.AppendLine("       Position, ");
            str.AppendLine("       ISNULL( RpsQuestion, Alias ) as RpsQuestion, ");
            str.AppendLine("	   ISNULL( RpsMatrix, 1 ) as RpsMatrix, ");
            str.AppendLine("	   ISNULL( RpsMention, 1 ) as RpsMention, ");
            str.AppendLine("	   ISNULL( RpsContent, '') as RpsContent, ");
            str.AppendLine("	   ISNULL( RpsOpened,'' ) as RpsOpened, ");
            str.AppendLine("	   ISNULL( MaxAnswers, 0) as MaxAnswers, ");
            str.AppendLine("	   ISNULL( MatrixLength, 0) as MatrixLength ");
            str.AppendLine("FROM ( ");
            str.AppendLine("	Select * from (Select * from Response where RpsMatrix in (1,10001,100010001,1000100010001) AND RpsMention = 1 And rpsType=0 AND rpsRespondent = '" + escapedRespondentId + "' )Response right join  ");
            str.AppendLine("		( Select Alias, Position, MaxAnswers, MatrixLength from Question where Questionnaire = " + this.dbquestionnaire.ID + " ) question  ");
            str.AppendLine("		On Response.RpsQuestion = Question.Alias ");
            str.AppendLine(") sub1 ");

            return str.ToString();
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a '...' literal: O'Neil becomes O''Neil.
        /// A null stays null, and string concatenation then inserts it as an empty string.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Turns a comma-separated sort spec into a bracketed ORDER BY list. For example, "position
        /// desc, RpsQuestion" becomes "[Position] DESC, [RpsQuestion]". An ArgumentException is
        /// thrown for blank input, an empty or over-long term, an unknown column, or a direction
        /// other than ASC or DESC.
        /// </summary>
        private static string BuildOrderByClause(string sortedField)
        {
            if (string.IsNullOrWhiteSpace(sortedField))
                throw new ArgumentException("Invalid sort field.", "_sortedField");

            List<string> terms = new List<string>();
            foreach (string term in sortedField.Split(','))
            {
                string[] tokens = term.Trim().Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                if (tokens.Length == 0 || tokens.Length > 2)
                    throw new ArgumentException("Invalid sort field.", "_sortedField");

                // Surrounding brackets are stripped so that "[Position]" and "Position" both
                // match, ignoring case.
                string column = tokens[0].TrimStart('[').TrimEnd(']');
                string match = Array.Find(SortableColumns, c => string.Equals(c, column, StringComparison.OrdinalIgnoreCase));
                if (match == null)
                    throw new ArgumentException("Invalid sort field.", "_sortedField");

                string direction = "";
                if (tokens.Length == 2)
                {
                    if (string.Equals(tokens[1], "ASC", StringComparison.OrdinalIgnoreCase))
                        direction = " ASC";
                    else if (string.Equals(tokens[1], "DESC", StringComparison.OrdinalIgnoreCase))
                        direction = " DESC";
                    else
                        throw new ArgumentException("Invalid sort field.", "_sortedField");
                }
                // The column is re-bracketed using the spelling from SortableColumns, so only
                // listed names reach the SQL text.
                terms.Add("[" + match + "]" + direction);
            }
            return string.Join(", ", terms);
        }

    }
}

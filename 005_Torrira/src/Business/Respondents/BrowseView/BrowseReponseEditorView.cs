using System;
using System.Data;
using Torrira.Business.Questionnaire;
using Torrira.Common.DataAccessLayer;
using Torrira.Data;

namespace Torrira.Business.Respondents.BrowseView
{
    /// <summary>
    /// Builds the grid for editing one respondent's answers to a single question: one row per
    /// distinct RpsMatrix value and one column per allowed answer, named m1 to mN after MaxAnswers.
    /// </summary>
    [Serializable]
    public class BrowseReponseEditorView
    {

        /// <summary>
        /// Gets the response matrice.
        /// </summary>
        /// <param name="_projectId">The project id.</param>
        /// <param name="_respondentId">The respondent id.</param>
        /// <param name="_questionId">The question id.</param>
        public static DataSet GetResponseMatrice(int _projectId, string _respondentId, string _questionId)
        {
            DataSet result = new DataSet
            {
                Tables = { new DataTable("ResponseMatrice") }
            };

            DBQuestionnaire questionnaire = QuestionnaireManager.GetQuestionnaireForProject(_projectId);

            //Creat the columns accordingly
            DBQuestion dbQuestion = questionnaire.GetQuestionByAlias(_questionId);
            CreateColumns(result, dbQuestion);

            PopulateMatrice(result, _projectId, _respondentId, dbQuestion);

            return result;
        }

        /// <summary>
        /// Adds the new row to response matrice.
        /// </summary>
        /// <param name="_projectId">The project id.</param>
        /// <param name="_respondentId">The respondent id.</param>
        /// <param name="_questionId">The question id.</param>
        /// <param name="_dataTable">The data table.</param>
        /// <param name="_rosterRowFormat">The roster row format.</param>
        /// <param name="_rpsMatrix">The RPS matrix.</param>
        public static void AddNewRowToResponseMatrice(int _projectId, string _respondentId, string _questionId, DataTable _dataTable, string _rosterRowFormat, long _rpsMatrix)
        {
            DBQuestionnaire questionnaire = QuestionnaireManager.GetQuestionnaireForProject(_projectId);

            DBQuestion dbQuestion = questionnaire.GetQuestionByAlias(_questionId);

            PopulateMatrice(_dataTable.DataSet, _projectId, _respondentId, dbQuestion, true, _rosterRowFormat, _rpsMatrix);
        }


        /// <summary>
        /// create the datatable that will be used for the browse view
        /// </summary>
        /// <param name="_ds">The data set containing the response</param>
        /// <param name="_dbQuestion">The question instance.</param>
        private static void CreateColumns(DataSet _ds, DBQuestion _dbQuestion)
        {
            // The four fixed columns come before the answer columns; PopulateMatrice reads
            // RosterIndex back to locate the row that already holds a given RpsMatrix.
            _ds.Tables[0].Columns.Add(new DataColumn("RosterRowFormat", Type.GetType("System.String")));
            _ds.Tables[0].Columns.Add(new DataColumn("RosterIndex", Type.GetType("System.Int32")));
            _ds.Tables[0].Columns.Add(new DataColumn("RpsMatrix", Type.GetType("System.Int64")));
            _ds.Tables[0].Columns.Add(new DataColumn("RpsMention", Type.GetType("System.Int16")));

            // MaxAnswers of zero or less adds no answer columns, so any stored mention would then
            // name a column that does not exist.
            for (int i = 0; i < _dbQuestion.MaxAnswers; i++)
            {
                string columnName = "m" + (i + 1);

                //Create a column based on MaxAnswers = Number of columns
                _ds.Tables[0].Columns.Add(new DataColumn(columnName, Type.GetType("System.String")));
            }
        }

        /// <summary>
        /// Populates the matrice.
        /// </summary>
        /// <param name="_ds">The ds.</param>
        /// <param name="_projectId">The project id.</param>
        /// <param name="_respondentId">The respondent id.</param>
        /// <param name="_dbQuestion">The question instance.</param>
        /// <param name="_insertBlankRow">if set to <c>true</c> [insert blank row].</param>
        /// <param name="_rosterRowFormat">The roster row format.</param>
        /// <param name="_rpsMatrix">The RPS matrix.</param>
        private static void PopulateMatrice(DataSet _ds, int _projectId, string _respondentId, DBQuestion _dbQuestion, bool _insertBlankRow = false, string _rosterRowFormat = "", long _rpsMatrix = 0)
        {
            // Rows come ordered by RpsMatrix, then mention, so all mentions of one matrix position
            // arrive together and fill the same grid row left to right.
            string sqlQuery = "SELECT RpsMatrix, rpsMention, RpsContent FROM Response WHERE RpsRespondent = '" + EscapeSql(_respondentId) + "' AND RpsQuestion = '" + EscapeSql(_dbQuestion.Alias) + "' AND RpsType = 0  order by RpsMatrix, rpsMention";

            VxDbClient dbClient = BaseBusinessClass.CreateProjectDbClient(_projectId);
            DataSet responseDs = dbClient.ExecuteQuery(sqlQuery);

            // The index always ends up pointing at the row being filled, either one found by
            // RpsMatrix or one just appended at the end.
            int index = 0;
            foreach (DataRow drRow in responseDs.Tables[0].Rows)
            {
                long rpsMatrixIdInt = Convert.ToInt64(drRow["RpsMatrix"]);
                int rpsMention = (int)drRow["RpsMention"];
                string response = string.Empty;
                if ((drRow["RpsContent"] != null) && (drRow["RpsContent"] != DBNull.Value))
                    response = (string)drRow["RpsContent"];

                // Looks up an existing row for this matrix position, so a second mention such as
                // RpsMention 2 lands in m2 of the row created by mention 1.
                DataRow[] filter = _ds.Tables[0].Select(string.Format("RpsMatrix = {0}", rpsMatrixIdInt));

                if (filter.Length > 0)
                    index = Convert.ToInt32(filter[0]["RosterIndex"]);
                else
                    _ds.Tables[0].Rows.Add(_ds.Tables[0].NewRow());

                // Every mention rewrites the shared row fields, so RpsMention ends up holding the
                // last mention read for that position, for example 3 after mentions 1, 2 and 3.
                _ds.Tables[0].Rows[index]["RosterRowFormat"] = (new MatrixIndex(rpsMatrixIdInt, null)).ToString();
                _ds.Tables[0].Rows[index]["RosterIndex"] = index;
                _ds.Tables[0].Rows[index]["RpsMatrix"] = rpsMatrixIdInt;
                _ds.Tables[0].Rows[index]["RpsMention"] = rpsMention;
                // A mention above MaxAnswers, or below 1, names a column that was never created,
                // and the DataRow indexer throws.
                _ds.Tables[0].Rows[index]["m" + rpsMention] = response;
                // Resetting to Count means that when the next RpsMatrix is not found, the row
                // appended for it sits at exactly this index.
                index = _ds.Tables[0].Rows.Count;
            }
            // The blank row is appended after the stored answers, so its RosterIndex equals its
            // position in the table.
            if (_insertBlankRow)
            {
                index = _ds.Tables[0].Rows.Count;
                _ds.Tables[0].Rows.Add(_ds.Tables[0].NewRow());
                _ds.Tables[0].Rows[index]["RosterRowFormat"] = _rosterRowFormat;
                _ds.Tables[0].Rows[index]["RosterIndex"] = index;
                _ds.Tables[0].Rows[index]["RpsMatrix"] = _rpsMatrix;
                // An empty grid gets MaxAnswers as its mention count; otherwise the blank row
                // copies the mention count of the row above it.
                _ds.Tables[0].Rows[index]["RpsMention"] = index == 0 ? _dbQuestion.MaxAnswers : _ds.Tables[0].Rows[index - 1]["RpsMention"];
                //Do not add anything to m1, m2 and etc as we are adding an empty row
            }
        }

        /// <summary>
        /// Doubles single quotes so that values embedded in the SQL text stay inside their string
        /// literal; null passes through unchanged.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}

/*
 * Anonymizes personal data for one respondent or for every respondent matched by a filter, in one
 * SQL batch. That batch blanks response text, open-ended answers, response and respondent change
 * logs, historic records and phone numbers, deletes PIN rows, and marks respondents as anonymized.
 * TaskProcess picks the mode: a filter is turned into a respondent subquery, while a single
 * respondent id is bound as a parameter. The question scope comes from the project's PIIVariables
 * field option, and only the single-respondent mode writes a modification log entry.
 */
using System;
using System.Linq;
using Torrira.Common.DataAccessLayer;
using System.Data;
using System.Data.SqlClient;
using Torrira.Common;
using Torrira.Common.FilterLib;

namespace Torrira.Data.BusinessProcess
{
    [Serializable]
    public class RespondentAnonymizeTask : BusinessTask
    {
        private string respondentId;
        private FilterDefinition filterDefinition;
        private int userTimeZone;
        private RespondentsManager.ModifLogSource changeSource;

        /// <summary>
        /// {0} takes the respondent condition from GetRespondentCondition and {1} takes the quoted
        /// question list from GetPIIVariablesForQuery. The same condition applies to all seven
        /// statements, and the final statement sets IsAnonymized = 1.
        /// </summary>
        private const string AnonymizeQuery = @"UPDATE [Response] SET [RpsContent] = '', [RpsOpened] = '' WHERE [RpsQuestion] IN ({1}) AND [RpsRespondent] {0} 
			UPDATE [ResponseModifLog] SET [Content] = '', [OldContent] = '', [OpenEnd] = '', [OldOpenEnd] = '' WHERE [Question] IN ({1}) AND [Respondent] {0}
			UPDATE [HistoricResponse] SET [Content] = '', [OpenEnd] = ''  WHERE [Question] IN ({1}) AND [Respondent] {0}
			UPDATE [RespondentModifLog] SET [FieldValue] = '', [OldFieldValue] = '' WHERE [FieldName] = 'ResPhone' AND [Respondent] {0}
	        UPDATE [Historic] SET [HisPhone] = '' WHERE [HisRespondent] {0}
            DELETE [RespondentPIN] WHERE [RspRespondent] {0}
			UPDATE [Respondent] SET [Resphone] = '', [IsAnonymized] = 1 WHERE [ResRespondent] {0}";



        /// <summary>
        /// Filter-based mode: respondentId stays null, so the condition becomes an IN subquery and
        /// no parameters are bound.
        /// </summary>
        public RespondentAnonymizeTask(
                                    ActiveBusinessTasks owner,
                                    int userId,
                                    int projectId,
                                    FilterDefinition filterDefinition,
                                    int userTimeZone,
                                    RespondentsManager.ModifLogSource source)
            : base(owner, userId, projectId)
        {
            this.filterDefinition = filterDefinition;
            this.userTimeZone = userTimeZone;
            this.changeSource = source;
        }

        public RespondentAnonymizeTask(ActiveBusinessTasks owner, int userId, int projectId, string respondentId, RespondentsManager.ModifLogSource source)
            : base(owner, userId, projectId)
        {
            this.respondentId = respondentId;
            this.executionData = respondentId;
            this.changeSource = source;
        }


        /// <summary>
        /// A non-null filterDefinition takes precedence, so a task built by the first constructor
        /// always goes through AnonymizeFiltered.
        /// </summary>
        protected override void TaskProcess()
        {
            if (this.filterDefinition != null)
            {
                executionData = "##Global_All##";
            }
            else
            {
                executionData = respondentId;
            }

            if (this.filterDefinition != null)
            {
                AnonymizeFiltered();
            }
            else
            {
                Anonymize();
            }
        }


        public override string Title
        {
            get
            {

                return "##BusinessProcess_AnonymizeRespondent";
               
               
            }
        }
        
        private void AnonymizeFiltered()
        {
            var generator = new RespondentSqlStatementGeneratorFromFilter(projectId, this.filterDefinition, this.userTimeZone);
            var filter = generator.GetFilteredRespondentQuery(true);
            Anonymize(filter);
        }


        private void Anonymize(string filter = "")
        {

            var client = BaseBusinessClass.CreateProjectDbClient(projectId);

            VxDbParameter[] parameters = String.IsNullOrEmpty(respondentId)
                ? null
                : new VxDbParameter[] { new VxDbParameter(VxDbType.Text, "@RespondentId", respondentId) };

            client.ExecuteNonQuery(string.Format(
                AnonymizeQuery,
                GetRespondentCondition(filter),
                GetPIIVariablesForQuery()), parameters);

            // Only the single-respondent path logs, with empty value fields and the current UTC
            // time; a filtered run writes no modification log.
            if(this.respondentId != null)
            {
                RespondentsManager.WriteRespondentModifLog(this.respondentId, RespondentsManager.RespondentModifLogAction.Anonymize, "", "", "", this.changeSource.ToString(), this.UserId, DateTime.Now.ToUniversalTime(), client);
            }

        }

        private string GetRespondentCondition(string filter)
        {
            string respondentCondition = string.Empty;
            if (String.IsNullOrEmpty(respondentId))
            {
                respondentCondition = string.Format(" IN ({0})", filter);
            }
            else
            {
                respondentCondition = " = @RespondentId";
            }
            return respondentCondition;
        }

        /// <summary>
        /// Reads the project field options for this user and takes the first row whose section is
        /// OPTIONS and identifier is PIIVariables. It splits that row's INSVALUE on commas and
        /// wraps each name in single quotes, doubling any embedded quote. Example: "Q1,O'K" becomes
        /// "'Q1','O''K'".
        /// </summary>
        private string GetPIIVariablesForQuery()
        {
            FieldOption fieldOption = new FieldOption();
            DataSet userFieldOptions = new DataSet();
            fieldOption.Fill((uint)base.projectId, base.userId, userFieldOptions, "FieldOptions");
            DataRow userOptions = userFieldOptions.Tables[0].Select("INSSECTION='OPTIONS' AND INSIDENT='PIIVariables'").FirstOrDefault();
            string PIIVariablesForQuery = String.Empty;
            if (userOptions != null)
            {
                PIIVariablesForQuery = String.Join(",", userOptions["INSVALUE"].ToString().Split(',').Select(variable => String.Format("'{0}'", variable.Replace("'", "''"))));
            }
            else
            {
                // With no option row the list is "''", so each IN clause still parses and matches
                // only questions whose name is the empty string.
                PIIVariablesForQuery = "''";
            }
            return PIIVariablesForQuery;
        }
    }
}

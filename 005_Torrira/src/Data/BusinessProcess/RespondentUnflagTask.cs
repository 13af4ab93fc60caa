/*
 * Clears the completed flag on respondents chosen either by one respondent id or by a filter,
 * working in batches, logging each change and lowering quota frequencies by what those respondents
 * had counted. TaskProcess records what the run covers and then calls UnflagRespondent.
 * UnflagRespondent runs one batch as a single SQL text, recounts the matching completed rows and
 * calls itself again until none remain. The constructor used decides the mode: the filter
 * constructor leaves the respondent id null.
 */
using System;
using System.Text;
using Torrira.Common.DataAccessLayer;
using System.Data;
using System.Data.SqlClient;
using Torrira.Common.FilterLib;


namespace Torrira.Data.BusinessProcess
{
	[Serializable]
	public class RespondentUnflagTask : BusinessTask
	{
		string resrespondent;
		bool resetOnly;
		private int userTimeZone;
		private FilterDefinition filterDefinition;
		RespondentsManager.ModifLogSource changeSource;

		private void UnflagRespondent()
		{
			// Without a filter or a respondent id there is nothing to select, so no SQL runs.
			if (this.filterDefinition == null && this.resrespondent == null)
				return;

			try
			{
				// A task of one respondent unflags that respondent, given as a parameter.
				string filter = "@Respondent";
				VxDbParameter[] parameters = { new VxDbParameter(VxDbType.VarChar, "@Respondent", this.resrespondent) };
				// A filter replaces the @Respondent parameter with a generated respondent
				// subquery, so the parameter list is emptied to match the SQL.
				if (this.filterDefinition != null)
				{
					var generator = new RespondentSqlStatementGeneratorFromFilter(projectId, filterDefinition, this.userTimeZone);
					filter = generator.GetFilteredRespondentQuery(true);
					parameters = new VxDbParameter[0];
				}

				string qry = "SELECT COUNT(*) FROM Respondent WHERE  [ResCompleted] = 1 AND ResRespondent IN (" + filter + ")";
				// This is the batch size for each pass. With 2500 matching rows and a value of
				// 1000, the method runs three times and the last pass updates 500 rows.
				string MaxRecCnt = ((Service.IConfiguration)Service.ConfigService.Instance).GetString("ValueMaxDelete", "1");
                
				StringBuilder sb = new StringBuilder();
                // The table variable captures each row's old and new flag through OUTPUT, so the
                // log and quota steps see only the rows this batch changed.
                sb.AppendLine("DECLARE @TmpUflagTable TABLE(");
                sb.AppendLine("ResRespondent CHAR(10) NOT NULL, ");
                sb.AppendLine("OldResCompleted BIT,");
                sb.AppendLine("NewResCompleted BIT");
                sb.AppendLine(");");

                sb.AppendLine($"UPDATE TOP ({MaxRecCnt}) Respondent SET [ResCompleted] = 0");
                sb.AppendLine("OUTPUT inserted.ResRespondent, deleted.ResCompleted, inserted.ResCompleted");
                sb.AppendLine("INTO @TmpUflagTable");
                // Requiring ResCompleted = 1 keeps rows that are already unflagged out of the
                // update, so each later pass reaches rows not yet handled.
                sb.AppendLine($"WHERE ResRespondent IN ({filter}) AND [ResCompleted] = 1;");

				sb.AppendLine("INSERT INTO RespondentModifLog (Respondent,Action,FieldName,FieldValue,OldFieldValue,Source,Comment,modifiedBy,modified)");
				sb.AppendLine($"SELECT ResRespondent,'Update','ResCompleted',NewResCompleted,OldResCompleted,'Browse','',{UserId},GETUTCDATE() FROM @TmpUflagTable;");

				VxDbClient filteredUnflagClient = BaseBusinessClass.CreateProjectDbClient(projectId);
                // Stratified quotas drop by the summed IncrementValue of the batch's respondents'
                // stratum rows. Quotas with QtStratum 0 drop by the number of rows in the batch.
                string SQL_TmpUflagQuery = sb.ToString() + @"CREATE TABLE #UnflagedRecords
                                                    (
                                                    ResRespondent VARCHAR(10)
                                                    );INSERT INTO #UnflagedRecords SELECT ResRespondent FROM @TmpUflagTable;UPDATE quota SET  qtFrequence = qtFrequence - valueFreq
                                        FROM quota INNER JOIN
                                        (SELECT strquotaid, SUM(stratum.IncrementValue) valueFreq
                                               FROM #UnflagedRecords INNER JOIN stratum WITH(NOLOCK) ON strrespondent = ResRespondent
                                               GROUP BY strquotaid
                                        ) UsedStratum 
                                        ON quota.qtquotaid = UsedStratum.strquotaid
                                        WHERE qtstratum >0;
                                        UPDATE Quota SET QtFrequence = QtFrequence - (SELECT COUNT(*) FROM #UnflagedRecords) FROM Quota WHERE QtStratum = 0;";
				filteredUnflagClient.ExecuteNonQuery(SQL_TmpUflagQuery, parameters);
                // The same filter and parameters are used to recount the completed matches that
                // remain, and any left over trigger another batch through recursion.
                if (filteredUnflagClient.ExecuteQuery(qry, parameters).Tables[0].Rows[0][0].ToString() != "0")
                {
                    UnflagRespondent();
                }
            }
            catch (Exception)
			{

				throw;
			}
			
		}

		

		protected override void TaskProcess()
		{
			
			
			// A null respondent id means the filter constructor was used, so the run is marked as
			// global.
			if (resrespondent == null)
			{
				
					executionData = "##Global_All##";
			}
			else
			{
				executionData = resrespondent;
			}

			UnflagRespondent();
		}

		public RespondentUnflagTask(
									ActiveBusinessTasks _owner, 
									int _userId, 
									int _projectId, 
									FilterDefinition _filterDefinition, int _userTimeZone) : base(_owner, _userId, _projectId)
		{
			// The respondent id stays null here, which sends UnflagRespondent down the filter
			// path.
			filterDefinition = _filterDefinition;
			userTimeZone = _userTimeZone;
		}

        public RespondentUnflagTask(ActiveBusinessTasks _owner, int _userId, 
            int _projectId, string _resrespondent, bool _resetOnly, RespondentsManager.ModifLogSource _source)
            : this(_owner, _userId, _projectId, _resrespondent, _resetOnly)
        {
            this.changeSource = _source;
        }

		public RespondentUnflagTask(
									ActiveBusinessTasks _owner, 
									int _userId, 
									int _projectId, 
									string _resrespondent, 
									bool _resetOnly) : base(_owner, _userId, _projectId)
		{
			resrespondent = _resrespondent;
			resetOnly = _resetOnly;
			executionData = _resrespondent;
		}

		public override string Title
		{
			get 
			{
                return "##BusinessProcess_UnflagRespondent##";
			}
		}
	}
}

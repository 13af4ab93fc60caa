/*
 * Removes or resets respondents in three modes. A filter batch-deletes the matching respondents,
 * resetOnly resets a single respondent through a stored procedure, and otherwise one respondent is
 * deleted or, when no id is given, the whole project's data is reset. Each mode logs the change
 * through RespondentsManager. Afterward it either restarts a full project calculation or flags
 * project modules for a statistics update.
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
	public class RespondentDeleteTask : BusinessTask
	{
		string resrespondent;
		bool resetOnly;
		private int userTimeZone;
		private FilterDefinition filterDefinition;
        RespondentsManager.ModifLogSource changeSource;

		/// <summary>
		/// A null id resets all project data and then restarts the full calculation. A given id is
		/// deleted through VX_Sp_DeleteRespondent, logged, and only flags modules for a statistics
		/// refresh.
		/// </summary>
		private void DeleteRespondent()
		{
			CalculateProject calc = new CalculateProject();

			VxDbClient client = BaseBusinessClass.CreateProjectDbClient(ProjectId);
			
			if (resrespondent == null)
			{
				client.ExecuteStoredProc("VX_Sp_ResetProjectData", null);
				calc.Start(ProjectId, new Torrira.Common.Monitoring.SessionsDefinition(), true, true);
			}
			else
			{

				client.ExecuteStoredProc("VX_Sp_DeleteRespondent",
					new VxDbParameter(VxDbType.Text, "@Quest", resrespondent));

				RespondentsManager.WriteRespondentModifLog(resrespondent, RespondentsManager.RespondentModifLogAction.Delete,
                    "", "", "", changeSource.ToString(), this.UserId,
                    DateTime.Now.ToUniversalTime(), client);

                  
                calc.FlagProjectModulesForStatisticUpdate(ProjectId);
				
				
			}
			
		}

		/// <summary>
		/// The project, respondent and user ids are all passed as text parameters; logging and
		/// flagging follow the procedure call on the same client.
		/// </summary>
		private void ResetRespondent()
		{

			VxDbClient client = BaseBusinessClass.CreateProjectDbClient(ProjectId);
			client.ExecuteStoredProc("sp_ResetRespondent", 
					new VxDbParameter(VxDbType.Text, "@ProjectId", projectId.ToString()),
					new VxDbParameter(VxDbType.Text, "@Respondent", resrespondent),
					new VxDbParameter(VxDbType.Text, "@UserId", userId.ToString()));

            RespondentsManager.WriteRespondentModifLog(resrespondent, RespondentsManager.RespondentModifLogAction.Reset,
                    "", "", "", changeSource.ToString(), this.UserId,
                    DateTime.Now.ToUniversalTime(), client);

            new CalculateProject().FlagProjectModulesForStatisticUpdate(ProjectId);

		}

		/// <summary>
		/// Deletes in chunks of ValueMaxDelete rows (default "1"), repeating until the count query
		/// returns 0. Respondents located at CAPIClient are excluded from both the delete and the
		/// count, so they never keep the loop running. Example: 2500 matching rows with a limit of
		/// 1000 take three DELETE passes. The do-while always runs at least one DELETE.
		/// </summary>
		private void DeleteAllRespondents()
		{ 
			if(this.filterDefinition == null)
				return;

			var generator = new RespondentSqlStatementGeneratorFromFilter(projectId, this.filterDefinition, this.userTimeZone);
			var filter = generator.GetFilteredRespondentQuery(true);

            string qry = "SELECT COUNT(*) FROM Respondent WHERE ResRespondent IN (" + filter + ") AND Location <> 'CAPIClient'";
            string MaxRecCnt = ((Service.IConfiguration)Service.ConfigService.Instance).GetString("ValueMaxDelete", "1");

            filter = "DELETE TOP (" + MaxRecCnt + ") FROM Respondent WHERE ResRespondent IN (" + filter + ") AND Location <> 'CAPIClient'";
            
			VxDbClient client = BaseBusinessClass.CreateProjectDbClient(projectId);
			do
			{
				client.ExecuteNonQuery(filter);
			}
			while (client.ExecuteQuery(qry).Tables[0].Rows[0][0].ToString() != "0");

            RespondentsManager.WriteRespondentModifLog("", RespondentsManager.RespondentModifLogAction.DeleteAll,
                    "", "", "", changeSource.ToString(), this.UserId,
                    DateTime.Now.ToUniversalTime(), client);

            new CalculateProject().Start(ProjectId, new Torrira.Common.Monitoring.SessionsDefinition(), true, true);
		}

		

		/// <summary>
		/// executionData reflects only resrespondent, while the dispatch checks the filter first,
		/// so a filter task runs DeleteAllRespondents even though resetOnly is false.
		/// </summary>
		protected override void TaskProcess()
		{
			CalculateProject calc = new CalculateProject();
			
			if (resrespondent == null)
			{
				
					executionData = "##Global_All##";
			}
			else
			{
				executionData = resrespondent;
			}

			if (this.filterDefinition != null)
			{
				DeleteAllRespondents(); 
			}
			else if (resetOnly)
			{
				ResetRespondent();
			}
			else
			{
				DeleteRespondent();
			}
		}

		/// <summary>
		/// Filter mode: resrespondent is null and resetOnly is false.
		/// </summary>
		public RespondentDeleteTask(
									ActiveBusinessTasks _owner, 
									int _userId, 
									int _projectId, 
									FilterDefinition _filterDefinition, int _userTimeZone) : base(_owner, _userId, _projectId)
		{
			filterDefinition = _filterDefinition;
			userTimeZone = _userTimeZone;
		}

        /// <summary>
        /// Chains to the id-based constructor and then records the source used in the log entries.
        /// </summary>
        public RespondentDeleteTask(ActiveBusinessTasks _owner, int _userId, 
            int _projectId, string _resrespondent, bool _resetOnly, RespondentsManager.ModifLogSource _source) : this(_owner, _userId, _projectId, _resrespondent, _resetOnly)
        {
            this.changeSource = _source;
        }

		public RespondentDeleteTask(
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

		/// <summary>
		/// The title follows resetOnly alone, so filter and single-delete tasks share the delete
		/// title.
		/// </summary>
		public override string Title
		{
			get 
			{
				if(resetOnly)
                    return "##BusinessProcess_ResetRespondent##";
				else
                    return "##BusinessProcess_DeleteRespondent##";
			}
		}
	}
}

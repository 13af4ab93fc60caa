/*
 * Pre-assigns respondents to a next interviewer by setting ResNextIntervCall together with
 * modifiedBy and the modified UTC time; unlike the assign task, Location is not written.
 * TaskProcess picks the path from updateParams. Without it, every respondent is updated, or only
 * those in the filter's subquery. With it, the update can be limited to the first N or a random N
 * rows, taken from a browse query or from a row-numbered view of the Respondent table. Each path
 * runs one UPDATE and then writes one PreAssigneCase modification log entry.
 */
using System;
using Torrira.Common.DataAccessLayer;
using System.Threading.Tasks;
using Torrira.Common.FilterLib;
using Torrira.Business.IntegrationService.Data;

namespace Torrira.Data.BusinessProcess
{
    [Serializable]
    public class RespondentPreAssignTask : BusinessTask
    {
        private readonly int userTimeZone;
        private readonly int agentId;
        private readonly RespondentsManager.RespondentLocation location;
        private readonly FilterDefinition filterDefinition;
        private readonly RespondentsManager.ModifLogSource changeSource;

        #region Params subclass

        /// <summary>
        /// Number sets the TOP count for the First and Random selections; State is not read in this
        /// class.
        /// </summary>
        public class Params : IParams
        {
            public int Number { get; set; }
            public SelectionEnum Selection { get; set; }
            public StateEnum State { get; set; }
        }

        #endregion

        #region Task parameters

        private Params updateParams = null;

        #endregion

        /// <summary>
        /// Caller-supplied SQL, used as a derived table named stateSelectedRespondent.
        /// </summary>
        private string browseRespondentSQL;

        public RespondentPreAssignTask(ActiveBusinessTasks _owner, int _userId, int _agentId, RespondentsManager.RespondentLocation _location, int _projectId, FilterDefinition _filterDefinition, int _userTimeZone)
            : base(_owner, _userId, _projectId)
        {
            filterDefinition = _filterDefinition;
            userTimeZone = _userTimeZone;
            agentId = _agentId;
            location = _location;
        }

        public RespondentPreAssignTask(ActiveBusinessTasks _owner, int _userId, int _agentId, RespondentsManager.RespondentLocation _location, int _projectId, FilterDefinition _filterDefinition, int _userTimeZone, Params _updateParams, string _browseRespondentSQL)
            : base(_owner, _userId, _projectId)
        {
            filterDefinition = _filterDefinition;
            userTimeZone = _userTimeZone;
            agentId = _agentId;
            location = _location;
            updateParams = _updateParams;
            browseRespondentSQL = _browseRespondentSQL;
        }

        private void PreAssignAllRespondents()
        {
            // agentId -1 stores an empty string to clear the pre-assignment; other values,
            // including 0, are stored as their digits.
            string agent = agentId.ToString();

            if (agentId == -1)
            {
                agent = String.Empty;
            }

            string SQL_TmpAssignQuery;

            if (filterDefinition != null)
            {
                var generator = new RespondentSqlStatementGeneratorFromFilter(projectId, filterDefinition, this.userTimeZone);
                var filter = generator.GetFilteredRespondentQuery(true);
                SQL_TmpAssignQuery = "UPDATE Respondent SET " +
                            " ResNextIntervCall = '" + agent + "', " +
                            "modifiedBy = " + userId.ToString() + ", " +
                            "modified = GETUTCDATE() " +
                            " WHERE ResRespondent IN (" + filter + ")";
            }
            else
            {
                // No filter means no WHERE clause, so the update covers every respondent row.
                SQL_TmpAssignQuery = "UPDATE Respondent SET " +
                            " ResNextIntervCall = '" + agent + "', " +
                            "modifiedBy = " + userId.ToString() + ", " +
                            "modified = GETUTCDATE() ";
            }

            VxDbClient client = BaseBusinessClass.CreateProjectDbClient(projectId);
            client.ExecuteNonQuery(SQL_TmpAssignQuery);

            RespondentsManager.WriteRespondentModifLog("", RespondentsManager.RespondentModifLogAction.PreAssigneCase,
                "", "", "", changeSource.ToString(), this.UserId,
                DateTime.Now.ToUniversalTime(), client);
        }

        /// <summary>
        /// Only a positive agentId is stored; 0 and -1 both produce ''. First sorts by RowNum
        /// alone, so any source of rows must provide that column. Selections other than First and
        /// Random add neither TOP nor ORDER BY.
        /// </summary>
        private void PreAssignAllRespondentsToAgent()
        {
            var sqlTake = "";
            var sqlSort = "";
            var sqlAgent = "''";
            if (updateParams.Selection == SelectionEnum.First || updateParams.Selection == SelectionEnum.Random)
            {
                sqlTake = $"TOP {updateParams.Number}";
                if (updateParams.Selection == SelectionEnum.Random)
                {
                    sqlSort = "ORDER BY NEWID()";
                }
                else
                {
                    sqlSort = "ORDER BY RowNum";
                }
            }
            if (agentId > 0)
            {
                sqlAgent = $"'{agentId}'";
            }

            string SQL_TmpAssignQuery;
            VxDbParameter[] parameters;
            // The browse path is taken when a filter exists and browseRespondentSQL is not the
            // empty string; parameters derived from the filter go with the statement. Example:
            // Number 10 and First give "SELECT TOP 10 [ResRespondent] FROM (<browse SQL>)
            // stateSelectedRespondent ORDER BY RowNum".
            if (filterDefinition != null && browseRespondentSQL != "")
            {
                SQL_TmpAssignQuery = "UPDATE [Respondent] SET " +
                            $" [ResNextIntervCall]={sqlAgent}, " +
                            $" [modifiedBy]= {userId}, " +
                            $" [modified]= GETUTCDATE() " +
                            $@" WHERE [ResRespondent] IN (SELECT {sqlTake} [ResRespondent] FROM (" + browseRespondentSQL + $") stateSelectedRespondent {sqlSort} )";
                parameters = RespondentQueryHelper.GetQueryRespondentsIdsParams(filterDefinition);

            }
            else
            {
                // Without a TOP limit the UPDATE has no WHERE and touches every respondent.
                SQL_TmpAssignQuery = "UPDATE [Respondent] SET " +
                            $" [ResNextIntervCall]={sqlAgent}, " +
                            $" [modifiedBy] = {userId}, "+
                            $" [modified] = GETUTCDATE() ";
                if (sqlTake != "")
                {
                    // The Respondent table is wrapped with ROW_NUMBER() ordered by ResRespondent,
                    // producing the RowNum column that the First sort needs, so the same sqlSort
                    // works on both paths.
                    SQL_TmpAssignQuery += $" WHERE [ResRespondent] IN (SELECT {sqlTake} [ResRespondent] FROM (SELECT [ResRespondent], ROW_NUMBER() OVER (ORDER BY [ResRespondent]) AS RowNum FROM [Respondent]) stateSelectedRespondent {sqlSort} )";
                }
                parameters = null;

            }

            VxDbClient client = BaseBusinessClass.CreateProjectDbClient(projectId);
            client.ExecuteNonQuery(SQL_TmpAssignQuery, parameters);


            // The detail text records the target agent id, including -1 or 0 when the
            // pre-assignment was cleared.
            RespondentsManager.WriteRespondentModifLog("", RespondentsManager.RespondentModifLogAction.PreAssigneCase,
                "","", "", changeSource.ToString(), this.UserId,
                DateTime.Now.ToUniversalTime(), $"to agent Id. {agentId}", client);
        }

        /// <summary>
        /// The path depends only on whether updateParams was supplied, i.e. which constructor built
        /// the task.
        /// </summary>
        protected override void TaskProcess()
        {
            if (updateParams == null)
            {
                PreAssignAllRespondents();
            }
            else
            {
                PreAssignAllRespondentsToAgent();
            }
        }

        public override string Title
        {
            get
            {
                return "##BusinessProcess_AssignRespondentsToAgent##";
            }
        }
    }
}

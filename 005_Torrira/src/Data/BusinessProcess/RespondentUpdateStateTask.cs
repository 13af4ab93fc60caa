/*
 * Task that switches respondents between active and inactive with one SQL UPDATE. The caller
 * supplies a respondent-browsing query and a filter. UpdateRespondentsState wraps that query as a
 * derived table, optionally keeps only the first or a random N of its rows, and sets ResActive on
 * the matching respondents. TaskProcess, run by the BusinessTask base, only calls that method.
 */
using System;
using Torrira.Service.Configuration;

using Torrira.Common.DataAccessLayer;
using Torrira.Common.FilterLib;
using Torrira.Business.IntegrationService.Data;

namespace Torrira.Data.BusinessProcess
{
    [Serializable]
    public class RespondentUpdateStateTask : BusinessTask
    {
        #region Fields
        //Parameters
        private RespondentUpdateStateTask.Params updateParams;
        private int                              userTimeZone;
        private string                           browseRespondentSQL;
        private readonly FilterDefinition        filterDefinition;
        private RespondentsManager.ModifLogSource            changeSource;
        #endregion
        
        #region Lifecycle methods
        public RespondentUpdateStateTask(ActiveBusinessTasks _owner, int _userId, int _projectId, int _userTimeZone, RespondentUpdateStateTask.Params _updateParams, string _browseRespondentSQL, FilterDefinition filter, RespondentsManager.ModifLogSource _source)
            : base(_owner, _userId, _projectId)
        {
            updateParams        = _updateParams;
            userTimeZone        = _userTimeZone;
            browseRespondentSQL = _browseRespondentSQL;
            filterDefinition    = filter;
            changeSource        = _source;
        }
        #endregion



        #region Business methods

        public override string Title
        {
            get
            {
                return "##BusinessProcess_UpdateRespondentState##";
            }
        }

        public void UpdateRespondentsState()
        {
            // With no browse query there is nothing to select from, so the method returns without
            // touching any row.
            if (string.IsNullOrEmpty(browseRespondentSQL)==true)
                return;

            // {0} is the new ResActive value and {1} an optional TOP clause. {2} is the caller's
            // query, used as a derived table. {3} is an optional ORDER BY that decides which rows
            // TOP keeps.
            string strSql = @"UPDATE Respondent SET ResActive = {0} WHERE ResRespondent IN (SELECT {1} ResRespondent FROM ({2}) stateSelectedRespondent {3} )";
            
            string strTop   = "";
            string strOrder = "";

            // For any other Selection value, TOP and ORDER BY stay empty, so every row the browse
            // query returns is updated. For example, First with Number 50 gives TOP 50 ordered by
            // RowNum, then ResRespondent, so the browse query must expose a RowNum column.
            if (updateParams.Selection == SelectionEnum.First || updateParams.Selection == SelectionEnum.Random)
            {
                strTop = String.Format("TOP {0}", updateParams.Number);
                if (updateParams.Selection == SelectionEnum.Random)
                {
                    // NEWID() gives each row a new random value, so TOP keeps a random sample.
                    strOrder = "ORDER BY NEWID()";
                }
                else
                {
                    strOrder = "ORDER BY RowNum, ResRespondent";
                }
            }

            // StateEnum.Active maps to 1 and any other state maps to 0.
            int intState = Convert.ToInt32(updateParams.State == StateEnum.Active);
            
            strSql = String.Format(strSql, intState, strTop, browseRespondentSQL, strOrder);
         
	        // The parameters are built from the same filter definition and sent with the
	        // statement, so any parameters the embedded browse query refers to must be among them.
	        VxDbParameter[]  pdb = RespondentQueryHelper.GetQueryRespondentsIdsParams(filterDefinition, null);
            // projectId is the field inherited from BusinessTask, so the update runs against the
            // project given to the constructor.
            VxDbClient client    = BaseBusinessClass.CreateProjectDbClient(projectId);
            
            client.ExecuteNonQuery(strSql, pdb);

        }

        override protected void TaskProcess()
        {
            UpdateRespondentsState();
        }
        #endregion
        public class Params : IParams
        {
          

            #region Properties

            public int Number { get; set; }
            public SelectionEnum Selection { get; set; }
            public StateEnum State { get; set; }
            #endregion
        }
    }
}

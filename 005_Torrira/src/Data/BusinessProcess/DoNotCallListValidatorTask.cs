/*
 * Checks a project's sample against the do-not-call list as a registered business task. It calls
 * one stored procedure with the project and user IDs and keeps the first cell of the first result
 * table as the task's execution data.
 */
using System;
using Torrira.Common.DataAccessLayer;

namespace Torrira.Data.BusinessProcess
{
    [Serializable]
    public class DoNotCallListValidatorTask : BusinessTask
    {
        #region Methods

        protected override void TaskProcess()
        {
            var dbClient = BaseBusinessClass.CreateProjectDbClient(ProjectId);
            var dbParamters = new[] { new VxDbParameter(VxDbType.Int, "@ProjectId", projectId),
                                       new VxDbParameter(VxDbType.Int, "@UserId", userId)};
            var appDataSet = dbClient.ExecuteStoredProc("sp_ValidateSampleWithDNC", dbParamters);
            // Expects the procedure to return at least one row and one column; an empty first
            // table throws here.
            executionData = appDataSet.Tables[0].Rows[0][0].ToString();
        }

        #endregion


        #region Constructors

        public DoNotCallListValidatorTask(ActiveBusinessTasks _owner, int _userId, int _projectId)
            : base(_owner, _userId, _projectId)
        {
           
        }

        #endregion

        public override string Title
        {
            get { return "##BusinessProcess_ValidateSampleWithDoNotCallList##"; }
        }
    }
}

/*
 * Cancels a project's latest import. It finds the highest import action ID in the case action
 * history, passes that ID to the cancellation procedure and then recomputes quota counters.
 */
using System;
using Torrira.Common.DataAccessLayer;

namespace Torrira.Data.BusinessProcess
{
    [Serializable]
    public class ImportationWaveTask : BusinessTask
    {
        #region Methods

        protected void CancelLastWave()
        {
            var dbClient = BaseBusinessClass.CreateProjectDbClient(projectId);
            // coalesce turns an empty history into 0, so a project that never imported yields 0
            // and both procedures are skipped; with import actions 3 and 7, wave 7 is cancelled.
            var lastWaveAction = (int)dbClient.RetrieveScalar("select coalesce(max(ActionId),0) from CaseActionHistory where ActionType = 'Import' ");
            if (lastWaveAction > 0)
            {
                dbClient.ExecuteStoredProc("VX_Sp_CancelImportationWave", new VxDbParameter(VxDbType.Int, "@importationWaveNo", lastWaveAction));
                dbClient.ExecuteStoredProc("sp_RecomputeQuotaCounters", new VxDbParameter(VxDbType.Int, "@ProjectId", projectId), new VxDbParameter(VxDbType.Int, "@UserId", userId));
            }
        }

        protected override void TaskProcess()
        {
            CancelLastWave();
        }

        #endregion

        #region Constructors

        public ImportationWaveTask(ActiveBusinessTasks _owner, int _userId, int _projectId):
            base(_owner, _userId, _projectId)
        {
           
        }

        #endregion

        public override string Title
        {
            get { return "##BusinessProcess_CancelImportationWave##"; }
        }
    }
}

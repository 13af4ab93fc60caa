/*
 * Saves a quota definition in a fixed order: global quotas, quota settings and strata, each read
 * from its own table of the updated DataSet. Flags fixed at construction then decide which
 * follow-up work runs. Reindexing and recomputing exclude each other, since a reindex runs only
 * when no recompute was requested. A recompute regenerates the quota calculation procedure for the
 * project's questionnaire, and a full counter recompute runs first when no stratum list was given.
 * Project settings are notified only when the caller asked for it.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Torrira.Data.BusinessProcess
{
    [Serializable]
    internal class UpdateQuotasDefinitionTask : ProjectUpdaterTask
    {
        #region Members

        private readonly bool reindexNeeded;
        private readonly bool recomputeNeeded;       
        /// <summary>
        /// Null means no stratum list was given, which adds the full counter recompute; a list is
        /// passed on to the threaded recompute.
        /// </summary>
        private readonly List<Int32> stratumsIdsForIntelligentRecompute;
        private readonly bool isProjectNotificationRequired;
        private readonly string action;

        #endregion

        #region Methods

        protected override void TaskProcess()
        {
            var globalQuotasClass = new QuotasDefinition();
            globalQuotasClass.UpdateGlobalQuotas((uint)projectId, updatedDataSet, "GlobalQuotas");
            globalQuotasClass.UpdateQuotasSettings((uint)projectId, userId, updatedDataSet, "QuotasSettings");
            globalQuotasClass.UpdateStratum((uint)projectId, userId, updatedDataSet, "Stratum");
            // Reindex true with recompute false reindexes using the stored action; if both are
            // true, the reindex is skipped and the recompute branch runs instead; if both are
            // false, neither runs.
            if(recomputeNeeded==false && reindexNeeded == true)
            {
                QuotasCalculator.ReindexQuotas(userId, projectId, action);
            }
            if (recomputeNeeded)
            {
                // With a null list, counters are recomputed in full and the threaded call still
                // runs, receiving null; with a list such as [4, 9], only the threaded call runs.
                if (stratumsIdsForIntelligentRecompute == null)
                {
                    QuotasCalculator.RecomputeCounters(userId, projectId, true);
                }
                QuotasCalculator.GenerateQuotasCalculationStoreProcAndRecomputeThreaded(userId, projectId, QuestionnaireManager.GetQuestionnaireForProject(projectId), stratumsIdsForIntelligentRecompute);
            }
            if (isProjectNotificationRequired)
            {
                NotifyProjectSettings();
            }
        }
        #endregion

        #region Constructors

        public UpdateQuotasDefinitionTask(ActiveBusinessTasks _owner, int _userID, int _projectID, DataSet _updatedDataSet, bool _reindexNeeded, bool _recomputeNeeded, List<Int32> _stratumsIdsForIntelligentRecompute, bool _isProjectNotificationRequired,string action)
            : base(_owner, _userID, _projectID, _updatedDataSet)
        {
            reindexNeeded = _reindexNeeded;
            recomputeNeeded = _recomputeNeeded;
            stratumsIdsForIntelligentRecompute = _stratumsIdsForIntelligentRecompute;
            isProjectNotificationRequired = _isProjectNotificationRequired;
            this.action = action;
        }
        #endregion

        public override string Title
        {
            get { return "##BusinessProcess_UpdateQuotasDefinitionTask##"; }
        }
    }

}

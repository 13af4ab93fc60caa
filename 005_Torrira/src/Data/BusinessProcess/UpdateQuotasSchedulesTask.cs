/*
 * Saves quota schedules from the table named Table in the updated DataSet, together with the
 * user's time zone, through QuotasSchedule.Update, then notifies project settings.
 */
using System;
using System.Data;

namespace Torrira.Data.BusinessProcess
{
    [Serializable]
    internal class UpdateQuotasSchedulesTask : ProjectUpdaterTask
    {
        #region Members

        /// <summary>
        /// Time zone given at construction and passed to the schedule update; the base updater
        /// supplies the project, user and DataSet.
        /// </summary>
        private readonly int userTimeZone;

        #endregion

        #region Methods

        protected override void TaskProcess()
        {
            var quotasSchedClass = new QuotasSchedule();
            quotasSchedClass.Update((uint)projectId, userId, updatedDataSet, "Table", userTimeZone);
            NotifyProjectSettings();
        }
        #endregion

        #region Constructors

        public UpdateQuotasSchedulesTask(ActiveBusinessTasks _owner, int _userID, int _projectID, DataSet _updatedDataSet, int _userTimeZone)
            : base(_owner, _userID, _projectID, _updatedDataSet)
        {
            userTimeZone = _userTimeZone;
        }
        #endregion


        public override string Title
        {
            get { return "##BusinessProcess_UpdateQuotasSchedulesTask##"; }
        }
    }

}

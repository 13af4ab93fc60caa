/*
 * Saves time-slot counters from the TimeSlotCounter table of the updated DataSet through
 * TimeSlotCounters.Update, then notifies project settings.
 */
using System;
using System.Data;

namespace Torrira.Data.BusinessProcess
{
    [Serializable]
    internal class UpdateCallBackTimeSlotCountersTask : ProjectUpdaterTask
    {
        #region Members


        /// <summary>
        /// Passed to the counters update as its last argument; unlike the sibling tasks, this
        /// update does not receive the user ID.
        /// </summary>
        private readonly int _tslNumber;

        #endregion

        #region Methods

        protected override void TaskProcess()
        {
            var tslCounters = new TimeSlotCounters();
            tslCounters.Update((uint)projectId, updatedDataSet, "TimeSlotCounter", _tslNumber);
            NotifyProjectSettings();
        }
        #endregion

        #region Constructors

        public UpdateCallBackTimeSlotCountersTask(ActiveBusinessTasks _owner, int _userId, int _projectId, DataSet _updatedDataSet, int _tslNumber)
            : base(_owner, _userId, _projectId, _updatedDataSet)
        {
            // The this. prefix is needed because the parameter has the same name as the field.
            this._tslNumber = _tslNumber;
        }

        #endregion

        public override string Title
        {
            get { return "##BusinessProcess_UpdateCallBackTimeSlotCounters##"; }
        }
    }

}

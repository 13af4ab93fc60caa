/*
 * Saves edited callback time slots by passing the TimeSlot table of the updated DataSet and the
 * user's time zone to CallBackTimeSlot.Update, then notifies project settings.
 */
using System;
using System.Data;

namespace Torrira.Data.BusinessProcess
{
    [Serializable]
    internal class UpdateCallBackTimeSlotsTask : ProjectUpdaterTask
    {
        #region Members

        /// <summary>
        /// Time zone taken at construction and passed to the time-slot update on every run of the
        /// task.
        /// </summary>
        private readonly int userTimeZone;

        #endregion

        #region Methods

        protected override void TaskProcess()
        {
            var TimeSlotClass = new CallBackTimeSlot();
            TimeSlotClass.Update((uint)projectId, userId, updatedDataSet, "TimeSlot", userTimeZone);
            NotifyProjectSettings();
        }
        #endregion

        #region Constructors

        public UpdateCallBackTimeSlotsTask(ActiveBusinessTasks _owner, int _userID, int _projectID, DataSet _updatedDataSet, int _userTimeZone)
            : base(_owner, _userID, _projectID, _updatedDataSet)
        {
            userTimeZone = _userTimeZone;
        }
        #endregion

        public override string Title
        {
            get { return "##BusinessProcess_UpdateCallBackTimeSlots##"; }
        }
    }

}

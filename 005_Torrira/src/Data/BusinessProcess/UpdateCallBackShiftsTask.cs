/*
 * Saves edited callback shifts by passing the CallBackShift table of the updated DataSet and the
 * user's time zone to CallBackShift.Update, then notifies project settings.
 */
using System;
using System.Data;

namespace Torrira.Data.BusinessProcess
{
    [Serializable]
    internal class UpdateCallBackShiftsTask : ProjectUpdaterTask
    {
        #region Members

        /// <summary>
        /// Time zone supplied at construction; it is the only value this task adds to the base
        /// updater's project, user and DataSet.
        /// </summary>
        private readonly int userTimeZone;

        #endregion

        #region Methods

        protected override void TaskProcess()
        {
            var CallBackShiftClass = new CallBackShift();
            CallBackShiftClass.Update((uint)projectId, userId, updatedDataSet, "CallBackShift", userTimeZone);
            NotifyProjectSettings();
        }
        #endregion

        #region Constructors

        public UpdateCallBackShiftsTask(ActiveBusinessTasks _owner, int _userID, int _projectID, DataSet _updatedDataSet, int _userTimeZone)
            : base(_owner, _userID, _projectID, _updatedDataSet)
        {
            userTimeZone = _userTimeZone;
        }
        #endregion

        public override string Title
        {
            get { return "##BusinessProcess_UpdateCallBackShifts##"; }
        }
    }

}

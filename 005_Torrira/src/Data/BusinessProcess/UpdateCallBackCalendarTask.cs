/*
 * Saves an edited callback calendar by passing the project, the user, the updated DataSet and a
 * list of disabled dates to CallBackCalendar.Update, then notifies project settings.
 */
using System;
using System.Collections;
using System.Data;

namespace Torrira.Data.BusinessProcess
{
    [Serializable]
    internal class UpdateCallBackCalendarTask : ProjectUpdaterTask
    {
        #region Members

        /// <summary>
        /// Untyped list taken at construction and passed to the calendar update unchanged.
        /// </summary>
        private readonly ArrayList disabledDates;

        #endregion

        #region Methods

        protected override void TaskProcess()
        {
            var callBackClass = new CallBackCalendar();
            // The (uint) cast is unchecked by default, so a negative project ID wraps instead of
            // throwing; for example, -1 becomes 4294967295.
            callBackClass.Update((uint)projectId, userId, updatedDataSet, disabledDates);
            NotifyProjectSettings();
        }
        #endregion

        #region Constructors

        public UpdateCallBackCalendarTask(ActiveBusinessTasks _owner, int _userID, int _projectID, DataSet _updatedDataSet, ArrayList _disabledDates)
            : base(_owner, _userID, _projectID, _updatedDataSet)
        {
            disabledDates = _disabledDates;
        }
        #endregion

        public override string Title
        {
            get { return "##BusinessProcess_UpdateCallBackCalendar##"; }
        }
    }
}

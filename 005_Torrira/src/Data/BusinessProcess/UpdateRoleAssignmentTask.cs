/*
 * Saves role assignments from the RoleAssignment table of the updated DataSet through
 * RoleAssignment.Update, which receives the project ID and the data but not the user ID, then
 * notifies project settings.
 */
using System;
using System.Data;

namespace Torrira.Data.BusinessProcess
{
    [Serializable]
    internal class UpdateRoleAssignmentTask : ProjectUpdaterTask
    {
        #region Methods

        protected override void TaskProcess()
        {
            var RoleClass = new RoleAssignment();
            RoleClass.Update((uint)projectId, updatedDataSet, "RoleAssignment");
            NotifyProjectSettings();
        }

        #endregion

        #region Constructors

        public UpdateRoleAssignmentTask(ActiveBusinessTasks _owner, int _userId, int _projectId, DataSet _updatedDataSet)
            : base(_owner, _userId, _projectId, _updatedDataSet)
        {
           
        }
        #endregion

        /// <summary>
        /// Uses the same title key as UpdateRoleTask, so both tasks show the same title.
        /// </summary>
        public override string Title
        {
            get { return "##BusinessProcess_UpdateRoles##"; }
        }
    }
}

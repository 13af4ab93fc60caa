/*
 * Saves role definitions from the Role table of the updated DataSet through Role.Update, which
 * receives the project ID but not the user ID, then notifies project settings.
 */
using System;
using System.Data;

namespace Torrira.Data.BusinessProcess
{
    [Serializable]
    internal class UpdateRoleTask : ProjectUpdaterTask
    {
        #region Methods

        protected override void TaskProcess()
        {
            var RoleClass = new Role();
            RoleClass.Update((uint)projectId, updatedDataSet, "Role");
            NotifyProjectSettings();
        }

        #endregion

        #region Constructors

        public UpdateRoleTask(ActiveBusinessTasks _owner, int _userId, int _projectId, DataSet _updatedDataSet)
            : base(_owner, _userId, _projectId, _updatedDataSet)
        {
           
        }
        #endregion

        /// <summary>
        /// Uses the same title key as UpdateRoleAssignmentTask.
        /// </summary>
        public override string Title
        {
            get { return "##BusinessProcess_UpdateRoles##"; }
        }
    }
}

using System;
using System.Data;
using Torrira.Common.DataAccessLayer;

namespace Torrira.Data.BusinessProcess
{
    [Serializable]
    internal class CopyRoleAssignmentTask : ProjectUpdaterTask
    {
        #region Members

        /// <summary>
        /// Project that receives the role assignments of the "RoleAssignment" table.
        /// </summary>
        private readonly int toProjectId;

        #endregion

        #region Methods

        protected override void TaskProcess()
        {
            // Every row is saved as a new assignment of the target project, stamped with it and
            // the user.
            foreach (DataRow row in updatedDataSet.Tables["RoleAssignment"].Rows)
            {
                if (row.RowState == DataRowState.Modified)
                    row.AcceptChanges();
                if (row.RowState == DataRowState.Unchanged)
                    row.SetAdded();
                VxDataTools.StampRow(toProjectId, userId, row, true, true);
            }
            var RoleClass = new RoleAssignment();
            RoleClass.Update((uint)toProjectId, updatedDataSet, "RoleAssignment");
            NotifyProjectSettings();
        }

        #endregion

        #region Constructors

        public CopyRoleAssignmentTask(ActiveBusinessTasks _owner, int _userId, int _projectId, int _toProjectId, DataSet _updatedDataSet)
            : base(_owner, _userId, _projectId, _updatedDataSet)
        {
            toProjectId = _toProjectId;
        }
        #endregion

        public override string Title
        {
            get { return "##BusinessProcess_UpdateRoles##"; }
        }
    }
}

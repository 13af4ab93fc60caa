/*
 * Saves field options from the table named Table in the updated DataSet through
 * FieldOption.Update, then notifies project settings. If the update throws, no notification is
 * sent.
 */
using System;
using System.Data;

namespace Torrira.Data.BusinessProcess
{
    [Serializable]
    internal class UpdateFieldOptionsTask : ProjectUpdaterTask
    {
        #region Methods

        protected override void TaskProcess()
        {
            var fldOptionClass = new FieldOption();
            fldOptionClass.Update((uint)projectId, userId, updatedDataSet, "Table");
            NotifyProjectSettings();
        }
        #endregion

        #region Constructors

        public UpdateFieldOptionsTask(ActiveBusinessTasks _owner, int _userID, int _projectID, DataSet _updatedDataSet)
            : base(_owner, _userID, _projectID, _updatedDataSet)
        {

        }
        #endregion

        public override string Title
        {
            get { return "##BusinessProcess_UpdateFieldOptions##"; }
        }
    }
}

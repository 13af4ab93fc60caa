/*
 * Saves case access restrictions by passing the CaseAccessRestriction table of the updated DataSet
 * to CaseRestrictionDefinition.UpdateStratum, then notifies project settings once that call
 * returns.
 */
using System;
using System.Data;

namespace Torrira.Data.BusinessProcess
{
    [Serializable]
    internal class UpdateCaseRestrictionDefinitionTask : ProjectUpdaterTask
    {
        #region Methods

        protected override void TaskProcess()
        {
            var CaseRestrictionDefinitionClass = new CaseRestrictionDefinition();
            // If this update throws, the notification below is not sent and the exception leaves
            // TaskProcess.
            CaseRestrictionDefinitionClass.UpdateStratum((uint)projectId, userId, updatedDataSet, "CaseAccessRestriction");
            NotifyProjectSettings();
        }
        #endregion

        #region Constructors

        public UpdateCaseRestrictionDefinitionTask(ActiveBusinessTasks _owner, int _userID, int _projectID, DataSet _updatedDataSet)
            : base(_owner, _userID, _projectID, _updatedDataSet)
        {

        }
        #endregion

        public override string Title
        {
            get { return "##BusinessProcess_UpdateCaseRestrictionDefinitionTask##"; }
        }
    }

}

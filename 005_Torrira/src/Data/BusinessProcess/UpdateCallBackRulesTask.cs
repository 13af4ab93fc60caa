/*
 * Saves edited callback rules in two steps on one CallBackRule instance. It first writes the rules
 * from the CallBackRule table of the updated DataSet, then the settings from its
 * CallBackRuleSetting table. Project settings are notified only after both calls return.
 */
using System;
using System.Data;

namespace Torrira.Data.BusinessProcess
{
    [Serializable]
    internal class UpdateCallBackRulesTask : ProjectUpdaterTask
    {
        #region Methods

        protected override void TaskProcess()
        {
            var callBackRuleClass = new CallBackRule();
            callBackRuleClass.UpdateRules((uint)projectId, userId, updatedDataSet, "CallBackRule");
            callBackRuleClass.UpdateRulesSettings((uint)projectId, userId, updatedDataSet, "CallBackRuleSetting", true);
            NotifyProjectSettings();
        }

        #endregion

        #region Constructors

        public UpdateCallBackRulesTask(ActiveBusinessTasks _owner, int _userID, int _projectID, DataSet _updatedDataSet)
            : base(_owner, _userID, _projectID, _updatedDataSet)
        {

        }
        #endregion

        public override string Title
        {
            get { return "##BusinessProcess_UpdateCallBackRules##"; }
        }
    }
}

/*
 * Saves extended callback rules from the ExtendedRules table, passing the CodeInterop name along
 * with it. It then saves the rule settings from CallBackRuleSetting and notifies project settings
 * after both calls succeed.
 */
using System;
using System.Data;

namespace Torrira.Data.BusinessProcess
{
    [Serializable]
    internal class UpdateExtendedCallBackRulesTask : ProjectUpdaterTask
    {
        #region Methods

        protected override void TaskProcess()
        {
            try
            {
                var callBackRuleClass = new CallBackRule();
                callBackRuleClass.UpdateExtendedRules((uint)projectId, userId, updatedDataSet, "ExtendedRules", "CodeInterop");
                callBackRuleClass.UpdateRulesSettings((uint)projectId, userId, updatedDataSet, "CallBackRuleSetting", true);
                NotifyProjectSettings();
            }
            catch (CBMissingResultSequenceException err)
            {
                // A CBMissingResultSequenceException is replaced by a new one that carries only
                // its message, so the caller sees the same type and text but not the original
                // stack trace; any other exception passes through unchanged.
                throw new CBMissingResultSequenceException(err.Message);
            }
        }
        #endregion

        #region Constructors

        public UpdateExtendedCallBackRulesTask(ActiveBusinessTasks _owner, int _userID, int _projectID, DataSet _updatedDataSet)
            : base(_owner, _userID, _projectID, _updatedDataSet)
        {

        }
        #endregion

        public override string Title
        {
            get { return "##BusinessProcess_UpdateExtendedCallBackRules##"; }
        }
    }
}

/*
 * Starts a project's do-not-call validation task, but not while the registry reports a task of
 * that type alive for the same project. The threaded variant reports whether it started a task;
 * the direct variant returns silently in both cases.
 */
using System;

namespace Torrira.Data.BusinessProcess
{
    [Serializable]
    public class DoNotCallListValidator: BaseBusinessClass
    {
        #region Public Static Methods

        public static BusinessTask GetDoNotCallListValidationTask(int _projectID)
        {
            return ActiveBusinessTasks.Instance.GetActiveTask(typeof(DoNotCallListValidatorTask).ToString(), _projectID);
        }

        public static bool GetDoNotCallListValidationTaskIsAlive(int _projectID)
        {
            return ActiveBusinessTasks.Instance.GetActiveTaskIsAlive(typeof(DoNotCallListValidatorTask).ToString(), _projectID);
        }

        /// <summary>
        /// Returns false without creating a task if one is already alive; otherwise it hands the
        /// new task to ExecuteThreaded and returns true once that call returns.
        /// </summary>
        public static bool ThreadedValidateSampleWithDoNotCallList(int _userID, int _projectID)
        {
            if (GetDoNotCallListValidationTaskIsAlive(_projectID))
                return false;
            var doNotCallListValidatorTask = new DoNotCallListValidatorTask(ActiveBusinessTasks.Instance, _userID, _projectID);
            doNotCallListValidatorTask.ExecuteThreaded();
            return true;
        }

        public static void ValidateSampleWithDoNotCallList(int _userID, int _projectID)
        {
            if (GetDoNotCallListValidationTaskIsAlive(_projectID))
                return;
            var doNotCallListValidatorTask = new DoNotCallListValidatorTask(ActiveBusinessTasks.Instance, _userID, _projectID);
            doNotCallListValidatorTask.Execute();
        }

        #endregion
    }
}

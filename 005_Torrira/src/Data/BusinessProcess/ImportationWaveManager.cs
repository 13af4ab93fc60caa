/*
 * Undoes a project's most recent importation wave through an ImportationWaveTask, which is looked
 * up in the shared registry by task type name and project ID.
 */
using System;

namespace Torrira.Data.BusinessProcess
{
    [Serializable]
    public class ImportationWaveManager : BaseBusinessClass
    {
        #region Public Static methods

        public static BusinessTask GetImportationWaveTask(int _projectID)
        {
            return ActiveBusinessTasks.Instance.GetActiveTask(typeof(ImportationWaveTask).ToString(), _projectID);
        }

        public static bool GetImportationWaveTaskIsAlive(int _projectID)
        {
            return ActiveBusinessTasks.Instance.GetActiveTaskIsAlive(typeof(ImportationWaveTask).ToString(), _projectID);
        }

        /// <summary>
        /// Returns false if that task is already alive; otherwise it runs the task to completion
        /// and returns true, even when there was no wave to cancel.
        /// </summary>
        public static bool CancelLastImportationWave(int _userID, int _projectID)
        {
            if (GetImportationWaveTaskIsAlive(_projectID))
                return false;

            var task = new ImportationWaveTask(ActiveBusinessTasks.Instance, _userID, _projectID);
            task.Execute();
            return true;
        }

        #endregion
    }
}

using System;
using System.Data;
using Torrira.Common.Logging;

namespace Torrira.Data.BusinessProcess
{
    /// <summary>
    /// A task that saves one kind of project setting from the edited DataSet.
    /// </summary>
    [Serializable]
    public abstract class ProjectUpdaterTask : BusinessTask
    {
        protected DataSet updatedDataSet;

        protected ProjectUpdaterTask(ActiveBusinessTasks _owner, int _userId, int _projectId, DataSet _updatedDataSet)
            : base(_owner, _userId, _projectId)
        {
            updatedDataSet = _updatedDataSet;
        }

        /// <summary>
        /// Tells that the project's settings changed. The running servers read the settings
        /// from the project database; no notification channel is known here, so it is logged.
        /// </summary>
        protected void NotifyProjectSettings()
        {
            VxLogger.Instance.LogDebug(Title + ": settings of project " + projectId + " saved by user " + userId);
        }
    }
}

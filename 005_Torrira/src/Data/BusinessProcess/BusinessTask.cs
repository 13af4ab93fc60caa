using System;
using System.Threading;
using Torrira.Common.DataAccessLayer;
using Torrira.Common.Logging;

namespace Torrira.Data.BusinessProcess
{
    /// <summary>
    /// A unit of work on a project, run by Execute on the caller's thread or by ExecuteThreaded
    /// on a thread of its own. While it runs it is registered with its owner, which finds it by
    /// type and project. It never throws: it ends with Success or with the error it caught in
    /// ExecutionError.
    /// </summary>
    [Serializable]
    public abstract class BusinessTask : BaseBusinessClass
    {
        protected int projectId;
        protected int userId;
        protected string executionData;
        /// <summary>
        /// Progress from 0 to 100, and the token of the step under way.
        /// </summary>
        protected double progress;
        protected string progressLabel;
        /// <summary>
        /// The task's own thread, null when it runs on the caller's thread.
        /// </summary>
        [NonSerialized]
        protected Thread taskThread;

        [NonSerialized]
        private ActiveBusinessTasks m_owner;
        private System.Exception m_executionError;
        private bool m_success;
        private bool m_completed;

        /// <summary>
        /// A null owner leaves the task unregistered.
        /// </summary>
        protected BusinessTask(ActiveBusinessTasks _owner, int _userId, int _projectId)
        {
            m_owner = _owner;
            userId = _userId;
            projectId = _projectId;
        }

        #region Properties
        public int ProjectId
        {
            get { return projectId; }
        }

        public int UserId
        {
            get { return userId; }
        }

        public string ExecutionData
        {
            get { return executionData; }
        }

        public System.Exception ExecutionError
        {
            get { return m_executionError; }
        }

        public bool Success
        {
            get { return m_success; }
        }

        public double Progress
        {
            get { return progress; }
        }

        public string ProgressLabel
        {
            get { return progressLabel; }
        }

        /// <summary>
        /// Token of the task's name, displayed in the status page.
        /// </summary>
        public abstract string Title { get; }
        #endregion

        #region Execution
        protected abstract void TaskProcess();

        public void Execute()
        {
            if (m_owner != null)
                m_owner.Add(this);
            try
            {
                TaskProcess();
                // A TaskProcess that reported its own outcome keeps it.
                if (!m_completed)
                    BusinessTaskComplete(true, null);
            }
            catch (System.Exception ex)
            {
                BusinessTaskComplete(false, ex);
            }
            finally
            {
                if (m_owner != null)
                    m_owner.Remove(this);
            }
        }

        /// <summary>
        /// Registers the task, then runs Execute on a background thread and returns at once.
        /// </summary>
        public void ExecuteThreaded()
        {
            if (m_owner != null)
                m_owner.Add(this);
            taskThread = new Thread(Execute);
            taskThread.IsBackground = true;
            taskThread.Start();
        }

        protected void BusinessTaskComplete(bool _success, System.Exception _error)
        {
            m_success = _success;
            m_executionError = _error;
            m_completed = true;
            if (_error != null)
                VxLogger.Instance.LogError(Title + " failed for project " + projectId, _error);
        }
        #endregion

        #region Web interviewing server
        /// <summary>
        /// Step 1 of quota tracking: asks the web-interviewing server to close the sessions of
        /// online interviewers idle too long and returns their ids. That server's protocol is
        /// not known here, so no session is closed and the list is empty.
        /// </summary>
        protected string CallIntWebForQuotaTrackingStep1(VxDbClient _projectClient)
        {
            return string.Empty;
        }

        /// <summary>
        /// Step 2: closes the idle devices of the sessions step 1 closed (none here).
        /// </summary>
        protected void CallIntWebForQuotaTrackingStep2(string _closedSessionIds)
        {
        }
        #endregion
    }
}

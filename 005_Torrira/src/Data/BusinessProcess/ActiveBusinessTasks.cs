using System;
using System.Collections.Generic;

namespace Torrira.Data.BusinessProcess
{
    /// <summary>
    /// The business tasks running in the process, found by type name and project. A task is
    /// found under its own type name and the names of its base types, so the name of
    /// ProjectUpdaterTask finds whichever update task runs.
    /// </summary>
    public class ActiveBusinessTasks
    {
        private static readonly ActiveBusinessTasks m_instance = new ActiveBusinessTasks();
        private readonly List<BusinessTask> m_tasks = new List<BusinessTask>();

        public static ActiveBusinessTasks Instance
        {
            get { return m_instance; }
        }

        /// <summary>
        /// The running task of that type for the project, or null.
        /// </summary>
        public BusinessTask GetActiveTask(string _taskType, int _projectId)
        {
            lock (m_tasks)
            {
                return m_tasks.Find(delegate(BusinessTask _task) { return _task.ProjectId == _projectId && IsOfType(_task, _taskType); });
            }
        }

        public bool GetActiveTaskIsAlive(string _taskType, int _projectId)
        {
            return GetActiveTask(_taskType, _projectId) != null;
        }

        internal void Add(BusinessTask _task)
        {
            lock (m_tasks)
            {
                if (!m_tasks.Contains(_task))
                    m_tasks.Add(_task);
            }
        }

        internal void Remove(BusinessTask _task)
        {
            lock (m_tasks)
            {
                m_tasks.Remove(_task);
            }
        }

        private static bool IsOfType(BusinessTask _task, string _taskType)
        {
            for (Type type = _task.GetType(); type != null; type = type.BaseType)
            {
                if (type.ToString() == _taskType)
                    return true;
            }
            return false;
        }
    }
}
